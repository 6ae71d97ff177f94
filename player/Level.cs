using UnityEngine;

/// <summary>The level scenes Level01..Level30.</summary>
public static class Level
{
    public static void Create(int number)
    {
        Scenes.Camera(new Vector3(0f, 30f, -20f), Quaternion.Euler(55f, 0f, 0f));
    }
}

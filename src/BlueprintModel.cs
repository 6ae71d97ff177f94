/*
 * Exposes Des, which destroys the GameObject this component sits on.
 */
using UnityEngine;

public class BlueprintModel : MonoBehaviour
{
    public void Des()
    {
        Destroy(gameObject);
    }
}

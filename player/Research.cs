using System.Linq;
using UnityEngine;

/// <summary>The research sets "0".."8" of GameMenu.prefabCarts.</summary>
public static class Research
{
    public static readonly string[] SetTitles = { "MG", "Copter", "Cannon", "Assist", "Artillery", "Shock", "Boosts", "Strength", "Base" };

    public static GameMenu.PrefabCarts[] Sets(Transform templates, GameMenu menu) =>
        SetTitles.Select(title => new GameMenu.PrefabCarts
        {
            title = title,
            prefCartMech = new GameObject[0], prefCartDamage = new GameObject[0], prefCartHp = new GameObject[0], prefCartOther = new GameObject[0],
            posY = new float[4]
        }).ToArray();
}

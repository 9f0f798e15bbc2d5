using UnityEngine;

public class ItemAbility : Ability
{
    /// <summary>
    /// The item's art for each level, from level 0.
    /// </summary>
    public Sprite[] items;
    public bool emptyAtZeroLevel;
}

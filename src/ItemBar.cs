using UnityEngine.UI;

/// <summary>
/// Shows the item's art for its level; nothing at level 0 when the item is empty there.
/// </summary>
public class ItemBar : Bar
{
    public ItemAbility itemAbility;
    public Image image;

    public override void Initialize()
    {
        int level = itemAbility.level;
        image.sprite = itemAbility.items[level];
        image.enabled = level > 0 || !itemAbility.emptyAtZeroLevel;
    }
}

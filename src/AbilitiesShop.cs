using System.Collections.Generic;
using UnityEngine;
using LANRIDOR;

public class AbilitiesShop : MonoBehaviour
{
    public List<UpgradableAbility> abilities;

    /// <summary>
    /// Buys the next level at levelsPrices[level]; GameManager.Buy opens noMoneyPanel when money is short.
    /// </summary>
    public void Upgrade(int index)
    {
        UpgradableAbility entry = abilities[index];
        int level = entry.ability.level;
        if (level < entry.levelsPrices.Length && GameManager.Instance.Buy(entry.levelsPrices[level]))
        {
            entry.ability.level = level + 1;
            UpdateEntry(index);
            if (entry.ability is ItemAbility)
                UIController.Instance.UpdatePrestige();
        }
    }

    /// <summary>
    /// Shows the next price and the level on the bar; the buy button hides once every price is paid.
    /// </summary>
    public void UpdateEntry(int index)
    {
        UpgradableAbility entry = abilities[index];
        int level = entry.ability.level;
        bool more = level < entry.levelsPrices.Length;
        entry.priceText.text = more ? entry.levelsPrices[level].ToString() : "MAX";
        entry.buyButton.SetActive(more);

        StatBar statBar = entry.bar as StatBar;
        if (statBar != null)
            statBar.FillAmount = (float)level / entry.levelsPrices.Length;
        entry.bar.Initialize();
    }
}

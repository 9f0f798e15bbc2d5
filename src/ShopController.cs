/*
 * At start, gathers every UpgradableAbility below it, inactive ones included. It gives each one
 * its shop and index and fills in its price and bar, then refreshes prestige.
 */
using System.Collections.Generic;

/// <summary>
/// The shop of every UpgradableAbility below it.
/// </summary>
public class ShopController : AbilitiesShop
{
    public void Start()
    {
        abilities = new List<UpgradableAbility>(GetComponentsInChildren<UpgradableAbility>(true));
        for (int i = 0; i < abilities.Count; i++)
        {
            abilities[i].shop = this;
            abilities[i].index = i;
            UpdateEntry(i);
        }
        UIController.Instance.UpdatePrestige();
    }
}

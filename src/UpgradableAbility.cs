/*
 * Binds a shop upgrade entry to one of the player's abilities by type name, sets up its bar and
 * forwards upgrade clicks to the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradableAbility : MonoBehaviour 
{
	public string abilityTypeName;
	public Ability ability;
	public GameObject buyButton;
	public int[] levelsPrices;
	public Bar bar;
	public Text priceText;
	[HideInInspector] public int index;
	[HideInInspector] public AbilitiesShop shop;

	private void OnValidate()
	{
		if (ability != null)
		{
			// Stores the full type name so Awake can find the matching runtime instance.
			abilityTypeName = ability.GetType().FullName;
			name = abilityTypeName;
		}
	}

	public void Awake()
	{
		// Replaces the serialized reference with the player's ability of the same type; if none
		// matches, the serialized one is kept.
		foreach (Ability a in Player.Instance.abilities) {
			string t = a.GetType ().FullName;
			if (string.Equals(t, abilityTypeName))
			{
				ability = a;
				break;
			}
		}
		ItemBar b = bar as ItemBar;
		if (b != null)
			b.itemAbility = ability as ItemAbility;
		bar.Initialize ();
	}

	public void Upgrade()
	{
		// The shop and index must be assigned before this is called.
		shop.Upgrade(index);
	}
}

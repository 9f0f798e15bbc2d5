/*
 * Shows a money reward label computed from the game manager's TotalSubs and recomputes it whenever
 * the object is enabled.
 */
using LANRIDOR;
using UnityEngine;
using UnityEngine.UI;

public class NoMoneyReward : MonoBehaviour
{
    public Text rewardText;

    private void Awake()
    {
        this.OnEnable();
    }

    private void OnEnable()
    {
        // Integer division adds 5 per full 15 subs, so TotalSubs 31 gives 31/3=10, 10/5=2, 2*5=10,
        // reward 25.
        var moneyAmt = 15 + ((GameManager.Instance.TotalSubs / 3) / 5) * 5;
        this.rewardText.text = "+" + moneyAmt;
    }
}

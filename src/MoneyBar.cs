/*
 * Shows the player's coin count as text and as a scrollbar filled against a display cap set
 * through UpdateMaxDisplayCoins. The cap must be set before UpdateCoins for the bar to use it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyBar : MonoBehaviour
{

    [SerializeField] private Scrollbar moneyBar;
    [SerializeField] private Text howMuchCoins;
    [SerializeField] private Navigation navigation;

    int maxDisplayCoins;
    int playersCoins;
    float statusMoneyBar;


    public void UpdateMaxDisplayCoins(int newMaxDisplayCoins)
    {
        this.maxDisplayCoins = newMaxDisplayCoins;
    }


    public void UpdateCoins(int newCoinAmount)
    {
        this.playersCoins = newCoinAmount;
        this.howMuchCoins.text = this.playersCoins.ToString();
        this.MoneyBarValue();
    }

    public void GoToShop()
    {
        navigation.GoToTabAfterEnable(ShopTab.PREMIUM_TAB);
        navigation.GoToShop();
    }

    void MoneyBarValue()
    {
        // Coins at or above the cap fill the bar, which also covers a cap of 0 with 0 coins; for
        // example, a cap of 1000 and 250 coins gives 0.25.
        this.statusMoneyBar = this.playersCoins >= this.maxDisplayCoins ? 1f : Mathf.Min(this.maxDisplayCoins, this.playersCoins) / (float)this.maxDisplayCoins;
        this.moneyBar.value = this.statusMoneyBar;
    }

}

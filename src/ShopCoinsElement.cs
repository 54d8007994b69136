/*
 * Shows a coin amount as plain integer text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinsElement : MonoBehaviour {

    [SerializeField]
    Text coins;

    public void SetCoins(int coinsValue)
    {
        coins.text = coinsValue.ToString();
    }

}

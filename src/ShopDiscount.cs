/*
 * Shows a percentage discount as a label, for example 25 becomes "-25%".
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopDiscount : MonoBehaviour {

    [SerializeField]
    Text discountText;

    public void SetDiscount(int discountValue)
    {
        discountText.text = "-" + discountValue + "%";

    }

}

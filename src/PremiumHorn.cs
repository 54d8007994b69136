/*
 * Shop slot for one horn sound. SetPremiumHorn fills in the name, clip, shared audio source and
 * price, and marks purchased horns as sold. Buy starts a purchase through the master server for
 * coin horns or through IAP for the money tiers. The static price dictionary maps "money_N" types
 * to localized store price strings, as built by GetPrice. It must be filled before slots are set
 * up, or money horns show "0". Play uses the source set by SetPremiumHorn, so it must come after
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PremiumHorn : MonoBehaviour {

    [SerializeField]
    private Text hornName;
    [SerializeField]
    private Text costHorn;
    [SerializeField]
    private Button slotButton;
    [SerializeField]
    private GameObject sold;
    [SerializeField]
    private GameObject coinImage;
    [SerializeField]
    private GameObject gameObjectButtonGate;

    private AudioClip hornClip;
    private AudioSource audioSource;
    /// <summary>
    /// The name of the horn most recently sent to purchase. It is static, so it is shared by all
    /// slots.
    /// </summary>
    public static string buyHorn = string.Empty;
    public static Dictionary<string, string> price = new Dictionary<string, string>();


    [SerializeField]
    List<CustomSounds> customsound;

    public void Buy()
    {
        buyHorn = hornName.text;
        if (CustomDotGUI.soundList[buyHorn].Type == "coins")
        {
            // The item id has the form "horn_<name>_<type>", the same key SetPremiumHorn checks
            // with IsPurchased. Types other than coins, money_0 and money_1 start no purchase.
            MasterServerCommand command = MasterServerCommand.BuyItem("horn_" + buyHorn + "_" + CustomDotGUI.soundList[buyHorn].Type);
            GameManager.GM.clientToMasterServer.SendCommand(command);
        }
        else if (CustomDotGUI.soundList[buyHorn].Type == "money_0")
        {
            IAPManager.iap.BuyProduct("horn_money_0");
        }
        else if (CustomDotGUI.soundList[buyHorn].Type == "money_1")
        {
            IAPManager.iap.BuyProduct("horn_money_1");
        }
    }


    public void Play()
    {
        audioSource.clip = hornClip;
        audioSource.Play();
    }



    public void SetPremiumHorn(string name, int cost, AudioClip clip, AudioSource source, List<string> hornListHave, GameObject slot)
    {
        hornName.text = name;
        hornClip = clip;
        audioSource = source;

        if (CustomDotGUI.soundList[name].Type == "coins")
        {
            coinImage.SetActive(true);
            costHorn.text = cost.ToString();
        }
        else
        {
            coinImage.SetActive(false);
            if (price.ContainsKey(CustomDotGUI.soundList[name].Type))
            {
                costHorn.text = price[CustomDotGUI.soundList[name].Type] ;
            }
            else
            {
                costHorn.text = "0";
            }
        }


        if (ProfilesManager.items.IsPurchased("horn_" + name + "_" + CustomDotGUI.soundList[name].Type))
        {
            MakePaidSold(slot, slotButton);
            sold.SetActive(true);
        }
    }


    /// <summary>
    /// Variant without a price: it hides the purchase button object and only sets the name, clip
    /// and audio source, so Play still works.
    /// </summary>
    public void SetPremiumHorn(string name, AudioClip clip, AudioSource source, List<string> hornListHave, GameObject slot)
    {
        hornName.text = name;
        gameObjectButtonGate.SetActive(false);
        hornClip = clip;
        audioSource = source;

    }

    private void MakePaidSold(GameObject goSold, Button slot)
    {
        if (goSold != null)
        {
            goSold.SetActive(true);
        }

        if (slot != null)
        {
            slot.enabled = false;
        }



        // Besides marking the slot sold, clears the temporary purchase state on IAPManager and
        // ShopWindow and detaches itself from ShopWindow.OnBuyEvent.
        IAPManager.tempPurchasedSkin = string.Empty;
        IAPManager.tempSold = null;
        IAPManager.tempButton = null;
        ShopWindow.tempSold = null;
        ShopWindow.tempButton = null;
        ShopWindow.OnBuyEvent -= MakePaidSold;
    }


    public static Dictionary<string, string> GetPrice()
    {
        List<Product> productCatalog = IAPManager.iap.GetAllProducts();
        int countHorn = 0;
        string hornId = "horn_money_";
        Dictionary<string,string> prices = new Dictionary<string, string>();

        // Product ids are matched only in ascending order as they appear in the catalog. For the
        // list [horn_money_0, other, horn_money_1] the result is money_0 and money_1. If
        // horn_money_1 came before horn_money_0, it would not be found.
        for (int i = 0; i < productCatalog.Count; i++)
        {
            if(productCatalog[i].definition.id == hornId+countHorn)
            {
                prices.Add("money_" + countHorn++, productCatalog[i].metadata.localizedPriceString);
            }
        }
        Logger.Log("Ilość cen: " + prices.Count);
        return prices;
    }
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Carousel for premium avatar skins. The skin list and both indices are static, so they are
    /// shared by every DotPanel and survive reloading the panel.
    /// </summary>
    public class DotPanel : MonoBehaviour
    {
        
        [SerializeField]
        private List<Text> dotPanel;                        //Название текста панели
        [SerializeField]
        private List<Button> listButtonUse;                 //Кнопка Использовать
        [SerializeField]
        private List<Button> listButtonBuyIt;               //Кнопка Купить её
        [SerializeField]
        private List<string> namePremiumItem;
        [SerializeField]
        private Image avatar;                               // Изображение аватара
        [SerializeField]
        private Image skinimage;
        [SerializeField]
        private CustomDotGUI customDotGui;
        [SerializeField]
        private Navigation navigation;

        [SerializeField]
        public enum ItemCustom
             {
              Avatar
             };
        /// <summary>
        /// Per category: couter is the last valid index (Count - 1) and curentConter is the index
        /// currently shown.
        /// </summary>
        public static Dictionary<ItemCustom, List<SkinPremiumCustom>> dorListSprite = new Dictionary<ItemCustom, List<SkinPremiumCustom>>();
        private static Dictionary<ItemCustom, int> couter = new Dictionary<ItemCustom, int>();
        private static Dictionary<ItemCustom, int> curentConter = new Dictionary<ItemCustom, int>();

        private AvatarPanel avatarPanel;
        private UserInfo userInfo;


        // Use this for initialization
        void Awake()
        {
        EntryPoint entryPoint = FindObjectOfType<EntryPoint>();
        if (entryPoint != null)
            {
                avatarPanel = entryPoint.avatarPanel;
                userInfo = entryPoint.userInfo;
            }
        }
        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// The skin list is built only on the first call, and later calls reuse it. Both branches
        /// then move curentConter to the profile's current skin. If the skin is empty or not found,
        /// the index stays at 0.
        /// </summary>
        public void Init()
        {
            //AvatarInit
            if (!DotPanel.dorListSprite.ContainsKey(ItemCustom.Avatar))
            {
            DownloadAllSkins();
            List<SkinPremiumCustom> customs = DotPanel.dorListSprite[ItemCustom.Avatar];
            // With an empty skin list this stores -1, and NextCLick and BackClick do nothing.
            DotPanel.couter.Add(ItemCustom.Avatar, customs.Count - 1);
            DotPanel.curentConter.Add(ItemCustom.Avatar, 0);
            for (int k = 0; k <= DotPanel.couter[DotPanel.ItemCustom.Avatar]; k++)
            {
                if (ProfilesManager.skin == "") break;
                if (ProfilesManager.skin == DotPanel.dorListSprite[ItemCustom.Avatar][k].name)
                {
                    avatar.sprite = DotPanel.dorListSprite[ItemCustom.Avatar][k].sprite;
                    dotPanel[0].text = DotPanel.dorListSprite[ItemCustom.Avatar][k].name;
                    break;
                }
                DotPanel.curentConter[DotPanel.ItemCustom.Avatar]++;
            }
        }

            if (DotPanel.dorListSprite.ContainsKey(ItemCustom.Avatar))
            {
                DotPanel.curentConter[DotPanel.ItemCustom.Avatar] = 0;
                for (int k = 0; k <= DotPanel.couter[DotPanel.ItemCustom.Avatar]; k++)
                {
                    if (ProfilesManager.skin == "") break;
                    if (ProfilesManager.skin == DotPanel.dorListSprite[ItemCustom.Avatar][k].name)
                    {
                        avatar.sprite = DotPanel.dorListSprite[ItemCustom.Avatar][k].sprite;
                        dotPanel[0].text = DotPanel.dorListSprite[ItemCustom.Avatar][k].name;
                        break;
                    }
                    DotPanel.curentConter[DotPanel.ItemCustom.Avatar]++;
                }
                if (DotPanel.curentConter[DotPanel.ItemCustom.Avatar] > DotPanel.couter[DotPanel.ItemCustom.Avatar])
                    DotPanel.curentConter[DotPanel.ItemCustom.Avatar] = 0;
            }

        }

        /// <summary>
        /// Steps forward and wraps from the last skin to the first, e.g. with 3 skins: 0→1→2→0. The
        /// Use button appears only when the shown skin is owned, and Buy only when it is not.
        /// </summary>
        public void NextCLick(int item)
        {
            ItemCustom itemCustom1 = (ItemCustom)item;
            if (couter[itemCustom1] < 0) return;
            if (curentConter[itemCustom1] == 0 && couter[itemCustom1] > 0)
            {
                curentConter[itemCustom1]++;
            }
            else if (curentConter[itemCustom1] == couter[itemCustom1])
            {
                curentConter[itemCustom1] = 0;
            }
            else if (curentConter[itemCustom1] < couter[itemCustom1])
            {
                curentConter[itemCustom1]++;
            }

            dotPanel[(int) itemCustom1].text = dorListSprite[itemCustom1][curentConter[itemCustom1]].name;
            if ((int) itemCustom1 == 0) avatar.sprite = dorListSprite[itemCustom1][curentConter[itemCustom1]].sprite;

            // The purchase id is the category's prefix from namePremiumItem joined to the skin
            // name. The list must be indexed by the enum value.
            listButtonUse[(int) itemCustom1].gameObject.SetActive(
                ProfilesManager.items.IsPurchased(namePremiumItem[(int)itemCustom1] + dorListSprite[itemCustom1][curentConter[itemCustom1]].name));
            listButtonBuyIt[(int) itemCustom1].gameObject.SetActive(!ProfilesManager.items.IsPurchased(
                    namePremiumItem[(int)itemCustom1] + dorListSprite[itemCustom1][curentConter[itemCustom1]].name));
               
        }

    /// <summary>
    /// Steps back and wraps from the first skin to the last, e.g. 0→2 with 3 skins.
    /// </summary>
    public void BackClick(int item)
        {
        ItemCustom itemCustom1 = (ItemCustom) item;
        if (couter[itemCustom1] < 0) return;
        if (curentConter[itemCustom1] == 0)
        {
            curentConter[itemCustom1] = couter[itemCustom1];
        }
        else if (curentConter[itemCustom1] <= couter[itemCustom1])
        {
            curentConter[itemCustom1]--;
        }
        
        dotPanel[(int) itemCustom1].text = dorListSprite[itemCustom1][curentConter[itemCustom1]].name;
        if ((int) itemCustom1 == 0) avatar.sprite = dorListSprite[itemCustom1][curentConter[itemCustom1]].sprite;

        listButtonUse[(int) itemCustom1].gameObject.SetActive(
                 ProfilesManager.items.IsPurchased(namePremiumItem[(int)itemCustom1] + dorListSprite[itemCustom1][curentConter[itemCustom1]].name));
        listButtonBuyIt[(int) itemCustom1].gameObject.SetActive(!ProfilesManager.items.IsPurchased(
                    namePremiumItem[(int)itemCustom1] + dorListSprite[itemCustom1][curentConter[itemCustom1]].name));
        }

        public void UsesClick(int item)
        {
            ItemCustom itemCustom = (ItemCustom) item;
            switch (itemCustom)
            {
                case ItemCustom.Avatar:
                    // The label text is used as the skin name, so it must hold the exact name from
                    // dorListSprite.
                    ProfilesManager.skin = dotPanel[(int) itemCustom].text;
                    SkinManager.GetPremiumSkin(dotPanel[(int)itemCustom].text, null, avatarPanel, userInfo);
                    ProfilesManager.SaveProfileInDevice();
                    break;
            }

      
        }

        public void BuyItClick(int item)
        {
            ItemCustom itemCustom = (ItemCustom) item;
        switch (itemCustom)
            {
                case ItemCustom.Avatar:
                // Closes the custom GUI and preselects the Skins tab before opening the shop.
                customDotGui.CloseButtonClick();
                navigation.GoToTabAfterEnable("Skins");
                navigation.GoToShop();
                break;
            }
        }

        /// <summary>
        /// CustomDotGUI.Split must return at least as many names as there are items, because both
        /// lists are read by the same index. Calling this a second time throws, since the key is
        /// already present.
        /// </summary>
        public void DownloadAllSkins()
        {
            List<Item> items = ProfilesManager.items.GetShopItemsByType("skin_premium");
            int count = items.Count;
            List<string> parns = CustomDotGUI.Split(items);

            List<SkinPremiumCustom> listSkinPremium = new List<SkinPremiumCustom>();
            for (int i = 0; i < count; i++)
            {
                Sprite sprite = SkinManager.GetPremiumSkinFromCache(parns[i]);
                SkinPremiumCustom skinPremiumCustom = new SkinPremiumCustom(parns[i], items[(i)].type, sprite);
                listSkinPremium.Add(skinPremiumCustom);
            }


            dorListSprite.Add(ItemCustom.Avatar, listSkinPremium);
        }
    }

/*
 * Lets the player browse premium avatar skins and then use one or go to the shop to buy it. The
 * skin list, the last index and the current index are static dictionaries keyed by ItemCustom, so
 * they are shared by every panel and kept between panel instances. Init builds the list once
 * through DownloadAllSkins and then points the current index at the profile's skin. NextCLick and
 * BackClick step through the list with wraparound, update the label and avatar, and show either
 * the Use or the Buy button depending on whether the skin is purchased. Each serialized list is
 * indexed by the enum's integer value, so element 0 belongs to Avatar.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
        /// Per category: lastIndex is the last valid index (Count - 1) and currentIndex is the index
        /// currently shown.
        /// </summary>
        public static Dictionary<ItemCustom, List<SkinPremiumCustom>> skinLists = new Dictionary<ItemCustom, List<SkinPremiumCustom>>();
        /// <summary>
        /// Filled together with skinLists in Init, so checking skinLists for the key also guards
        /// these Add calls.
        /// </summary>
        private static Dictionary<ItemCustom, int> lastIndex = new Dictionary<ItemCustom, int>();
        private static Dictionary<ItemCustom, int> currentIndex = new Dictionary<ItemCustom, int>();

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
        /// then move currentIndex to the profile's current skin. If the skin is empty or not found,
        /// the index stays at 0.
        /// </summary>
        public void Init()
        {
            //AvatarInit
            if (!DotPanel.skinLists.ContainsKey(ItemCustom.Avatar))
            {
            // Runs only when no Avatar list exists yet. Calling Dictionary.Add again with the same
            // key would throw.
            DownloadAllSkins();
            List<SkinPremiumCustom> customs = DotPanel.skinLists[ItemCustom.Avatar];
            // With an empty skin list this stores -1, and NextCLick and BackClick do nothing.
            DotPanel.lastIndex.Add(ItemCustom.Avatar, customs.Count - 1);
            DotPanel.currentIndex.Add(ItemCustom.Avatar, 0);
            // Counts the index up to the entry whose name equals the profile skin. Example: with
            // skins [a, b, c] and profile skin "b", k=0 does not match and the index becomes 1,
            // then k=1 matches, so the index stays 1.
            for (int k = 0; k <= DotPanel.lastIndex[DotPanel.ItemCustom.Avatar]; k++)
            {
                if (ProfilesManager.skin == "") break;
                if (ProfilesManager.skin == DotPanel.skinLists[ItemCustom.Avatar][k].name)
                {
                    avatar.sprite = DotPanel.skinLists[ItemCustom.Avatar][k].sprite;
                    dotPanel[0].text = DotPanel.skinLists[ItemCustom.Avatar][k].name;
                    break;
                }
                DotPanel.currentIndex[DotPanel.ItemCustom.Avatar]++;
            }
        }

            // This block also runs on the first call, because the list now exists. It repeats the
            // search and is the pass that wraps an unmatched index back to 0.
            if (DotPanel.skinLists.ContainsKey(ItemCustom.Avatar))
            {
                DotPanel.currentIndex[DotPanel.ItemCustom.Avatar] = 0;
                for (int k = 0; k <= DotPanel.lastIndex[DotPanel.ItemCustom.Avatar]; k++)
                {
                    if (ProfilesManager.skin == "") break;
                    if (ProfilesManager.skin == DotPanel.skinLists[ItemCustom.Avatar][k].name)
                    {
                        avatar.sprite = DotPanel.skinLists[ItemCustom.Avatar][k].sprite;
                        dotPanel[0].text = DotPanel.skinLists[ItemCustom.Avatar][k].name;
                        break;
                    }
                    DotPanel.currentIndex[DotPanel.ItemCustom.Avatar]++;
                }
                // For a skin that is not found, the loop leaves the index at Count. Example: with
                // 3 skins and profile skin "z" the index reaches 3, which is more than lastIndex
                // 2, so it is reset to 0.
                if (DotPanel.currentIndex[DotPanel.ItemCustom.Avatar] > DotPanel.lastIndex[DotPanel.ItemCustom.Avatar])
                    DotPanel.currentIndex[DotPanel.ItemCustom.Avatar] = 0;
            }

        }

        public void NextCLick(int item)
        {
            // The integer argument is cast to ItemCustom. It also picks the label, the buttons and
            // the name prefix at that position in the serialized lists.
            ItemCustom itemCustom = (ItemCustom)item;
            if (lastIndex[itemCustom] < 0) return;
            // Steps forward with wraparound. With lastIndex 2 the index goes 0→1→2→0. With a
            // single skin (lastIndex 0) the index stays 0.
            if (currentIndex[itemCustom] == 0 && lastIndex[itemCustom] > 0)
            {
                currentIndex[itemCustom]++;
            }
            else if (currentIndex[itemCustom] == lastIndex[itemCustom])
            {
                currentIndex[itemCustom] = 0;
            }
            else if (currentIndex[itemCustom] < lastIndex[itemCustom])
            {
                currentIndex[itemCustom]++;
            }

            dotPanel[(int) itemCustom].text = skinLists[itemCustom][currentIndex[itemCustom]].name;
            if (itemCustom == ItemCustom.Avatar) avatar.sprite = skinLists[itemCustom][currentIndex[itemCustom]].sprite;

            // The purchase key is the category prefix from namePremiumItem followed by the skin
            // name. Use and Buy are always set to opposite states.
            listButtonUse[(int) itemCustom].gameObject.SetActive(
                ProfilesManager.items.IsPurchased(namePremiumItem[(int)itemCustom] + skinLists[itemCustom][currentIndex[itemCustom]].name));
            listButtonBuyIt[(int) itemCustom].gameObject.SetActive(!ProfilesManager.items.IsPurchased(
                    namePremiumItem[(int)itemCustom] + skinLists[itemCustom][currentIndex[itemCustom]].name));
               
        }

    public void BackClick(int item)
        {
        ItemCustom itemCustom = (ItemCustom) item;
        if (lastIndex[itemCustom] < 0) return;
        // Steps backward with wraparound. With lastIndex 2 the index goes 0→2→1→0.
        if (currentIndex[itemCustom] == 0)
        {
            currentIndex[itemCustom] = lastIndex[itemCustom];
        }
        else if (currentIndex[itemCustom] <= lastIndex[itemCustom])
        {
            currentIndex[itemCustom]--;
        }
        
        dotPanel[(int) itemCustom].text = skinLists[itemCustom][currentIndex[itemCustom]].name;
        if (itemCustom == ItemCustom.Avatar) avatar.sprite = skinLists[itemCustom][currentIndex[itemCustom]].sprite;

        listButtonUse[(int) itemCustom].gameObject.SetActive(
                 ProfilesManager.items.IsPurchased(namePremiumItem[(int)itemCustom] + skinLists[itemCustom][currentIndex[itemCustom]].name));
        listButtonBuyIt[(int) itemCustom].gameObject.SetActive(!ProfilesManager.items.IsPurchased(
                    namePremiumItem[(int)itemCustom] + skinLists[itemCustom][currentIndex[itemCustom]].name));
        }

        public void UsesClick(int item)
        {
            ItemCustom itemCustom = (ItemCustom) item;
            switch (itemCustom)
            {
                case ItemCustom.Avatar:
                    // The label text is used as the skin name, so it must hold the exact name from
                    // skinLists.
                    ProfilesManager.skin = dotPanel[(int) itemCustom].text;
                    // The profile is updated first and saved to the device only after the skin has
                    // been applied to the avatar panel and user info.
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
                // Closes the customisation GUI, then hands the premium-skins tab to the navigation
                // before calling GoToShop.
                customDotGui.CloseButtonClick();
                navigation.GoToTabAfterEnable(ShopTab.PREMIUM_SKINS_TAB);
                navigation.GoToShop();
                break;
            }
        }

        public void DownloadAllSkins()
        {
            // Pairs each premium-skin shop item with the name at the same position in the list
            // from CustomDotGUI.Split. That list therefore needs at least as many entries as there
            // are items. Sprites come from SkinManager's cache.
            List<Item> items = ProfilesManager.items.GetShopItemsByType(ItemManager.TYPE_PREMIUM_SKIN);
            int count = items.Count;
            List<string> skinNames = CustomDotGUI.Split(items);

            List<SkinPremiumCustom> listSkinPremium = new List<SkinPremiumCustom>();
            for (int i = 0; i < count; i++)
            {
                Sprite sprite = SkinManager.GetPremiumSkinFromCache(skinNames[i]);
                SkinPremiumCustom skinPremiumCustom = new SkinPremiumCustom(skinNames[i], items[i].type, sprite);
                listSkinPremium.Add(skinPremiumCustom);
            }


            skinLists.Add(ItemCustom.Avatar, listSkinPremium);
        }
    }

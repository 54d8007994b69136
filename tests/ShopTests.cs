/*
 * Runs the real client from a fresh start and checks the shop tabs, coin and store purchases, ad
 * rewards, the rate and promotion popups, and scheduled notifications. A new guest starts with 500
 * coins, and each price or reward is read off the change in that balance. Tests that mark store
 * products as paid clear that set in finally, because it is shared across tests. Ad zones are made
 * ready explicitly before any flow that needs an ad.
 */
using System;
using System.Linq;
using Area730.Notifications;
using Servers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shop, store purchases, ads, popups and notifications, from the start against the stand-ins.
/// </summary>
public class ShopTests
{
    static bool Shows(string text) { return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text.Contains(text)); }

    static ShopTab Tab(string name) { return Client.Find<ShopWindow>().GetShopTabByName(name); }

    [Fact]
    public void TheShopOpensWithItsTabsAndSwitchesAndOpensOnANamedTab()
    {
        Client.Start();
        Client.Do("MoneyBar.GoToShop");

        // Client.Until keeps polling, because the window and its first tab load asynchronously.
        Assert.True(Client.Until(() => Client.Find<ShopWindow>() != null && Shows("coins_pack_01")));
        Assert.Equal(new[] { "Premium", "Bonuses", "Skins", "Stuff", "Bip", "My Stuff" },
            Resources.FindObjectsOfTypeAll<ShopTab>().Select(t => t.GetTabName()).ToArray());
        Client.Do("Navigation.GoToTabInShop Bonuses");
        // Switching tabs must hide the Premium items as well as showing the Bonuses items.
        Assert.True(Client.Until(() => Shows("Bonus 2xfood") && !Shows("coins_pack_01")));
    }

    [Fact]
    public void ABonusIsBoughtWithCoinsAndTooFewCoinsAreRefused()
    {
        Client.Start();
        Client.Do("Navigation.GoToShop");
        Client.Do("Navigation.GoToTabInShop Bonuses");
        Client.Until(() => Shows("Bonus 2xmass"));

        Client.Do("press Bonus 2xmass");
        // 2xmass costs 150 coins, since 500 - 150 = 350.
        Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 350 && ProfilesManager.items.IsPurchased("2xmass")));
        Assert.True(Client.Until(() => Client.Find<BuyResponseWindow>() != null && Shows("Bought")));

        Client.Do("press radar");
        // The radar costs 300, which leaves 50. That is too few for 2xexp, so the balance must
        // stay at 50.
        Client.Until(() => ProfilesManager.items.GetCoins() == 50);
        Client.Do("press Bonus 2xexp");
        Assert.True(Client.Until(() => Shows("Not enough coins")));
        Assert.Equal(50, ProfilesManager.items.GetCoins());
    }

    [Fact]
    public void ARandomPremiumSkinIsDrawn()
    {
        Client.Start();
        Client.Account().Coins = 600;
        Client.Do("Navigation.GoToShop");
        Client.Do("Navigation.GoToTabInShop Skins");
        Client.Until(() => Shows("Draw premium skin"));

        Client.Do("press Draw premium skin");

        Assert.True(Client.Until(() => ProfilesManager.items.GetPlayerItems().Any(i => i.id == "skin_tiger" || i.id == "skin_comet")));
        // The draw costs 500 coins (600 - 500 = 100), and its result is one of two skins.
        Assert.Equal(100, ProfilesManager.items.GetCoins());
    }

    [Fact]
    public void MyStuffCountsBonusesDownAndUsesAndCancelsASkin()
    {
        Client.Start();
        // This bonus expires 100 seconds from now, so its remaining time should visibly count
        // down.
        Client.Account().Items["2xfood"] = DateTime.UtcNow.AddSeconds(100);
        Client.Account().Items["skin_tiger"] = DateTime.MaxValue;
        Client.LogInAgain();
        Client.Until(() => ProfilesManager.items.IsPurchased("skin_tiger"));
        Client.Do("Navigation.GoToShop");
        Client.Do("Navigation.GoToTabInShop My Stuff");
        Assert.True(Client.Until(() => Shows("tiger") && Shows("Get more skins")));
        float left = ProfilesManager.items.GetPlayerItem("2xfood").timeToEnd;
        Client.Wait(2.5f);
        // After 2.5 seconds of waiting, more than 1.5 seconds must have left the timer.
        Assert.True(ProfilesManager.items.GetPlayerItem("2xfood").timeToEnd < left - 1.5f);

        Client.Do("press tiger");
        Assert.True(Client.Until(() => ProfilesManager.skin == "tiger"));
        // Pressing a skin that is already in use cancels it and leaves the skin empty.
        Client.Do("press tiger");
        Assert.True(Client.Until(() => ProfilesManager.skin == ""));
    }

    [Fact]
    public void AHornIsBoughtChosenAndSentInTheHandshake()
    {
        Client.Start();
        Client.Do("Navigation.GoToShop");
        Client.Do("Navigation.GoToTabInShop Bip");
        Client.Until(() => Shows("siren"));

        Client.Do("PremiumHorn.Buy");
        Assert.True(Client.Until(() => ProfilesManager.items.IsPurchased("horn_siren_coins")));
        // The horn is chosen by setting it directly, and the handshake for the following game
        // carries it to the server.
        GameManager.GM.playerSettings.horn = "siren";
        Client.Play("StartFFAMode");

        Assert.True(Client.Until(() => Client.Servers.Master.Rooms.SelectMany(r => r.Game.Players).Any(p => p.Secret == ProfilesManager.cid && p.Horn == "siren")));
    }

    [Fact]
    public void AStorePurchaseFailsUnpaidAndWhenPaidAddsTheCoins()
    {
        Client.Start();
        Client.Do("Navigation.GoToShop");
        Client.Until(() => Shows("coins_pack_02"));

        Client.Do("press coins_pack_02");
        Client.Wait(0.5f);
        // An unpaid store purchase must not change the 500-coin balance.
        Assert.Equal(500, ProfilesManager.items.GetCoins());

        UnityPurchasing.PaidProducts.Add("coins_pack_02");
        try
        {
            Client.Do("press coins_pack_02");
            // Pack 02 adds 300 coins: 500 + 300 = 800.
            Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 800));
        }
        finally
        {
            UnityPurchasing.PaidProducts.Clear();
        }
    }

    [Fact]
    public void RemovingAdsIsBoughtAndRestored()
    {
        Client.Start();
        UnityPurchasing.PaidProducts.Add("remove_ads");
        try
        {
            Client.Do("Navigation.GoToShop");
            Client.Until(() => Shows("remove_ads"));
            Client.Do("press remove_ads");
            Assert.True(Client.Until(() => IAPManager.iap.RemoveAds));

            // A fresh start does not remember that ads were removed. Only a restore of
            // transactions brings the flag back.
            Client.Start();
            Assert.False(IAPManager.iap.RemoveAds);
            Client.Do("MoreSettingsPanel.RestoreTransaction");
            Assert.True(Client.Until(() => IAPManager.iap.RemoveAds));
        }
        finally
        {
            UnityPurchasing.PaidProducts.Clear();
        }
    }

    [Fact]
    public void TheRewardAdSlotSaysWhenNoAdIsReadyAndAWatchedAdEarnsCoins()
    {
        Client.Start();
        Client.Do("Navigation.GoToShop");
        Client.Until(() => Shows("Watch the ad"));

        Client.Do("RewardAdItem.OnWatchAdClicked");
        Assert.True(Client.Until(() => Shows("We don't have for you any ad at this moment!")));

        AdColony.MakeAdReady(AdsManager.REWARDED_ZONE);
        Client.Do("RewardAdItem.OnWatchAdClicked");
        // A watched ad adds 20 coins to the starting 500.
        Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 520));
    }

    [Fact]
    public void APremiumRespawnIsPaidWithAnAd()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 400f))
        {
            // The raw player chases the local cell until the game-over summary appears.
            Assert.True(Client.Chased(bob, Client.SummaryShown));
        }
        AdColony.MakeAdReady(AdsManager.SPECIAL_REWARDED_ZONE);
        Client.Do("press ButtonContinue");

        Client.Do("press respawnButtonWithAd");

        Assert.True(Client.Until(() => GameManager.GM.IsLocalPlayerReady()));
        // A respawn paid with an ad must start at least at the premium minimum mass.
        Assert.True(GameManager.GM.LocalPlayer.GetMass() >= Config.dotPremiumMinMass, "mass " + GameManager.GM.LocalPlayer.GetMass());
    }

    [Fact]
    public void TheRatePopupRewardsRatingAndRemembersRemindAndNever()
    {
        Client.Start();
        Client.Do("EntryPoint.ShowMobileNativeRateUs");
        Assert.True(Client.Find<RateUsPopup>() != null);
        Client.Do("RateUsPopup.Remind");
        // Remind stores a time but does not mark the rating as done.
        Assert.False(string.IsNullOrEmpty(GameManager.GM.playerSettings.remindRateTime));
        Assert.False(GameManager.GM.playerSettings.rateDone);

        Client.Do("EntryPoint.ShowMobileNativeRateUs");
        Client.Do("RateUsPopup.Rate");
        Assert.True(GameManager.GM.playerSettings.rateDone);
        Assert.Contains("http://store.example/game", Application.OpenedUrls);
        // Rating opens the store page and adds 50 coins.
        Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 550));
    }

    [Fact]
    public void LosingFocusSchedulesTheNotificationAndItsRewardComesAfterADay()
    {
        Client.Start();
        Client.Do("focus false");
        // Losing focus schedules notification 1 with a delay of 86,400,000 ms, which is 24 hours.
        // Regaining focus cancels it.
        Assert.Equal(86400000, AndroidNotifications.Scheduled[1].DelayMs);
        Client.Do("focus true");
        Assert.False(AndroidNotifications.Scheduled.ContainsKey(1));

        // A reward time 25 hours in the past is more than a day old, so the next start grants the
        // reward and clears the reward flag.
        PlayerPrefs.SetString("notification_reward_time", DateTime.UtcNow.AddHours(-25).ToString());
        PlayerPrefs.Save();
        Client.Start(true, true);
        Assert.True(Client.Until(() => GameManager.GM.goToRating && !NotificationManager.instance.reward));
        Assert.True(Pushwoosh.Instance.Registered);
    }

    [Fact]
    public void AnInterstitialFollowsAGameOverAfterTenMinutesOfPlay()
    {
        Client.Start();
        Client.Play("StartFFAMode");
        AdColony.MakeAdReady(AdsManager.INTERSTITIAL_ZONE);
        // The game began ten minutes ago.
        GameManager.GM.timeInGame = Time.time - 600f;

        using (RawPlayer bob = new RawPlayer(GameManager.GM.CurrentRoom.IP, "Bob", 400f))
            Assert.True(Client.Chased(bob, Client.SummaryShown));

        // The ready interstitial has been used up, which shows that it was shown after the game
        // over.
        Assert.False(AdColony.IsVideoAvailable(AdsManager.INTERSTITIAL_ZONE));
    }

    [Fact]
    public void ThePromotionTheRatingQuestionAndTheBothDevicesRewardAnswer()
    {
        // Shown before the store has loaded its products.
        Client.Start(false);
        Client.Do("PromotionPopup.ShowThisPopup");
        Assert.True(Client.Find<PromotionPopup>() != null);
        Client.Do("key Escape");
        Client.Wait(0.1f);
        Assert.Null(Client.Find<PromotionPopup>());

        // The counter is set one below the maximum, so the next start reaches it and asks the
        // rating question.
        PlayerPrefs.SetInt("RATE_COUNTER", GameManager.MAX_RATE_COUNTER - 1);
        PlayerPrefs.Save();
        Client.Account().OnWeb = true;
        Client.Start(true, true);
        Assert.True(Client.Until(() => Client.Find<RateQuestionPopup>() != null));
        Client.Do("RateQuestionPopup.NoButton");
        Client.Do("RateQuestionDescription.SetOpinion more modes");
        Client.Do("RateQuestionDescription.SendButton");
        Assert.Contains(Analytics.gua.Hits, h => h.Contains("OpinionPost: more modes"));

        Client.Do("Navigation.GoToShop");
        Client.Until(() => Shows("Get reward"));
        Client.Do("press Get reward");
        // With OnWeb set on the account, the shop offers a reward that adds 100 coins to the
        // starting 500.
        Assert.True(Client.Until(() => ProfilesManager.items.GetCoins() == 600));
    }
}

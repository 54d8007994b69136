using System;
using UnityEngine;

/// <summary>
/// Video ads from AdColony and Vungle: an interstitial after a game, a rewarded ad that earns
/// coins once the master server hears of it, and a special rewarded ad for a premium respawn.
/// </summary>
public class AdsManager
{
    private const string APP_ID = "YOUR_ADCOLONY_APP_ID";
    public const string INTERSTITIAL_ZONE = "interstitial";
    public const string REWARDED_ZONE = "rewarded";
    public const string SPECIAL_REWARDED_ZONE = "special_rewarded";

    private VungleAds vungle;
    private Action<bool> onAdColonyFinished;

    public void Init()
    {
        vungle = new VungleAds();
        vungle.Init();

        AdColony.Configure(Config.GetRuntimePlatform(), APP_ID, INTERSTITIAL_ZONE, REWARDED_ZONE, SPECIAL_REWARDED_ZONE);
        AdColony.OnVideoFinished = OnAdColonyVideoFinished;
    }

    public bool IsAdColonyAdReady(bool rewarded)
    {
        return AdColony.IsVideoAvailable(rewarded ? REWARDED_ZONE : INTERSTITIAL_ZONE);
    }

    public bool IsAnyReadyAd(bool rewarded)
    {
        return IsAdColonyAdReady(rewarded) || vungle.IsReady();
    }

    public bool IsAnySpecialReadyAd(bool rewarded)
    {
        return AdColony.IsVideoAvailable(rewarded ? SPECIAL_REWARDED_ZONE : INTERSTITIAL_ZONE);
    }

    public void ShowAd()
    {
        if (IsAdColonyAdReady(false))
        {
            ShowAdColony(INTERSTITIAL_ZONE, null);
        }
        else if (vungle.IsReady())
        {
            vungle.ShowAd();
        }
    }

    /// <summary>
    /// An ad watched to the end is reported to the master server, which adds the coins.
    /// </summary>
    public void ShowRewardedAd()
    {
        if (IsAdColonyAdReady(true))
        {
            ShowAdColony(REWARDED_ZONE, shown => {
                if (shown)
                {
                    VerifyRewardedAd();
                }
            });
        }
        else if (vungle.IsReady())
        {
            vungle.ShowRewardedAd();
        }
    }

    /// <summary>
    /// The callback hears whether the ad was watched (a premium respawn) and that no coins were
    /// paid.
    /// </summary>
    public void ShowSpecialRewardedAd(Action<bool, bool> onFinished)
    {
        ShowAdColony(SPECIAL_REWARDED_ZONE, shown => onFinished(shown, false));
    }

    public void VerifyRewardedAd()
    {
        MasterServerCommand command = MasterServerCommand.SpecialEvent(MasterServerCommand.SpecialEventType.REWARDED_AD);
        GameManager.GM.clientToMasterServer.SendCommand(command);
    }

    private void ShowAdColony(string zone, Action<bool> onFinished)
    {
        onAdColonyFinished = onFinished;
        AdColony.ShowVideoAd(zone);
    }

    private void OnAdColonyVideoFinished(bool adShown)
    {
        Action<bool> callback = onAdColonyFinished;
        onAdColonyFinished = null;
        if (callback != null)
        {
            callback(adShown);
        }
        EventBack.OnQuitAfterAd();
    }
}

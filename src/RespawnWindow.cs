/*
 * Runs the respawn choice: a rewarded ad or coins give a premium respawn, and the default respawn
 * is free. Show fills the labels, enables only the buttons the player can use and wires their
 * clicks. Every path ends in RespawnOnContinue, which hides the window and records the choice on
 * GameManager. It then computes the premium start mass from the current mode's tracker and resets
 * that tracker. Finally it unfreezes the local player, runs the caller's callback once and sends
 * the respawn through the MultiplayerController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RespawnWindow : MonoBehaviour
{
    /// <summary>
    /// Share of the best mass from the previous life that a premium respawn starts with, before the
    /// mass is clamped to the mode's limits.
    /// </summary>
    public const float RESPAWN_MASS_FACTOR = 0.4f;

    [SerializeField]
    private Text premiumRespawnText = null;
    [SerializeField]
    private Text defaultRespawnText = null;
    [SerializeField]
    private Button respawnButtonWithAd = null;
    [SerializeField]
    private Button respawnButtonWithCoins = null;
    [SerializeField]
    private Text buttonRespawnCoinsText = null;
    [SerializeField]
    private Button defaultRespawnButton = null;

    /// <summary>
    /// Set by Show and cleared right after it runs in RespawnOnContinue, so it fires at most once
    /// per Show.
    /// </summary>
    private Action onHideWindowCallback;

    void Start()
    {

    }

    public void Show(float respawnMass, Action onHideWindow)
    {
        // Back acts as the default respawn, the one option that needs no ad or coins.
        EventBack.BackBehaviour = delegate () { DefaultRespawn(); };

        onHideWindowCallback = onHideWindow;

        // The label clamps the caller's respawnMass into [dotPremiumMinMass, maxRespawnMass]. If
        // those were 100 and 1000, 50 would show 100, 400 would show 400 and 3000 would show 1000.
        // The mass actually granted is computed again in RespawnOnContinue from the mode's
        // tracker.
        float countMass;

        // prikaz bodova za premium respawn
        if (respawnMass <= Config.dotPremiumMinMass)
        {
            countMass = Config.dotPremiumMinMass;
        }
        else
        {
            countMass = respawnMass > Config.maxRespawnMass ? Config.maxRespawnMass : respawnMass;
        }
        premiumRespawnText.text = GameManager.GM.language.GetLockit("#respawn_at_mass", Mathf.RoundToInt(countMass).ToString());

        // prikaz bodova za default respawn
        defaultRespawnText.text = GameManager.GM.language.GetLockit("#respawn_at_mass", Mathf.RoundToInt(Config.dotMinMass).ToString());

        // premium respawn with video ad
        respawnButtonWithAd.interactable = GameManager.GM.ads.IsAnySpecialReadyAd(true);

        // Listeners are removed before adding so repeated Show calls do not stack click handlers.
        // When no ad is ready, the button is only made non-interactable.
        if (respawnButtonWithAd.interactable)
        {
            respawnButtonWithAd.onClick.RemoveAllListeners();
            respawnButtonWithAd.onClick.AddListener(RespawnWithAd);
        }

        // premium respawn for coins
        var respawnItem = ProfilesManager.items.GetShopSpecialItem(ItemManager.SPECIAL_EVENT_RESPAWN);

        if (respawnItem != null)
        {
            // The price is shown and compared as an absolute value, so the sign stored on the item
            // does not change the result.
            buttonRespawnCoinsText.text = GameManager.GM.language.GetLockit("#respawn") + Mathf.Abs(respawnItem.price);

            // The button is enabled only when the coins cover the price; a price of 50 with 49
            // coins leaves it disabled.
            respawnButtonWithCoins.interactable = ProfilesManager.items.GetCoins() >= Mathf.Abs(respawnItem.price);

            if (respawnButtonWithCoins.interactable)
            {
                respawnButtonWithCoins.onClick.RemoveAllListeners();
                respawnButtonWithCoins.onClick.AddListener(RespawnWithCoins);
            }
        }
        else
        {
            // Without a shop respawn item, the coin option still shows a label but cannot be
            // pressed.
            buttonRespawnCoinsText.text = GameManager.GM.language.GetLockit("#respawn0");

            respawnButtonWithCoins.interactable = false;
        }

        // default respawn
        defaultRespawnButton.onClick.RemoveAllListeners();
        // The default respawn listener is always rewired, whatever the state of the premium
        // options.
        defaultRespawnButton.onClick.AddListener(DefaultRespawn);

        // The window becomes visible only after every label and handler above is set.
        gameObject.SetActive(true);
    }

    private void RespawnWithAd()
    {
        // Each path reports its own code to PremiumRespawn: 1 for the ad, 0 for coins and 2 for
        // the default respawn.
        GUAInterface.PremiumRespawn(1);

        // Announces the ad start through GameManager's controller, or through one found in the
        // scene when GameManager holds none. With neither, no message is sent.
        if (GameManager.GM.MultiplayerController != null)
        {
            GameManager.GM.MultiplayerController.SendAdvertStart();
        }
        else
        {
            MultiplayerController multiplayerController = FindObjectOfType<MultiplayerController>();

            if (multiplayerController != null)
            {
                multiplayerController.SendAdvertStart();
            }
        }

        // RespawnOnContinue is the completion callback, so the respawn happens only when the ad
        // system invokes it, with the flags it passes.
        GameManager.GM.ads.ShowSpecialRewardedAd(RespawnOnContinue);
    }

    private void RespawnWithCoins()
    {
        GUAInterface.PremiumRespawn(0);

        // Marks the respawn as premium and paid with coins. No coins are deducted in this class;
        // the choice is only flagged on GameManager.
        RespawnOnContinue(true, true);
    }

    public void DefaultRespawn()
    {
        GUAInterface.PremiumRespawn(2);

        // Default respawn: no premium mass and no payment.
        RespawnOnContinue(false, false);
    }

    private void RespawnOnContinue(bool isPremium, bool useCoinsPayment)
    {
        // Clears the back action first so Back cannot start a second respawn while this one runs.
        EventBack.BackBehaviour = null;

        gameObject.SetActive(false);

        // The game-over state ends before the mode-specific state is prepared.
        GameManager.GM.gameOver = false;

        // These flags are stored on GameManager for other code to read when the player comes back.
        GameManager.GM.isPremiumRespawn = isPremium;
        GameManager.GM.useCoinsPayment = useCoinsPayment;

        // The music switches only when sounds are not muted.
        if (!GameManager.GM.playerSettings.muteSounds)
        {
            SoundManager.SM.StopMusicSmoothly();
            SoundManager.SM.PlayMusic(SoundManager.Music.TIPTOPE, 1f);
        }

        // Each room type reads the best mass from its own tracker in the scene: Score for FFA,
        // MINI_FFA and SLITHER, and a mode leaderboard otherwise. Premium mass is
        // RESPAWN_MASS_FACTOR times that best mass, raised to dotPremiumMinMass and capped. For
        // example, a best mass of 2000 gives 800, which is kept if it lies within both bounds.
        // Room types not listed leave premiumMass untouched, and a missing tracker skips both the
        // mass and the reset.
        if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.FFA || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_FFA)
        {
            Score score = FindObjectOfType<Score>();

            if (score != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * score.GetMaxScore();

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                // Resetting the best score makes the next premium respawn depend only on the life
                // that starts now.
                score.Reset();
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.TEAMS || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_TEAMS)
        {
            TeamLeaderboard teamLeaderboard = FindObjectOfType<TeamLeaderboard>();

            if (teamLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * teamLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                // Zeroed for the same reason, so the new life tracks its own maximum.
                teamLeaderboard.MaxPlayerMass = 0;
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER)
        {
            SoccerLeaderboard soccerLeaderboard = FindObjectOfType<SoccerLeaderboard>();

            if (soccerLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * soccerLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        // Soccer caps with its own limit instead of maxRespawnMass.
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMassInSoccerMode ? Config.maxRespawnMassInSoccerMode : newMass;
                    }
                }

                soccerLeaderboard.MaxPlayerMass = 0;
            }
        }
        // kada respawnuje player mora da resetuje max masu playera
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAINT)
        {
            DominationLeaderboard dominationLeaderboard = FindObjectOfType<DominationLeaderboard>();

            if (dominationLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * dominationLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        // Paint rooms cap with the domination mode limit.
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMassInDominationMode ? Config.maxRespawnMassInDominationMode : newMass;
                    }
                }

                dominationLeaderboard.MaxPlayerMass = 0;
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER)
        {
            Score score = FindObjectOfType<Score>();

            if (score != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * score.GetMaxScore();

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                score.Reset();
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
        {
            PayloadLeaderboard payloadLeaderboard = FindObjectOfType<PayloadLeaderboard>();

            if (payloadLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * payloadLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                payloadLeaderboard.MaxPlayerMass = 0;
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.DIEP)
        {
            DiepLeaderboard diepLeaderboard = FindObjectOfType<DiepLeaderboard>();

            if (diepLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * diepLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                diepLeaderboard.MaxPlayerMass = 0;
            }
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
        {
            CTFLeaderboard ctfLeaderboard = FindObjectOfType<CTFLeaderboard>();

            if (ctfLeaderboard != null)
            {
                if (isPremium)
                {
                    // s-novi masa = maxMasaIgraca * 0.4f;
                    float newMass = RESPAWN_MASS_FACTOR * ctfLeaderboard.MaxPlayerMass;

                    if (newMass <= Config.dotPremiumMinMass)
                    {
                        GameManager.GM.premiumMass = Config.dotPremiumMinMass;
                    }
                    else
                    {
                        GameManager.GM.premiumMass = newMass > Config.maxRespawnMass ? Config.maxRespawnMass : newMass;
                    }
                }

                ctfLeaderboard.MaxPlayerMass = 0;
            }
        }

        // The local player is unfrozen only when a MultiplayerController exists, either on
        // GameManager or found in the scene.
        if (GameManager.GM.MultiplayerController != null)
        {
            if (GameManager.GM.LocalPlayer != null)
            {
                GameManager.GM.LocalPlayer.StopMoving = false;
            }
        }
        else
        {
            MultiplayerController multiplayerController = FindObjectOfType<MultiplayerController>();

            if (multiplayerController != null)
            {
                if (GameManager.GM.LocalPlayer != null)
                {
                    GameManager.GM.LocalPlayer.StopMoving = false;
                }
            }
        }

        // The callback runs after the window state and the player are ready. It is then cleared so
        // a later respawn without a new Show does not call it again.
        if (onHideWindowCallback != null)
        {
            onHideWindowCallback();
            onHideWindowCallback = null;
        }

        // The respawn message goes only through GameManager's controller; unlike the ad message,
        // there is no scene search here.
        if (GameManager.GM.MultiplayerController != null)
        {
            GameManager.GM.MultiplayerController.SendPlayerRespawn();
        }
    }
}

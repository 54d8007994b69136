/*
 * Keeps one persistent audio manager across scenes and plays effects, looping effects and music
 * through pooled SoundPlayer children. Start creates five effect players, two looping players and
 * one music player from the same prefab; effects go to the first player not marked busy, while
 * looping sounds and music always use the first player of their pools. Scene loads schedule music
 * by delay: menu music for scene 0 and a random game track for scene 1, both skipped when the
 * player has muted sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour {
    public const int SOUND_PLAYERS_NUMBER = 5;
    public const int LOOPING_SOUND_PLAYERS_NUMBER = 2;
    public const int MUSIC_PLAYERS_NUMBER = 1;
    public const float VOLUME = 0.5f;

    public static SoundManager SM = null;

    [SerializeField]
    private GameObject soundPlayerPrefab;
    /// <summary>
    /// Indexed by the Sound enum's value, so the list order must match the enum; musicTracks is
    /// indexed the same way by Music.
    /// </summary>
    [SerializeField]
    private List<AudioClip> sounds;
    [SerializeField]
    private List<AudioClip> musicTracks;

    private List<SoundPlayer> soundPlayerList = new List<SoundPlayer>();
    private List<SoundPlayer> loopingSoundPlayerList = new List<SoundPlayer>();
    private List<SoundPlayer> musicPlayerList = new List<SoundPlayer>();

    public enum Music {
        MAGIC = 0,
        FUNKY = 1,
        PROWL = 2,
        TIPTOPE = 3,
        HARVEST = 4,
        AUREACAMINA = 5
    };

    public enum Sound {
        LEVEL_UP = 0,
        DOT_EATEN = 1,
        FOOD_EATEN = 2,
        EXPLOSION = 3,
        SHIELD = 4,
        FLAME = 5,
        BOOST = 6,
        CANON = 7,
        HORN = 8,
        TICKTOCK = 9,
        SELECT = 10,
        BACK = 11,
        TICK = 12,
        CASH = 13,
        SLURP = 14
    };

    void Awake() {
        if (SM == null) { //се true - первый загрузился, иначе загрузился следующий
            SM = this;
            DontDestroyOnLoad(gameObject); //не даем уничтожиться при выгрузке
        }
        else if (SM != this) //если instance существует и instance != this (проверка на всякий случай, ну)
            Destroy(gameObject); //наш second instance умирает не родившись
    }

    void OnLevelWasLoaded(int level) {
        if (level == 0) {
            // Invoke finds the method by name, so renaming PlayMenuMusic or PlayGameMusic breaks
            // these calls.
            Invoke("PlayMenuMusic", 0.7f);
        } else if (level == 1) {
            Invoke("PlayGameMusic", 2f);
        }
    }

    public void PlayMenuMusic() {
        if (!GameManager.GM.playerSettings.muteSounds) {
            SM.PlayMusic(Music.MAGIC);
        }
    }

    public void PlayGameMusic() {
        if (!GameManager.GM.playerSettings.muteSounds) {
            SM.PlayMusic(RandomGameMusic());
        }
    }

    void Start() {
        CreateSoundPlayers(SOUND_PLAYERS_NUMBER);
        CreateLoopingSoundPlayers(LOOPING_SOUND_PLAYERS_NUMBER);
        CreateMusicPlayers(MUSIC_PLAYERS_NUMBER);
    }

    public void PlayHorn(Sound sound, int playerId) {
        AudioClip clip;
        for (int i = 0; i < soundPlayerList.Count; i++) {
            SoundPlayer player = soundPlayerList[i];

            // Only the first free player is used; if all five are busy the sound is dropped.
            if (!player.isBusy) {
                if (sound == Sound.HORN) {
                    // ReSharper disable once PossibleNullReferenceException
                    if (CustomDotGUI.soundList.ContainsKey(GameManager.GM.MultiplayerController.PlayerList[playerId].Horn)) {
                        clip = CustomDotGUI.soundList[GameManager.GM.MultiplayerController.PlayerList[playerId].Horn].sound;
                    }
                    else {
                        clip = CustomDotGUI.soundList["default"].sound;
                    }
                }
                else {
                    clip = sounds[(int)sound];
                }

                player.Play(clip);
                break;
            }
        }
    }

    /*If the sound is "busy", won't play the sound*/
    public void PlaySound(Sound sound) {
        AudioClip clip;
        for (int i = 0; i < soundPlayerList.Count; i++) {
            SoundPlayer player = soundPlayerList[i];

            if (!player.isBusy) {
                if (sound == Sound.HORN) {
                    clip = sounds[(int)sound];
                }
                else {
                    clip = sounds[(int)sound];
                }
                player.Play(clip);
                break;
            }
        }
    }

    public void PlaySoundSetPitch(Sound sound, float pitch) {
        AudioClip clip;
        float tempPitch;

        for (var i = 0; i < soundPlayerList.Count; i++) {
            var player = soundPlayerList[i];

            if (!player.isBusy) {
                // Play copies pitch into the AudioSource when called, so restoring the field right
                // after only affects later plays, not this one.
                tempPitch = player.pitch;
                clip = sounds[(int)sound];
                player.pitch = pitch;
                player.Play(clip);
                player.pitch = tempPitch;
                break;
            }
        }
    }

    public void PlaySoundLooping(Sound sound, float duration) {
        // Loop is set before starting, so the clip repeats until the scheduled end time given by
        // duration.
        loopingSoundPlayerList[0].Loop();
        loopingSoundPlayerList[0].PlayLooping(sounds[(int)sound], duration);
    }

    public void PlayMusic(Music music) {
        musicPlayerList[0].Loop();
        musicPlayerList[0].Play(musicTracks[(int)music]);
    }

    public void PlayMusic(Music music, float startDelay) {
        musicPlayerList[0].Loop();
        musicPlayerList[0].PlayDelayed(musicTracks[(int)music], startDelay);
    }

    public void StopMusicSmoothly() {
        if (musicPlayerList[0] != null) {
            musicPlayerList[0].FadeOut();
        }
    }

    private void CreateSoundPlayers(int count) {
        // Each player is parented under this object so it survives scene loads along with it.
        for (int i = 0; i < count; i++) {
            GameObject go = Instantiate(soundPlayerPrefab);
            go.transform.SetParent(gameObject.transform);
            SoundPlayer player = go.GetComponent<SoundPlayer>();
            soundPlayerList.Add(player);
        }
    }

    private void CreateMusicPlayers(int count) {
        for (int i = 0; i < count; i++) {
            GameObject go = Instantiate(soundPlayerPrefab);
            go.transform.SetParent(gameObject.transform);
            SoundPlayer player = go.GetComponent<SoundPlayer>();
            musicPlayerList.Add(player);
        }
    }

    private void CreateLoopingSoundPlayers(int count) {
        for (int i = 0; i < count; i++) {
            GameObject go = Instantiate(soundPlayerPrefab);
            go.transform.SetParent(gameObject.transform);
            SoundPlayer player = go.GetComponent<SoundPlayer>();
            loopingSoundPlayerList.Add(player);
        }
    }

    public static Music RandomGameMusic() {
        // The float overload is used because the upper bound is a float: values from 3 to 5.49
        // truncate to 3, 4 or 5, so TIPTOPE and HARVEST each get a span of 1 and AUREACAMINA only
        // 0.49, roughly 40%, 40% and 20%.
        int randomValue = (int)Random.Range((int)Music.MAGIC + 3, (int)Music.AUREACAMINA + 0.49f); 
        return (Music)randomValue;
    }
}

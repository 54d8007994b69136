/*
 * A singleton that lives across scenes and keeps the local player's held powerup in static state.
 * At start it loads powerup icons and localised names, and once per second it removes player and
 * dot effects whose end time has passed. AddPowerup sets the held type and shows its icon.
 * ActivatePowerup sends an activate command that either spends the held powerup or, when none is
 * held, acts as a horn limited to two commands per 7-second reset. PowerupEffect and
 * PowerupDotEffect apply effects reported from the network and trigger sounds, particle effects
 * and camera effects for the local player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerupManager : MonoBehaviour {

    /// <summary>
    /// UNKNOWN (100) marks that no powerup or effect is held; UNDEFINED is handled as a horn by the
    /// sound and particle methods.
    /// </summary>
    public enum PowerupType {
        CLEARFLAG = -2, 
        UNDEFINED = -1, 
        BOOST = 0, 
        BOMB = 1, 
        POISON = 2, 
        SHIELD = 3, 
        EXPLOSION = 4, 
        IMPLOSION = 5, 
        INVULNERABILITY = 6,
        FLAG = 7,
        UNKNOWN = 100
    };
    public GameObject[] particleEffects;

	/// <summary>
	/// Static so the static methods can reach it; only the first instance fills these dictionaries.
	/// </summary>
	static PowerupType currentPowerupType;
	static Dictionary<int, Sprite> powerupImages;
	static Dictionary<int, string> powerupNames;

	public static PowerupManager instance = null;

    /// <summary>
    /// Seconds since the last expiry sweep; Clear resets it.
    /// </summary>
    static float timeAcc;

    /// <summary>
    /// Number of activate presses made with no powerup held, set back to 0 every 7 s by
    /// ZeroHornPress.
    /// </summary>
    int hornPressedTimes;

    void Awake() {
        StartCoroutine(ZeroHornPress());
		if( instance == null ) {
			instance = this;
			DontDestroyOnLoad( this );

			currentPowerupType = PowerupType.UNKNOWN;
			powerupImages = new Dictionary<int, Sprite>();

            // Each sprite name is split on '-' and its third part parsed as the id, e.g. a sprite
            // named "x-y-3" is stored under 3 (BOMB); a name with fewer than three parts or a
            // non-numeric third part throws.
            Sprite[] sprites = Resources.LoadAll<Sprite>( "Powerups" );
            for( int i = 0; i < sprites.Length; i++ ) {
                var name = sprites[i].name.Split( new char[]{ '-' } )[2];
                int id = int.Parse( name );
                powerupImages.Add( id, sprites[i] );
            }
			// The UNKNOWN key must not also come from a Resources sprite, or Add throws.
			powerupImages.Add((int)PowerupType.UNKNOWN, SkinManager.GetPremiumSkinFromCache("powerup"));

			powerupNames = new Dictionary<int, string>();
			// Names are keyed by the enum's int value; INVULNERABILITY and FLAG use fixed English
			// text instead of a lockit lookup.
			powerupNames.Add( (int)PowerupType.BOOST, GameManager.GM.language.GetLockit( "#powerup_boost" ) );
			powerupNames.Add( (int)PowerupType.BOMB, GameManager.GM.language.GetLockit( "#powerup_bomb" ) );
			powerupNames.Add( (int)PowerupType.POISON, GameManager.GM.language.GetLockit( "#powerup_poison" ) );
			powerupNames.Add( (int)PowerupType.SHIELD, GameManager.GM.language.GetLockit( "#powerup_shield" ) );
			powerupNames.Add( (int)PowerupType.EXPLOSION, GameManager.GM.language.GetLockit( "#powerup_explosion" ) );
			powerupNames.Add( (int)PowerupType.IMPLOSION, GameManager.GM.language.GetLockit( "#powerup_implosion" ) );
			powerupNames.Add( (int)PowerupType.INVULNERABILITY, "Invulnerability");
			powerupNames.Add( (int)PowerupType.FLAG, "Flag");
			powerupNames.Add( (int)PowerupType.UNKNOWN, GameManager.GM.language.GetLockit( "#powerup_unknown" ) );
		} else if( instance != this ) {
			Destroy( gameObject );
		}
	}

    void Update()
    {
        // The sweep runs once the total reaches 1 s, then the total goes back to 0 and any excess
        // time is dropped.
        timeAcc += Time.deltaTime;

        if (timeAcc>=1)
        {
            timeAcc = 0;

            if (GameManager.GM.MultiplayerController == null 
                || GameManager.GM.MultiplayerController.PlayerList == null) {
                return;
            }

            foreach (PlayerDot player in GameManager.GM.MultiplayerController.PlayerList.Values)
            {
                // An effect ends once Time.time reaches the end time that PowerupEffect set as the
                // current time plus the duration.
                if (player.ActivePowerupEffect != PowerupType.UNKNOWN && Time.time >= player.PowerupEffectEndTime)
                {
                    Logger.LogWarning("Removed effect: " + player.ActivePowerupEffect.ToString() + " to player id: " + player.Id);

                    player.RemovePowerupEffect();
                }
                       
                // Dot effects are checked the same way, each one on its own end time.
                foreach (ObjectDot dot in player.Dots) {
                    if (dot.ActivePowerupEffect != PowerupType.UNKNOWN && Time.time >= dot.PowerupEffectEndTime)
                    {
                        Logger.LogWarning("Removed effect: " + dot.ActivePowerupEffect.ToString() + " from dot: "+ dot.Id + " to player id: " + player.Id);

                        player.RemovePowerupDotEffect(dot.Id);
                    }
                }
            }
        }
    }
	

	/// <summary>
	/// CLEARFLAG leaves the held powerup unchanged. FLAG sets the type without showing an icon.
	/// Unrecognised ids still show the fallback icon under UNKNOWN.
	/// </summary>
	public static void AddPowerup( int type, Powerup powerup ) {
		Logger.Log ("Added Powerup: " + type);
		switch( type ) {
		case (int)PowerupType.CLEARFLAG:
			break;
        case (int)PowerupType.BOOST:
            currentPowerupType = PowerupType.BOOST;
            SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.BOMB:
			currentPowerupType = PowerupType.BOMB;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.POISON:
			currentPowerupType = PowerupType.POISON;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.SHIELD:
			currentPowerupType = PowerupType.SHIELD;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.EXPLOSION:
			currentPowerupType = PowerupType.EXPLOSION;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.IMPLOSION:
			currentPowerupType = PowerupType.IMPLOSION;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.INVULNERABILITY:
			currentPowerupType = PowerupType.INVULNERABILITY;
			SetupPowerupIcon( powerup );
			break;
		case (int)PowerupType.FLAG:
			currentPowerupType = PowerupType.FLAG;
			break;
		default:
			// Because UNKNOWN counts as "nothing held", the next ActivatePowerup press is handled
			// as a horn even though an icon is shown.
			currentPowerupType = PowerupType.UNKNOWN;
			SetupPowerupIcon( powerup );
			Logger.LogError( "Powerup " + type + " unknown!" );
			
			break;
		}
	}

	/// <summary>
	/// Hides the powerup UI and clears the held type before sending, so a second press right after
	/// is counted as a horn.
	/// </summary>
	public static void ActivatePowerup(Powerup powerup ) {
		if( currentPowerupType != PowerupType.UNKNOWN ) {
			powerup.gameObject.SetActive(false);
			currentPowerupType = PowerupType.UNKNOWN;
			var command = GameManager.GM.commands.ActivatePowerup();
			GameManager.GM.clientToServer.SendCommand( command );
		}
        else
        {
            instance.hornPressedTimes++;
            // Only presses 1 and 2 in a reset period send the command; a third press raises the
            // count to 3 and sends nothing.
            if (currentPowerupType == PowerupType.UNKNOWN && instance.hornPressedTimes < 3 ) {
                var command = GameManager.GM.commands.ActivatePowerup();
                GameManager.GM.clientToServer.SendCommand(command);
            }
        }
	}

    /// <summary>
    /// Runs for the life of this object and zeroes the count every 7 s, whenever the presses
    /// happened.
    /// </summary>
    IEnumerator ZeroHornPress()
    {
        while (true)
        {
            yield return new WaitForSeconds(7);
            hornPressedTimes = 0;
        }
    }

    /// <summary>
    /// Plays nothing when sounds are muted; UNDEFINED and UNKNOWN both play the horn and pass
    /// playerId on to PlayHorn.
    /// </summary>
    public static void PowerUpSound(PowerupType type, int playerId) {
        if(!GameManager.GM.playerSettings.muteSounds) {
            switch (type)
            {
                case PowerupType.EXPLOSION:
                    SoundManager.SM.PlaySound(SoundManager.Sound.EXPLOSION);
                    break;
                case PowerupType.IMPLOSION:
                    SoundManager.SM.PlaySound(SoundManager.Sound.SLURP);
                    break;
                case PowerupType.SHIELD:
                    SoundManager.SM.PlaySound(SoundManager.Sound.SHIELD);
                    break;
                case PowerupType.BOMB:
                    SoundManager.SM.PlaySound(SoundManager.Sound.CANON);
                    break;
                case PowerupType.POISON:
                    SoundManager.SM.PlaySound(SoundManager.Sound.FLAME);
                    break;
                case PowerupType.BOOST:
                    SoundManager.SM.PlaySound(SoundManager.Sound.BOOST);
                    break;
                case PowerupType.INVULNERABILITY:
                    SoundManager.SM.PlaySound(SoundManager.Sound.SHIELD);
                    break;
                case PowerupType.FLAG:
                    SoundManager.SM.PlaySound(SoundManager.Sound.SHIELD);
                    break;
                case PowerupType.UNDEFINED:
                    SoundManager.SM.PlayHorn(SoundManager.Sound.HORN, playerId);
                    break;
                case PowerupType.UNKNOWN:
                    SoundManager.SM.PlayHorn(SoundManager.Sound.HORN, playerId);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// particleEffects indexes: 0 boost, 1 explosion, 3 bomb, 4 poison, 5 horn (UNDEFINED); the
    /// other types create nothing. Each effect is parented to the dot at its local origin with unit
    /// scale, so it follows and scales with the dot.
    /// </summary>
    public static void PowerUpDotParticleEffect(PowerupType type, ObjectDot dot , float timeWhenEffectShouldStop) {
        switch (type)
        {
            case PowerupType.EXPLOSION:
			GameObject explosionEffect = (GameObject) Object.Instantiate(instance.particleEffects[1], Vector3.zero, Quaternion.identity );
			explosionEffect.transform.parent = dot.gameObject.transform;
			explosionEffect.transform.localScale = Vector3.one;
			explosionEffect.transform.localPosition = Vector3.zero;
			explosionEffect.SetActive(true);
			var explosionEmission = explosionEffect.GetComponent<ParticleSystem>().emission;
			explosionEmission.enabled = true;
			explosionEffect.GetComponent<ParticleSystem>().Play();
            // Explosion and boost stop at the powerup's duration, e.g. 5 stops emission at 5 s and
            // destroys the effect at 5.5 s.
            instance.StartCoroutine(DestroyPowerupEffectGently(explosionEffect, timeWhenEffectShouldStop, timeWhenEffectShouldStop+0.5f));
            break;
            case PowerupType.IMPLOSION:
            break;
            case PowerupType.SHIELD:
            break;
            case PowerupType.BOMB:
			GameObject bombEffect = (GameObject) Object.Instantiate(instance.particleEffects[3], Vector3.zero, Quaternion.identity );
			bombEffect.transform.parent = dot.gameObject.transform;
			bombEffect.transform.localScale = Vector3.one;
			bombEffect.transform.localPosition = Vector3.zero;
			bombEffect.SetActive(true);
			var bombEmission = bombEffect.GetComponent<ParticleSystem>().emission;
			bombEmission.enabled = true;
			bombEffect.GetComponent<ParticleSystem>().Play();
            // Bomb and poison ignore the duration and always stop at 3 s, then are destroyed at
            // 3.5 s.
            instance.StartCoroutine(DestroyPowerupEffectGently(bombEffect, 3, 3.5f));
            break;
            case PowerupType.POISON:
			GameObject poisonEffect = (GameObject) Object.Instantiate(instance.particleEffects[4], Vector3.zero, Quaternion.identity );
			poisonEffect.transform.parent = dot.gameObject.transform;
			poisonEffect.transform.localScale = Vector3.one;
			poisonEffect.transform.localPosition = Vector3.zero;
			poisonEffect.SetActive(true);
			var poisonEmission = poisonEffect.GetComponent<ParticleSystem>().emission;
			poisonEmission.enabled = true;
			poisonEffect.GetComponent<ParticleSystem>().Play();
            instance.StartCoroutine(DestroyPowerupEffectGently(poisonEffect, 3, 3.5f));
            break;
            case PowerupType.BOOST:
			GameObject boostEffect = (GameObject) Object.Instantiate(instance.particleEffects[0], Vector3.zero, Quaternion.identity );
			boostEffect.transform.parent = dot.gameObject.transform;
			boostEffect.transform.localScale = Vector3.one;
			boostEffect.transform.localPosition = Vector3.zero;
			boostEffect.SetActive(true);
			var boostEmission = boostEffect.GetComponent<ParticleSystem>().emission;
			boostEmission.enabled = true;
			boostEffect.GetComponent<ParticleSystem>().Play();
            instance.StartCoroutine(DestroyPowerupEffectGently(boostEffect, timeWhenEffectShouldStop, timeWhenEffectShouldStop + 0.5f));
            break;
            case PowerupType.INVULNERABILITY:
            break;
            case PowerupType.UNDEFINED:
			GameObject hornEffect = (GameObject) Object.Instantiate(instance.particleEffects[5], Vector3.zero, Quaternion.identity );
			hornEffect.transform.parent = dot.gameObject.transform;
			hornEffect.transform.localScale = Vector3.one;
			hornEffect.transform.localPosition = Vector3.zero;
			hornEffect.SetActive(true);
			var hornEmission = hornEffect.GetComponent<ParticleSystem>().emission;
			hornEmission.enabled = true;
			hornEffect.GetComponent<ParticleSystem>().Play();
            // The horn stops at 1 s and is destroyed at 2.5 s.
            instance.StartCoroutine(DestroyPowerupEffectGently(hornEffect, 1, 2.5f));
            break;
            case PowerupType.UNKNOWN:
            break;
            default:
            break;

        }

    }

    /// <summary>
    /// Both times count from the start: emission stops at timeToDeactivate and the object is
    /// destroyed at timeToDestroy, e.g. 3 and 3.5 s. Null checks cover the object already being destroyed
    /// with its dot.
    /// </summary>
    public static IEnumerator DestroyPowerupEffectGently(GameObject particleSystemObject, float timeToDeactivate, float timeToDestroy)
    {
        yield return new WaitForSeconds(timeToDeactivate);
        if (particleSystemObject != null)
        {
            particleSystemObject.GetComponent<ParticleSystem>().Stop();
        }

        // The wait is the gap between the two times, e.g. 2.5 - 1 = 1.5 s for the horn.
        yield return new WaitForSeconds(timeToDestroy - timeToDeactivate);
        if (particleSystemObject != null)
        {
            Destroy(particleSystemObject);
        }
    }

    /// <summary>
    /// Player ids missing from PlayerList are ignored; the sound plays only when the player is less
    /// than 15 units from the local player.
    /// </summary>
    public static void PowerupEffect(int playerId, int powerupId, float powerupTime) {
        PlayerDot player;
        if(GameManager.GM.MultiplayerController.PlayerList.TryGetValue(playerId, out player)) {
            // The end time passed here is the one the Update sweep later checks against.
            player.ApplyPowerupEffect((PowerupType)powerupId, powerupTime, Time.time+powerupTime);
            
			if( Vector3.Distance(GameManager.GM.LocalPlayer.GetPosition(), player.GetPosition()) < 15) {
                PowerUpSound((PowerupType)powerupId, playerId);
            }
            Logger.LogWarning("Added effect: " + player.ActivePowerupEffect.ToString() + " to player id: " + playerId);
		}
    }

    /// <summary>
    /// GetDot may grow the pool and raise its size for an unseen id; the effect is applied only
    /// when the dot is active and Exists.
    /// </summary>
    public static void PowerupDotEffect(int dotId, int powerupId, float powerupTime)
    {
        ObjectDot dot = GameManager.GM.dots.GetDot(dotId);
        if (dot.gameObject.activeInHierarchy && dot.Exists)
        {
            dot.Parent.ApplyPowerupDotEffect(dotId, (PowerupType) powerupId, powerupTime, Time.time+powerupTime);
            PowerUpDotParticleEffect((PowerupType)powerupId, dot, powerupTime);
            // GetPlayerDot finds the dot's owner by scanning for its Id; the camera effect runs
            // only when that owner is the local player.
            if (GameManager.GM.dots.GetPlayerDot(dotId) == GameManager.GM.LocalPlayer)
            {
                PowerUpCameraEffect( (PowerupType)powerupId, true);
            }
            Logger.LogWarning("Added effect: " + dot.ActivePowerupEffect.ToString() + " on dot: "+ dotId +" to player id: " + dot.Parent.Id);
        }
    }


    /// <summary>
    /// Only BOMB (fisheye) and BOOST (motion blur) do anything, and only when the flag is true;
    /// both need an ObjectCamera on Camera.main.
    /// </summary>
    public static void PowerUpCameraEffect(PowerupType type, bool isThisALocalPlayerEffect)
    {
        switch (type)
        {
            case PowerupType.EXPLOSION:
                break;
            case PowerupType.IMPLOSION:
                break;
            case PowerupType.SHIELD:
                break;
            case PowerupType.BOMB:
                if (isThisALocalPlayerEffect)
                {
                    ObjectCamera cameraFisheye = Camera.main.GetComponent<ObjectCamera>();
                    cameraFisheye.CameraFisheye(0.3f, 0.5f, 0.2f, 2);
                }
                break;
            case PowerupType.POISON:
                break;
            case PowerupType.BOOST:
                if (isThisALocalPlayerEffect)
                {
                    ObjectCamera cameraMotionBlur = Camera.main.GetComponent<ObjectCamera>();
                    cameraMotionBlur.CameraEffectMotionBlur(0.5f, 0.5f, 0.2f, 2);

                }
                break;
            case PowerupType.INVULNERABILITY:
                break;
            case PowerupType.UNDEFINED:
                break;
            case PowerupType.UNKNOWN:
                break;
            default:
                break;

        }

    }

	/// <summary>
	/// Returns an empty string for types with no stored name, e.g. CLEARFLAG or UNDEFINED.
	/// </summary>
	public static string GetPowerupName( PowerupType type ) {
		int typeID = (int)type;
		return powerupNames.ContainsKey( typeID ) ? powerupNames[ typeID ] : string.Empty;
	}
	
	/// <summary>
	/// Resets only the held type and the sweep timer; icons, names and the horn count stay as they
	/// are.
	/// </summary>
	public static void Clear() {
		currentPowerupType = PowerupType.UNKNOWN;
        timeAcc = 0;
    }

    /// <summary>
    /// Requires Awake to have filled both dictionaries; a held type with no loaded sprite throws
    /// KeyNotFoundException.
    /// </summary>
    static void SetupPowerupIcon( Powerup powerup ) {
		int typeID;
		if( currentPowerupType == PowerupType.UNKNOWN ) {
			typeID = (int)PowerupType.UNKNOWN;
		} else {
			typeID = (int)currentPowerupType;
		}
		
		// The same int key selects both the sprite and the name, so each shown type needs an entry
		// in both dictionaries.
		powerup.SetPowerUp(powerupImages[ typeID ], powerupNames[ typeID ] );
		// Shows the powerup object again, the one that ActivatePowerup hides when it spends the
		// powerup.
		powerup.gameObject.SetActive( true );
	}
}

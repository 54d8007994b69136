/*
 * Keeps the cells of one player in a SortedDictionary keyed by cell id, so every loop and First()
 * goes in ascending id order and "the first cell" means the lowest id. Aggregate queries such as
 * mass, centre of mass, radius sum and zoom count only cells that are not food, virus or powerup.
 * GameOver starts a blend, and GameOverMain runs as its callback; GameOverMain may show an ad and
 * then opens the summary. Powerup effects are stored per player and pushed to every owned cell,
 * and the progress bar and tick sound play only for the local player.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


public class PlayerDot
{
	int id;
	string name;
	SortedDictionary<int, ObjectDot> dotList = new SortedDictionary<int, ObjectDot> ();
	bool respawned = false;
    bool stopMoving = false;
	Color dotColor;
    bool leave = false;

    private PowerupManager.PowerupType activePowerupEffect = PowerupManager.PowerupType.UNKNOWN;
    private float powerupEffectEndTime = 0f;
    private int teamId = -1;
	private string skin = string.Empty;
	private int level = 0;
	private string horn = string.Empty;
	ProgressBar flagprogressBar;
    
    public void AddDot(ObjectDot dot)
    {
        // Removing the key first makes a repeated id replace the old cell, where a plain Add would
        // throw on the duplicate key.
        dotList.Remove (dot.Id);
		dotList.Add (dot.Id, dot);
    	Logger.Log ("Add " + dot.ToString ());
    }
	public bool DoesDotBelongToPlayer(int dotID)
	{
		return dotList.ContainsKey (dotID);
	}
    public void RemoveDot(ObjectDot dot)
    {
        dotList.Remove (dot.Id);
		Logger.Log ("Removed " + dot.ToString ());
    }

	public void GameOver()
	{
		UIMenuInGame menu = UnityEngine.Object.FindObjectOfType<UIMenuInGame> ();
		if (menu != null)
		{
			menu.OnShowPanel (false);
		}
	    GameManager.GM.gameOver = true;
        GameManager.GM.MultiplayerController.DisableTracked();
		// GameOverMain runs as the callback passed to MakeBlend, not right away.
		GameManager.GM.MultiplayerController.MakeBlend(GameOverMain);
    }
	public void GameOverMain()
	{
		bool showAd = false;
	    float playedTime = Time.time - GameManager.GM.timeInGame;
	    // The AdColony check runs only once playedTime has reached ADS_TIME. If no AdColony ad is
	    // ready, showAd still becomes true when the same time has passed. An ad is skipped when
	    // ads have been removed by purchase.
	    if (playedTime >= GameManager.ADS_TIME)
	    {
	        showAd = GameManager.GM.ads.IsAdColonyAdReady(false);
	    }
        if (!showAd)
        {
            showAd = playedTime >= GameManager.ADS_TIME;
        }

        if (showAd && !IAPManager.iap.RemoveAds)
        {
            if (GameManager.GM.ads.IsAnyReadyAd(false))
            {
                GameManager.GM.MultiplayerController.SendAdvertStart();
            }
            GameManager.GM.ads.ShowAd();
            // Setting timeInGame to now makes the next ad wait a further ADS_TIME.
            GameManager.GM.timeInGame = Time.time;
            Logger.Log("Show Ad!");
        }

        if(GameManager.GM.LocalPlayer != null)
            GameManager.GM.LocalPlayer.StopMoving = true;

        ShowSummary(UISummary.SummaryMode.GAME_OVER, true);
    }

    public void ShowSummary(UISummary.SummaryMode mode, bool updateStatistics)
    {
        int foodEaten = (int)ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.FOOD_EATEN);
        // timeAlive and timeAccumulated stay 0 unless updateStatistics is true. They come only
        // from the totals returned by UpdateTotalStatistics.
        int timeAlive = 0;
        int cellsEaten = (int)ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.CELLS_EATEN);
        int highestMass = (int)ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.HIGEST_MASS);
        int timeAccumulated = 0;
        int topPosition = (int)ProfilesManager.statistics.GetSessionValue(StatisticsManager.Type.TOP_POSITION);

        if (updateStatistics)
        {
            Dictionary<StatisticsManager.Type, float> totalSessions = ProfilesManager.UpdateTotalStatistics();
            timeAlive = (int)totalSessions[StatisticsManager.Type.TIME_ALIVE];
            timeAccumulated = (int)totalSessions[StatisticsManager.Type.LEADERBOARD_TIME];
        }

        GameManager.GM.instanceUISummary.SetSummary(
            mode,
            foodEaten,
            timeAlive,
            cellsEaten,
            highestMass,
            timeAccumulated,
            topPosition,
            str =>
            {
                // Picking "BackToMenu" in the summary closes the client-to-server connection.
                if (str == "BackToMenu")
                {
                    GameManager.GM.clientToServer.Close();
                }
            });
    }
    
    public bool AllDotsAreFood()
    {
        // Returns true when the player has no cells.
        bool result = true;
        
        foreach (ObjectDot dot in dotList.Values)
        {
            result = result && dot.IsFood;
        }
        
        return result;
    }
    public Vector2 GetDirection()
	{
		// First() throws when the player has no cells.
		return dotList.Values.First().DirToSend;
	}
    public Vector3 GetPosition()
    {
        foreach (ObjectDot dot in dotList.Values)
        {
            // Returns the position of the lowest-id cell, or Vector3.zero when the player has no
            // cells.
            return dot.transform.position;
        }

        return Vector3.zero;
    }
    public float GetMass()
    {
        float mass = 0.0f;

        foreach (ObjectDot dot in dotList.Values)
        {
            if (!dot.IsFood && !dot.IsVirus && !dot.IsPowerup)
            {
                mass += dot.Mass;
            }
        }

        return mass;
    }

	public Vector2 CenterOfMass()
	{
		float totalMass = 0f;
		Vector2 centerOfMass = Vector2.zero; // центр масс	

		foreach (ObjectDot dot in dotList.Values)
		{
			if (!dot.IsFood && !dot.IsVirus && !dot.IsPowerup)
			{
				// Every weight is half the cell's mass, and the halving cancels in the final
				// division. A zero-mass cell is weighted as half of dotMinMass so it still counts.
				// Example: masses 10 at (0,0) and 30 at (4,0) give weights 5 and 15, so the centre
				// is 60/20 = (3,0).
				float mass = dot.Mass == 0 ? Config.dotMinMass * 0.5f : dot.Mass * 0.5f;
				totalMass += mass;
				centerOfMass += mass * (Vector2)dot.transform.position;
			}
		}

		if (totalMass == 0)
		{
			// With no counted cells, the sum is zero and dividing by 1 returns Vector2.zero.
			totalMass = 1;
		}

		return centerOfMass / totalMass;
	}

	public float SumOfRadiuses()
    {
        float sumOfRadiuses = 0.0f;

        foreach (ObjectDot dot in dotList.Values)
        {
            if (!dot.IsFood && !dot.IsVirus && !dot.IsPowerup)
            {
                sumOfRadiuses += ObjectDotUtils.GetRadius(dot);
            }
        }

        return sumOfRadiuses;
    }
    
    public float GetOrthoSize()
    {
        int count = 0;
        foreach (ObjectDot dot in dotList.Values)
        {
            if (!dot.IsFood && !dot.IsVirus && !dot.IsPowerup)
            {
                count++;
            }
        }

        // Zoom grows with mass above dotMinMass and with the number of counted cells. Example:
        // mass dotMinMass+1000 in 2 cells gives 8 + 7 + 0.5 = 15.5.
        return 8.0f + (GetMass() - Config.dotMinMass) * 0.007f + count * 0.25f;
    }

    public bool OutsideCamera()
    {
        List<ObjectDot> list = dotList.Values.ToList();
        // Returns false as soon as any cell overlaps the padded camera rectangle. It returns true
        // when the player has no cells.
        for (int i = 0; i < list.Count; i++)
        {
            if (ObjectDotUtils.InsideCamera(list[i]))
            {
                return false;
            }
        }

        return true;
    }
    
    public void ApplyPowerupEffect(PowerupManager.PowerupType powerupType, float powerupTime, float powerupEndTime)
    {
        activePowerupEffect = powerupType;
        powerupEffectEndTime = powerupEndTime;

        foreach (ObjectDot dot in dotList.Values)
        {
            // Each cell gets the time left from now, not the absolute end time stored on the
            // player.
            dot.endEffectTime = powerupEndTime - Time.time;
            dot.FadeIn();
        }

        if (GameManager.GM.LocalPlayer != null && id == GameManager.GM.LocalPlayer.Id)
        {
            // BOOST or SHIELD uses a shared progress bar, while FLAG keeps its
            // bar in flagprogressBar.
            if (powerupType == PowerupManager.PowerupType.BOOST || powerupType == PowerupManager.PowerupType.SHIELD)
            {
                ProgressBar progress = GameManager.GM.MultiplayerController.GetProgressBar();
                progress.StartAnimate(powerupTime, PowerupManager.GetPowerupName(powerupType));
                progress.gameObject.SetActive(true);
                if (!GameManager.GM.playerSettings.muteSounds)
                {
                    SoundManager.SM.PlaySoundLooping(SoundManager.Sound.TICKTOCK, powerupTime);
                }
            }
            else if(powerupType == PowerupManager.PowerupType.FLAG)
            {
				flagprogressBar= GameManager.GM.MultiplayerController.GetProgressBar();
				flagprogressBar.StartAnimate(powerupTime, PowerupManager.GetPowerupName(powerupType));
				flagprogressBar.gameObject.SetActive(true);
                if (!GameManager.GM.playerSettings.muteSounds)
                {
                   SoundManager.SM.PlaySoundLooping(SoundManager.Sound.TICKTOCK, powerupTime);
                }
            }
        }
    }
    
    /// <summary>
    /// Clears the player-level effect and fades out every owned cell.
    /// </summary>
    public void RemovePowerupEffect()
    {
        activePowerupEffect = PowerupManager.PowerupType.UNKNOWN;
        powerupEffectEndTime = 0.0f;

        foreach (ObjectDot dot in dotList.Values)
        {
            dot.FadeOut();
        }
    }

    public void ApplyPowerupDotEffect(int dotId, PowerupManager.PowerupType powerupType, float powerupTime, float powerupEndTime)
    {
        // The cell is looked up in the global dot store by id, not in this player's own list.
        ObjectDot dot = GameManager.GM.dots.GetDot(dotId);
        dot.ActivePowerupEffect = powerupType;
        dot.PowerupEffectEndTime = powerupEndTime;
        dot.AddEffect();
    }

    public void RemovePowerupDotEffect(int dotId)
    {
        ObjectDot dot = GameManager.GM.dots.GetDot(dotId);
        dot.ActivePowerupEffect = PowerupManager.PowerupType.UNKNOWN;
        dot.PowerupEffectEndTime = 0.0f;
        dot.RemoveEffect();
    }

    public float GetRadius()
    {
        int cellCount = 0;
        ObjectDot cell = null;
        foreach (ObjectDot dot in dotList.Values)
        {
            if (!dot.IsFood && !dot.IsVirus && !dot.IsPowerup)
            {
                cellCount++;
                cell = dot;
            }
        }

        // A radius is returned only when exactly one counted cell exists. A split player or an
        // empty one gets 0.
        if (cellCount == 1 && cell != null)
        {
            return ObjectDotUtils.GetRadius(cell.Mass);
        }

        return 0.0f;
    }

    public void ChangeLevelOnDots()
    {
        foreach (ObjectDot dot in dotList.Values)
        {
            if (dot != null)
            {
                dot.ChangeLevel();
            }
        }
    }

    public void ShowPoints(float mass)
    {
        if (dotList.Count > 0)
        {
            // Points are shown on the lowest-id cell, and only if it has a FollowAnotherObject
            // component.
            var cell = dotList.First().Value;
            FollowAnotherObject follower = cell.GetComponent<FollowAnotherObject>();
            if (follower != null)
            {
                follower.ShowPoints(mass);
            }
        }
    }
    
    public override string ToString()
    {
        string dots = string.Empty;
        foreach (ObjectDot dot in dotList.Values)
        {
            dots += "[Id: " + dot.Id + 
                " | Pos: " + dot.transform.position + " | Dir: " + dot.LocalDir +
                " | PackagePos: " + dot.LocalPos + " | Mass: " + dot.Mass + 
                " | Exist: " + dot.Exists + " | IsFood: " + dot.IsFood + 
                " | IsVirus: " + dot.IsVirus + " | IsPowerup: " + dot.IsPowerup + 
                " | IsPoison: " + dot.IsPoison + " | IsBomb: " + dot.IsBomb + "]\n";
        }
        return dots;
    }

    public int TeamId
    {
        get
        {
            return teamId;
        }
        set
        {
            teamId = value;
        }
    }

	/// <summary>
	/// Read-only here; it changes only through ApplyPowerupEffect and RemovePowerupEffect.
	/// </summary>
	public float PowerupEffectEndTime
	{
		get
		{
			return powerupEffectEndTime;
		}

	}
    
    public PowerupManager.PowerupType ActivePowerupEffect
    {
        get
        {
            return activePowerupEffect;
        }
        set
        {
            activePowerupEffect = value;
        }
    }
    public bool Leave
    {
        get
        {
            return leave;
        }
        set
        {
            leave = value;
        }
    }
    public bool IsEmpty()
    {
		return dotList.Count == 0;
    }
	public int Id {
		get { 
			return id; }
		set {
			id = value;
		}
	}
	public string Name {
		get { 
			return name; }
		set {
			name = value;
		}
	}
	public bool Respawned {
		get { 
			return respawned; }
		set {
			respawned = value;
		}
	}
	public bool StopMoving {
		get { 
			return stopMoving; }
		set {
			stopMoving = value;
		}
    }
	public Color DotColor {
		get { 
			return dotColor; }
		set {
			dotColor = value;
		}
	}
	public List<ObjectDot> Dots {
		get { 
            // ToList builds a new list on each call, so changes to the result leave the player's
            // cells untouched.
            return dotList.Values.ToList();
			}
	}
	public string Skin {
		get { 
			return skin; }
		set {
			skin = value;
		}
	}
	public int Level {
		get { 
			return level; }
		set {
			level = value;
		}
    }
	public string Horn {
		get { 
			return horn; }
		set {
			horn = value;
		}
	}
}

/*
 * Tracks and shows the highest mass the local player has reached since the last Reset.
 * RespawnWindow reads this maximum for the premium mass and then resets it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score : MonoBehaviour {

	public Text scoreLabel;

	private float maxScore = 0;

	void Start () {
		
		Reset();
	}
	
	void Update () {

		if (GameManager.GM.IsLocalPlayerReady()) {

            float currentMass = GameManager.GM.LocalPlayer.GetMass();

            // In SLITHER rooms with a local snake, the snake's mass replaces the player's mass.
            if (GameManager.GM.LocalSnake != null && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER)
            {
                currentMass = GameManager.GM.LocalSnake.Mass;
            }

            if (currentMass > maxScore)
            {
                maxScore = currentMass;

                // The cast truncates, so 5000.9 becomes 5000 and does not unlock, while 5001 does.
                // Unlock is called again on every new maximum above 5000.
                if ((int)maxScore > 5000)
                {
                    ProfilesManager.achievements.Unlock(AchievementManager.Type.FIVE_THOUSAND_SERIOUSLY);
                }
            }

            scoreLabel.text = Mathf.RoundToInt(maxScore).ToString();
		}
	}

	public void Reset() {

		maxScore = 0;
	}

	public float GetMaxScore() {

		return maxScore;
	}
}

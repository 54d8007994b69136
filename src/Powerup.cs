/*
 * Fills a powerup panel with the given sprite and name, plus a localized hint on how to activate
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Powerup : MonoBehaviour {

    public Image powerupImage;
    public Text powerupName;
    public Text descText;

	public void SetPowerUp(Sprite powerup, string name)
	{
        powerupImage.sprite = powerup;

		powerupName.text = name;
		descText.text = GameManager.GM.language.GetLockit("#powerup_mobile_activate");
	}
}

/*
 * Copies GameManager.GM.gameVersion into the Text on this object at Start, and does nothing if
 * there is no Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameVersion : MonoBehaviour {

    void Start ()
    {
        Text text = GetComponent<Text>();
        if (text != null)
        {
            text.text = GameManager.GM.gameVersion;
        }
    }
		
}

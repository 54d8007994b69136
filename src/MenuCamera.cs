/*
 * Sets the main camera's orthographic size so that screenWidth world units span the screen's
 * width.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour {
    public int screenWidth = 2048;

	void Start () {
        float cameraSize = screenWidth * Screen.height / (2.0f * Screen.width);
        Camera.main.orthographicSize = cameraSize;
	}
}

/*
 * Pulses the object's scale back and forth between minScale and maxScale each frame with
 * iTween.ScaleUpdate. It reverses direction once the x scale reaches the current target, and only
 * x is compared.
 */
using UnityEngine;

public class PulsingButton : MonoBehaviour {

	private bool switchScaling;
	public Vector3 maxScale;
	public Vector3 minScale;
	public float scalingStep;
	private float halfStep;

	void Start() {

		halfStep = scalingStep / 2f;
	}

	void Update() {
		ScalePulser();
	}

	void ScalePulser() {
		if (switchScaling) {
			iTween.ScaleUpdate(gameObject, maxScale, scalingStep);
			if (gameObject.transform.localScale.x >= maxScale.x) {
				switchScaling = !switchScaling;
			}
		} else {       
			iTween.ScaleUpdate(gameObject, minScale, scalingStep);
			if (gameObject.transform.localScale.x <= minScale.x) {
				switchScaling = !switchScaling;
			}
		}
	}
}

/*
 * Wraps this object's renderer material so other scripts can set its color, its main and overlay
 * textures and the shader's _Virus value. It also writes the Config scene size into the shader
 * once on Start. Awake caches the renderer, so none of these calls work before Awake has run.
 */
using UnityEngine;

public class BallMaterialFitToScene : MonoBehaviour {
    public Renderer rend;

    void Awake () {
        rend = GetComponent<Renderer>();
    }
    
	void Start () {
	    SetSceneSize();
    }

    public void ChangeColor(Color newColor) {
        rend.material.color = newColor;
    }

    public Color GetColor() {
        return rend.material.color;
    }

    public void ChangeType(int newType) {
        // The int type is passed to the shader as a float property.
        rend.material.SetFloat("_Virus", newType);
    }

    public void SetSceneSize() {
        rend.material.SetFloat("_SceneSizeX", Config.sceneSizeX);
        rend.material.SetFloat("_SceneSizeY", Config.sceneSizeY);
    }

    public Color GetCurrentColor() {
        return rend.material.color;
    }

    public void ChangeTexture(Texture texture) {
        rend.material.mainTexture = texture;
    }

    public void ChangeOverlayTexture(Texture texture) {        
        rend.material.SetTexture("_Overlay", texture);
    }

}

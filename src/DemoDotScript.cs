/*
 * Sets up a decorative dot on Start. It applies the chosen color, and the chosen texture if
 * enabled, then clears the overlay by loading the empty powerup skin through the
 * BallMaterialFitToScene on the same object.
 */
using UnityEngine;

public class DemoDotScript : MonoBehaviour {
    public Color dotColor;
    public Texture dotTexture;
    public bool useTexture = false;

    private MeshRenderer meshRenderer;
    private Material matDot;

    
	
    void Start() {
        meshRenderer = GetComponent<MeshRenderer>();
        dotColor.a = 255.0f;
        meshRenderer.material.SetColor("_Color", dotColor);
        if (useTexture)
            meshRenderer.material.SetTexture("_MainTex", dotTexture);
        Texture emptyOverlay = Resources.Load("Skins/PowerupSkins/empty") as Texture;
        GetComponent<BallMaterialFitToScene>().ChangeOverlayTexture(emptyOverlay);
    }
}

using UnityEngine;

public class DemoDotScript : MonoBehaviour {
    public Color dotColor;
    public Texture dotTexture;
    public bool useTexture = false;

    private MeshRenderer meshRe;
    private Material matDot;

    
	
    void Start() {
        meshRe = GetComponent<MeshRenderer>();
        // Color channels run from 0 to 1, so 255 simply clamps to fully opaque.
        dotColor.a = 255.0f;
        meshRe.material.SetColor("_Color", dotColor);
        if (useTexture)
            meshRe.material.SetTexture("_MainTex", dotTexture);
        // Clears any overlay the prefab's material may carry; this needs a BallMaterialFitToScene
        // component on the same object.
        Texture textTex = Resources.Load("Skins/PowerupSkins/empty") as Texture;
        GetComponent<BallMaterialFitToScene>().ChangeOverlayTexture(textTex);
    }
}

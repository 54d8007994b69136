/*
 * Wraps a food object's Renderer and Transform, cached in Awake, so callers can reparent it,
 * recolor its material and place it locally; the setters rely on Awake having run.
 */
using UnityEngine;

public class SnakeFood:MonoBehaviour{

    private Renderer foodRenderer;
    private Transform foodTransform;

    // Use this for initialization
    private void Awake () {
        this.foodRenderer = GetComponent<Renderer>();
        this.foodTransform = GetComponent<Transform>();
    }

    public void SetParent(Transform parent){
        foodTransform.SetParent(parent);
    }
    public void SetColor(Color color){
        foodRenderer.material.color = color;
    }
    public void SetLocalPosition(Vector3 localPos){
        foodTransform.localPosition = localPos;
    }
}

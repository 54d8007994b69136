/*
 * Lets other code recolor and place one quad: Awake caches its Renderer and Transform, and every
 * other method goes through those cached components, so calls made before Awake find them null.
 */
using UnityEngine;

public class ColorQuad : MonoBehaviour
{
    Renderer quadRenderer;
    Transform quadTransform;

    void Awake()
    {
        quadRenderer = GetComponent<Renderer>();
        quadTransform = GetComponent<Transform>();
    }

    public void SetColor(Color color)
    {
        quadRenderer.material.color = color;
    }

    public Color GetColor()
    {
        return quadRenderer.material.color;
    }

    public void SetParent(Transform parent)
    {
        quadTransform.SetParent(parent);
    }

    public void SetLocalPosition(Vector3 localPos)
    {
        quadTransform.localPosition = localPos;
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene data: on the game scene's FPS text, shows the frames per second the player loop runs at,
/// from the engine's frame time, counted over half a second.
/// </summary>
public class FpsText : MonoBehaviour
{
    int frames;
    float elapsed;

    void Update()
    {
        frames++;
        elapsed += Time.deltaTime;
        if (elapsed < 0.5f) return;
        GetComponent<Text>().text = Mathf.RoundToInt(frames / elapsed) + " FPS";
        frames = 0;
        elapsed = 0f;
    }
}

/*
 * Sets a radar blip's color and size from a category index that RadarObjectPool passes in.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarBlipScript : MonoBehaviour
{
    /// <summary>
    /// Z stays 1 in both scales, so only the 2D size changes.
    /// </summary>
    Vector3 scale = new Vector3(1, 1, 1);
    Vector3 bigScale = new Vector3(2, 2, 1);
    /// <summary>
    /// Cases 2, 7 and 8 double the blip's width and height; the others use normal size. Any other
    /// index leaves the color and scale from the blip's previous use, because blips are reused from
    /// a pool.
    /// </summary>
    public void SetColor(int caseSwitch)
    {
        switch (caseSwitch)
        {
            case 1:
                gameObject.GetComponent<Image>().color = Color.cyan;
                gameObject.transform.localScale = scale;
                break;

            case 2:
                gameObject.GetComponent<Image>().color = Color.red;
                gameObject.transform.localScale = bigScale;
                break;

            case 3:
                gameObject.GetComponent<Image>().color = Color.green;
                gameObject.transform.localScale = scale;
                break;

            case 4:
                gameObject.GetComponent<Image>().color = Color.magenta;
                gameObject.transform.localScale = scale;
                break;

            case 5:
                gameObject.GetComponent<Image>().color = Color.black;
                gameObject.transform.localScale = scale;
                break;

            case 6:
                gameObject.GetComponent<Image>().color = Color.yellow;
                gameObject.transform.localScale = scale;
                break;

            case 7:
                gameObject.GetComponent<Image>().color = Color.white;
                gameObject.transform.localScale = bigScale;
                break;

            case 8:
                gameObject.GetComponent<Image>().color = Color.black;
                gameObject.transform.localScale = bigScale;
                break;
        }
    }
}

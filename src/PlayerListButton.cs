/*
 * A selectable player entry whose Click toggles flagClick and a light blue highlight on its Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListButton : MonoBehaviour
{
    [HideInInspector] public int idPlayer;
    
    [HideInInspector] public Text playerName;

   
    [HideInInspector] public bool flagClick;
    Color oldColor;

    private void Start()
    {
        // Keeps the starting colour so that deselecting can restore it.
        oldColor = GetComponent<Image>().color;
    }

    private void Update()
    {
        // Each frame an unselected button is reset to its starting colour, so clearing flagClick
        // from elsewhere also removes the highlight.
        if (!flagClick)
        {
            GetComponent<Image>().color =oldColor;
        }
    }

    public void Click()
    {
        if (!flagClick)
        {
            GetComponent<Image>().color = new Color(0.55f, 0.89f, 0.97f);
            flagClick = true;
        }
        else
        {
            GetComponent<Image>().color = oldColor;
            flagClick = false;
        }

    }

    public void SetButton(int playerID, string playerName)
    {
       this.playerName.text = playerName;
        idPlayer = playerID;
        // A Text on the same object, if there is one, also gets the name.
        var label = GetComponent<Text>();
        if (label != null)
            label.text = this.playerName.text;
    }
}

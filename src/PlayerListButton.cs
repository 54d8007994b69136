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
        oldColor = GetComponent<Image>().color;
    }

    private void Update()
    {
        if (flagClick == false)
        {
            GetComponent<Image>().color =oldColor;
        }
    }

    public void Click()
    {
        if (flagClick == false)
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

    public void setButton(int playerID, string playerName)
    {
       this.playerName.text = playerName;
        idPlayer = playerID;
        var textBuf = GetComponent<Text>();
        if (textBuf != null)
            textBuf.text = this.playerName.text;
    }
}

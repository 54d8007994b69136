/*
 * A button for one team in a list. SetButton stores the team id and references, and a click closes
 * the list through the custom team panel and sends a join request for that team.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerJoinTeamButon : MonoBehaviour
{
    [SerializeField] private MultiplayerController multiPlayer;
    [SerializeField] private CustomTeam custemTeam;


    public int idTeam;

    [SerializeField] private Text teamName;

    public void click()
    {
        custemTeam.CloseList();
        multiPlayer.TeamRequest(idTeam);
    }

    public void SetButton(int id, string teamName, MultiplayerController controller, CustomTeam customTeamPanel)
    {
        idTeam = id;
        this.teamName.text = teamName;
        multiPlayer = controller;
        custemTeam = customTeamPanel;
    }

}

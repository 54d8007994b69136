/*
 * A team member row that shows the name set through SetPlayer and, every frame, shows a kick
 * button and a leader crown based on who leads the party. Only the leader sees kick buttons, on
 * rows other than their own, and KickClick asks the multiplayer controller to remove that row's
 * player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerInTeam : MonoBehaviour
{
    [SerializeField] public CustomTeam customTeam;
    [SerializeField] public MultiplayerController multiPlayer;

    [SerializeField] private GameObject buttonKick;

    [SerializeField] private GameObject crow;

    [SerializeField] private YourTeam yourTeam;

    public int idPlayer;

    public Text playerName;


    private void Start()
    {
        buttonKick.SetActive(false);
        crow.SetActive(false);
    }

    private void Update()
    {
        // Needs GameManager.GM.LocalPlayer and yourTeam.party to be set from the first frame on.
        if (GameManager.GM.LocalPlayer.Id == yourTeam.party.playerLeaderId)
        {
            if (GameManager.GM.LocalPlayer.Id == idPlayer)
            {
                crow.SetActive(true);
                buttonKick.SetActive(false);

            }
            else
            {
                buttonKick.SetActive(true);
            }
        }
        else
        {
            buttonKick.SetActive(false);
            crow.SetActive(false);
        }

        // Runs after the branches above, so the leader's row shows the crown even for viewers who
        // are not the leader.
        if(yourTeam.party.playerLeaderId == idPlayer)
        {
            crow.SetActive(true);
        }
    }

    public void SetPlayer(int id, string name, YourTeam teamPanel, CustomTeam customTeamPanel, MultiplayerController controller)
    {
        idPlayer = id;
        playerName.text = name;
        yourTeam = teamPanel;
        customTeam = customTeamPanel;
        multiPlayer = controller;
    }

   public void KickClick()
    {
        Debug.Log("===========KickClick() id: " + idPlayer + "================");
        multiPlayer.LeaveTeam(idPlayer);
    }

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The party popup: an invitation to a team, or a player asking to join mine. Accepting answers
/// with the matching team call, a join request for an invitation and an invitation for a request,
/// and the server joins the two.
/// </summary>
public class CloadInv : MonoBehaviour
{
    [SerializeField] private GameObject popup;
    [SerializeField] private Text messageLabel;
    [SerializeField] private MultiplayerController multiplayerController;

    private int invitingTeamId = -1;
    private int requestingPlayerId = -1;

    public void InvitePlayer(int teamId, string teamName)
    {
        invitingTeamId = teamId;
        requestingPlayerId = -1;
        messageLabel.text = GameManager.GM.language.GetLockit("#team_invite", teamName);
        popup.SetActive(true);
    }

    public void InvitedTeam(PlayerDot player, int teamId)
    {
        requestingPlayerId = player.Id;
        invitingTeamId = -1;
        messageLabel.text = GameManager.GM.language.GetLockit("#team_join_request", player.Name);
        popup.SetActive(true);
    }

    public void Accept()
    {
        if (invitingTeamId != -1)
        {
            multiplayerController.TeamRequest(invitingTeamId);
        }
        else if (requestingPlayerId != -1)
        {
            multiplayerController.TeamInvite(requestingPlayerId);
        }
        Decline();
    }

    public void Decline()
    {
        invitingTeamId = -1;
        requestingPlayerId = -1;
        popup.SetActive(false);
    }
}

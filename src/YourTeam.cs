/*
 * Runs the local player's custom-team panel: creating a team, sending invites, leaving, removing
 * members, joining, and collapsing or expanding the panel. The current team is held in party. Its
 * members appear as PlayerInTeam rows under yourTeamBoard, and the static
 * TeamPlayer.TeamByPlayerId maps player ids to team ids. PlayerKick looks up row i and
 * party.PlayerList[i] together, so the rows must stay in the same order as the list. When the
 * local player is removed, party falls back to the partyList entry keyed by DEFAULT_TEAM_ID.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class YourTeam : MonoBehaviour
{
    /// <summary>
    /// Key in multiPlayer.partyList of the entry that party falls back to once the local player
    /// leaves a team.
    /// </summary>
    private const int DEFAULT_TEAM_ID = -1;

    [SerializeField]
    private GameObject teamBoard;


    [SerializeField]
    private GameObject yourTeamBoard;


    [SerializeField]
    private GameObject buttonInv;

    [SerializeField]
    private GameObject buttonLeave;

    [SerializeField]
    private GameObject panelPlayerListContent;

    [SerializeField]
    private GameObject canvasPlayerList;

    // kontener z gracz do zaproszenia
    [SerializeField]
    private GameObject playerContent;

    [SerializeField]
    private GameObject buttonInvRequest;
    [SerializeField]
    private GameObject playerTeam;
    [SerializeField]
    private GameObject leaderboadScore;
    [SerializeField]
    private Text teamName;
    [HideInInspector]
    public bool inTeam = false;

    [SerializeField]
    private MultiplayerController multiPlayer;
    [SerializeField]
    private CustomTeam customTeam;

    [SerializeField]
    private GameObject teamNameLabel;
    [SerializeField]
    private GameObject teamContent;
    [SerializeField]
    private GameObject arrow;
    [SerializeField]
    private EventSystem eventSystem;
    /// <summary>
    /// showPosition is the label's position in the scene; closePosition is the create-team button's
    /// position, where the label moves when the panel is collapsed.
    /// </summary>
    private Vector2 showPosition;
    private Vector2 closePosition;
    public TeamPlayer  party = new TeamPlayer();
    /// <summary>
    /// Starts expanded and is toggled only by ClickShow.
    /// </summary>
    private bool isShow = true;    

    /// <summary>
    /// Both positions are captured here, so Start must have run before ClickShow is used.
    /// </summary>
    private void Start()
    {
        teamBoard.SetActive(false);
        buttonInvRequest.SetActive(false);
        showPosition = teamNameLabel.transform.position;
        closePosition = customTeam.buttonCreateTeam.transform.position;
    }

    

    /// <summary>
    /// The local player becomes leader and the first row. Invites queued in
    /// customTeam.cacheInvPlayer are then sent, and the queue is cleared so they are not sent again
    /// with a later team.
    /// </summary>
    public void TeamCreate(TeamPlayer team)
    {
        inTeam = true;
        teamBoard.SetActive(true);

        leaderboadScore.SetActive(false);

        teamName.text = team.name;
        Logger.Log("============Nazwa teamu: " + teamName.text + "==================");
        party = team;
        // This changes the leader on the object passed in as team.
        party.playerLeaderId = GameManager.GM.LocalPlayer.Id;

        //    Dodawanie gracza do LB

        TeamPlayer.PlayerByTeam player = new TeamPlayer.PlayerByTeam(GameManager.GM.LocalPlayer.Id, GameManager.GM.LocalPlayer.Name);
        // Each row is created, parented, then set to scale one, because SetParent keeps the world
        // scale and so changes the local scale.
        GameObject gameObj = Instantiate(playerTeam);

        PlayerInTeam playerInTeam = gameObj.GetComponent<PlayerInTeam>();
        if (playerInTeam != null)
        {
            Logger.Log("Dodawanie gracza do LB id: " + player.playerId + " name:" + player.playerName);
            playerInTeam.SetPlayer(player.playerId, player.playerName, this, customTeam, multiPlayer);
        }
        gameObj.transform.SetParent(yourTeamBoard.transform);
        gameObj.transform.localScale = Vector3.one;

        //       Wysylanie invite playerom
        for (int i = 0; i < customTeam.cacheInvPlayer.Count; i++)
        {
            // One TeamInvite goes out per cached id, in queue order, and duplicate ids are sent
            // twice.
            Logger.Log("Wysłanie zapro do gracza o id: " + customTeam.cacheInvPlayer[i]);
            multiPlayer.TeamInvite(customTeam.cacheInvPlayer[i]);
        }
        customTeam.cacheInvPlayer.Clear();

    }

    /// <summary>
    /// Swaps the team board for the player list and shows the button that sends the chosen invites.
    /// </summary>
    public void InvClick()
    {
        panelPlayerListContent.SetActive(true);
        canvasPlayerList.SetActive(true);
        teamBoard.SetActive(false);
        buttonInvRequest.SetActive(true);
    }


    /// <summary>
    /// Closes the list via CloseCLick, then invites every listed player whose flagClick is set and
    /// clears the flag so the next round starts with none selected. Every child of playerContent
    /// must carry a PlayerListButton.
    /// </summary>
    public void InvReqestClick()
    {
        teamBoard.SetActive(true);
        buttonInvRequest.SetActive(false);
        CloseCLick();
        for (int i = 0; i < playerContent.transform.childCount; i++)
        {
            Transform childObj = playerContent.transform.GetChild(i);
            PlayerListButton player = childObj.GetComponent<PlayerListButton>();

            if (player.flagClick)
            {
                Logger.Log("Wysłanie zapro do gracza o ID: " + player.idPlayer);
                multiPlayer.TeamInvite(player.idPlayer);
                player.flagClick = false;
            }
        }
    }

    /// <summary>
    /// Only hides the board, restores the create and join buttons and sends LeaveTeam. inTeam,
    /// party and the rows are reset by PlayerKick when it gets the local player's id.
    /// </summary>
    public void LeaveClick()
    {
        teamBoard.SetActive(false);
        multiPlayer.LeaveTeam(GameManager.GM.LocalPlayer.Id);
        customTeam.buttonCreateTeam.SetActive(true);
        customTeam.buttonJoinTeam.SetActive(true);
        leaderboadScore.SetActive(true);
    }

    /// <summary>
    /// Removes one member. For the local player it clears the whole panel and falls back to the
    /// default party; for anyone else it removes that member's row and list entry.
    /// </summary>
    public void PlayerKick(int id)
    {
        // This path returns from inside the list loop, so the other-member code below never runs
        // for the local player's own id.
        if(GameManager.GM.LocalPlayer.Id == id )
        {          
            TeamPlayer.TeamByPlayerId.Remove(id);
            inTeam = false;
            teamBoard.SetActive(false);
            leaderboadScore.SetActive(true);
            customTeam.buttonCreateTeam.SetActive(true);
            customTeam.buttonJoinTeam.SetActive(true);
            // The loop runs backwards because detaching a child shifts the later indices: with
            // three rows it removes 2, then 1, then 0.
            for (int i = yourTeamBoard.transform.childCount - 1; i >= 0; i--)
            {
                Transform childObj = yourTeamBoard.transform.GetChild(i);
                childObj.SetParent(null);
                Destroy(childObj.gameObject);
            }
            for (int j = 0; j < party.PlayerList.Count; j++)
            {
                if (party.PlayerList[j].playerId == id)
                {
                    if (party.playerLeaderId == id)
                    {
                        // Leadership passes to the next member, wrapping to the first: with
                        // [A,B,C], removing B makes C leader and removing C makes A leader.
                        if (party.PlayerList.Count > 1)
                            party.playerLeaderId = party.PlayerList[(j + 1) % party.PlayerList.Count].playerId;
                    }

                    party.PlayerList.RemoveAt(j);
                    // When the last member goes, the team is removed from partyList and from
                    // CustomTeam. Either way party then falls back to the default entry.
                    if(party.PlayerList.Count == 0)
                    {
                        multiPlayer.partyList.Remove(party.id);
                        customTeam.DeleteTeam(party.id);


                        leaderboadScore.SetActive(true);
                        // partyList must contain the DEFAULT_TEAM_ID key here.
                        party = multiPlayer.partyList[DEFAULT_TEAM_ID];
                        return;
                    }
                    leaderboadScore.SetActive(true);
                    party = multiPlayer.partyList[DEFAULT_TEAM_ID];
                    return;

                }
            }
        }

        // Row i is matched to PlayerList[i] by index, so this relies on rows and list entries
        // sharing one order and the list being at least as long as the rows.
        for (int i = 0; i < yourTeamBoard.transform.childCount; i++)
        {

            if(party.PlayerList[i].playerId == id)
            {
                Transform childObj = yourTeamBoard.transform.GetChild(i);
                PlayerInTeam player = childObj.GetComponent<PlayerInTeam>();
                if (player != null)
                {
                    // The row's own idPlayer is checked before destroying it, and only one row is
                    // removed.
                    if (player.idPlayer == id)
                    {
                        Logger.Log("======Znaleziona gracza o id: " + id + "=========");
                        childObj.SetParent(null);
                        Destroy(childObj.gameObject);
                        break;
                    }
                }
            }
        }
      
     
        // If the kicked member was leader, leadership passes to the next entry in the list (the
        // first after the last) before this one is removed.
        for(int i = 0; i < party.PlayerList.Count; i++)
        {
          if(party.PlayerList[i].playerId == id)
            {
                if(party.playerLeaderId == id && party.PlayerList.Count > 1)
                {
                    party.playerLeaderId = party.PlayerList[(i + 1) % party.PlayerList.Count].playerId;
                }
                // The mapping is dropped before the list entry, and return stops after the first
                // match, so a second entry with the same id stays.
                if (TeamPlayer.TeamByPlayerId.ContainsKey(id))
                {
                    TeamPlayer.TeamByPlayerId.Remove(id);
                }
                party.PlayerList.RemoveAt(i);
                return;
            }
        }
    }
    /// <summary>
    /// Adds a row and maps the id to party.id only if it has no mapping yet, so an existing mapping
    /// to another team is kept.
    /// </summary>
    public void AddPlayer(int idPlayer,string playerName)
    {
        GameObject gameObj = Instantiate(playerTeam);

        PlayerInTeam playerInTeam = gameObj.GetComponent<PlayerInTeam>();
        if (playerInTeam != null)
        {
            Logger.Log("Dodawanie gracza do LB id: " + idPlayer + " name:" + playerName);
            playerInTeam.SetPlayer(idPlayer, playerName, this, customTeam, multiPlayer);
        }
        gameObj.transform.SetParent(yourTeamBoard.transform);
        gameObj.transform.localScale = Vector3.one;
        if (!TeamPlayer.TeamByPlayerId.ContainsKey(idPlayer))
        {
            TeamPlayer.TeamByPlayerId.Add(idPlayer, party.id);
        }
    }

    /// <summary>
    /// Returns from the player list to the team board and hides the score leaderboard, without
    /// sending any invites.
    /// </summary>
    public void CloseCLick()
    {
        panelPlayerListContent.SetActive(false);
        canvasPlayerList.SetActive(false);
        buttonInvRequest.SetActive(false);
        teamBoard.SetActive(true);
        leaderboadScore.SetActive(false);

    }

    /// <summary>
    /// Uses whatever party is already set for the name and members. The joining player is mapped to
    /// party.id, and rows are added for every entry in party.PlayerList.
    /// </summary>
    public void PlayerJoin(TeamPlayer.PlayerByTeam player)
    {
        Logger.Log("===========Wywolanie player join============");

        teamBoard.SetActive(true);
        leaderboadScore.SetActive(false);
        customTeam.buttonCreateTeam.SetActive(false);
        customTeam.buttonJoinTeam.SetActive(false);
        inTeam = true;
        teamName.text = party.name;
        if (!TeamPlayer.TeamByPlayerId.ContainsKey(player.playerId))
        {
            TeamPlayer.TeamByPlayerId.Add(player.playerId, party.id);
        }
        // AddPlayer also maps each member to party.id if that member has no mapping yet.
        for (int i = 0; i < party.PlayerList.Count; i++)
        {
           
            AddPlayer(party.PlayerList[i].playerId, party.PlayerList[i].playerName);
            Logger.Log("Dodanie: id: " + party.PlayerList[i].playerId + " nazwa: " + party.PlayerList[i].playerName);
        }
    }

    /// <summary>
    /// Toggles between expanded and collapsed. Collapsing moves the label onto the create-team
    /// button, shows the score leaderboard and hides the invite and leave buttons and the member
    /// list.
    /// </summary>
    public void ClickShow()
    {
        Vector3 scale = arrow.transform.localScale;
        // Negating the y scale flips the arrow each time, so it points the other way for each
        // state.
        scale.y *= -1;
        arrow.transform.localScale = scale;
        if (isShow)
        {
            teamNameLabel.transform.position = closePosition;
            isShow = false;
        }
        else
        {
            teamNameLabel.transform.position = showPosition;
            isShow = true;
        }
        leaderboadScore.SetActive(!isShow);
        buttonInv.SetActive(isShow);
        buttonLeave.SetActive(isShow);
        teamContent.SetActive(isShow);
    }

}

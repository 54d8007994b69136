/*
 * Controls the team menu in a multiplayer room by switching panels between leaderboard,
 * create-team and join-team views. AddPlayer and AddTeam instantiate button prefabs under two
 * content containers. DeletePlayer and DeleteTeam remove the first button whose id matches.
 * PrepareCreateTeam collects the player buttons marked with flagClick into cacheInvPlayer, clears
 * their marks and calls multiPlayer.TeamCreate. Nothing here empties cacheInvPlayer, so the ids
 * gathered by successive calls accumulate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CustomTeam : MonoBehaviour {

    [SerializeField]
    public GameObject buttonCreateTeam;
    [SerializeField]
    public GameObject buttonJoinTeam;
    [SerializeField]
    public GameObject panelCreateTeam;

    [SerializeField]
    private GameObject teamFFA;

    [SerializeField]
    private GameObject canvasPlayerList;

    [SerializeField]
    private GameObject panelContentPlayer;

    

    [SerializeField]
    private GameObject panelPlayerList;

    [SerializeField]
    private GameObject inputFieldTeamName;

    [SerializeField]
    private GameObject buttonCreateConfirm;

    [SerializeField]
    private GameObject canvasTamList;

    [SerializeField]
    private GameObject teamListContent;

    [SerializeField]
    private GameObject teamList;

    [SerializeField]
    private GameObject leaderBoard;

    [SerializeField]
    private GameObject buttonInvReqest;

    [SerializeField]
    private MultiplayerController multiPlayer;

    [SerializeField]
    private Text teamName;

    [SerializeField]
    private YourTeam yourTeam;

    public GameObject playerJoinTeamButton;

    public GameObject playerListButton;


    /// <summary>
    /// Stored only behind the WriteText property; nothing else in this class reads it.
    /// </summary>
    private bool writeText;

    /// <summary>
    /// Ids of players selected for an invite, appended by PrepareCreateTeam.
    /// </summary>
    public List<int> cacheInvPlayer = new List<int>();


    void Awake()
    {
        // The free-for-all panel appears only in FFA and MINI_FFA rooms. This is set in
        // Awake, before Start hides the other panels.
        teamFFA.SetActive(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.FFA || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.MINI_FFA );

        // Start hides these same canvases again, so both stay hidden at startup whichever of the
        // two runs last.
        canvasPlayerList.SetActive(false);
        canvasTamList.SetActive(false);
    }
   
    void Start()
    {
        teamList.SetActive(false);
        inputFieldTeamName.SetActive(false);
        buttonCreateConfirm.SetActive(false);
        panelPlayerList.SetActive(false);
        teamListContent.SetActive(true);
        canvasPlayerList.SetActive(false);
        canvasTamList.SetActive(false);
    }

    public void JoinTeam()
    {
        // The join view hides the create-team controls and the leaderboard, and shows the team
        // list.
        teamList.SetActive(true);
        canvasTamList.SetActive(true);
        leaderBoard.SetActive(false);
        buttonCreateTeam.SetActive(false);
        buttonJoinTeam.SetActive(false);
        inputFieldTeamName.SetActive(false);
        panelPlayerList.SetActive(false);
        canvasPlayerList.SetActive(false);
    }

    public void CloseList()
    {
        // When the player is in a team, closing is handed to yourTeam; otherwise the default
        // layout with the leaderboard is restored.
        if(yourTeam.inTeam)
        {
            yourTeam.CloseCLick();
        }
        else
        if (!yourTeam.inTeam)
        {
            teamList.SetActive(false);
            canvasTamList.SetActive(false);

            inputFieldTeamName.SetActive(false);
            leaderBoard.SetActive(true);
            buttonCreateConfirm.SetActive(false);

            buttonCreateTeam.SetActive(true);
            buttonJoinTeam.SetActive(true);
            panelPlayerList.SetActive(false);
            buttonInvReqest.SetActive(false);
            canvasPlayerList.SetActive(false);
        }
    }

    public void CreateTeam()
    {
        buttonCreateConfirm.SetActive(true);
        leaderBoard.SetActive(false);
        inputFieldTeamName.SetActive(false);
        buttonCreateTeam.SetActive(false);
        buttonJoinTeam.SetActive(false);
        panelPlayerList.SetActive(true);
        canvasPlayerList.SetActive(true);
        
    }


    public void AddPlayer(int id, string playerName)
    {

        Logger.Log("====================Dodowanie gracza do listy =====================");
            

        
            GameObject go = Instantiate(playerListButton);
            go.transform.SetParent(panelContentPlayer.transform);
        // SetParent keeps the world transform by default, which can change the local scale, so the
        // scale is reset to one after reparenting.
        go.transform.localScale = Vector3.one;


            PlayerListButton playerButton = go.GetComponent<PlayerListButton>();
            // A prefab without PlayerListButton is still added, but its id and name stay unset.
            if (playerButton != null)
            {
                playerButton.SetButton(id, playerName);
            }
        
    
    }

    public void AddTeam(int id, string teamName, TeamPlayer team)
    {
        Logger.Log("================Dodowanie TEamu=============");
            GameObject go = Instantiate(playerJoinTeamButton);
            go.transform.SetParent(teamListContent.transform);
        go.transform.localScale = Vector3.one;

            PlayerJoinTeamButon teamButton = go.GetComponent<PlayerJoinTeamButon>();
            if (teamButton != null)
            {
                // The button receives the controller and this component along with its id and
                // name.
                teamButton.SetButton(id, teamName, multiPlayer, this);
            }
        
    }

    public void DeleteTeam(int idTeam)
    {
        Logger.Log("=========================Wyłowanie Delete Team=====================");
        // Stops at the first child whose id matches, so duplicate ids need one call each.
        for (int i = teamListContent.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = teamListContent.transform.GetChild(i);
            PlayerJoinTeamButon target = child.GetComponent<PlayerJoinTeamButon>();
            if (target.idTeam == idTeam)
            {
                    Logger.Log("======Znaleziona TEam o id: " + idTeam +"=========");
                    // Destroy is deferred to the end of the frame, and detaching first makes
                    // childCount drop right away.
                    child.SetParent(null);
                    Destroy(child.gameObject);
                    return;
            }
        }
    }

    public void DeletePlayer(int idPlayer)
    {
        Logger.Log("=========================Wyłowanie Delete Player=====================");
        for (int i = panelContentPlayer.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = panelContentPlayer.transform.GetChild(i);
            PlayerListButton target = child.GetComponent<PlayerListButton>();
            if (target.idPlayer == idPlayer)
            {
                child.SetParent(null);
                Destroy(child.gameObject);
                return;
            }
        }
    }


    public void PrepareCreateTeam()
    {
        leaderBoard.SetActive(true);
        buttonCreateConfirm.SetActive(false);
        panelPlayerList.SetActive(false);
        canvasPlayerList.SetActive(false);
        inputFieldTeamName.SetActive(false);

        Logger.Log("================Pobieranie danych z przycisków===============");
        int length = panelContentPlayer.transform.childCount;

        // TeamCreate receives this empty string.
        string newTeamName = string.Empty;

        for (int i = 0; i < length; i++)
        {
            Transform child = panelContentPlayer.transform.GetChild(i);
            PlayerListButton childComp = child.GetComponent<PlayerListButton>();
            // flagClick marks a selected player; clearing it leaves the list unselected the next
            // time it opens.
            if (childComp.flagClick)
            {
                cacheInvPlayer.Add(childComp.idPlayer);
                childComp.flagClick = false;
            }
        }


        // The team is requested after the selected ids are cached.
        multiPlayer.TeamCreate(newTeamName);
        
        Logger.Log("===============Moje id :" + GameManager.GM.LocalPlayer.Id + "===============");
    }

    /// <summary>
    /// A plain wrapper around writeText with no checks.
    /// </summary>
    public bool WriteText
    {
        get
        {
            return this.writeText;
        }

        set
        {
            this.writeText = value;
        }
    }
}

/*
 * Polls the multiplayer controller every half second for the active players and, while
 * GameManager.GM.AdminView is set, draws an immediate-mode admin panel through OnGUI. The panel
 * lists the players in a scroll view. Picking one stores it in the static trackedPlayerDot and
 * shows its name, id and mass, and the "- Board -" row clears that choice. A ban button toggles a
 * form whose text is kept in private fields across frames. Submit validates those fields, sends a
 * ban command built by GameManager.GM.commands through clientToServer, and resets the form.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ObjectAdminView : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one selection. It is set by a player row and cleared only
    /// by the "- Board -" row.
    /// </summary>
    public static PlayerDot trackedPlayerDot;
    /// <summary>
    /// Replaced as a whole on each refresh. It stays null until a multiplayer controller exists,
    /// and while it is null the panel draws nothing.
    /// </summary>
    private Dictionary<int, PlayerDot> activePlayerDictionary;

    private Vector2 scrollPosition = Vector2.zero;
    private Vector2 offset = new Vector2(10f, 15f);

    //Ban parameters
    private int banPlayerID = -1;
    private string banReason = string.Empty;
    private string banSignature = string.Empty;
    private string banMagicString = string.Empty;
    /// <summary>
    /// Kept as the raw typed text. GetBanTime parses it at validation and again at submit.
    /// </summary>
    private string banTime = string.Empty;
    /// <summary>
    /// True while the ban form is shown. The ban button toggles it and ClearBanForm resets it.
    /// </summary>
    private bool banState;

    // Use this for initialization
    void Start()
    {
        // Cancels any Invoke calls already scheduled on this component, so the refresh is never
        // scheduled twice. It then runs at once and every 0.5 seconds after.
        CancelInvoke();
        InvokeRepeating("UpdateActivePlayerList", 0, 0.5f);
    }

    private void UpdateActivePlayerList()
    {
        // With no controller, the previous dictionary is kept as it is.
        if (GameManager.GM.MultiplayerController == null) { return; }
        activePlayerDictionary = GameManager.GM.MultiplayerController.GetActivePlayerList();
    }

    private void OnGUI()
    {
        if (!GameManager.GM.AdminView)
            return;
        
        ShowAdminView();
    }

    private void ShowAdminView()
    {   
        if (activePlayerDictionary == null) { return; }

        // Reserves one 25-pixel row per player plus two, so the board row and the last row fit.
        // For example, 4 players give 150, and the 100-pixel view then scrolls.
        float scrollViewheight = 25 * (activePlayerDictionary.Count + 2);

        // Panel origin, reset on every draw. All rectangles below are placed relative to it.
        offset.x = 5;
        offset.y = 30;

        GUI.Box(new Rect(offset.x, offset.y, 140, 135), "Camera:");
        scrollPosition = GUI.BeginScrollView(new Rect(offset.x + 5, offset.y + 25, 130, 100), scrollPosition, new Rect(0, 0, 100, scrollViewheight));

        if (GUI.Button(new Rect(0, 0, 130, 20), "- Board -"))
        {
            ClearBanForm();
            trackedPlayerDot = null;
        }

        int nextButtonId = 1;
        foreach (KeyValuePair<int, PlayerDot> entry in activePlayerDictionary)
        {
            // A row click tracks the player and presets the ban target but does not open the form.
            if (GUI.Button(new Rect(0, 25 * nextButtonId, 130, 20), entry.Value.Name))
            {
                trackedPlayerDot = entry.Value;
                banPlayerID = entry.Value.Id;
            }
            nextButtonId++;
        }
        GUI.EndScrollView();

        if (trackedPlayerDot != null)
        {
            GUI.Box(new Rect(offset.x, offset.y + 140, 140, 135), "Player properties:");
            GUI.Label(new Rect(offset.x + 5, offset.y + 140 + 22, 130, 20), "name: " + trackedPlayerDot.Name);
            GUI.Label(new Rect(offset.x + 5, offset.y + 140 + 44, 130, 20), "id: " + trackedPlayerDot.Id);
            GUI.Label(new Rect(offset.x + 5, offset.y + 140 + 66, 130, 20), "mass: " + (int)trackedPlayerDot.GetMass());
            
            if (GUI.Button(new Rect(offset.x + 5, offset.y + 140 + 88 + 5, 130, 20), "ban"))
            {
                banPlayerID = trackedPlayerDot.Id;
                // A second press hides the form without clearing what was typed.
                banState = !banState;
            }
        }

        if (banState)
        {
            // Placed to the right of the 140-wide boxes and level with the properties box.
            GUI.Box(new Rect(offset.x + 130 + 10 + 5, offset.y + 140, 180, 242), "Ban Form:");

            GUI.Label(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 22, 180, 20), "reason:");
            banReason = GUI.TextField(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 44, 170, 20), banReason, 40);

            GUI.Label(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 66, 180, 20), "signature:");
            banSignature = GUI.TextField(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 88, 170, 20), banSignature, 40);

            GUI.Label(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 110, 180, 20), "magic string:");
            banMagicString = GUI.TextField(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 132, 170, 20), banMagicString, 40);

            GUI.Label(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 154, 180, 20), "time in hours (0 = perm):");
            // The 5-character limit caps the hours at 99999.
            banTime = GUI.TextField(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 176, 170, 20), banTime, 5);
            
            if (GUI.Button(new Rect(offset.x + 130 + 10 + 10, offset.y + 140 + 198 + 15, 60, 20), "cancel"))
            {
                ClearBanForm();
            }

            if (GUI.Button(new Rect(offset.x + 130 + 10 + 10 + 110, offset.y + 140 + 198 + 15, 60, 20), "submit"))
            {
                SubmitBanForm();
            }
        }
    }

    /// <summary>
    /// Returns -1 on text that is not a number, which validation treats as invalid; a typed negative
    /// number is rejected too. Other parse errors, such as overflow, are not caught here.
    /// </summary>
    private int GetBanTime()
    {
        try
        {
           // Empty text throws FormatException and returns -1, so a blank time is rejected rather
           // than read as permanent.
           return Convert.ToInt32(banTime);
        }
        catch (FormatException e)
        {
            Logger.LogError("GetBanTime - Format Exception: " + e.ToString());
            return -1;
        }
    }

    private bool IsBanFormValid()
	{
		// A target and all three texts are required. A time of 0 passes.
		return banPlayerID != -1 
			&& banReason != string.Empty 
			&& banSignature != string.Empty 
			&& banMagicString != string.Empty
			&& GetBanTime() >= 0;
	}

    private void SubmitBanForm()
    {
        if(IsBanFormValid())
        {
            Logger.Log("SubmitBanForm:" + GetBanTime());
            // The command is built first and then sent as a separate step.
            var banCommand = GameManager.GM.commands.SendBan(banPlayerID, banReason, banSignature, banMagicString, GetBanTime());
            GameManager.GM.clientToServer.SendCommand(banCommand);
            // The form is reset only after a send. An invalid form stays open with its text
            // intact.
            ClearBanForm();
        }
    }

    /// <summary>
    /// Leaves trackedPlayerDot in place, so the properties box stays visible after cancel or
    /// submit.
    /// </summary>
    private void ClearBanForm()
    {
        banState = false;
        banPlayerID = -1;
        banReason = string.Empty;
        banSignature = string.Empty;
        banMagicString = string.Empty;        
        banTime = string.Empty;
    }
}

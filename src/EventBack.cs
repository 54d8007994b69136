using System;
using UnityEngine;

/// <summary>
/// The back key: each frame it is pressed, BackBehaviour runs, which the open window sets to its
/// way back. Lives beside GameManager and survives scene loads.
/// </summary>
public class EventBack : MonoBehaviour
{
    public enum Scenes
    {
        MENU,
        IN_GAME
    }

    public static Action BackBehaviour;
    public static Scenes CurrentScene = Scenes.MENU;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && BackBehaviour != null)
        {
            BackBehaviour();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        if (level == 0)
        {
            CurrentScene = Scenes.MENU;
        }
    }

    /// <summary>
    /// An ad has closed; the player goes on where the ad was shown.
    /// </summary>
    public static void OnQuitAfterAd()
    {
        Logger.Log("Back after ad in scene " + CurrentScene);
    }
}

/*
 * Every half second, shows for each of the first three zones the share of its tiles painted blue
 * and the share painted red. It also records the highest mass the local player has reached, which
 * MaxPlayerMass lets other code read or reset. Both repeating calls start in Start and are
 * cancelled in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The paint leaderboard: for each zone the share of tiles each team has painted, and the local
/// player's highest mass of this life for the premium respawn.
/// </summary>
public class DominationLeaderboard : MonoBehaviour
{
    private const int ZONE_COUNT = 3;

    [SerializeField] private Image lbSwitchOn;
    [SerializeField] private Image lbSwitchOff;
    [SerializeField] private GameObject leaderboardList;

    public List<Text> zoneTexts;

    private float maxPlayerMass;

    private void Awake()
    {
        foreach (Text zone in zoneTexts)
        {
            // Labels start empty, since updates are skipped until the local player is ready.
            zone.text = string.Empty;
        }
        maxPlayerMass = 0f;
    }

    private void Start()
    {
        InvokeRepeating("UpdateLeaderboard", 0f, 0.5f);
        InvokeRepeating("SavePlayerMaxMass", 0f, 0.5f);
    }

    private void OnDestroy()
    {
        CancelInvoke();
    }

    private void UpdateLeaderboard()
    {
        if (!gameObject.activeInHierarchy || !GameManager.GM.IsLocalPlayerReady())
        {
            return;
        }

        // Bounded by both the zone count and the label count, so a list with fewer than three
        // labels is never indexed out of range.
        for (int i = 0; i < ZONE_COUNT && i < zoneTexts.Count; i++)
        {
            AreaInfo area = GameManager.GM.colorQuads.GetArea(i);
            if (area == null)
            {
                // A zone with no area info keeps whatever text it last showed.
                continue;
            }
            // Blue comes first and red second. Each is worked out on its own as a share of all
            // tiles in the zone.
            zoneTexts[i].text = string.Format("{0} {1}: {2}% / {3}%", GameManager.GM.language.GetLockit("#zone"), i + 1,
                Percent(area.blueQuads, area.allQuads), Percent(area.redQuads, area.allQuads));
        }
    }

    private static int Percent(int quads, int allQuads)
    {
        // An empty zone shows 0%. Otherwise, for example, 37 of 120 tiles gives 100*37/120 =
        // 30.83, which rounds to 31.
        return allQuads == 0 ? 0 : Mathf.RoundToInt(100f * quads / allQuads);
    }

    private void SavePlayerMaxMass()
    {
        if (GameManager.GM.LocalPlayer != null && GameManager.GM.LocalPlayer.GetMass() > maxPlayerMass)
        {
            maxPlayerMass = GameManager.GM.LocalPlayer.GetMass();
        }
    }

    public void ToogleLeaderboard()
    {
        leaderboardList.SetActive(!leaderboardList.activeInHierarchy);
        // The switch images read the list's state after it was toggled, so the On image shows
        // while the list is hidden.
        lbSwitchOn.gameObject.SetActive(!leaderboardList.activeInHierarchy);
        lbSwitchOff.gameObject.SetActive(leaderboardList.activeInHierarchy);
    }

    public float MaxPlayerMass
    {
        get { return maxPlayerMass; }
        set { maxPlayerMass = value; }
    }
}

/*
 * Every half second, hides all pooled radar blips and places one for each active player and each
 * special object within a mass-dependent range of the local player. Each offset is scaled and
 * clamped into the radar's rectangle. Blips are inactive children taken from a list. When an
 * update finds more targets in range than the pool holds, the extras are not drawn, and the pool
 * then grows to the next power of two for later updates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadarObjectPool : MonoBehaviour
{
    public GameObject radarDotPrefab;
    public GameObject radar;

    /// <summary>
    /// Recomputed on every RadarUpdate, so a value set in the inspector lasts only until the first
    /// update.
    /// </summary>
    [SerializeField]
    private float radarResolution;
    private float radarFov;
    private int radarWidth;
    private int radarHeight;

    private Vector3 heading = new Vector3();
    private Vector3 newPos = new Vector3();
    private PlayerDot localPlayer;

    private List<GameObject> radarDotPool = new List<GameObject>();
    /// <summary>
    /// Tracks the pool size; EnlargeRadarPool raises it.
    /// </summary>
    private int dotAmount = 2;
    private float timeAcc = 0f;

    void Start()
    {
        // Make Pool of Radar Dots
        for (int i = 0; i < dotAmount; i++)
        {
            GameObject radarDot = Instantiate(radarDotPrefab, radar.transform.position, Quaternion.identity) as GameObject;
            radarDot.transform.SetParent(radar.transform);
            radarDot.SetActive(false);
            radarDotPool.Add(radarDot);
        }
        // Half the radar's width and height, used as clamp bounds. The width is cast to int before
        // halving, so a width of 201 gives 100.
        radarWidth = (int)radar.transform.GetComponent<RectTransform>().rect.width / 2;
        radarHeight = (int)radar.transform.GetComponent<RectTransform>().rect.height / 2;
    }

    void LateUpdate()
    {
        timeAcc += Time.deltaTime;
        // The timer is reset to 0 rather than reduced by 0.5, so any time beyond the threshold is
        // dropped.
        if (timeAcc >= 0.5f)
        {
            RadarUpdate();
            timeAcc = 0f;
        }
    }

    /// <summary>
    /// Activates and places the first inactive blip. Returns null when all blips are in use, and
    /// that target is not shown this update.
    /// </summary>
    private GameObject GetAvailableDot(Vector3 position, int colorIndex)
    {
        foreach (GameObject radarDot in radarDotPool)
        {
            if (!radarDot.activeSelf)
            {
                radarDot.SetActive(true);
                radarDot.GetComponent<RadarBlipScript>().SetColor(colorIndex);
                radarDot.transform.localPosition = position;
                return radarDot;
            }
        }
        return null;
    }

    void RadarUpdate()
    {
        if (GameManager.GM.MultiplayerController == null || GameManager.GM.LocalPlayer == null)
        {
            return;
        }
        int displayDotAmount = 0;
        // Hiding every blip first keeps blips from the previous update from lingering.
        foreach (GameObject radarDot in radarDotPool)
        {
            radarDot.SetActive(false);
        }
        localPlayer = GameManager.GM.LocalPlayer;
        // Range grows with the square root of mass. Mass 10 gives sceneSizeX/5; mass 40 gives
        // twice that.
        radarResolution = (Config.sceneSizeX / 5f) * Mathf.Sqrt(localPlayer.GetMass() / 10f);
        // The zoom divisor never drops below 2 and rises above it only when mass exceeds 300.
        radarFov = Mathf.Max(2f, Mathf.Sqrt(localPlayer.GetMass() / 75f));

        Vector3 localPlayerPosition = localPlayer.GetPosition();
        Dictionary<int, PlayerDot> playersDic = GameManager.GM.MultiplayerController.GetActivePlayerList();
        foreach (PlayerDot dot in playersDic.Values)
        {
            Vector3 dotPos = dot.GetPosition();
            if (dotPos != Vector3.zero && Vector3.Distance(dotPos, localPlayerPosition) < radarResolution)
            {
                DisplayPlayerDot(dot);
                displayDotAmount++;
            }
        }

        List<ObjectDot> objectsList = GameManager.GM.dots.DotsPool;
        for (int i = 0; i < objectsList.Count; i++)
        {
            ObjectDot dot = objectsList[i];
            // The counter counts every active object in range, including kinds that
            // DisplayObjectDot does not draw, so the pool is sized for all of them.
            if (dot.gameObject.activeInHierarchy && Vector3.Distance(dot.LocalPos, localPlayerPosition) < radarResolution)
            {
                DisplayObjectDot(dot);
                displayDotAmount++;
            }
        }
        // Growth happens after drawing, so targets that got no blip this time appear from the next
        // update.
        if (displayDotAmount > dotAmount)
        {
            EnlargeRadarPool(displayDotAmount);
        }
    }

    void DisplayPlayerDot(PlayerDot dot)
    {
        heading = dot.GetPosition() - localPlayer.GetPosition();
        // The offset is scaled onto the radar and clamped to the half-extents, so distant targets
        // sit on the radar's edge.
        newPos.x = Mathf.Clamp(heading.x * Config.sceneSizeX / radarWidth / radarFov, -radarWidth, radarWidth);
        newPos.y = Mathf.Clamp(heading.y * Config.sceneSizeY / radarHeight / radarFov, -radarHeight, radarHeight);
        // Strictly more than 1.3 times the local mass uses index 2. With a local mass of 100, a
        // mass of 131 gets index 2 and 130 gets index 1.
        if (dot.GetMass() > (1.3 * localPlayer.GetMass()))
        {
            GetAvailableDot(newPos, 2);
        }
        else
        {
            GetAvailableDot(newPos, 1);
        }
    }

    void DisplayObjectDot(ObjectDot dot)
    {
        if (dot.IsVirus || dot.IsPoison || dot.IsBomb || dot.IsPowerup || dot.IsBall || dot.IsColumn)
        {
            heading = dot.LocalPos - localPlayer.GetPosition();
            newPos.x = Mathf.Clamp(heading.x * Config.sceneSizeX / radarWidth / radarFov, -radarWidth, radarWidth);
            newPos.y = Mathf.Clamp(heading.y * Config.sceneSizeY / radarHeight / radarFov, -radarHeight, radarHeight);
            // Each flag is checked on its own, so an object with several flags takes one blip per
            // flag.
            if (dot.IsVirus) { GetAvailableDot(newPos, 3); }
            if (dot.IsPoison) { GetAvailableDot(newPos, 4); }
            if (dot.IsBomb) { GetAvailableDot(newPos, 5); }
            if (dot.IsPowerup) { GetAvailableDot(newPos, 6); }
            if (dot.IsBall) { GetAvailableDot(newPos, 7); }
            if (dot.IsColumn) { GetAvailableDot(newPos, 8); }
        }
    }

    void EnlargeRadarPool(int count)
    {
        // Rounds count up to a power of two: 5 gives log2 ≈ 2.32, which rounds up to 3, giving 8.
        // A count of 8 stays 8.
        int newAmount = (int)Mathf.Pow(2, Mathf.Ceil(Mathf.Log(count, 2)));
        // The pool only grows; it never shrinks.
        if (newAmount > dotAmount)
        {
            for (int i = dotAmount; i < newAmount; i++)
            {
                GameObject radarDot = Instantiate(radarDotPrefab, radar.transform.position, Quaternion.identity) as GameObject;
                radarDot.transform.SetParent(radar.transform);
                radarDot.SetActive(false);
                radarDotPool.Add(radarDot);
            }
            dotAmount = newAmount;
        }
    }
}

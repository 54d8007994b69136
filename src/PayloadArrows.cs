/*
 * Keeps an on-screen pointer aimed from the local player toward a tracked ball in payload or
 * capture-the-flag rooms. Activate copies the ball sprite in those modes and schedules
 * FindSoccerDot to scan the dot pool every 4 seconds, storing the first matching dot. Update reads
 * that stored dot each frame and hides the arrow and ball images when the dot is missing or near.
 * Otherwise it places, sizes and rotates soccerArrow around the player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayloadArrows : MonoBehaviour
{
    /// <summary>
    /// Distance in world units below which the pointer is hidden, since the target is then close to
    /// the player.
    /// </summary>
    private const float MAX_VISIBILITY_DISTANCE = 7.5f;

    [SerializeField]
    private Image soccerArrow;
    [SerializeField]
    private Image arrow;
    [SerializeField]
    private Image ball;

    /// <summary>
    /// Set only by FindSoccerDot; Update tracks it only while it and its Parent are non-null.
    /// </summary>
    private ObjectDot bombRedDot = null;

    private void Start()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (bombRedDot != null && bombRedDot.Parent != null && GameManager.GM.IsLocalPlayerReady())
        {
            PlayerDot localPlayer = GameManager.GM.LocalPlayer;
            // The direction of this vector places and rotates the arrow, and its length decides
            // visibility.
            Vector2 difference = (Vector2)bombRedDot.transform.position - localPlayer.CenterOfMass();
            if (difference.magnitude < MAX_VISIBILITY_DISTANCE)
            {
                SetArrowVisibility(false);
                return;
            }
            else
            {
                SetArrowVisibility(true);
                float myMass = localPlayer.GetMass();
                float sizeIncrease = 0;
                if (myMass >= Config.dotMinMass)
                {
                    // With a minimum mass of 100 and a mass of 300, the increase is 2 and the
                    // arrow becomes 52 by 52.
                    sizeIncrease = (myMass - Config.dotMinMass) * 0.01f; // if min size shrinks, this should change too
                }
                Vector2 sizeDelta = soccerArrow.rectTransform.sizeDelta;
                sizeDelta.Set(50f + sizeIncrease, 50f + sizeIncrease); //based on mass
                soccerArrow.rectTransform.sizeDelta = sizeDelta;
                Vector3 soccerArrowPosition = soccerArrow.rectTransform.localPosition;
                // The arrow sits on a circle of this radius around its parent's origin. Example:
                // difference (3,4) normalizes to (0.6,0.8), and radius 1 scales to 80, giving
                // position (48,64).
                float playerRadius = localPlayer.GetRadius() * 80f;
                soccerArrowPosition.x = difference.normalized.x * playerRadius;
                soccerArrowPosition.y = difference.normalized.y * playerRadius;

                soccerArrow.rectTransform.localPosition = soccerArrowPosition;

                // Atan2 gives degrees counterclockwise from +x, and turning by -angle about
                // -forward equals turning by angle about forward. A target straight above gives 90
                // degrees.
                float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
                soccerArrow.transform.rotation = Quaternion.AngleAxis(-angle, -Vector3.forward);
            }
        }
        else
        {
            SetArrowVisibility(false);
        }


    }

    private void OnDestroy()
    {
        // Stops the repeating FindSoccerDot scan that Activate scheduled.
        CancelInvoke();
    }

    /// <summary>
    /// Only these two images are toggled; soccerArrow's own object stays active.
    /// </summary>
    private void SetArrowVisibility(bool visible)
    {
        arrow.gameObject.SetActive(visible);
        ball.gameObject.SetActive(visible);
    }

    public void FindSoccerDot()
    {
        // The scan stops at the first match; if nothing matches, bombRedDot keeps its previous
        // value.
        foreach (ObjectDot dot in GameManager.GM.dots.DotsPool)
        {
            // In CTF, a dot carried by a player with the FLAG effect is taken if its ball color is
            // exactly blue.
            if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF && dot.Parent != null && dot.Parent.ActivePowerupEffect == PowerupManager.PowerupType.FLAG)
            {
                if (dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.blue)
                {
                    bombRedDot = dot;
                    return;
                }
            }
            else
            {
                // Otherwise, only active ball dots other than SoccerArrow.SA's own soccerDot
                // qualify.
                if (dot != null && SoccerArrow.SA != null && SoccerArrow.SA.soccerDot != null &&
                    dot.Type == NewDotData.DotType.BALL && dot.Id != SoccerArrow.SA.soccerDot.Id && dot.isActiveAndEnabled)
                {
                    if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
                    {
                        if (dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.red)
                        {
                            bombRedDot = dot;
                            return;
                        }
                    }
                    else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
                    {
                        if (dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.red)
                        {
                            // A red ball at exactly the origin hides this whole object and the
                            // scan goes on; any other position shows it and tracks the ball.
                            if (dot.transform.position == Vector3.zero)
                            {
                                this.gameObject.SetActive(false);
                            }
                            else
                            {
                                this.gameObject.SetActive(true);
                                bombRedDot = dot;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // In other room types, the first qualifying ball is taken whatever its
                        // color.
                        bombRedDot = dot;
                        return;
                    }
                }
            }

        }
    }

    public void Activate()
    {
        if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
        {
            ball.sprite = SoccerArrow.SA.ball.sprite;
            // The method is called by name, first 4 seconds after activation and then every 4
            // seconds.
            InvokeRepeating("FindSoccerDot", 4f, 4f);
        }
        gameObject.SetActive(true);
    }

    public void SetColorToArrow(Color color)
    {
        var image = arrow.GetComponent<Image>();
        image.color = color;
    }

    public bool HasSoccerDot()
    {
        return bombRedDot != null;
    }
}

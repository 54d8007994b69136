/*
 * Shows an arrow at the edge of the local player that points to the match's target: a soccer ball,
 * the payload's blue ball or a CTF flag. Start sets the static instance, picks the icon sprite by
 * room type and hides the object until Activate. In PAYLOAD and CTF, Activate also rescans the dot
 * pool through FindSoccerDot. Each frame, Update hides the arrow when the target is within 7.5
 * units, and otherwise sizes, places and rotates it around the player.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SoccerArrow : MonoBehaviour {
	private const float MAX_VISIBILITY_DISTANCE = 7.5f;
	
    /// <summary>
    /// Holds the last instance whose Start ran.
    /// </summary>
    public static SoccerArrow SA;

    [SerializeField]
    private Image soccerArrow = null;

    [SerializeField]
    private Image arrow = null;

    [SerializeField]
    public Image ball = null;

    public Sprite ballSoccer;
    public Sprite ballBomb;
    public Sprite ballFlag;

    public ObjectDot soccerDot;

    private Vector3 startPosition = Vector3.zero;

    void Start() {

        SA = this;
        
        if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
        {
            ball.sprite = ballBomb;
        }
        else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
        {
            ball.sprite = ballFlag;
        }
        else
        {
            ball.sprite = ballSoccer;
        }

        gameObject.SetActive(false);
    }

    void Update() {
        
        // recalc directions
        if (soccerDot != null && soccerDot.Parent != null && GameManager.GM.IsLocalPlayerReady()) {
            
            var localPlayer = GameManager.GM.LocalPlayer;
            // Vector from the player's center of mass to the target, used both for the distance
            // check and for the direction.
            Vector2 vector = (Vector2)soccerDot.transform.position - localPlayer.CenterOfMass();

            if (vector.magnitude < MAX_VISIBILITY_DISTANCE) {
                this.SetArrowVisibility(false);
                return;
            } else {
                this.SetArrowVisibility(true);
            }
            
            // update pozicije
            float localPlayerMass = localPlayer.GetMass();
            // The arrow grows by 0.01 per unit of mass above dotMinMass. At 1000 above, it is 60
            // by 60; at or below the minimum, it stays 50 by 50.
            float localPlayerMassDistanceFactor = 0.0f;

            if (localPlayerMass >= Config.dotMinMass) {
                localPlayerMassDistanceFactor = (localPlayerMass - Config.dotMinMass) * 0.01f;
            }

            var sizeDelta = soccerArrow.rectTransform.sizeDelta;

            sizeDelta.Set(50 + localPlayerMassDistanceFactor, 50 + localPlayerMassDistanceFactor);

            soccerArrow.rectTransform.sizeDelta = sizeDelta;

            var pos = soccerArrow.rectTransform.localPosition;

            // The arrow sits on a circle of 80 times the player's radius, so a radius of 2 places
            // it 160 from the center along the direction.
            float distanceFromPlayer = localPlayer.GetRadius() * 80;

            pos.x = vector.normalized.x * distanceFromPlayer;
            pos.y = vector.normalized.y * distanceFromPlayer;

            soccerArrow.rectTransform.localPosition = pos;

            // update rotacije
            float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
            // AngleAxis(-angle, -forward) equals a rotation by angle around forward, which turns
            // the arrow's x axis toward the target. A target straight above gives 90°.
            soccerArrow.transform.rotation = Quaternion.AngleAxis(-angle, -Vector3.forward);
            
            return;
        }
        
        // With no target, a target without a parent, or a player that is not ready, the arrow and
        // icon are hidden.
        this.SetArrowVisibility(false);
    }
    
    private void SetArrowVisibility(bool visible) {
        // Only the arrow and icon children are toggled; the soccerArrow object itself stays
        // active.
        arrow.gameObject.SetActive(visible);
        ball.gameObject.SetActive(visible);
    }

    public void FindSoccerDot() {
        
        // The scan takes the first matching dot in pool order. If nothing matches, soccerDot keeps
        // its previous value.
        foreach (ObjectDot dot in GameManager.GM.dots.DotsPool) {

            // In CTF, a red dot whose parent carries the FLAG powerup is the target.
            if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF && dot.Parent != null && dot.Parent.ActivePowerupEffect == PowerupManager.PowerupType.FLAG)
            {
                if(dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.red)
                {
                    soccerDot = dot;
                    break;
                }
            }
            else if (dot.Type == NewDotData.DotType.BALL && dot.isActiveAndEnabled)
            {
                // In PAYLOAD, the first active blue ball is the target, and its position is
                // recorded as the start.
                if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
                {
                    if (dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.blue)
                    {
                        startPosition = dot.transform.position;
                        soccerDot = dot;
                        break;
                    }
                }
                else if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
                {
                    if (dot.GetComponentInChildren<BallMaterialFitToScene>().GetColor() == Color.blue)
                    {
                        soccerDot = dot;
                        break;
                    }
                }
                else
                {
                    // In other modes, the first active ball is the target.
                    soccerDot = dot;
                    break;
                }
            }
            
        }   
    }
    public void Activate() {

        if(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD || GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
        {
            // The first scan runs after 3 s and then every 3 s, so the target follows changes of
            // flag carrier or ball.
            InvokeRepeating("FindSoccerDot", 3.0f, 3.0f);
        }

        gameObject.SetActive(true);
    }

    public void SetColorToArrow(Color color) {
        Image image = arrow.GetComponent<Image>();
        image.color = color;
    }

    public bool HasSoccerDot() {
        // Unity's overloaded == also makes a destroyed dot count as null.
        return soccerDot != null;
    }

    private Vector3 GetStartPosition(Vector3 position)
    {
        // Vector3.zero marks the start as unset, so the first call stores the given position.
        if(startPosition == Vector3.zero)
        {
            startPosition = position;
        }

        return startPosition;
    }
}

/*
 * Keeps a name label on the shared PlayerNames canvas next to a game dot and shows short score
 * popups for it. InitializeDotName must run first: it reads the ObjectDot, builds the label text
 * and creates the label unless the dot is a virus or food. Update resizes the label and recomputes
 * its offset only when the mass changes, and LateUpdate then moves the label to the followed
 * object plus that offset. ShowPoints spawns a popup that iTween moves through the two animation
 * callbacks. Disabling the object destroys the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowAnotherObject : MonoBehaviour {
    public GameObject followThisObject;
    [SerializeField]
    public GameObject textGameobjectForBall;

    public GameObject imageEmoticonCloud;
    
    
    private GameObject canvasHUDobject;
    private GameObject ballText;
    private Canvas namesCanvas;
    private Text nameText;
    
    
    private string playerName;
    private float dotMass;
    /// <summary>
    /// Starts at 0, so the first Update after initialization with a nonzero mass always resizes the
    /// label.
    /// </summary>
    private float dotMassValueInPreviousFrame = 0.0f;
    private float textOffsetValue = 0.0f;
    private Vector3 textOffsetVector;

    private bool isVirus;
    private bool isFood;

    private ObjectDot dot;

    
    //POINTS
    private Text pointsText;
    private RectTransform pointsRectTransform;
    private Vector2 targetPointsPos;
    private Vector3 pointsOffset = new Vector3(1.0f, 1.0f, 0.0f);
    private Vector2 pointsAnchoredOffset = new Vector2(0.0f, 1.0f);


    void Awake () {
        // This default offset is used until the first mass change in Update replaces it.
        textOffsetValue = -0.5f;
        textOffsetVector = new Vector3(0.0f, textOffsetValue, 0.0f);
	}
	
	void Update () {
        // dot stays null until InitializeDotName runs, so nothing happens before then.
        if (!isVirus && !isFood && dot != null) {
            dotMass = dot.Mass;
            if (dotMass != dotMassValueInPreviousFrame && nameText != null) {
                // Half the mass plus 10, clamped to 50..300. Mass 100 gives 60, mass 20 gives 20
                // and is raised to 50, and mass 700 gives 360 and is cut to 300.
                nameText.fontSize = (int)dotMass / 2 + 10;
                
                if (nameText.fontSize < 50) {
                    nameText.fontSize = 50;
                }
                if (nameText.fontSize > 300) {
                    nameText.fontSize = 300;
                }

                // The label sits lower as mass grows: mass 300 gives -(1 + 0.15) = -1.15. Small
                // dots get extra steps down, so mass 30 ends at about -0.33 - 0.14 = -0.47.
                textOffsetVector.y = -(Mathf.Sqrt(dotMass / 300f) + dotMass / 2000f);
                if (dotMass < 72f)
                    textOffsetVector.y -= 0.035f;
                if (dotMass < 50f)
                    textOffsetVector.y -= 0.035f;
                if (dotMass < 36f)
                    textOffsetVector.y -= 0.07f;

                // The height is twice the font size so tall text fits; the width of 1 relies on
                // the horizontal overflow set in WriteTextToCanvas.
                nameText.rectTransform.sizeDelta = new Vector2(1f, nameText.fontSize + nameText.fontSize);
            }
            dotMassValueInPreviousFrame = dotMass;
        }
    }

    /// <summary>
    /// Runs after Update, so the label lands on the followed object's position for this frame using
    /// the offset just computed.
    /// </summary>
    void LateUpdate() {
        if (!isVirus && !isFood) {
            if (ballText == null || followThisObject == null)
                return;
            ballText.transform.position = followThisObject.transform.position + textOffsetVector;
        }
    }


    void OnDisable() {
        DestroyDotName();
    }

    void SetPlayerName() {
        playerName = dot.Parent.Name;
        // Level 0 marks a bot only for a plain player dot; any special dot type keeps the bare
        // name. Positive levels append a suffix such as (Lv 3), and negative levels add nothing.
        if (dot.Parent.Level == 0) {
            if (!dot.IsBomb && 
                !dot.IsFood && 
                !dot.IsPoison && 
                !dot.IsPowerup && 
                !dot.IsVirus && 
                !dot.IsBall && 
                !dot.IsColumn)
                playerName += " (Bot)";
        }
        else if (dot.Parent.Level > 0) {
            playerName += " (Lv " + dot.Parent.Level + ")";
        }
    }

    public void InitializeDotName() {
        dot = GetComponent<ObjectDot>();
        SetPlayerName();
        dotMass = dot.Mass;

        isVirus = dot.IsVirus;
        isFood = dot.IsFood;

        // GameObject.Find returns null when no object is named PlayerNames, and the next line
        // would then throw.
        canvasHUDobject = GameObject.Find("PlayerNames");
        namesCanvas = canvasHUDobject.GetComponent<Canvas>();
        if (!isVirus && !isFood) {
            WriteTextToCanvas();
        }
    }

    public void DestroyDotName() {
        playerName = "";
        Destroy(ballText);
    }

    public void WriteTextToCanvas() {
        ballText = Instantiate(textGameobjectForBall);
        ballText.transform.SetParent(namesCanvas.transform);
        
        nameText= ballText.GetComponent<Text>();
        nameText.color = new Color(0.0f, 0.0f, 0.0f);
        nameText.horizontalOverflow = HorizontalWrapMode.Overflow;
        nameText.alignment = TextAnchor.MiddleCenter;
        nameText.text = playerName;
        // The starting size equals the mass until the next Update applies the clamped formula.
        nameText.fontSize = (int)dotMass;

        ballText.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
    }

    /// <summary>
    /// Stops any running tween on this object, so an unfinished earlier popup is no longer moved;
    /// its callback will not come, so it is destroyed here.
    /// </summary>
    public void ShowPoints(float mass) {
        iTween.Stop(this.gameObject);
        if (pointsText != null) {
            Destroy(pointsText.gameObject);
        }

        // The popup is not held in ballText, so DestroyDotName leaves it alone; only the
        // completion callback or the next ShowPoints removes it.
        GameObject pointsObject = Instantiate(textGameobjectForBall, Vector3.zero,
                Quaternion.identity) as GameObject;
        pointsObject.transform.SetParent(namesCanvas.transform);
        pointsObject.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);

        pointsText = pointsObject.GetComponent<Text>();
        pointsText.transform.position = followThisObject.transform.position + pointsOffset;
        pointsText.color = Color.black;
        // The popup size follows the dot's current mass, while its text shows the gained mass
        // rounded toward zero, so 12.9 shows +12.
        pointsText.fontSize = (int)(dot.Mass * 0.5f) + 10;
        pointsText.text = string.Format("+{0}", (int)mass);

        pointsRectTransform = pointsText.GetComponent<RectTransform>();
        targetPointsPos = pointsRectTransform.anchoredPosition + pointsAnchoredOffset;

        // iTween reaches the two callbacks by the names given here on this game object. Renaming
        // either method stops the popup from moving or from being destroyed.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", pointsRectTransform.anchoredPosition,                                                                                                         
                                                    "to", targetPointsPos,                                                                                                          
                                                    "time", 1.5f,                                                                                                          
                                                    "onupdate", "OnAnimationUpdate",                                                                                                          
                                                    "oncomplete", "OnAnimationComplete"));        
    }

    private void OnAnimationComplete() {
        // Clearing the fields means the next ShowPoints does not try to destroy this popup again.
        Destroy(pointsText.gameObject);
        pointsRectTransform = null;
        pointsText = null;
    }

    private void OnAnimationUpdate(Vector2 position) {
        if (pointsRectTransform != null) {
            pointsRectTransform.anchoredPosition = position;
            Color c = pointsText.color;
            // Alpha is the share of the path still left: 1 at the start, 0.5 halfway and 0 at the
            // target, so the popup fades as it rises.
            c.a = (targetPointsPos - position).magnitude / pointsAnchoredOffset.magnitude;
            pointsText.color = c;
        }
    }
}

/*
 * Drives the main orthographic camera each frame from LateUpdate, choosing between following the
 * local player, following a player picked in admin view, or framing the whole board. When the
 * local player is gone and the game is over, it clears dispatchLateUpdate to stop per-frame
 * control and hands the camera to an iTween move and size animation back to the board view. Reset
 * turns per-frame control back on. It also runs timed fisheye and motion blur coroutines on image
 * effects attached to the same object, sharing one busy flag so only one effect runs at a time,
 * and plays UI feedback sounds unless muted.
 */
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class ObjectCamera : MonoBehaviour {
    public float screenHeightPercentage = 0.1f;
    public float cameraZoomSpeed = 0.3f;
    public float cameraMovementSpeed = 0.2f;
    public float maxOrthographicSize = 50f;
    /// <summary>
    /// While false, LateUpdate does nothing, leaving the camera to the end-of-game animation until
    /// Reset sets it back to true.
    /// </summary>
    private bool dispatchLateUpdate = true;
    /// <summary>
    /// Start, ViewBoard, ViewPlayerTracked and the end animation place the camera at this z.
    /// ViewPlayerLocal instead adds it to the player's position plus Vector3.back.
    /// </summary>
    public const float camZposition = -50;
    private Fisheye fisheye;
    private MotionBlur motionblur;
    private float targetOrtographicSize;
    private Vector3 targetCameraPosition;
    /// <summary>
    /// Both effect coroutines share this flag: set when one starts and cleared when it ends, so a
    /// fisheye or motion blur request made while either runs is dropped, not queued.
    /// </summary>
    private bool isCameraEffectAlreadyOn;


    void Start() {
        isCameraEffectAlreadyOn = false;
        fisheye = GetComponent<Fisheye>();
        motionblur = GetComponent<MotionBlur>();

        Camera.main.backgroundColor = Color.white;
        // Starts centred on the board. LateUpdate overrides this on the first frame while
        // dispatchLateUpdate is true.
        Camera.main.transform.position = new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY * 0.5f, camZposition);
    }

    /// <summary>
    /// Runs after all Update calls, so the camera reads positions already moved this frame. Admin
    /// view follows the tracked player if one is set, else shows the whole board.
    /// </summary>
    void LateUpdate() {
        if (!dispatchLateUpdate)
            return;

        if (GameManager.GM.AdminView) {
            if (ObjectAdminView.trackedPlayerDot != null) {
                ViewPlayerTracked();
            }
            else {
                ViewBoard();
            }
        }
        else {
            ViewPlayerLocal();
        }
    }

    void ViewPlayerLocal() {
        // Follows the player while the local player is ready, or, in a SLITHER room before game
        // over, while keepLastViewAfterDeath holds the view saved at death.
        if (GameManager.GM.IsLocalPlayerReady() || (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER && !GameManager.GM.gameOver && GameManager.keepLastViewAfterDeath)) {
            PlayerDot player = GameManager.GM.LocalPlayer;

            // In the SLITHER after-death case the player is not ready, so the stored GameManager
            // centre and size are used instead of live values.
            Vector3 position = (!GameManager.GM.IsLocalPlayerReady() && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) ? GameManager.lastCenterOfMass : player.CenterOfMass();

            targetCameraPosition = position + Vector3.back + new Vector3(0, 0, camZposition);
            targetOrtographicSize = (!GameManager.GM.IsLocalPlayerReady() && GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SLITHER) ? GameManager.lastOrthoSize : player.GetOrthoSize();

            transform.position = targetCameraPosition;
            // Eases the zoom toward the target at 20*deltaTime per frame, about a third of the gap
            // at 60 fps (20/60). A target at or above maxOrthographicSize snaps straight to the
            // cap.
            Camera.main.orthographicSize = targetOrtographicSize < maxOrthographicSize ? Mathf.Lerp(Camera.main.orthographicSize, targetOrtographicSize, 20*Time.deltaTime) : maxOrthographicSize;
        } else {
            // Before game over the board is shown each frame. Once gameOver is set, clearing
            // dispatchLateUpdate makes this branch run only once, starting the 2-second animations
            // below.
            dispatchLateUpdate = !GameManager.GM.gameOver;
            if (dispatchLateUpdate) {
                ViewBoard();
            } else {
                iTween.MoveTo(gameObject, new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY * 0.5f, camZposition), 2f);
                // iTween calls OnAnimationUpdate with each interpolated size and
                // OnAnimationComplete at the end, both by method name, so renaming those methods
                // stops the animation from reaching them.
                iTween.ValueTo(gameObject, iTween.Hash("from", Camera.main.orthographicSize, "to", Config.sceneSizeY * 0.5f, "time", 2f, "onupdate", "OnAnimationUpdate", "oncomplete", "OnAnimationComplete"));
            }
        }
    }

    void OnAnimationComplete() {
        // Releases the after-death view flag that ViewPlayerLocal reads and
        // ObjectDot.CheckIfPlayerIsDead sets.
        GameManager.keepLastViewAfterDeath = false;
    }

    void OnAnimationUpdate(float updatedValue) {
        Camera.main.orthographicSize = updatedValue;
    }

    /// <summary>
    /// The only way shown to resume per-frame camera control after the end-of-game animation.
    /// </summary>
    public void Reset() {
        dispatchLateUpdate = true;
    }

    void ViewBoard() {
        Vector3 position = Vector3.zero;
        position.x = Config.sceneSizeX * 0.5f;
        position.y = Config.sceneSizeY * 0.5f;
        position.z = camZposition;

        Camera.main.transform.position = position;
        // An orthographic size of half the scene height fits the full board height on screen.
        Camera.main.orthographicSize = Config.sceneSizeY * 0.5f;
    }

    void ViewPlayerTracked() {
        // Any exception, such as one from a tracked dot that is gone, is logged, and the camera
        // keeps last frame's position and size.
        try {
            PlayerDot player = ObjectAdminView.trackedPlayerDot;
            Vector3 position = player.GetPosition();
            position.z = camZposition;

            Camera.main.transform.position = position;
            Camera.main.orthographicSize = player.GetOrthoSize();
        }
        catch(System.Exception e) {
            Logger.Log(e.Message);
        }
    }

    /// <summary>
    /// Each of the three sound methods plays its sound only when the player's settings are not
    /// muted.
    /// </summary>
    public void PlayPostiveFeedBackSound() {
        if (!GameManager.GM.playerSettings.muteSounds)
            SoundManager.SM.PlaySound(SoundManager.Sound.SELECT);
    }

    public void PlayBackFeedBackSound() {
        if (!GameManager.GM.playerSettings.muteSounds)
            SoundManager.SM.PlaySound(SoundManager.Sound.BACK);
    }

    public void PlayTickFeedBackSound() {
        if (!GameManager.GM.playerSettings.muteSounds)
            SoundManager.SM.PlaySound(SoundManager.Sound.TICK);
    }

    /// <summary>
    /// Starts the fisheye sequence only if no effect is running. The arguments are a peak strength
    /// and three durations in seconds, for rise, hold and fall.
    /// </summary>
    public void CameraFisheye(float maxStrength, float timeToMaxStrength, float timeStrengthIsMaxed, float timeFromMaxStrengthToMin) {
        if (!isCameraEffectAlreadyOn) {
            isCameraEffectAlreadyOn = true;
            StartCoroutine(PerformFisheyeInTime(maxStrength, timeToMaxStrength, timeStrengthIsMaxed, timeFromMaxStrengthToMin));
        }
    }
    IEnumerator PerformFisheyeInTime(float maxStrength, float timeToMaxStrength, float timeStrengthIsMaxed, float timeFromMaxStrengthToMin) {
        // Strength changes in 0.01-second steps, so each step changes it by maxStrength/time/100
        // and the steps add up to about maxStrength. For example, maxStrength 2 over 0.5 s gives
        // 0.04 per step for 50 steps.
        float growthInOneSec = maxStrength / timeToMaxStrength / 100;
        float reductionInOneSec = maxStrength / timeFromMaxStrengthToMin / 100;
        fisheye.enabled = true;

        if (growthInOneSec > 0f)
        {
            for (float i = 0f; i < timeToMaxStrength; i += 0.01f)
            {
                fisheye.strengthX += growthInOneSec;
                fisheye.strengthY += growthInOneSec;
                yield return new WaitForSeconds(0.01f);
            }
        }

        if (timeStrengthIsMaxed > 0f)
        {
            for (float i = 0f; i < timeStrengthIsMaxed; i += 0.01f)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }

        if (reductionInOneSec > 0)
        {
            for (float i = 0f; i < timeFromMaxStrengthToMin; i += 0.01f)
            {
                // A step is skipped if it would take strength to zero or below, so strength stays
                // above zero.
                if (fisheye.strengthX - reductionInOneSec > 0f)
                {
                    fisheye.strengthX -= reductionInOneSec;
                    fisheye.strengthY -= reductionInOneSec;
                }
                yield return new WaitForSeconds(0.01f);
            }
        }

        // Disabling the effect and clearing the flag let the next fisheye or motion blur request
        // start.
        fisheye.enabled = false;
        isCameraEffectAlreadyOn = false;
    }



    /// <summary>
    /// Uses the same timing scheme as CameraFisheye, applied to MotionBlur.blurAmount and sharing
    /// its busy flag.
    /// </summary>
    public void CameraEffectMotionBlur(float maxStrength, float timeToMaxStrength, float timeStrengthIsMaxed, float timeFromMaxStrengthToMin) {
        if (!isCameraEffectAlreadyOn)
        {
            isCameraEffectAlreadyOn = true;
            StartCoroutine(PerformMotionBlurInTime(maxStrength, timeToMaxStrength, timeStrengthIsMaxed, timeFromMaxStrengthToMin));
        }

    }

    IEnumerator PerformMotionBlurInTime(float maxStrength, float timeToMaxStrength, float timeStrengthIsMaxed, float timeFromMaxStrengthToMin)
    {
        float growthInOneSec = maxStrength / timeToMaxStrength / 100;
        float reductionInOneSec = maxStrength / timeFromMaxStrengthToMin / 100;
        motionblur.enabled = true;
        if (growthInOneSec > 0f)
        {
            for (float i = 0f; i < timeToMaxStrength; i += 0.01f)
            {
                motionblur.blurAmount += growthInOneSec;
                yield return new WaitForSeconds(0.01f);
            }
        }

        if (timeStrengthIsMaxed > 0f)
        {
            for (float i = 0f; i < timeStrengthIsMaxed; i += 0.01f)
            {
                yield return new WaitForSeconds(0.01f);
            }
        }

        if (reductionInOneSec > 0)
        {
            for (float i = 0f; i < timeFromMaxStrengthToMin; i += 0.01f)
            {
                // As in the fisheye fall, a step that would drop blurAmount to zero or below is
                // skipped.
                if (motionblur.blurAmount - reductionInOneSec > 0f)
                {
                    motionblur.blurAmount -= reductionInOneSec;
                }
                yield return new WaitForSeconds(0.01f);
            }
        }

        motionblur.enabled = false;
        isCameraEffectAlreadyOn = false;
    }
}

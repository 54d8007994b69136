/*
 * Turns mobile input into an aim point for the local player and into one-shot presses of the
 * split, eject and powerup buttons. WorldPosition reads either the joystick or the first touch. A
 * touch that lands on a button rectangle leaves the aim around the player's center of mass instead
 * of moving it to the button. The button properties turn the held flag from each ButtonPress into
 * a press that is reported once, by counting consecutive reads. Start and SwitchInputHand place
 * the joystick and buttons on opposite screen sides and hide split and eject in SLITHER rooms.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
	[SerializeField]
	private GameObject mobileController;
	[SerializeField]
	private UltimateJoystick joystick;
	[SerializeField]
	private ButtonPress splitButtonHandler;
	[SerializeField]
	private ButtonPress ejectButtonHandler;
	[SerializeField]
	private ButtonPress powerupButtonHandler;
	[SerializeField]
	private UltimateButton splitButton;
	[SerializeField]
	private UltimateButton ejectButton;
	[SerializeField]
	private UltimateButton powerupButton;
	/// <summary>
	/// These rectangles are rebuilt from the cached RectTransforms on every dead-zone check, so
	/// they follow buttons that are moved by SwitchInputHand.
	/// </summary>
	private Rect splitZone;
	private Rect ejectZone;
	private Rect powerupZone;
	private RectTransform splitRT;
	private RectTransform ejectRT;
	private RectTransform powerupRT;
	private Vector2 worldPosition;
	private bool isButtonSplitDown;
	private bool isButtonEjectDown;
	private bool isPowerupDown;
	private bool isMobileInput;
	/// <summary>
	/// Counts how many reads in a row have seen the split handler pressed, and is reset to 0 by any
	/// read made while it is released.
	/// </summary>
	private int splitTouchCounter;
	private int ejectTouchCounter;
	private int powerupTouchCounter;
	/// <summary>
	/// Offset from the player's center of mass to the point where the last touch ended; zero means
	/// aim at the center itself.
	/// </summary>
	private Vector2 followDirection;
	/// <summary>
	/// In joystick mode this is recomputed on every WorldPosition read; in touch mode it is only
	/// ever set to true.
	/// </summary>
	private bool firstTouch;
	/// <summary>
	/// In joystick mode this returns JoystickPosition unchanged, with no camera conversion; in
	/// touch mode it returns a world point.
	/// </summary>
	public Vector2 WorldPosition
	{
		get
		{
			if (GameManager.GM.playerSettings.useMobileJoystick)
			{
				this.worldPosition.x = this.joystick.JoystickPosition.x;
				this.worldPosition.y = this.joystick.JoystickPosition.y;
				// True whenever the joystick is off its zero position.
				this.firstTouch = (this.worldPosition.x != 0f || this.worldPosition.y != 0f);
			}
			else if (Input.touchCount > 0)
			{
				// Only the first touch steers; any other fingers, such as one held on a button,
				// are ignored here.
				Touch touch = Input.GetTouch(0);
				// A touch on a button keeps the aim relative to the player, so pressing split or
				// eject does not pull the aim toward the button's screen position.
				if (this.IsInDeadZone(touch.position))
				{
					if (this.followDirection != Vector2.zero)
					{
						this.worldPosition = GameManager.GM.LocalPlayer.CenterOfMass() + this.followDirection;
					}
					else
					{
						this.worldPosition = GameManager.GM.LocalPlayer.CenterOfMass();
					}
					return this.worldPosition;
				}
				this.firstTouch = true;
				// Assigning to a Vector2 keeps only x and y of the converted point.
				this.worldPosition = Camera.main.ScreenToWorldPoint(touch.position);
				// The offset is stored when the finger lifts, so the aim keeps moving with the
				// player: with the center at (2,3) and the release at (5,7), followDirection is
				// (3,4) and later frames aim at center+(3,4).
				if (touch.phase == TouchPhase.Ended)
				{
					this.followDirection = this.worldPosition - GameManager.GM.LocalPlayer.CenterOfMass();
				}
				else
				{
					// While the finger is still down the offset is cleared, so only the final
					// release position is remembered.
					this.followDirection = Vector2.zero;
				}
			}
			else if (this.followDirection != Vector2.zero)
			{
				// With no touch, the aim follows the player at the remembered offset.
				this.worldPosition = GameManager.GM.LocalPlayer.CenterOfMass() + this.followDirection;
			}
			else
			{
				this.worldPosition = GameManager.GM.LocalPlayer.CenterOfMass();
			}
			return this.worldPosition;
		}
	}
	/// <summary>
	/// Reports true only on the first read after the button becomes pressed: reads while held give
	/// counter 1,2,3 and results true,false,false. Every read advances the counter, so it should be
	/// read once per frame by a single caller.
	/// </summary>
	public bool IsButtonSplitDown
	{
		get
		{
			if (this.splitButtonHandler.pressed)
			{
				this.splitTouchCounter++;
			}
			else
			{
				this.splitTouchCounter = 0;
			}
			this.isButtonSplitDown = (this.splitTouchCounter == 1);
			return this.isButtonSplitDown;
		}
	}
	/// <summary>
	/// Same one-read-per-press counting as IsButtonSplitDown, for the eject button.
	/// </summary>
	public bool IsButtonEjectDown
	{
		get
		{
			if (this.ejectButtonHandler.pressed)
			{
				this.ejectTouchCounter++;
			}
			else
			{
				this.ejectTouchCounter = 0;
			}
			this.isButtonEjectDown = (this.ejectTouchCounter == 1);
			return this.isButtonEjectDown;
		}
	}
	/// <summary>
	/// Same one-read-per-press counting as IsButtonSplitDown, for the powerup button.
	/// </summary>
	public bool IsPowerupDown
	{
		get
		{
			if (this.powerupButtonHandler.pressed)
			{
				this.powerupTouchCounter++;
			}
			else
			{
				this.powerupTouchCounter = 0;
			}
			this.isPowerupDown = (this.powerupTouchCounter == 1);
			return this.isPowerupDown;
		}
	}
	/// <summary>
	/// In this class only Start sets it, and always to true.
	/// </summary>
	public bool IsMobileInput
	{
		get
		{
			return this.isMobileInput;
		}
	}
	public bool FirstTouch
	{
		get
		{
			return this.firstTouch;
		}
	}
	/// <summary>
	/// RectTransforms are cached once here; the zones start empty and are filled only when
	/// IsInDeadZone calls ComputeZones.
	/// </summary>
	private void Awake()
	{
		this.splitRT = this.splitButton.gameObject.GetComponent<RectTransform>();
		this.ejectRT = this.ejectButton.gameObject.GetComponent<RectTransform>();
		this.powerupRT = this.powerupButton.gameObject.GetComponent<RectTransform>();
		this.splitZone = default(Rect);
		this.ejectZone = default(Rect);
		this.powerupZone = default(Rect);
	}
	private void Start()
	{
		this.worldPosition = Vector2.zero;
		this.splitTouchCounter = 0;
		this.ejectTouchCounter = 0;
		this.powerupTouchCounter = 0;
		// Buttons and joystick are positioned before the mobile controller is shown.
		this.SwitchInputHand();
		this.mobileController.SetActive(true);
		this.isMobileInput = true;
		this.followDirection = Vector2.zero;
		this.firstTouch = false;
		// SLITHER rooms get no split or eject button; the powerup button stays in every room type.
		this.splitButton.gameObject.SetActive(GameManager.GM.CurrentRoom.type != MasterServerCommand.RoomType.SLITHER);
		this.ejectButton.gameObject.SetActive(GameManager.GM.CurrentRoom.type != MasterServerCommand.RoomType.SLITHER);
	}
	/// <summary>
	/// Puts the joystick and the buttons on opposite sides: with useRightHand the joystick anchors
	/// right and all three buttons anchor left. It can be called again after the settings change.
	/// </summary>
	public void SwitchInputHand()
	{
		this.joystick.gameObject.SetActive(GameManager.GM.playerSettings.useMobileJoystick);
		this.joystick.anchor = (GameManager.GM.playerSettings.useRightHand ? UltimateJoystick.Anchor.RIGHT : UltimateJoystick.Anchor.LEFT);
		this.joystick.UpdatePositioning();
		this.splitButton.anchor = this.ejectButton.anchor = this.powerupButton.anchor = GameManager.GM.playerSettings.useRightHand ? UltimateButton.Anchor.LEFT : UltimateButton.Anchor.RIGHT;
		this.splitButton.UpdatePositioning();
		this.ejectButton.UpdatePositioning();
		this.powerupButton.UpdatePositioning();
	}
	/// <summary>
	/// Each button's position is used as the rectangle's x,y corner and its sizeDelta as width and
	/// height.
	/// </summary>
	private void ComputeZones()
	{
		this.splitZone.x = this.splitRT.position.x;
		this.splitZone.y = this.splitRT.position.y;
		this.splitZone.width = this.splitRT.sizeDelta.x;
		this.splitZone.height = this.splitRT.sizeDelta.y;
		this.ejectZone.x = this.ejectRT.position.x;
		this.ejectZone.y = this.ejectRT.position.y;
		this.ejectZone.width = this.ejectRT.sizeDelta.x;
		this.ejectZone.height = this.ejectRT.sizeDelta.y;
		this.powerupZone.x = this.powerupRT.position.x;
		this.powerupZone.y = this.powerupRT.position.y;
		this.powerupZone.width = this.powerupRT.sizeDelta.x;
		this.powerupZone.height = this.powerupRT.sizeDelta.y;
	}
	/// <summary>
	/// Edges are inclusive: with a split zone at x=800 and width 100, a touch at x=900 counts as
	/// inside. The result is true if the touch lies in any of the three zones.
	/// </summary>
	private bool IsInDeadZone(Vector3 touchPosition)
	{
		this.ComputeZones();
		return (this.splitZone.x <= touchPosition.x && this.splitZone.x + this.splitZone.width >= touchPosition.x && this.splitZone.y <= touchPosition.y && this.splitZone.y + this.splitZone.height >= touchPosition.y) || (this.ejectZone.x <= touchPosition.x && this.ejectZone.x + this.ejectZone.width >= touchPosition.x && this.ejectZone.y <= touchPosition.y && this.ejectZone.y + this.ejectZone.height >= touchPosition.y) || (this.powerupZone.x <= touchPosition.x && this.powerupZone.x + this.powerupZone.width >= touchPosition.x && this.powerupZone.y <= touchPosition.y && this.powerupZone.y + this.powerupZone.height >= touchPosition.y);
	}
}

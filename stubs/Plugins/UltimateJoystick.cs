// Stand-in for the on-screen joystick and button asset (UltimateJoystick, UltimateButton, UltimateButtonReceiver):
// the joystick's position and the buttons' presses are what the host's input sets.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public enum Anchor { LEFT, RIGHT }

    public Anchor anchor;

    /// <summary>The stick's offset from its centre, each axis from -1 to 1.</summary>
    public Vector2 JoystickPosition;

    public void UpdatePositioning() { }
}

public class UltimateButton : MonoBehaviour
{
    public enum Anchor { LEFT, RIGHT }

    public Anchor anchor;

    public void UpdatePositioning() { }

    /// <summary>A press: the receivers on this button hear down, then up.</summary>
    public void Press(bool down)
    {
        foreach (UltimateButtonReceiver receiver in GetComponents<UltimateButtonReceiver>())
        {
            if (down) receiver.UltimateButtonDown();
            else receiver.UltimateButtonUp();
        }
    }
}

public class UltimateButtonReceiver : MonoBehaviour
{
    public virtual void UltimateButtonDown() { }
    public virtual void UltimateButtonUp() { }
}

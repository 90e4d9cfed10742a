// Stand-in for the EasyTouch plug-in: on-screen buttons and joystick that the host presses and moves, and the touch-up event.
using UnityEngine;

public class EasyButton : MonoBehaviour
{
	public delegate void ButtonDownHandler(string buttonName);
	public delegate void ButtonUpHandler(string buttonName);

	public static event ButtonDownHandler On_ButtonDown;
	public static event ButtonUpHandler On_ButtonUp;

	public bool enable = true;
	public bool isPressed; // stand-in only

	// stand-in only: fires On_ButtonDown with the button object's name unless the button is disabled
	public void Press()
	{
		if (!enable) return;
		isPressed = true;
		if (On_ButtonDown != null) On_ButtonDown(gameObject.name);
	}

	// stand-in only
	public void Release()
	{
		isPressed = false;
		if (enable && On_ButtonUp != null) On_ButtonUp(gameObject.name);
	}
}

public class EasyJoystick : MonoBehaviour
{
	public bool enable = true;
	public Vector2 JoystickAxis; // stand-in only: set by the host
}

public class Gesture
{
}

public class EasyTouch : MonoBehaviour
{
	public delegate void TouchUpHandler(Gesture gesture);

	public static event TouchUpHandler On_TouchUp;

	// stand-in only: a touch was released
	public static void RaiseTouchUp()
	{
		if (On_TouchUp != null) On_TouchUp(new Gesture());
	}
}

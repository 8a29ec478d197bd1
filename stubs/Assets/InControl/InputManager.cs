// Stand-in for InControl (game controller input): no controller is attached here, so the active device is an empty one whose controls are never pressed.
namespace InControl
{
	public static class InputManager
	{
		public static readonly InputDevice ActiveDevice = new InputDevice();
	}

	public class InputDevice
	{
		public readonly InputControl LeftBumper = new InputControl();
	}

	public class InputControl
	{
		public bool IsPressed { get { return false; } }
	}
}

// Replacement for TeamUtility's input manager (outside code): one binding (button, digital,
// analog or mouse axis) and how it reads the UnityEngine stand-in's input.
using UnityEngine;

namespace TeamUtility.IO
{
	public class AxisConfiguration
	{
		private const int GenericJoystickButton0 = 330;	// KeyCode.JoystickButton0 (any pad)
		private const int Joystick1Button0 = 350;		// KeyCode.Joystick1Button0
		private const int ButtonsPerJoystick = 20;

		public string name;
		public int joystick;
		public InputType type = InputType.Button;
		public KeyCode positive = KeyCode.None;
		public KeyCode negative = KeyCode.None;
		public KeyCode altPositive = KeyCode.None;
		public KeyCode altNegative = KeyCode.None;
		public int axis;
		public bool invert;

		public AxisConfiguration Clone()
		{
			return (AxisConfiguration)MemberwiseClone();
		}

		public float GetValue()
		{
			float value;
			switch (type)
			{
				case InputType.Button:
					return GetButton() ? 1f : 0f;
				// Held keys give exactly -1, 0 or 1 at once. This stub has no sensitivity,
				// gravity, snap or dead zone, while TeamUtility's axis settings use these to
				// smooth and filter the value.
				case InputType.DigitalAxis:
					value = (IsHeld(positive, altPositive) ? 1f : 0f) - (IsHeld(negative, altNegative) ? 1f : 0f);
					break;
				case InputType.AnalogAxis:
					value = Input.GetJoystickAxisRaw(joystick, axis);
					break;
				case InputType.MouseAxis:
					value = Input.GetMouseAxisRaw(axis);
					break;
				default:
					return 0f;
			}
			return invert ? -value : value;
		}

		public bool GetButton()
		{
			return IsHeld(positive, altPositive);
		}

		public bool GetButtonDown()
		{
			return Input.GetKeyDown(ResolveKey(positive)) || Input.GetKeyDown(ResolveKey(altPositive));
		}

		public bool GetButtonUp()
		{
			return Input.GetKeyUp(ResolveKey(positive)) || Input.GetKeyUp(ResolveKey(altPositive));
		}

		private bool IsHeld(KeyCode key, KeyCode altKey)
		{
			return Input.GetKey(ResolveKey(key)) || Input.GetKey(ResolveKey(altKey));
		}

		/// <summary>A generic JoystickButtonN becomes this axis's pad's Joystick{J+1}ButtonN.</summary>
		private KeyCode ResolveKey(KeyCode key)
		{
			int code = (int)key;
			if (code >= GenericJoystickButton0 && code < GenericJoystickButton0 + ButtonsPerJoystick)
			{
				return (KeyCode)(Joystick1Button0 + ButtonsPerJoystick * joystick + (code - GenericJoystickButton0));
			}
			return key;
		}
	}
}

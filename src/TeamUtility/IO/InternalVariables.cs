/*
 * Declares the key and axis scan callbacks, the load and save contracts for input configuration
 * lists together with a default configuration name, and the kinds of input an axis can be.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeamUtility.IO
{
	public delegate bool KeyScanHandler( KeyCode key, params object[] args );

	public delegate bool AxisScanHandler( int axis, params object[] args );

	public interface IInputLoader
	{
		void Load( out List<InputConfiguration> inputConfigurations, out string defaultConfig );
	}

	public interface IInputSaver
	{
		void Save( List<InputConfiguration> inputConfigurations, string defaultConfiguration );
	}
	
	public enum InputType
	{
		Button,
		MouseAxis,
		DigitalAxis,
		AnalogAxis
	}
}

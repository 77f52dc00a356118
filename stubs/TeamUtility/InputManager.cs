// Replacement for TeamUtility's input manager (outside code): holds the input configurations
// (loaded from Resources/InputBindings.xml) and answers axis/button queries by axis name from the
// current configuration. State is static; the component only reloads the bindings file on Awake.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace TeamUtility.IO
{
	public class InputManager : MonoBehaviour
	{
		private const string BindingsResource = "InputBindings";

		private static List<InputConfiguration> m_configurations = new List<InputConfiguration>();
		private static InputConfiguration m_currentConfiguration;
		private static bool m_loaded;

		private void Awake()
		{
			Reload();
		}

		/// <summary>Loads the bindings file again (configurations made at run time are kept).</summary>
		private static void Reload()
		{
			m_loaded = true;
			TextAsset bindings = Resources.Load(BindingsResource) as TextAsset;
			if (bindings == null)
			{
				Debug.LogError("InputManager: bindings resource '" + BindingsResource + "' not found");
				return;
			}
			try
			{
				Load(new InputLoaderXML(bindings.text));
			}
			catch (XmlException e)
			{
				Debug.LogError("InputManager: cannot read '" + BindingsResource + "': " + e.Message);
			}
		}

		/// <summary>
		/// Replaces the loaded configurations with the loader's. Configurations not in the loader's set
		/// (such as one made by CreateInputConfiguration) are kept, so that whoever holds one still
		/// finds it by name, whether this runs before or after its creator's Awake.
		/// </summary>
		private static void Load(IInputLoader loader)
		{
			List<InputConfiguration> loaded;
			string defaultConfig;
			loader.Load(out loaded, out defaultConfig);
			m_loaded = true;
			foreach (InputConfiguration config in m_configurations)
			{
				if (Find(loaded, config.name) == null)
				{
					loaded.Add(config);
				}
			}
			string currentName = m_currentConfiguration != null ? m_currentConfiguration.name : defaultConfig;
			m_configurations = loaded;
			m_currentConfiguration = Find(m_configurations, currentName) ?? Find(m_configurations, defaultConfig);
		}

		public static InputConfiguration GetConfiguration(string name)
		{
			EnsureLoaded();
			return Find(m_configurations, name);
		}

		public static InputConfiguration CreateInputConfiguration(string name)
		{
			EnsureLoaded();
			InputConfiguration config = new InputConfiguration(name);
			if (m_currentConfiguration != null && m_currentConfiguration.name == name)
			{
				m_currentConfiguration = config;
			}
			m_configurations.RemoveAll(c => c.name == name);
			m_configurations.Add(config);
			return config;
		}

		public static void SetConfiguration(string name)
		{
			InputConfiguration config = GetConfiguration(name);
			if (config == null)
			{
				Debug.LogWarning("InputManager: no input configuration named '" + name + "'");
				return;
			}
			m_currentConfiguration = config;
		}

		public static bool DeleteAxisConfiguration(string configName, string axisName)
		{
			InputConfiguration config = GetConfiguration(configName);
			return config != null && config.axes.RemoveAll(a => a.name == axisName) > 0;
		}

		public static AxisConfiguration CopyAxisConfiguration(string configName, string axisName, int joystick, AxisConfiguration source)
		{
			InputConfiguration config = GetConfiguration(configName);
			if (config == null || source == null)
			{
				return null;
			}
			AxisConfiguration copy = source.Clone();
			copy.name = axisName;
			copy.joystick = joystick;
			config.axes.RemoveAll(a => a.name == axisName);
			config.axes.Add(copy);
			return copy;
		}

		/// <summary>Sets the keys of a button in the current configuration; nothing if it is missing.</summary>
		public static void AssignButton(string buttonName, KeyCode positive, KeyCode altPositive)
		{
			AxisConfiguration axis = FindAxis(buttonName);
			if (axis != null)
			{
				axis.positive = positive;
				axis.altPositive = altPositive;
			}
		}

		// Reads: a name missing from the current configuration reads as 0 / false. No smoothing.
		public static float GetAxis(string name)
		{
			AxisConfiguration axis = FindAxis(name);
			return axis != null ? axis.GetValue() : 0f;
		}

		public static float GetAxisRaw(string name)
		{
			return GetAxis(name);
		}

		public static bool GetButton(string name)
		{
			AxisConfiguration axis = FindAxis(name);
			return axis != null && axis.GetButton();
		}

		public static bool GetButtonDown(string name)
		{
			AxisConfiguration axis = FindAxis(name);
			return axis != null && axis.GetButtonDown();
		}

		public static bool GetButtonUp(string name)
		{
			AxisConfiguration axis = FindAxis(name);
			return axis != null && axis.GetButtonUp();
		}

		private static AxisConfiguration FindAxis(string name)
		{
			EnsureLoaded();
			return m_currentConfiguration != null ? m_currentConfiguration.axes.Find(a => a.name == name) : null;
		}

		private static void EnsureLoaded()
		{
			if (!m_loaded)
			{
				Reload();
			}
		}

		private static InputConfiguration Find(List<InputConfiguration> configurations, string name)
		{
			return configurations.Find(c => c.name == name);
		}
	}
}

// Replacement for TeamUtility's input manager (outside code): reads configurations from XML text
// (see src/Resources/InputBindings.xml for the format).
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace TeamUtility.IO
{
	public class InputLoaderXML : IInputLoader
	{
		private readonly string m_xml;

		public InputLoaderXML(string xml)
		{
			m_xml = xml;
		}

		public void Load(out List<InputConfiguration> inputConfigurations, out string defaultConfig)
		{
			XElement root = XDocument.Parse(m_xml).Root;
			defaultConfig = (string)root.Attribute("defaultConfig");
			inputConfigurations = new List<InputConfiguration>();
			foreach (XElement configElement in root.Elements("InputConfiguration"))
			{
				InputConfiguration config = new InputConfiguration((string)configElement.Attribute("name"));
				foreach (XElement axisElement in configElement.Elements("AxisConfiguration"))
				{
					config.axes.Add(ReadAxis(axisElement));
				}
				inputConfigurations.Add(config);
			}
		}

		private static AxisConfiguration ReadAxis(XElement element)
		{
			AxisConfiguration axis = new AxisConfiguration();
			axis.name = (string)element.Attribute("name");
			axis.type = ReadEnum(element, "type", InputType.Button);
			axis.positive = ReadEnum(element, "positive", KeyCode.None);
			axis.negative = ReadEnum(element, "negative", KeyCode.None);
			axis.altPositive = ReadEnum(element, "altPositive", KeyCode.None);
			axis.altNegative = ReadEnum(element, "altNegative", KeyCode.None);
			axis.joystick = (int?)element.Attribute("joystick") ?? 0;
			axis.axis = (int?)element.Attribute("axis") ?? 0;
			axis.invert = (bool?)element.Attribute("invert") ?? false;
			return axis;
		}

		private static T ReadEnum<T>(XElement element, string attributeName, T fallback) where T : struct, Enum
		{
			string text = (string)element.Attribute(attributeName);
			if (string.IsNullOrEmpty(text))
			{
				return fallback;
			}
			T value;
			if (!Enum.TryParse(text, out value))
			{
				Debug.LogWarning("InputLoaderXML: unknown " + typeof(T).Name + " '" + text + "' in axis '" + (string)element.Attribute("name") + "'");
				return fallback;
			}
			return value;
		}
	}
}

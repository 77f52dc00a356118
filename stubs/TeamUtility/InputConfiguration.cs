// Replacement for TeamUtility's input manager (outside code): a named set of axis/button bindings.
using System.Collections.Generic;

namespace TeamUtility.IO
{
	public class InputConfiguration
	{
		public string name;
		public List<AxisConfiguration> axes = new List<AxisConfiguration>();

		public InputConfiguration(string name)
		{
			this.name = name;
		}
	}
}

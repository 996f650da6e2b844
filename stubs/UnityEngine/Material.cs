// Stand-in for UnityEngine.Material: keeps the values set on it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Color color
		{
			get
			{
				object value;
				return values.TryGetValue("_Color", out value) ? (Color)value : Color.white;
			}
		}

		public void SetColor(string propertyName, Color color) { values[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { values[propertyName] = value; }
	}
}

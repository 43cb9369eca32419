namespace OBTAVEL
{
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;

	public static class AnalyticsManager
	{
		/// <summary>
		/// Logs the event with its parameters, as "Analytics name key=value ...".
		/// </summary>
		public static void Log(string eventName, Dictionary<string, object> parameters)
		{
			var line = new StringBuilder("Analytics ").Append(eventName);
			foreach (var parameter in parameters)
			{
				line.Append(' ').Append(parameter.Key).Append('=').Append(parameter.Value);
			}
			Debug.Log(line.ToString());
		}
	}
}

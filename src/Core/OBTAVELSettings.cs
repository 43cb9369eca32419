namespace OBTAVEL
{
	using System;

	/// <summary>
	/// The game's settings for the framework.
	/// </summary>
	[Serializable]
	public sealed class OBTAVELSettings
	{
		public static OBTAVELSettings settings = new OBTAVELSettings();

		/// <summary>
		/// The ad group used when a request names none; empty is the main group.
		/// </summary>
		public string ads_target_group = string.Empty;
	}
}

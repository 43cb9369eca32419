namespace OBTAVEL
{
	using UnityEngine;

	public static class EditorOBTAVELSettings
	{
		/// <summary>
		/// The platform the game is built for; in a player, the one it runs on.
		/// </summary>
		public static RuntimePlatform GetTargetPlatform()
		{
			return Application.platform;
		}
	}
}

namespace OBTAVEL
{
	using UnityEngine;

	public static class Languages
	{
		/// <summary>
		/// The language of the game's texts: the device's.
		/// </summary>
		public static SystemLanguage GetLanguage()
		{
			return Application.systemLanguage;
		}
	}
}

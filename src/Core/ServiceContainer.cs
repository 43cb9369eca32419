namespace OBTAVEL
{
	using UnityEngine;

	/// <summary>
	/// The game's shared services.
	/// </summary>
	public static class ServiceContainer
	{
		private static RectTransform root;

		/// <summary>
		/// The root canvas, made on first use with the size of the screen.
		/// </summary>
		public static RectTransform canvas
		{
			get
			{
				if (!root)
				{
					root = new GameObject("Canvas").GetComponent<RectTransform>();
					root.sizeDelta = new Vector2(Screen.width, Screen.height);
				}
				return root;
			}
		}
	}
}

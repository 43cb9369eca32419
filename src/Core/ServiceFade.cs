/*
 * Shows and hides one half-transparent black overlay that fills the root canvas; it is made on the
 * first show and reused after that.
 */
namespace OBTAVEL
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// A loading overlay over the whole root canvas.
	/// </summary>
	public static class ServiceFade
	{
		private static GameObject loadingUI;

		public static void ShowLoadingUI()
		{
			if (!loadingUI)
			{
				loadingUI = CanvasConstructor.AddObject("LoadingUI", ServiceContainer.canvas, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f);
				loadingUI.AddComponent<RawImage>().color = new Color(0, 0, 0, 0.5f);
			}
			// Moving it last draws it above siblings added since it was made.
			loadingUI.transform.SetAsLastSibling();
			loadingUI.SetActive(true);
		}

		public static void HideLoadingUI()
		{
			if (loadingUI)
				loadingUI.SetActive(false);
		}
	}
}

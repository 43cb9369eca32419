namespace OBTAVEL
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Builds UI objects under a parent rect. Anchors are given as (minX, minY, maxX, maxY), the
	/// offset as the anchored position and the size delta.
	/// </summary>
	public static class CanvasConstructor
	{
		public static GameObject AddObject(string name, RectTransform parent, out RectTransform rect, Vector4 anchors, Rect offset, float pivotX, float pivotY, params Type[] components)
		{
			var go = new GameObject(name, components);
			rect = go.GetComponent<RectTransform>();
			rect.SetParent(parent, false);
			rect.anchorMin = new Vector2(anchors.x, anchors.y);
			rect.anchorMax = new Vector2(anchors.z, anchors.w);
			rect.pivot = new Vector2(pivotX, pivotY);
			rect.anchoredPosition = new Vector2(offset.x, offset.y);
			rect.sizeDelta = new Vector2(offset.width, offset.height);
			return go;
		}

		public static GameObject AddObject(string name, RectTransform parent, Vector4 anchors, Rect offset, float pivotX, float pivotY)
		{
			RectTransform rect;
			return AddObject(name, parent, out rect, anchors, offset, pivotX, pivotY);
		}

		/// <summary>
		/// An object that fills its parent.
		/// </summary>
		public static GameObject AddObject(string name, RectTransform parent, out RectTransform rect)
		{
			return AddObject(name, parent, out rect, new Vector4(0, 0, 1, 1), Rect.zero, 0.5f, 0.5f);
		}

		/// <summary>
		/// A text between two anchors; a font size of 0 fits the text to its box.
		/// </summary>
		public static Text AddText(RectTransform parent, Vector2 anchorMin, Vector2 anchorMax, int fontSize)
		{
			var text = AddText(parent, new Vector4(anchorMin.x, anchorMin.y, anchorMax.x, anchorMax.y), Rect.zero, 0.5f, 0.5f);
			text.fontSize = fontSize;
			text.resizeTextForBestFit = fontSize == 0;
			return text;
		}

		public static Text AddText(RectTransform parent, Vector4 anchors, Rect offset, float pivotX, float pivotY)
		{
			return AddObject("Text", parent, anchors, offset, pivotX, pivotY).AddComponent<Text>();
		}
	}
}

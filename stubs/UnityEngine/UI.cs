// Stand-in for Unity's UI components (UnityEngine.UI). Nothing is drawn: the components hold what a
// renderer would draw, and AspectRatioFitter sizes its rect as Unity's layout does.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}
	}

	public sealed class Text : Graphic
	{
		public string text;
		public TextAnchor alignment;
		public int fontSize;
		public bool resizeTextForBestFit;
		public int resizeTextMaxSize;
	}

	public sealed class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
	}

	public sealed class RawImage : Graphic
	{
		public Texture texture;
	}

	public class LayoutGroup : MonoBehaviour
	{
		public RectOffset padding = new RectOffset(0, 0, 0, 0);
		public TextAnchor childAlignment;
	}

	public class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public bool childControlWidth = true;
		public bool childForceExpandWidth = true;
	}

	public sealed class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public sealed class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public sealed class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize;
		public Vector2 spacing;
	}

	public sealed class LayoutElement : MonoBehaviour
	{
		public bool ignoreLayout;
	}

	public sealed class Outline : MonoBehaviour
	{
	}

	public sealed class AspectRatioFitter : MonoBehaviour
	{
		public enum AspectMode { None, FitInParent = 3, EnvelopeParent = 4 }

		private AspectMode mode;
		private float ratio = 1;

		public AspectMode aspectMode
		{
			get { return mode; }
			// Fitting happens only when aspectMode or aspectRatio is set, never when the parent's
			// size changes later, as Unity's layout would refit.
			set { mode = value; Fit(); }
		}

		public float aspectRatio
		{
			get { return ratio; }
			set { ratio = value; Fit(); }
		}

		/// <summary>Stretches the rect over its parent, then sizes it to the ratio inside or around it.</summary>
		private void Fit()
		{
			var rect = (RectTransform)transform;
			var parent = rect.parent as RectTransform;
			if (mode == AspectMode.None || parent == null)
				return;
			var area = parent.rect;
			var wider = area.width / area.height > ratio;
			var size = wider == (mode == AspectMode.FitInParent)
				? new Vector2(area.height * ratio, area.height)
				: new Vector2(area.width, area.width / ratio);
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.anchoredPosition = Vector2.zero;
			rect.sizeDelta = new Vector2(size.x - area.width, size.y - area.height);
		}
	}
}

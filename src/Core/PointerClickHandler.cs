namespace OBTAVEL
{
	using System;
	using UnityEngine;
	using UnityEngine.EventSystems;

	/// <summary>
	/// Runs the actions given to OnClick when its object is tapped while it is enabled.
	/// </summary>
	public sealed class PointerClickHandler : MonoBehaviour, IPointerClickHandler
	{
		private Action<PointerEventData> onClick;

		public void OnClick(Action<PointerEventData> action)
		{
			onClick += action;
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (onClick != null)
				onClick(eventData);
		}
	}
}

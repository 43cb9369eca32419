// Stand-in for Unity's event system (UnityEngine.EventSystems): ExecuteEvents hands an event to the
// enabled handlers of an active object, as a tap on it does.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);

		/// <summary>False when no enabled handler on the object took the event.</summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var sent = false;
			if (!target || !target.activeInHierarchy)
				return false;
			foreach (var component in target.components.ToArray())
			{
				var behaviour = component as Behaviour;
				if (component is T && (behaviour == null || behaviour.enabled))
				{
					functor((T)(object)component, eventData);
					sent = true;
				}
			}
			return sent;
		}
	}
}

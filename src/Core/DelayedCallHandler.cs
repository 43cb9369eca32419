namespace OBTAVEL
{
	using System;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	/// <summary>
	/// Calls an action once after a delay, on the coroutine handler.
	/// </summary>
	public static class DelayedCallHandler
	{
		private static readonly ConditionalWeakTable<object, Coroutine> pending = new ConditionalWeakTable<object, Coroutine>();

		/// <summary>
		/// With single, a call still pending for the same owner is dropped first, so that an owner
		/// has one delayed call at a time. The returned coroutine can be passed to
		/// CoroutineHandler.Stop.
		/// </summary>
		public static Coroutine Invoke(object owner, Action action, float seconds, bool single, bool unscaledTime)
		{
			Coroutine earlier;
			if (single && pending.TryGetValue(owner, out earlier))
			{
				CoroutineHandler.Stop(earlier);
			}
			var call = CoroutineHandler.Start(new CoroutineHandler.Wait(seconds, action, false, unscaledTime));
			if (single)
			{
				pending.AddOrUpdate(owner, call);
			}
			return call;
		}
	}
}

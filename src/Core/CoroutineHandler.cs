namespace OBTAVEL
{
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Runs coroutines for code that has no MonoBehaviour of its own, on one object made on first
	/// use.
	/// </summary>
	public sealed class CoroutineHandler : MonoBehaviour
	{
		private static CoroutineHandler instance;

		/// <summary>
		/// Starts the routine; its first step runs at once. stopWithScene tells whether it belongs to
		/// the current scene; the plug-in has a single scene, so both kinds run on the same object.
		/// </summary>
		public static Coroutine Start(IEnumerator routine, bool stopWithScene = true)
		{
			if (!instance)
			{
				instance = new GameObject("CoroutineHandler").AddComponent<CoroutineHandler>();
			}
			return instance.StartCoroutine(routine);
		}

		/// <summary>
		/// Stops a coroutine started here; null is ignored.
		/// </summary>
		public static void Stop(Coroutine routine)
		{
			if (routine != null && instance)
			{
				instance.StopCoroutine(routine);
			}
		}

		/// <summary>
		/// Waits the given seconds, of game time or, with unscaledTime, of real time, then calls the
		/// action; with repeat it goes on calling it after every such wait.
		/// </summary>
		public sealed class Wait : IEnumerator
		{
			private readonly float seconds;
			private readonly Action action;
			private readonly bool repeat;
			private readonly bool unscaledTime;
			private float end = -1;

			public Wait(float seconds, Action action, bool repeat, bool unscaledTime)
			{
				this.seconds = seconds;
				this.action = action;
				this.repeat = repeat;
				this.unscaledTime = unscaledTime;
			}

			public object Current
			{
				get { return null; }
			}

			public bool MoveNext()
			{
				var now = unscaledTime ? Time.realtimeSinceStartup : Time.time;
				if (end < 0)
				{
					end = now + seconds;
				}
				if (now < end)
				{
					return true;
				}
				action();
				end = now + seconds;
				return repeat;
			}

			public void Reset()
			{
				end = -1;
			}
		}
	}
}

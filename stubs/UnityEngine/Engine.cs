// Stand-in only, not a Unity type: the host's player loop and the stand-in's settings.
namespace UnityEngine
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	/// <summary>
	/// One call to Frame runs one frame: the web requests sent before it are answered, the clock
	/// moves by frameStep, then every live coroutine steps once.
	/// </summary>
	public static class Engine
	{
		/// <summary>Simulated seconds per frame.</summary>
		public static float frameStep = 0.1f;

		/// <summary>
		/// Every web request goes to this address on this machine, keeping its path and query; with
		/// none set, requests fail as with no network.
		/// </summary>
		public static Uri webAddress;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<KeyValuePair<Task<Web.Response>, Action<Web.Response>>> requests = new List<KeyValuePair<Task<Web.Response>, Action<Web.Response>>>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static void Frame()
		{
			var answered = requests.ToArray();
			requests.Clear();
			foreach (var request in answered)
				request.Value(request.Key.Result);

			Time.Advance(frameStep);
			foreach (var coroutine in coroutines.ToArray())
				Step(coroutine);
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Destroys every object and coroutine, as loading an empty scene does.</summary>
		public static void Reset()
		{
			foreach (var o in objects.ToArray())
				if (o.transform.parent == null)
					Object.Destroy(o);
			coroutines.Clear();
			requests.Clear();
		}

		internal static Coroutine StartCoroutine(Object owner, IEnumerator routine)
		{
			var coroutine = new Coroutine(owner, routine);
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopAll(Object owner)
		{
			foreach (var coroutine in coroutines)
				if (coroutine.owner == owner)
					coroutine.done = true;
		}

		/// <summary>
		/// Runs the coroutine up to its next yield. A nested IEnumerator (a CustomYieldInstruction
		/// too) runs at once and is waited on; a yielded Coroutine is waited on until it ends.
		/// </summary>
		private static void Step(Coroutine c)
		{
			try
			{
				while (!c.done)
				{
					if (!c.owner)
					{
						c.done = true;
						return;
					}
					if (c.wait != null)
					{
						if (!c.wait.done)
							return;
						c.wait = null;
					}
					var top = c.stack.Peek();
					if (!top.MoveNext())
					{
						c.stack.Pop();
						c.done |= c.stack.Count == 0;
						continue;
					}
					var nested = top.Current as IEnumerator;
					if (nested != null)
					{
						c.stack.Push(nested);
						continue;
					}
					c.wait = top.Current as Coroutine;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Coroutine failed: " + e);
				c.done = true;
			}
		}
	}
}

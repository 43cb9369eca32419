// Stand-in for Unity's Coroutine, CustomYieldInstruction and WaitForSecondsRealtime, stepped by
// Engine.Frame.
namespace UnityEngine
{
	using System.Collections;
	using System.Collections.Generic;

	public sealed class Coroutine
	{
		internal readonly Object owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Coroutine wait;
		internal bool done;

		internal Coroutine(Object owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		/// <summary>
		/// Counts simulated time moved by Engine.Frame, unlike Unity, which waits on real time.
		/// </summary>
		private readonly double until;

		public WaitForSecondsRealtime(float time)
		{
			until = Time.now + time;
		}

		public override bool keepWaiting
		{
			get { return Time.now < until; }
		}
	}
}

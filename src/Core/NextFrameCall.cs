namespace OBTAVEL
{
	using System;
	using System.Collections;

	/// <summary>
	/// Runs an action on the next frame; actions added in one frame run in the order they were
	/// added.
	/// </summary>
	public static class NextFrameCall
	{
		public static void Add(Action action)
		{
			CoroutineHandler.Start(Call(action));
		}

		private static IEnumerator Call(Action action)
		{
			yield return null;
			action();
		}
	}
}

namespace OBTAVEL
{
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Something loaded from a url over several frames. LoadAsync runs the subclass's instruction on
	/// the coroutine handler; isDone turns true once the instruction has ended or the object is
	/// disposed, and Dispose stops the loading.
	/// </summary>
	public abstract class LoadableObject : IDisposable
	{
		public readonly string url;
		private Coroutine loading;

		protected LoadableObject(string url)
		{
			this.url = url;
		}

		public bool isDone { get; private set; }

		/// <summary>
		/// Value between 0.0 and 1.0 indicating how much has been loaded so far.
		/// </summary>
		public abstract float progress { get; }

		public void LoadAsync()
		{
			loading = CoroutineHandler.Start(Load());
		}

		private IEnumerator Load()
		{
			yield return GetInstruction();
			isDone = true;
		}

		public virtual void Dispose()
		{
			isDone = true;
			CoroutineHandler.Stop(loading);
		}

		protected abstract IEnumerator GetInstruction();
	}
}

// Stand-in for Unity's UnityWebRequest, DownloadHandler, DownloadHandlerFile and
// UnityWebRequestAsyncOperation, over the stand-in's web access.
namespace UnityEngine.Networking
{
	using System;
	using System.IO;
	using System.Text;
	using System.Threading;

	public sealed class UnityWebRequest : IDisposable
	{
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private bool aborted;

		public string url;
		public DownloadHandler downloadHandler;

		public UnityWebRequest(string url)
		{
			this.url = url;
		}

		public long responseCode { get; private set; }

		public string error { get; private set; }

		public bool isNetworkError
		{
			get { return error != null && responseCode == 0; }
		}

		public bool isHttpError
		{
			get { return responseCode >= 400; }
		}

		/// <summary>A GET whose body is kept in memory.</summary>
		public static UnityWebRequest Get(string url)
		{
			return new UnityWebRequest(url) { downloadHandler = new DownloadHandler() };
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var operation = new UnityWebRequestAsyncOperation();
			Web.Get(url, cancel.Token, r =>
			{
				if (aborted)
					return;
				responseCode = r.code;
				error = r.error;
				if (downloadHandler != null && r.body != null)
					downloadHandler.Receive(r.body);
				operation.isDone = true;
			});
			return operation;
		}

		public void Abort()
		{
			aborted = true;
			error = "Request aborted";
			cancel.Cancel();
			if (downloadHandler != null)
				downloadHandler.Abort();
		}

		/// <summary>
		/// Frees and stops nothing, unlike Unity, where Dispose releases the native request.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class DownloadHandler
	{
		private byte[] data;

		public string text
		{
			get { return data == null ? null : Encoding.UTF8.GetString(data); }
		}

		internal virtual void Receive(byte[] body)
		{
			data = body;
		}

		internal virtual void Abort()
		{
		}
	}

	/// <summary>Writes the body to a file, as Unity does whatever the status.</summary>
	public sealed class DownloadHandlerFile : DownloadHandler
	{
		private readonly string path;
		public bool removeFileOnAbort;

		public DownloadHandlerFile(string path)
		{
			this.path = path;
		}

		internal override void Receive(byte[] body)
		{
			File.WriteAllBytes(path, body);
		}

		internal override void Abort()
		{
			if (removeFileOnAbort && File.Exists(path))
				File.Delete(path);
		}
	}

	public sealed class UnityWebRequestAsyncOperation
	{
		public bool isDone { get; internal set; }

		public float progress
		{
			// Jumps from 0 to 1, with none of the in-between values Unity reports while a download
			// runs.
			get { return isDone ? 1 : 0; }
		}
	}
}

/*
 * Downloads one URL straight into a cache file and reports the result once, as an HTTP status
 * code. The request starts in the constructor. The object is its own IEnumerator, so whatever
 * drives it polls MoveNext until it returns false; that happens once the request ends or the base
 * object reports done. On finish it disposes the request, and the file handler removes a partial
 * file if the request is aborted.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;
	using System.Collections;
	using System.Net;
	using UnityEngine;
	using UnityEngine.Networking;

	public sealed class LoadableCacheContent : LoadableObject, IEnumerator
	{
		private UnityWebRequest webRequest;
		private UnityWebRequestAsyncOperation operation;

		public event Action<HttpStatusCode> complete;

		public LoadableCacheContent(string url, string cachePath, Action<HttpStatusCode> complete)
			: base(url)
		{
			this.complete = complete;

			webRequest = new UnityWebRequest(url);
			webRequest.downloadHandler = new DownloadHandlerFile(cachePath) { removeFileOnAbort = true };
			operation = webRequest.SendWebRequest();
		}

		public object Current { get { return null; } }

		/// <summary>
		/// Value between 0.0 and 1.0 indicating how much of this object has been loaded so far.
		/// </summary>
		public override float progress
		{
			get
			{
				if (isDone) return 1f;

				if (operation != null)
					return operation.progress;

				return 0f;
			}
		}

		public override void Dispose()
		{
			base.Dispose();

			if (webRequest != null)
			{
				webRequest.Dispose();
				webRequest = null;
			}
		}

		/// <returns>True if the enumeration should continue.</returns>
		public bool MoveNext()
		{
			if (operation == null)
				return false;

			if (isDone)
			{
				webRequest.Abort();
				return false;
			}

			if (operation.isDone)
			{
				// A failed request is reported with its raw response code cast to HttpStatusCode,
				// so a 404 arrives as NotFound; success is always reported as OK.
				bool isError = webRequest.responseCode == 404;
				if (isError || webRequest.isNetworkError || webRequest.isHttpError)
				{
					Debug.LogWarning(TargetAdManager.logTag +
										"video: " + webRequest.error +
										"|Code:" + webRequest.responseCode + '\n' +
										webRequest.url);
					if (complete != null)
						complete((HttpStatusCode)webRequest.responseCode);
				}
				else
				{
					if (complete != null)
						complete(HttpStatusCode.OK);
				}
				Dispose();
				operation = null;
				return false;
			}
			return true;
		}

		/// <summary>
		/// IEnumerator.Reset
		/// </summary>
		public void Reset() { }

		protected override IEnumerator GetInstruction() { return this; }
	}
}

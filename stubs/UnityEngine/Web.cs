// Stand-in for Unity's web access, WWW among it: requests go through HttpClient to
// Engine.webAddress on this machine, and are answered at the start of the next frame.
namespace UnityEngine
{
	using System;
	using System.Collections.Generic;
	using System.Net.Http;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;

	internal static class Web
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

		internal sealed class Response
		{
			public long code;
			public byte[] body;
			public string error;
		}

		/// <summary>Sends a GET for url; done runs on the main thread in the next Engine.Frame.</summary>
		internal static void Get(string url, CancellationToken token, Action<Response> done)
		{
			var task = Task.Run(() => Send(url, token));
			Engine.requests.Add(new KeyValuePair<Task<Response>, Action<Response>>(task, done));
		}

		private static async Task<Response> Send(string url, CancellationToken token)
		{
			var response = new Response();
			try
			{
				if (Engine.webAddress == null)
					throw new HttpRequestException("No network: Engine.webAddress is not set");
				var local = new Uri(Engine.webAddress, new Uri(url).PathAndQuery);
				using (var message = await client.GetAsync(local, token))
				{
					response.code = (long)message.StatusCode;
					response.body = await message.Content.ReadAsByteArrayAsync();
					if (response.code >= 400)
						response.error = "HTTP/1.1 " + response.code + " " + message.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				response.error = e.Message;
			}
			return response;
		}
	}

	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private byte[] body;

		public WWW(string url)
		{
			Web.Get(url, CancellationToken.None, r =>
			{
				body = r.body;
				error = r.error;
				isDone = true;
			});
		}

		public bool isDone { get; private set; }

		public string error { get; private set; }

		public string text
		{
			get { return body == null ? string.Empty : Encoding.UTF8.GetString(body); }
		}

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public static string EscapeURL(string s)
		{
			// Spaces become %20 here, whereas Unity's EscapeURL writes them as +.
			return Uri.EscapeDataString(s);
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			texture.LoadImage(body);
		}

		/// <summary>
		/// Stops nothing: the request still completes and fills this object, whereas Unity's
		/// Dispose aborts it.
		/// </summary>
		public void Dispose()
		{
		}
	}
}

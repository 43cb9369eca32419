// Small replacement for the studio's three web servers that the plug-in calls: the catalog
// (AdData/), the media (HomeVideoAd/) and the app info (Scr/home_ads.php), answered from a data
// folder by one HTTP server on loopback.
namespace OBTAVEL.ADS.TargetAd.Server
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	using System.Text;
	using System.Text.Json;
	using System.Threading.Tasks;

	/// <summary>
	/// Serves the files of dataFolder by path (404 when missing) and the app info of
	/// Scr/home_ads.json, printing a line per request.
	/// </summary>
	public sealed class AdServer : IDisposable
	{
		private const string appInfoPath = "/Scr/home_ads.php";
		private const string salt = "HASH_SALT_PLACEHOLDER";
		private readonly HttpListener listener = new HttpListener();

		public string dataFolder;
		public readonly Uri address;

		/// <summary>Starts listening on a free port of 127.0.0.1.</summary>
		public AdServer(string dataFolder)
		{
			this.dataFolder = dataFolder;
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			address = new Uri("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/");
			probe.Stop();
			listener.Prefixes.Add(address.ToString());
			listener.Start();
			Task.Run(Serve);
		}

		private async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				Answer(context);
			}
		}

		private void Answer(HttpListenerContext context)
		{
			var path = context.Request.Url.AbsolutePath;
			int status = 404;
			byte[] body = null;
			if (path == appInfoPath)
			{
				body = AppInfo(context.Request.QueryString, out status);
			}
			else
			{
				var file = Path.Combine(dataFolder, Uri.UnescapeDataString(path).TrimStart('/'));
				if (File.Exists(file))
				{
					body = File.ReadAllBytes(file);
					status = 200;
				}
			}
			Console.WriteLine("Server " + path + " " + status);
			context.Response.StatusCode = status;
			if (body != null)
				context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		/// <summary>
		/// {"image", "title"} of the alias, when hash is the MD5 of alias + platform + locale + the
		/// salt; 403 for a wrong hash, 404 for an unknown alias.
		/// </summary>
		private byte[] AppInfo(NameValueCollection query, out int status)
		{
			var alias = query["alias"] ?? string.Empty;
			var hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(alias + query["platform"] + query["locale"] + salt)));
			status = 403;
			if (!string.Equals(hash, query["hash"], StringComparison.OrdinalIgnoreCase))
				return null;

			status = 404;
			var file = Path.Combine(dataFolder, "Scr", "home_ads.json");
			JsonElement app;
			if (!File.Exists(file) || !JsonDocument.Parse(File.ReadAllText(file)).RootElement.TryGetProperty(alias, out app))
				return null;

			status = 200;
			return Encoding.UTF8.GetBytes(app.GetRawText());
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}

namespace OBTAVEL
{
	using System.IO;
	using UnityEngine;

	/// <summary>
	/// Texture helpers: PNG encoding, loading a texture from a file, and a cache of app icons on
	/// disk, by app alias.
	/// </summary>
	public static class Texture2DUtils
	{
		private const string iconFolder = "icons";

		public static byte[] EncodeToPNG(Texture2D texture)
		{
			return texture.EncodeToPNG();
		}

		/// <summary>
		/// False, with texture null, when the file is missing or holds no image.
		/// </summary>
		public static bool TryLoad(string path, out Texture2D texture, TextureFormat format)
		{
			texture = null;
			if (!File.Exists(path))
				return false;

			var loaded = new Texture2D(2, 2, format, false);
			if (!loaded.LoadImage(File.ReadAllBytes(path)))
				return false;

			texture = loaded;
			return true;
		}

		public static bool TryLoadIconFor(string alias, out Sprite icon)
		{
			icon = null;
			Texture2D texture;
			if (!TryLoad(GetIconPath(alias), out texture, TextureFormat.RGBA32))
				return false;

			icon = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			return true;
		}

		/// <summary>
		/// Saves the texture as the icon of the alias, for TryLoadIconFor.
		/// </summary>
		public static void CacheLikeIconFor(string alias, Texture2D texture)
		{
			var path = GetIconPath(alias);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, EncodeToPNG(texture));
		}

		private static string GetIconPath(string alias)
		{
			return Path.Combine(Application.temporaryCachePath, iconFolder, alias + ".png");
		}
	}
}

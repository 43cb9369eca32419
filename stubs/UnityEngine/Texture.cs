// Stand-in for Unity's Texture, Texture2D, Sprite and Resources: images are decoded with
// StbImageSharp and PNGs written with StbImageWriteSharp; Resources loads sprites from PNG files.
namespace UnityEngine
{
	using System;
	using System.IO;
	using StbImageSharp;
	using StbImageWriteSharp;

	public enum TextureFormat { RGBA32 = 4 }

	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public sealed class Texture2D : Texture
	{
		private byte[] pixels;
		public FilterMode filterMode;

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		/// <summary>Decodes a PNG or JPEG into the texture; false when the bytes are no image.</summary>
		public bool LoadImage(byte[] data)
		{
			try
			{
				var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
				width = image.Width;
				height = image.Height;
				pixels = image.Data;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public byte[] EncodeToPNG()
		{
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public static class Resources
	{
		/// <summary>The folder that stands for the project's Resources folders.</summary>
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Loads path + ".png" as a Sprite named after the file; null when missing.</summary>
		public static T Load<T>(string path) where T : Object
		{
			var file = Path.Combine(folder, path + ".png");
			var texture = new Texture2D(2, 2, TextureFormat.RGBA32, false) { name = Path.GetFileName(path) };
			if (typeof(T) != typeof(Sprite) || !File.Exists(file) || !texture.LoadImage(File.ReadAllBytes(file)))
				return null;
			return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
		}
	}
}

namespace OBTAVEL
{
	using System;
	using System.Collections;
	using System.Security.Cryptography;
	using System.Text;
	using UnityEngine;

	public static class Utils
	{
		public static void LogException(this Exception e, string tag)
		{
			Debug.LogError(tag + ": " + e);
		}

		/// <summary>
		/// The MD5 of the UTF-8 text, as 32 lowercase hex digits.
		/// </summary>
		public static string Md5Sum(string text)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		/// <summary>
		/// A coroutine that moves the group's alpha to the target over the duration, in real time;
		/// it ends early if the group is destroyed.
		/// </summary>
		public static IEnumerator FadeAction(this CanvasGroup group, float alpha, float duration)
		{
			var speed = Mathf.Abs(group.alpha - alpha) / duration;
			while (group && group.alpha != alpha)
			{
				group.alpha = Mathf.MoveTowards(group.alpha, alpha, Time.unscaledDeltaTime * speed);
				yield return null;
			}
		}
	}
}

/*
 * Serializable ad model that states which content kind it can serve.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;
	using UnityEngine;

	[Serializable]
	public sealed class Model
	{
		public ModelType type;
		public int hits;
		public AdContent content;

		/// <summary>
		/// Matches when the target is Uncnow, the model accepts Any, or the two are equal; for
		/// example, StaticOnly against VideoOnly fails.
		/// </summary>
		public bool IsSupported(AdContent target)
		{
			if (target == AdContent.Uncnow ||
				content == AdContent.Any ||
				target == content)
				return true;
			return false;
		}
	}
}

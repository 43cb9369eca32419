/*
 * Model tiers and content kinds; because Uncnow is -1, an unset AdContent field defaults to Any.
 */
namespace OBTAVEL.ADS.TargetAd
{
	using System;

	[Serializable]
	public enum ModelType { Low, Mid, High }

	[Serializable]
	public enum AdContent { Uncnow = -1, Any, StaticOnly, VideoOnly, BannerOnly, RewardedOnly };
}

/*
 * Same as the interstitial receiver, plus OnCompleted for a finished rewarded video.
 */
namespace OBTAVEL.ADS.TargetAd.Unity
{
	public interface IRewardedProvider
	{
		void OnLoaded(int error_code);
		void OnShown();
		void OnClosed();
		void OnCompleted();
		void OnClicked();

	}
}

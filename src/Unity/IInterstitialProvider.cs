/*
 * Receiver of interstitial events; OnLoaded carries CODE_OK on success or an error code on
 * failure.
 */
namespace OBTAVEL.ADS.TargetAd.Unity
{
	public interface IInterstitialProvider
	{
		void OnLoaded(int error_code);
		void OnShown();
		void OnClosed();
		void OnClicked();
	}
}

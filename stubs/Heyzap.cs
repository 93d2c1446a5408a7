// Ad service stand-in: the Heyzap ad SDK is not rebuilt here. It shows no ads; each call only logs
// what would show.
using UnityEngine;

namespace Heyzap
{
	public class HZBannerShowOptions
	{
		public string Position;
	}

	public static class HZBannerAd
	{
		public static void ShowWithOptions(HZBannerShowOptions options) => Debug.Log("banner ad shown at " + options.Position);
		public static void Hide() => Debug.Log("banner ad hidden");
	}

	public static class HZInterstitialAd
	{
		public static void Show() => Debug.Log("interstitial ad shown");
	}
}

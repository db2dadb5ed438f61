// Stand-in for the Mobvista (MV) SDK Unity plugin, rewarded video: after InitMVSDKInUnity a video
// loads at once and, shown, is watched to the end. Like the native plugin it reports to the
// "rewardwallBridge" GameObject by message, on the next frame: onVideoLoadSuccess / onVideoLoadFail,
// then onAdShow and onAdClose (with the reward info) / onShowFail.
using UnityEngine;

namespace AssemblyCSharpMVpass
{
	public class MVRewardAdInfo
	{
	}

	public class MVUnity
	{
		internal static bool initialized;

		public static void InitMVSDKInUnity(string appId, string apiKey, string gpsAdid)
		{
			initialized = true;
		}
	}

	public class MVRewardAdsUnity
	{
		private const string Bridge = "rewardwallBridge";
		private static bool _loaded;

		public static void sharedInstanceForAndroid(string unitId)
		{
		}

		public static void LoadVideoInUnity(string unitId)
		{
			Stubs.Later.Run(() => {
				_loaded = MVUnity.initialized;
				send(_loaded ? "onVideoLoadSuccess" : "onVideoLoadFail", unitId);
			});
		}

		public static void ShowVideoInUnity(string unitId, string rewardId, string userId)
		{
			Stubs.Later.Run(() => {
				if (!_loaded)
				{
					send("onShowFail", "no video loaded");
					return;
				}
				_loaded = false;
				send("onAdShow", unitId);
				send("onAdClose", "{\"converted\":true,\"rewardName\":\"" + rewardId + "\",\"rewardAmount\":\"1\"}");
			});
		}

		private static void send(string method, string message)
		{
			GameObject bridge = GameObject.Find(Bridge);
			if (bridge != null) bridge.SendMessage(method, message);
		}
	}
}

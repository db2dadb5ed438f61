// Stand-in for Unity Ads (UnityEngine.Advertisements): initialising with a game id makes it ready at
// once, and an ad shown is watched to the end (ShowResult.Finished, on the next frame).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed = 0,
		Skipped = 1,
		Finished = 2
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return Application.platform == RuntimePlatform.Android; }
		}

		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = !string.IsNullOrEmpty(gameId);
		}

		public static bool IsReady()
		{
			return isInitialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			ShowResult result = isInitialized ? ShowResult.Finished : ShowResult.Failed;
			Stubs.Later.Run(() => {
				if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result);
			});
		}
	}
}

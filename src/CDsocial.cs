using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Google Play Games: signs the player in, links the game account to the Google Play id through
/// the server, and reports the two leaderboards. Kept across scenes, since the link reply comes
/// back after the title scene has moved on.
/// </summary>
public class CDsocial : MonoBehaviour {
	private static CDsocial _instance = null;
	public static CDsocial instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("CDsocial", typeof(CDsocial)).GetComponent<CDsocial>();
			return _instance;
		}
	}

	const string leaderboardBestStage = "leaderboard_best_stage";
	const string leaderboardLevel = "leaderboard_level";

	void Awake()
	{
		_instance = this;
		DMScene.DontDestroyOnScene(gameObject);
		PlayGamesPlatform.Activate();
	}

	/// <summary>
	/// Signs in and, once signed in, asks the server to link the account ("gp"). A refused
	/// sign-in leaves the game on its guest id.
	/// </summary>
	public void onGpgLogin()
	{
		PlayGamesPlatform.Instance.localUser.Authenticate((bool success) => {
			if (success)
				CDnetworkMgr.instance.requestAccountLink("gp", PlayGamesPlatform.Instance.localUser.id);
		});
	}

	public void onSendLeaderboardBestStage(int bestStage)
	{
		reportScore(bestStage, leaderboardBestStage);
	}

	public void onSendLeaderboardLevel(int level)
	{
		reportScore(level, leaderboardLevel);
	}

	/// <summary>
	/// Scores are reported only while signed in.
	/// </summary>
	void reportScore(long score, string board)
	{
		if (!PlayGamesPlatform.Instance.localUser.authenticated)
			return;
		PlayGamesPlatform.Instance.ReportScore(score, board, (bool success) => {
			Debug.Log(board + " " + score + " reported: " + success);
		});
	}
}

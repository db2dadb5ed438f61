// Stand-in for the Google Play Games plugin for Unity (GPGS): signing in signs in the one local
// player at once. The player's id is made on the first sign-in and kept in a file under
// Application.persistentDataPath, as the device's Google account would be.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser
	{
		public string id { get; private set; }
		public string userName { get; private set; }
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			string path = Path.Combine(Application.persistentDataPath, "playgames_player.txt");
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(path, "g" + new System.Random().NextInt64(1000000000000000000L, long.MaxValue));
			}
			id = File.ReadAllText(path).Trim();
			userName = "Player";
			authenticated = true;
			if (callback != null) callback(true);
		}
	}

	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform _instance;
		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null) _instance = new PlayGamesPlatform();
				return _instance;
			}
		}

		private PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
		public PlayGamesLocalUser localUser
		{
			get { return _localUser; }
		}

		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		/// <summary> Posting a score needs a signed-in player. </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(localUser.authenticated);
		}
	}
}

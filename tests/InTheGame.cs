using DMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A test in the game scene, reached through the player's builders as a new player does: the
/// title (a tap gets a guest id), then the game with the intro story already seen.
/// </summary>
public abstract class InTheGame : FreshData
{
	protected InTheGame()
	{
		Scenes.Register();
		SceneManager.LoadScene("mainTitle");
		Engine.Run(1);
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);
		User["history"]["firstStart"].AsInt = 1;
		SceneManager.LoadScene("cartoonDungeon");
		Engine.Run(3);
	}

	public override void Dispose()
	{
		gameMgr.instance = null;
		globalGameData.loadGusetID = false;
		// Auto play taps for the player; a new start has an empty fever gauge.
		globalGameData.feverValue = 0;
		base.Dispose();
	}

	protected static JSONNode User { get { return CDTables.rootJson["tables"]["user"]; } }

	protected static string Label(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	protected static string SystemMessage { get { return Label("/root/UI Root/uiCamera/systemMessage/systemMsgLabel"); } }
}

using DMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A test in the game scene, reached through the player's builders as a new player does: the
/// title (a tap gets a guest id), then the game with the intro story already seen. A test class
/// that sets up the save first starts at the title only (base(false)) and calls Enter.
/// </summary>
public abstract class InTheGame : FreshData
{
	protected InTheGame() : this(true) { }

	protected InTheGame(bool enter)
	{
		Scenes.Register();
		SceneManager.LoadScene("mainTitle");
		Engine.Run(1);
		if (!enter) return;
		Commands.Run("tap /root/UI Root");
		Engine.Run(1);
		Enter();
		// The welcome mail comes 2 s after the game starts.
		Engine.Run(2);
	}

	/// <summary>The game scene on the save as it stands, the intro story already seen.</summary>
	protected static gameMgr Enter()
	{
		User["history"]["firstStart"].AsInt = 1;
		SceneManager.LoadScene("cartoonDungeon");
		Engine.Run(1);
		return gameMgr.instance;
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

	protected static bool Shown(string path) { GameObject go = GameObject.Find(path); return go != null && go.activeInHierarchy; }

	protected static string SystemMessage { get { return Label("/root/UI Root/uiCamera/systemMessage/systemMsgLabel"); } }
}

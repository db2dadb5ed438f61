using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A test beside an asleep gameMgr: a scene of a blank /root, characterStateDataMgr and gameMgr,
/// whose stage flow (Start) stays off, so only its data rules and pools run.
/// </summary>
public abstract class GameMgrAsleep : FreshData
{
	protected readonly gameMgr gm;

	protected GameMgrAsleep()
	{
		CDTables tables = CDTables.instance;
		Engine.RegisterScene("asleep", () => {
			new GameObject("root") { isPlaceholder = true };
			new GameObject("characterStateDataMgr").AddComponent<characterStateDataMgr>();
			new GameObject("gameMgr").AddComponent<gameMgr>();
		});
		SceneManager.LoadScene("asleep");
		gm = gameMgr.instance;
		gm.gameObject.SetActive(false);
	}

	public override void Dispose()
	{
		gameMgr.instance = null;
		characterStateDataMgr.instance = null;
		base.Dispose();
	}
}

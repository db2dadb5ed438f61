using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : FreshData
{
	static List<string> Boot(bool notStart)
	{
		Scenes.Register();
		List<string> loads = new List<string>();
		Engine.SceneLoaded = (name, built) => loads.Add(name);
		startScene.notStart = notStart;
		try
		{
			SceneManager.LoadScene(Scenes.Boot);
			Engine.Run(0.5f);
		}
		finally { startScene.notStart = false; }
		return loads;
	}

	[Fact]
	public void BootSceneMovesOnToTheTitle()
	{
		Assert.Equal(new[] { Scenes.Boot, "mainTitle" }, Boot(false));
	}

	[Fact]
	public void NotStartKeepsTheBootScene()
	{
		Assert.Equal(new[] { Scenes.Boot }, Boot(true));
		Assert.NotNull(GameObject.Find("startScene"));
	}
}

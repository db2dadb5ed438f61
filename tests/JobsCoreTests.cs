using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The game's core jobs in the game scene: the mail, camera, hero skill and language.</summary>
public class JobsCoreTests : InTheGame
{
	[Fact]
	public void TheWelcomeMailIsShownAndPaidOnce()
	{
		// The new guest's one mail (50 cash) is fetched 2 s after the game starts.
		Assert.Equal("Welcome! A gift for your start.", Label("/mailPopup(Clone)/comment"));
		Assert.Equal(50, User["cash"].AsInt);
		Assert.Equal("50", Label("/root/UI Root/uiCamera/main/ui/userInfo/cash/cashLabel"));
	}

	[Fact]
	public void TheCameraFollowsTheHeroAhead()
	{
		Engine.Run(2);
		float hero = gameMgr.instance.playerCharacterObj.transform.position.x;

		Assert.Equal(hero + 70, GameObject.Find("/root/Main Camera").transform.position.x, 1);
	}

	[Fact]
	public void TheFireSkillHitsTheEnemiesInItsRange()
	{
		User["stateInfo"]["skillFire"].AsInt = 1;
		Engine.Run(2);
		List<GameObject> hit = gameMgr.instance.playerSkillColliderPool.FindAll(m => m != null);
		Assert.NotEmpty(hit);
		characterCtrl first = hit[0].GetComponent<characterCtrl>();
		float before = first._hp / first._totalHp;

		gameMgr.instance.playerCharacterObj.fireBtn("skillFire");
		Engine.Run(3);

		Assert.True(first == null || first._hp / first._totalHp < before);
		Assert.Null(Engine.LastException);
	}

	[Fact]
	public void ChangingTheLanguageReopensTheTitleInIt()
	{
		gameMgr.instance.changeLanguage(globalGameData.languageType.kr);
		Engine.Run(1);

		Assert.Equal("title_02_kr", GameObject.Find("/root/UI Root/titleImg").GetComponent<UITexture>().mainTexture.name);
		Assert.Equal("자동", stringMgr.instance.getJsonToStringData("auto"));
	}

	[Fact]
	public void ASkipDuringTheStoryBattlesFadeEndsTheStoryOnce()
	{
		// Clearing stage 3 plays story 1: its scripted battle (11 s), then a fade into its speech.
		gameMgr game = gameMgr.instance;
		game.currentStage = 2;
		User["history"]["storyStep"].AsInt = 1;
		game.nextStageClear();
		Engine.Run(11.9f);
		Commands.Run("tap /root/UI Root/uiCamera/sceneEffect/skipBtn");
		Engine.Run(1);

		Assert.False(Shown("/root/UI Root/uiCamera/sceneEffect"));
		Assert.True(Shown("/root/UI Root/uiCamera/main/topUi"));
		Assert.Equal(3, game.currentStage);
		Assert.Equal(2, User["history"]["storyStep"].AsInt);
	}
}

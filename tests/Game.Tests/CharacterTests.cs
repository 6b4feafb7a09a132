using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// Characters (pets) and their skins.
public class CharacterTests
{
	const int Dog = 2;
	const int Rabbit = 3;
	static Text PetName;

	/// <summary>
	/// The puzzle scene of a level with the skin choose view and the dog and rabbit pets' prefabs.
	/// </summary>
	static LevelScene LevelWithSkinChoice(int level, out UISkinChooseView choose)
	{
		LevelScene scene = LevelScene.Load(level);
		choose = Popup<UISkinChooseView>(Child(scene.Main.MenuPopUpLayer, "SkinChooseView", false));
		PetName = new GameObject("PetName").AddComponent<Text>();
		Host.SetField(choose, "petName", PetName);
		scene.Main.SkinChooseView = choose;
		Pet("Character_dog", Dog);
		Pet("Character_rabbit", Rabbit);
		scene.Begin();
		return scene;
	}

	static void Pet(string name, int allyId)
	{
		LevelScene.Pooled(name).AddComponent<CharacterAnimControll>().AllyId = allyId;
	}

	static void SetGold(int gold)
	{
		UserItemManager.Instance.AddItem(UserItemManager.goldId, gold - UserItemManager.Instance.GetCount(UserItemManager.goldId));
	}

	[Fact]
	public void BuyingALockedPetTakesItsCostAndUnlocksIt_TooLittleGoldChangesNothing()
	{
		TestGame.NewDevice();
		// The player's lists sized by the data, as the loading scene does.
		UserStatusManager.Instance.RefreshStatus();
		UISkinChooseView choose;
		LevelWithSkinChoice(1, out choose);
		GameDataCharacterAlly dog = GameSkillManager.Instance.LoadAlly(Dog);
		GameDataCharacterAlly rabbit = GameSkillManager.Instance.LoadAlly(Rabbit);
		Assert.False(GameSkillManager.Instance.AllyAvailable(Dog));
		Assert.False(GameSkillManager.Instance.AllyAvailable(Rabbit));
		// The starting pet has no pieces to collect.
		Assert.True(UserItemManager.Instance.HasAllAllyPieces(1));

		SetGold(dog.Cost);
		choose.ShowWithSelection(Dog, false);
		Assert.Equal("Dog", PetName.text);
		choose.Confirm();
		Assert.Equal(0, UserItemManager.Instance.GetCount(UserItemManager.goldId));
		Assert.True(GameSkillManager.Instance.AllyAvailable(Dog));
		Assert.Equal(1, UserStatusManager.Instance.GetUnlocks()[Dog - 1]);
		Assert.Equal("Character_dog", GameLevelManager.Instance.PetPrefeb);

		SetGold(rabbit.Cost - 1);
		choose.ShowWithSelection(Rabbit, false);
		choose.Confirm();
		Assert.Equal(rabbit.Cost - 1, UserItemManager.Instance.GetCount(UserItemManager.goldId));
		Assert.False(GameSkillManager.Instance.AllyAvailable(Rabbit));
		Assert.Equal(0, UserStatusManager.Instance.GetUnlocks()[Rabbit - 1]);
		Assert.Equal("Character_dog", GameLevelManager.Instance.PetPrefeb);
	}

	[Fact]
	public void PickingAnOwnedPetMakesTheLevelLoadIt()
	{
		TestGame.NewDevice();
		// The player's lists sized by the data, as the loading scene does.
		UserStatusManager.Instance.RefreshStatus();
		// Packs grant the rabbit.
		GameSkillManager.Instance.GrantSkinForChar(Rabbit);
		// Full lives, as the map counts them up.
		UserStatusManager.Instance.CheckUpdateStamina();
		UISkinChooseView choose;
		LevelScene scene = LevelWithSkinChoice(1, out choose);
		Assert.Equal(1, scene.Main.PetInstance.AllyId);
		int gold = UserItemManager.Instance.GetCount(UserItemManager.goldId);

		scene.Main.ShowSkinChooseView(Rabbit);
		choose.Confirm();
		Assert.True(Host.RunUntil(() => !choose.gameObject.activeSelf, 300));
		scene.LoadLevel.gameObject.SetActive(true);
		scene.LoadLevel.Show(1);
		scene.LoadLevel.StartLevel();
		Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.LastLoadedScene == UILoadLevelManager.PuzzleScene, 300));

		scene = scene.Reload();
		Assert.Equal(Rabbit, scene.Main.PetInstance.AllyId);
		Assert.StartsWith("Character_rabbit", scene.Main.PetInstance.name);
		Assert.Equal(gold, UserItemManager.Instance.GetCount(UserItemManager.goldId));
	}

	[Fact]
	public void ASkinWonAgainFromTheClawTurnsIntoSkinCoins()
	{
		MenuScene claw = ClawMachineTests.NewPlayerOnTheMap();
		GameSkillManager.Instance.GrantSkinForChar(Dog);
		int skin = GameSkillManager.Instance.GetSkinItemId(Dog);
		int coins = UserItemManager.Instance.GetCount(UserItemManager.skinCoinId);
		// A draw that gives the dog skin.
		Random.InitState(SkinSeed);
		claw.OpenClaw();
		claw.Free.onClick.Invoke();
		Assert.True(Host.RunUntil(() => UserStatusManager.Instance.GetUnfinishedClawRewardId() >= 0, 60));
		var reward = (GameDataLottory)GameLottoryManager.Instance.LottoryDic[UserStatusManager.Instance.GetUnfinishedClawRewardId()];
		Assert.Equal(skin, reward.RewardContent[0]);
		claw.FinishClaw();

		Assert.Equal(1, UserItemManager.Instance.GetCount(skin));
		Assert.Equal(coins + GameItemManager.Instance.GetItem(skin).SellValue, UserItemManager.Instance.GetCount(UserItemManager.skinCoinId));
	}

	// Found once: the first free draw after this seed is the dog skin.
	const int SkinSeed = 31;
}

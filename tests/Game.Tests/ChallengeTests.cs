/*
 * Builds the challenge scene and the quest board by hand from GameObjects and checks what they do.
 * Type buttons call OnTypeClick with ids 1 and 2, and a locked type shows a popup message instead
 * of changing the step limit. Pet taps fill the selected slots only up to their number. Submitting
 * a quest takes its items and pays its gold only when every item is held, and a tile stays hidden
 * until its show time. The static Popup text is shared between the builder and the tests, so a
 * test can read the message the popup panel received.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneObjects;

// Challenge mode and the quest board.
public class ChallengeTests
{
	/// <summary>
	/// Returns the transform, which is the type the GameChallengeMain fields take.
	/// </summary>
	static Transform Label(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<Text>();
		return go.transform;
	}

	/// <summary>
	/// Reassigned on each BuildChallenge call. The UIPopupPanel's MessageText points at it.
	/// </summary>
	static Text Popup;

	// The challenge scene: type buttons, the type detail, three selected-pet slots, the pet grid
	// (four pets) and the quest grid; the popup panel beside it.
	static GameChallengeMain BuildChallenge(out List<Button> typeBtns, out List<Button> petBtns)
	{
		var panel = new GameObject("PopupPanel");
		Popup = Child(panel, "Text").AddComponent<Text>();
		Host.SetField(panel.AddComponent<UIPopupPanel>(), "MessageText", Popup);

		var root = new GameObject("GameChallengeMain");
		// The root stays inactive until every field and child is wired. It is activated at the
		// end, so the components' activation hooks run on a complete hierarchy.
		root.SetActive(false);
		GameChallengeMain main = root.AddComponent<GameChallengeMain>();
		main.typeBtnsGrid = Child(root, "Types").transform;
		typeBtns = new List<Button>();
		for (int i = 0; i < 2; i++)
		{
			// A per-pass copy of i is captured, so button 0 calls OnTypeClick(1) and button 1
			// calls OnTypeClick(2). Capturing i itself would share one variable, and both buttons
			// would pass 3.
			int id = i + 1;
			Button b = Child(main.typeBtnsGrid.gameObject, "Type" + id).AddComponent<Button>();
			b.onClick.AddListener(() => main.OnTypeClick(id));
			typeBtns.Add(b);
		}
		main.boss = KitchenTests.Cell<UICharacter>(root, "Boss");
		main.typeName = Label(root, "TypeName");
		main.bossName = Label(root, "BossName");
		main.bossInfo = Label(root, "BossInfo");
		main.stepsLimit = Label(root, "Steps");
		main.typeEffect = Label(root, "Effect");
		main.leftChagllengeTime = Label(root, "LeftTime");
		for (int i = 0; i < GameChallengeMain.CanSelectPetNum; i++)
			main.selectedPets.Add(KitchenTests.Cell<UICharacter>(root, "Selected" + i));

		GameObject petView = Child(root, "PetView");
		main.selectedPetView = petView.transform;
		main.allPetsGrid = Child(petView, "AllPets").transform;
		petBtns = new List<Button>();
		// Four pet buttons, one more than the selected slots, so a test can tap past the limit.
		for (int i = 0; i < 4; i++)
			petBtns.Add(KitchenTests.Cell<UICharacter>(main.allPetsGrid.gameObject, "Pet" + i).GetComponent<Button>());

		GameObject questView = Child(root, "QuestView");
		main.questView = questView.transform;
		main.questsGrid = Child(questView, "Quests").transform;
		for (int i = 0; i < 2; i++)
			Child(main.questsGrid.gameObject, "Quest" + i).AddComponent<UIChallengeQuest>();

		root.SetActive(true);
		return main;
	}

	[Fact]
	public void ChoosingATypeShowsItsStepLimitAndALockedTypeIsRefused()
	{
		TestGame.NewDevice();
		GameChallengeMain main = BuildChallenge(out List<Button> types, out _);
		// Before any click, the initial type shows a step limit of "20".
		Assert.Equal("20", main.stepsLimit.GetComponent<Text>().text);

		types[1].onClick.Invoke();
		// Type 2 is refused while the challenger score is too low. The refusal sets the popup
		// message and leaves the step limit at 20. After the score is raised by 100, the same
		// click is accepted and shows "30".
		Assert.Equal("Please unlock level 100.", Popup.text);
		Assert.True(Popup.gameObject.activeInHierarchy);
		Assert.Equal("20", main.stepsLimit.GetComponent<Text>().text);

		UserStatusManager.Instance.TryToChangeChallengerScore(100);
		types[1].onClick.Invoke();
		Assert.Equal("30", main.stepsLimit.GetComponent<Text>().text);
		Assert.Equal("Challenge/Score", main.typeName.GetComponent<Text>().text);
	}

	[Fact]
	public void AFourthPetCannotBePicked()
	{
		TestGame.NewDevice();
		GameChallengeMain main = BuildChallenge(out _, out List<Button> pets);
		// The pet view is opened before the taps.
		main.GoToSelectPetView();
		foreach (Button pet in pets)
			pet.onClick.Invoke();

		// Slot i holds Id i+1, so the first three taps fill the slots in order and the fourth
		// leaves them unchanged.
		for (int i = 0; i < main.selectedPets.Count; i++)
			Assert.Equal(i + 1, main.selectedPets[i].Id);
		Assert.Equal("Promote score 10%", main.selectedPets[1].BottomInfo.GetComponent<Text>().text);
	}

	// The quest board: GameQuestMain with its quests, a tile for each (bonus text, button, hidden
	// picture with its countdown) and its detail panel (item prefab, buttons).
	static GameQuestMain BuildQuestBoard(out Button submit, out Transform items, params Quest[] quests)
	{
		var root = new GameObject("GameQuestMain");
		// Inactive until the quests, tiles and detail panel are set, as in BuildChallenge.
		root.SetActive(false);
		GameQuestMain main = root.AddComponent<GameQuestMain>();
		main.Quests.AddRange(quests);
		// One tile per quest. Its Text shows the bonus, its Button selects the quest, and UIQuest
		// gets a hidden picture child.
		foreach (Quest q in quests)
		{
			GameObject tile = Child(root, "Quest");
			tile.AddComponent<Text>();
			tile.AddComponent<Button>();
			tile.AddComponent<UIQuest>().hiddenPic = Label(tile, "Hidden").gameObject;
		}

		// The item prefab holds a UIItem cell. UIQuestDetail clones it into Items once for each
		// required item.
		GameObject prefab = Host.CreatePrefab("Item");
		UIItem item = KitchenTests.Cell<UIItem>(prefab, "Cell");

		GameObject detailGo = Child(root, "QuestDetail");
		UIQuestDetail detail = detailGo.AddComponent<UIQuestDetail>();
		GridLayoutGroup grid = Child(detailGo, "Items").AddComponent<GridLayoutGroup>();
		items = grid.transform;
		submit = Child(detailGo, "Submit").AddComponent<Button>();
		Host.SetField(detail, "Items", grid);
		Host.SetField(detail, "ItemPrefeb", item);
		Host.SetField(detail, "Submit", submit);
		detail.GiveUp = Child(detailGo, "GiveUp").AddComponent<Button>();
		Host.SetField(detail, "Coins", Label(detailGo, "Coins"));
		main.QuestDetail = detail;

		root.SetActive(true);
		// One frame after activation before the board is handed to the test.
		Host.Step(1);
		return main;
	}

	[Fact]
	public void SubmittingAQuestTakesItsItemsAndGivesTheBonusOnlyWhenHeld()
	{
		TestGame.NewDevice();
		// The Quest gives a bonus of 40 and has a show time of 0, so it is already due. It needs
		// two of item 201 and one of item 202.
		var quest = new Quest(40, 0, new List<int> { 201, 202 }, new List<int> { 2, 1 });
		GameQuestMain board = BuildQuestBoard(out Button submit, out Transform items, quest);
		Assert.Equal(2, items.childCount);
		Assert.Equal(201, items.GetChild(0).GetComponent<UIItem>().Id);
		Assert.Equal("2", items.GetChild(0).GetComponent<UIItem>().BottomInfo.GetComponent<Text>().text);

		UserItemManager.Instance.AddItem(201, 2);
		int gold = UserItemManager.Instance.GetCount(UserItemManager.goldId);
		// Only 201×2 is held and 202 is missing. The submit is refused: the quest stays, the items
		// stay and no gold is paid.
		submit.onClick.Invoke();
		Assert.Single(board.Quests);
		Assert.Equal(2, UserItemManager.Instance.GetCount(201));
		Assert.Equal(gold, UserItemManager.Instance.GetCount(UserItemManager.goldId));

		UserItemManager.Instance.AddItem(202, 1);
		// With both items held, the quest is removed, 2 of 201 and 1 of 202 are taken, and gold
		// rises by exactly 40.
		submit.onClick.Invoke();
		Assert.Empty(board.Quests);
		Assert.Equal(0, UserItemManager.Instance.GetCount(201));
		Assert.Equal(0, UserItemManager.Instance.GetCount(202));
		Assert.Equal(gold + 40, UserItemManager.Instance.GetCount(UserItemManager.goldId));
	}

	[Fact]
	public void EachTileShowsItsQuestAndAHiddenOneOpensAtItsTime()
	{
		TestGame.NewDevice();
		var due = new Quest(40, 0, new List<int> { 201 }, new List<int> { 2 });
		// The show time is an hour ahead, so this tile starts with its hidden picture on.
		var later = new Quest(70, System.DateTime.Now.AddHours(1).Ticks, new List<int> { 202 }, new List<int> { 1 });
		GameQuestMain board = BuildQuestBoard(out _, out Transform items, due, later);
		UIQuest[] tiles = board.GetComponentsInChildren<UIQuest>();
		Assert.False(tiles[0].hiddenPic.activeSelf);
		Assert.Equal("40", tiles[0].GetComponent<Text>().text);
		Assert.True(tiles[1].hiddenPic.activeSelf);

		// The tiles read the machine clock: an hour passing brings the hidden quest's time an hour nearer.
		later.canShowTicks -= System.TimeSpan.TicksPerHour;
		// With canShowTicks moved back an hour the time has been reached, and one frame lets the
		// tile update.
		Host.Step(1);
		Assert.False(tiles[1].hiddenPic.activeSelf);
		Assert.Equal(202, items.GetChild(0).GetComponent<UIItem>().Id);

		// Tapping the first tile switches the detail panel to that quest's items.
		tiles[0].GetComponent<Button>().onClick.Invoke();
		Assert.Equal(201, items.GetChild(0).GetComponent<UIItem>().Id);
	}
}

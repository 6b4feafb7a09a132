using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Pre-level panel: the level number, the pet cards to choose from and the start button. Start
/// needs the lives a level costs.
/// </summary>
public class UILoadLevelView : UIMoveAnimationView
{
    public Button startLevleBtn;
    [SerializeField] Text levelText;
    // One card per pet; card i shows pet i + 1.
    [SerializeField] List<UISkinSelector> skinSelectors;

    private int mLevelId;
    private bool mCardsReady = false;

    public void Show(int levelId)
    {
        mLevelId = levelId;
        if (levelText != null)
            levelText.text = "Level " + levelId;

        base.Show();

        // Cards are filled once: UpdateInformation adds a click listener each time. It runs after
        // base.Show because a card may disable the start button during its unlock tutorial.
        if (!mCardsReady && skinSelectors != null)
        {
            mCardsReady = true;
            for (int i = 0; i < skinSelectors.Count; i++)
                skinSelectors[i].UpdateInformation(i + 1, this);
        }
    }

    public void StartLevel()
    {
        UserStatusManager.Instance.SetLastVisitedLevel(mLevelId);

        if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GamePuzzleMain)
        {
            // In the puzzle scene the reset reloads the level, or asks for lives when short.
            Close();
            GameMain.Instance.ResetGame();
            return;
        }

        int staminaCost = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.LevelStaminaCost).Value;
        bool haveStamina = UserStatusManager.Instance.HaveUnlimitedStamina() || UserItemManager.Instance.GetCount(UserItemManager.staminaId) >= staminaCost;
        if (!haveStamina)
        {
            CitrusEventManager.instance.Raise(new ShowNoStaminaEvent());
            return;
        }

        ToggleButtonActive(false);
        UILoadLevelManager.LoadLevle(GameMenuMain.Instance.FaderRoot, true);
    }
}

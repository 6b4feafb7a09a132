/*
 * Drives the kitchen screen through a lazily found scene instance. It switches views or loads
 * other scenes, works out the ingredient store limit from game values and the player's unlock
 * count, and toggles a recipe help bubble placed at a given transform.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SoundDefine;
using JsonFx.Json;
using GameDataEditor;

public class GameKitchenMain : MonoBehaviourEx
{
    private static GameKitchenMain sSelf;

    public const int KitchenRoomCount = 7;

    public const int CanCookRoomId = 0;

    [NonSerialized]
    public UIKitchen ActiveKitchen;

    public UIRecipeList RecipeListUI;
    public GameObject KitchenView;

    public Transform recipeHelp;
    #region 資料欄位
    /// <summary>自動獲取場景中的GameKitchenMain實體</summary>
    public static GameKitchenMain Instance
    {
        get
        {
            // The first GameKitchenMain found is cached; if the scene has none, null is returned
            // and the search repeats on the next access.
            if (sSelf == null)
                sSelf = GameObject.FindObjectOfType(typeof(GameKitchenMain)) as GameKitchenMain;
            return sSelf;
        }
    }

    /// <summary>
    /// 目前廚房的食材存量
    /// </summary>
    public int StoreNum { get; set; }

    #endregion
    #region Unity性及初始化
    private void Awake()
    {
    }
    #endregion
    #region 設定畫面

    public void GoToRecipeListUI()
    {
    }

    public void GoToKitchenView()
    {
        KitchenView.SetActive(true);
    }

    public void GoToMainMenu()
    {
        UILoadLevelManager.LoadMainMenu(true, null);
    }
    public void GoToQuest()
    {
        UILoadLevelManager.LoadQuest(true);
    }

    /// <summary>
    /// 是否到達目前暫存上限
    /// </summary>
    public bool CheckStoreIsFull()
    {
        // Counts as full once StoreNum reaches the limit, not only when it goes past it.
        return StoreNum >= GetNowStoreLimit();
    }

    /// <summary>
    /// 目前暫存上限
    /// </summary>
    /// <returns>The now store limit.</returns>
    public int GetNowStoreLimit()
    {
        int plusValue = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.KitchenStorePlus).Value;
        int baseValue = GameValueManager.Instance.GetValue((int)GameValueManager.ValueID.KitchenStoreBase).Value;
        int unlockTimes = UserStatusManager.Instance.GetKitchenStoreUnlockTimes();
        // Example: base 10, plus 5 and 2 unlocks give 10 + 5 * 2 = 20.
        return baseValue + plusValue * unlockTimes;
    }
    #endregion

    public void ShowRecipeHelp(Transform t,string desc) {
        // Each call flips visibility, so a second call hides the bubble, though position and text
        // are still updated.
        recipeHelp.gameObject.SetActive(!recipeHelp.gameObject.activeSelf);
        recipeHelp.position = t.position;
        // Left of -90 the bubble is mirrored around Y, and its text gets zero world rotation so it
        // still reads forward.
        if (recipeHelp.localPosition.x < -90f) {
            recipeHelp.localEulerAngles = new Vector3(0f,180f,0f);
            recipeHelp.GetComponentInChildren<Text>().transform.eulerAngles = Vector3.zero;
        } else {
            recipeHelp.eulerAngles = Vector3.zero;
            recipeHelp.GetComponentInChildren<Text>().transform.eulerAngles = Vector3.zero;
        }
        UIUtility.SetText(recipeHelp, desc);
    }
}

/*
 * Battle item button that shows the player's stock for ItemId and stays greyed out and unusable
 * while the last visited level is below the item's rarity. Picking can start from a tap, through
 * the base class, or from closing this item's info view. When a node is picked, it plays a pop
 * effect chosen by item type on timers, locks the game until those timers unlock it, and spends
 * one item.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;

public class PuzzleItemItem : PuzzleItemPicker
{

    //////////memebers
    [SerializeField]
    PuzzleNodeInstance.NodeInitProp Prop;
    [SerializeField]
    int ItemId;	//item资源ID
    [SerializeField]
    AudioClip SFX;


   public Image bg;
   public Sprite fadeIcon;
    bool bCanUse;
    #region Components
    /// <summary>
    /// Components
    /// </summary>
    public GameObject PlusGroup;
    public GameObject NumberGroup;
    public Text Number;

    [SerializeField]
    float AnimPopDelay = 1.0f;
    [SerializeField]
    float LinePopStepDelay = 0.05f;


    #endregion
    protected override void Awake()
    {
        base.Awake();
        UpdateInfo();        
        GameDataItem item = GameItemManager.Instance.GetItem(ItemId);
        // The description shown in the top info bar comes from game item data, replacing any
        // serialized ItemInfoText.
        ItemInfoText = item.Desc;
    }

    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<UpdateBattleItemEvent>(OnUpdateBattleItemEvent);
        CitrusEventManager.instance.AddListener<BattleItemViewCloseEvent>(OnBattleItemViewCloseEvent);
     }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<UpdateBattleItemEvent>(OnUpdateBattleItemEvent);
        CitrusEventManager.instance.RemoveListener<BattleItemViewCloseEvent>(OnBattleItemViewCloseEvent);
    }

    void OnUpdateBattleItemEvent(UpdateBattleItemEvent e)
    {
        // Events carry an item id, so each button refreshes only for its own item.
        if (e.itemId == ItemId)
            UpdateInfo();

    }

    /// <summary>
    /// Closing this item's info view starts picking the same way a tap does, but failed checks
    /// return silently with no sound or out-of-stock view.
    /// </summary>
    void OnBattleItemViewCloseEvent(BattleItemViewCloseEvent e)
    {
        if (e.itemId == ItemId)
        {
            if (GameMain.Instance.CanPlayerClick())
            {
                // If this item is already being picked, the close does nothing rather than
                // cancelling as a second tap would.
                if (GameMain.Instance.IsPicking() && smCurrentItem == this)
                {
                    //两阶段拾取
                    return;
                }
                if (smCurrentItem == null)
                //允许道具间搭载
                {
                    if (GameMain.Instance.PetInstance.IsInIdle() || GameMain.Instance.PetInstance.IsInReadySkillIdle())
                    {
                        if (!ItemCanUse())
                        {
                            return;
                        }
                        if (!ItemAmountEnough())
                        {
                            return;
                        }
                        StartPick();
                        smCurrentItem = this;
                        GameSoundManager.Instance.Play(GameMain.Instance.SFXCharaSkillClicked, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                    }
                }
            }
        }
    }

    void UpdateInfo()
    {
        int count = UserItemManager.Instance.GetCount(ItemId);

        int itemRarity = GameItemManager.Instance.GetItem(ItemId).Rarity;
        int areaIndex = UserStatusManager.Instance.GetLastVisitedLevel();
        // Availability is gated by progress: with rarity 3 and a last visited level of 2, the
        // button shows fadeIcon and cannot be used. At level 3 or more, it shows Icon and the
        // count.
        if (areaIndex >= itemRarity)
        {
            // Exactly one of the plus and number groups is shown: the plus group at zero stock,
            // the number otherwise.
            PlusGroup.SetActive(count == 0);
            NumberGroup.SetActive(count > 0);
            Number.gameObject.SetActive(NumberGroup.activeSelf);
            Number.text = "" + count;
            bg.sprite = Icon;
            bCanUse = true;
        }
        else
        {
            bg.sprite = fadeIcon;
            bCanUse = false;
            PlusGroup.SetActive(false);
            NumberGroup.SetActive(false);
            Number.gameObject.SetActive(false);
        }
    }

    public override void DoPick()
    {
        // Locked items never enter picking mode, even if StartPick reaches here.
        if (!bCanUse)
            return;
        base.DoPick();
    }

    public override bool ItemAmountEnough()
    {
        // Stock is read from the plus group, which UpdateInfo shows only for an unlocked item with
        // zero count. For a locked item the group is hidden, so this returns true, and ItemCanUse
        // must be checked first, as both callers do.
        return !PlusGroup.activeInHierarchy;
    }

    public override void ShowOutOfStock()
    {
        GameMain.Instance.battleItemView.UpdateInformation(ItemId);
        GameMain.Instance.battleItemView.Show();
    }

    public void OnPickCancel(UIPuzzlePallete.PalleteCancelEvent e)
    {
        CancelPick();
    }

    public override bool ItemCanUse()
    {
        return bCanUse;
    }

    /// <summary>
    /// OnPickNode function.
    /// </summary>
    /// <param name="node">Node.</param>
    public override bool OnPickNode(PuzzleNodeInstance node)
    {
        //加载道具效果
        bool bSucceed = true;
        var eliminateMethod = node.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.PuzzleItem);
        // The node must accept a PuzzleItem elimination; otherwise no effect plays and no item is
        // spent.
        bSucceed = node.CanPop(eliminateMethod);

        if (bSucceed)
        {
            if (Prop.Item == PuzzleNodeInstance.ItemType.Basic)
            {
                PuzzleNodeInstance effnode = node.GetEffectiveNode();
                //at value or below ?
                GameSoundManager.Instance.Play(SFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                GameMain.Instance.PetInstance.DoPuzzleItem("1", new Vector2(effnode.StayingBlock.SceneBlock.transform.position.x,
                    effnode.StayingBlock.SceneBlock.transform.position.y), true);
                // After AnimPopDelay, the game is unlocked and the effective node pops. The timer
                // is scheduled before LockGame at the end of this method but fires after it.
                UnityTimer.Start(GameMain.Instance, AnimPopDelay, new Callback(() => {
                    GameMain.Instance.UnLockGame(GameMain.GameState.Running);
                    effnode.PopSelf(true);
                }));
            }
            else if (Prop.Item == PuzzleNodeInstance.ItemType.HV1)
            {
                //consume an item
                //删除 十字

                PuzzleBlockInstance block = node.StayingBlock;
                GameSoundManager.Instance.Play(SFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
                GameMain.Instance.PetInstance.DoPuzzleItem("2", new Vector2(block.SceneBlock.transform.position.x,
                    block.SceneBlock.transform.position.y), true);
                UnityTimer.Start(GameMain.Instance, AnimPopDelay, new Callback(() => {
                    GameMain.Instance.UnLockGame(GameMain.GameState.Running);

                    // The effect position is half a block height above the block's local position,
                    // converted to world space by its parent.
                    var localScreenPos = block.SceneBlock.transform.parent.TransformPoint(
                         block.SceneBlock.transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize(0).y, 0));
                    GameUtility.PlayPooledAuto("FX_CrosslineBreak", GameMain.Instance.GetPopEffLayer("FX_CrosslineBreak"), localScreenPos, Vector3.one, Quaternion.identity, null, 1.0f);
                    // The scene is locked for one second while the four lines pop outward from the
                    // block.
                    GameMain.Instance.GetScene(0).SetLockAll(true);
                    UnityTimer.Start(GameMain.Instance, 1.0f, new Callback(() => {
                        GameMain.Instance.GetScene(0).SetLockAll(false);
                    }));
                    GameMain.Instance.GetScene(0).PopALineFrom(block, PuzzleScene.PuzzleDir.Down, LinePopStepDelay);
                    GameMain.Instance.GetScene(0).PopALineFrom(block, PuzzleScene.PuzzleDir.Up, LinePopStepDelay);
                    GameMain.Instance.GetScene(0).PopALineFrom(block, PuzzleScene.PuzzleDir.Left, LinePopStepDelay);
                    GameMain.Instance.GetScene(0).PopALineFrom(block, PuzzleScene.PuzzleDir.Right, LinePopStepDelay);

                }));
                //消除十字块
            }
            else if (Prop.Item == PuzzleNodeInstance.ItemType.All)
            {
            ////消除选定颜色的所有块
                if (node.IsNormalNode())
                {
                // Collects the blocks whose nodes share the picked node's Value under the
                // NodeColor pattern, and locks them until their staggered pop below.
                PuzzlePatternGroup pop = new PuzzlePatternGroup(null, PuzzlePatternGroup.Pattern.NodeColor, PuzzlePatternGroup.Offset1, PuzzlePatternGroup.RangeArea1, node.Value, true);
                foreach (var result in pop.BlockList)
                {
                    result.StayingNode.Lock();
                }
                GameMain.Instance.PetInstance.DoPuzzleItem("4", Vector2.zero, false);
                GameSoundManager.Instance.Play(SFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);


                UnityTimer.Start(GameMain.Instance, 3.0f, new Callback(() => {
                    GameMain.Instance.UnLockGame(GameMain.GameState.Running);

                    float dt = 1.0f;
                    // Pops are spread over one second: with 4 blocks, dt is 0.25, giving delays of
                    // 0, 0.25, 0.5 and 0.75. With no blocks, the division gives infinity, but the
                    // loop does not run.
                    dt /= pop.BlockList.Count;
                    for (int i = 0; i < pop.BlockList.Count; ++i)
                    {
                        float DeltaTime = i * dt;
                        // elm is declared inside the loop body, so each timer callback captures
                        // its own block.
                        var elm = pop.BlockList[i];
                        UnityTimer.Start(GameMain.Instance, DeltaTime, new Callback(() => {
                            elm.StayingNode.UnLock();
                            // Nodes that can be popped fly to the pet's Item4Mouth first and pop
                            // on arrival; the rest pop in place.
                            if (elm.StayingNode.CanBePopped())
                            {
                                elm.StayingNode.SceneNode.SuckedTo(GameMain.Instance.PetInstance.Item4Mouth.position, 2, 1, 0.5f,new Callback(()=>{
                                    elm.StayingNode.PopSelf(false);
                                }));                                
                            }
                            else
                            {
                                elm.StayingNode.PopSelf(false);
                            }
                        }));
                    }
                }));
                }
                else
                {
                  // Only a normal node can be chosen for the colour clear; any other node fails
                  // the pick and spends nothing.
                  bSucceed = false;
                }
            }
        }

        if (bSucceed)
        {
            // On success, the base ends picking and clears smCurrentItem, and the board is locked
            // until the effect timers unlock it. Then one item is removed, user data is uploaded,
            // and the icon and count refresh.
            base.OnPickNode(node);
            GameMain.Instance.LockGame();
            GameMain.Instance.UseBattleItem();
            BIUtility.Instance.UseBattleItem(ItemId);
            UserItemManager.Instance.TryRemoveItem(ItemId, 1);
            NetworkHost.Instance.UploadAllUserData();
            UpdateInfo();
        }

        return bSucceed;
    }
}

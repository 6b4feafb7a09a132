/*
 * Handles the group formed when a player clicks a node. Setup asks the scene for the trigger's
 * connected nodes, and CanPop checks the group's size and that every member accepts the click pop.
 * Pop either pops the group through the base or, when existing items merge or the group is big
 * enough for a new item, goes straight to PostPop. There the members are either gathered into the
 * trigger by a tween and a new item is created, or animated together and replaced by a merged item
 * that pops at once. mMergeTo and mChangingFrom carry the merge result from Pop to PostPop.
 */
using CitrusFramework;
using DG.Tweening;
using UnityEngine;


public class PuzzlePopGroupClick : PuzzlePopGroup
{
    /// <summary>
    /// Result of TryMergeToItem; None means no existing items merge.
    /// </summary>
    protected PuzzleNodeInstance.ItemType mMergeTo;
    public bool Invalid;
    protected PuzzleNodeInstance.NodeValue mChangingFrom = PuzzleNodeInstance.NodeValue.None;

    /// <summary>
    /// The group must have more members than this to pop unless the trigger is an item; the default
    /// 1 needs at least two nodes.
    /// </summary>
    protected int mContinuousThreshold = 1;

    public PuzzlePopGroupClick(PuzzleNodeInstance trigger, int continuousThreashold = 1) : base(trigger)
    {
        mContinuousThreshold = continuousThreashold;
        Setup();
    }

    protected override void Setup()
    {
        // A fresh all-false Width x Height grid is passed to the scene's continuous-block search
        // on each Setup.
        var isBlocked = new bool[mTrigger.StayingBlock.PuzzleCoreScene.Width,mTrigger.StayingBlock.PuzzleCoreScene.Height];
        mTrigger.StayingBlock.PuzzleCoreScene.GetContinuousBlocks(mTrigger.StayingBlock, this, isBlocked);
        InitExtraPopList();
    }

    protected override PuzzlePoppingMethod CreatePoppingMethod()
    {
        var pop = mTrigger.CreatePoppingMethod(PuzzlePoppingMethod.ElimitateType.PlayerClick);
        pop.PoppingGroup = this;
        return pop;
    }

    public override bool CanPop()
    {
        // An item trigger may pop alone; otherwise, with the default threshold, a two-node group
        // passes the size test.
        bool canPop = mTrigger.CanBePopped() && ( mPopList.Count > mContinuousThreshold || mTrigger != null && mTrigger.IsItemNode());
        if (canPop)
        {
            foreach (var node in mPopList)
            {
                // One member refusing the player-click pop cancels the whole group.
                if (!node.CanPop(GetPoppingMethod()))
                {
                    canPop = false;
                    break;
                }
            }
        }
        return canPop;
    }


    public override void Pop(bool delay = true)
    {
        // mChangingFrom is filled as an out value here.
        mMergeTo = PuzzleItemMerged.TryMergeToItem(mTrigger,mPopList,out mChangingFrom);
        // Plain groups go through base.Pop; merges and item-sized groups skip it and go to
        // PostPop, which calls base.PostPop itself.
        if(mMergeTo == PuzzleNodeInstance.ItemType.None && !IsMergeToItem())
            base.Pop(true);
        else
            PostPop();
    }

    public static PuzzleNodeInstance.ItemType ItemFromCount(int count)
    {
        // EasyItem halves each cut-off: normally more than 8 nodes gives All, more than 6 Area3,
        // more than 4 HV1; with EasyItem these become 4, 3 and 2, so a group of 5 then yields All.
        var easyItemAdjustment = CitrusFramework.Singleton<KeplerGlobals>.Instance.EasyItem ? 0.5f : 1f;
        if (count > 8f * easyItemAdjustment)
            return PuzzleNodeInstance.ItemType.All;
        if (count > 6f * easyItemAdjustment)
            return PuzzleNodeInstance.ItemType.Area3;
        if (count > 4f * easyItemAdjustment)
            return PuzzleNodeInstance.ItemType.HV1;
        return PuzzleNodeInstance.ItemType.None;
    }

    public override bool IsMergeToItem()
    {
        return ItemFromCount(mPopList.Count) != PuzzleNodeInstance.ItemType.None;
    }

    

    protected override void PostPop()
    {
        
        // Groups at or under the threshold do nothing here.
        if (mPopList.Count > mContinuousThreshold)
        {
            base.PostPop();
            if (mTrigger.CanGenerateItem())
            {
                var key = new PuzzleNodeInstance.NodeKey();
                key.Prop.Type = PuzzleNodeInstance.NodeType.None;
                
                // No existing items merge: a new item comes from the group size, placed in the
                // trigger's block.
                if (mMergeTo == PuzzleNodeInstance.ItemType.None)
                {
                    key.Prop.Value = mTrigger.Value;
                    key.Prop.Item = ItemFromCount(mPopList.Count);


                    // HV1 becomes H1 or V1 with equal chance, as Range(0, 2) yields 0 or 1.
                    if (key.Prop.Item == PuzzleNodeInstance.ItemType.HV1)
                        key.Prop.Item = UnityEngine.Random.Range(0, 2) != 0
                            ? PuzzleNodeInstance.ItemType.V1
                            : PuzzleNodeInstance.ItemType.H1;
                    // When the count gives no item, this branch leaves the group untouched.
                    if (key.Prop.Item != PuzzleNodeInstance.ItemType.None)
                    {
                        PopExtra();
                        key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
                        key.Force = true;
                        key.GeneratingEff = "LocalEff";
                        key.SourceBlocks.Add(mTrigger);
                        var seq = DOTween.Sequence();
                        foreach (var node in PopList)
                        {
                            // Every member is locked for the tween and unlocked just before its
                            // own pop in OnComplete.
                            node.Lock();
                            if (node != mTrigger)
                            {
                                key.SourceBlocks.Add(node);
                                // A member that can't be popped still joins SourceBlocks and gets
                                // the merging effect but isn't moved.
                                if (!node.CanBePopped())
                                    continue;
                                seq.Insert(0f, node.SceneNode.transform.DOMove(mTrigger.SceneNode.transform.position, 0.25f).SetEase(GameMain.Instance.MergingItem));
                            }
                            node.SceneNode.AddMergingEff();
                        }
                        
                        CitrusFramework.Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.ComposintSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

                        seq.OnComplete(() =>
                        {
                            var pop = CreatePoppingMethod();
                            // Popping effects are suppressed for these pops.
                            pop.DoPoppingEff = false;
                            // start pop
                            foreach (var node in PopList)
                            {
                                node.UnLock();
                                node.Pop(pop);
                            }

                            // The closure captures key, so the item is created in the trigger's
                            // block only after every member has popped.
                            if (key.Prop.Type != PuzzleNodeInstance.NodeType.None)
                            {
                                if (key.Prop.Item == PuzzleNodeInstance.ItemType.Combo)
                                {
                                    GamePuzzleComboNode.RandomAComboNode(mTriggerBlock.SceneBlock,mTrigger.Value,mTrigger.Value, GamePuzzleComboNode.RandomType.Closest);
                                }
                               else
                                    TriggerBlock.ExecuteKey(key);
                            }
                        });
                    }
                }
                else
                {
                    var inTrigBlock = mTrigger.StayingBlock;
                    // Merge path: the whole scene is locked during the tween and unlocked first
                    // thing in OnComplete; the trigger block stays locked until the merged item
                    // has popped.
                    inTrigBlock.PuzzleCoreScene.SetLockAll(true);
                    
                    CitrusFramework.Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.SFXItemMerge, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
                    
                    var seq = DOTween.Sequence();

                    foreach (var node in PopList)
                    {
                        seq.Insert(0f,
                            node.SceneNode.transform.DOMove(mTrigger.SceneNode.transform.position, 0.5f));
                        if (node != mTrigger)
                            node.QuitBlock();
                    }
                    inTrigBlock.Lock(true);
                    seq.OnComplete(() =>
                    {
                        inTrigBlock.PuzzleCoreScene.SetLockAll(false);
                        
                        PuzzleNodeInstance item = null;
                        
                        // Merged_All_Changing keeps an existing All item (the last one in PopList)
                        // rather than making a new one; every other member is post-popped and
                        // killed, and the kept item moves into the trigger block if it isn't the
                        // trigger.
                        if (mMergeTo == PuzzleNodeInstance.ItemType.Merged_All_Changing)
                        {
                            foreach (var node in PopList)
                            {
                                if (node.Item == PuzzleNodeInstance.ItemType.All)
                                    item = node;
                                else
                                {
                                    node.StayingBlock.PostPopNode(node);
                                    node.Die();
                                }
                            }
                            if (item != mTrigger)
                            {
                                inTrigBlock.Stay(item);
                                inTrigBlock.BindNode(item);
                            }
                            item.SourceBlocks = PopList;
                        }
                        else
                        {
                            // Otherwise every member, trigger included, is post-popped and killed,
                            // and a new item of type mMergeTo is created in the trigger's block.
                            key.Prop.Item = mMergeTo;
                            key.Prop.Type = PuzzleNodeInstance.NodeType.Item;
                            key.Force = true;
                            key.SourceBlocks = PopList;
                            foreach (var node in PopList)
                            {
                                node.StayingBlock.PostPopNode(node);
                                node.Die();
                            }
                            item = inTrigBlock.ExecuteKey(key);
                        }

                        // The merged item is moved under the MergedEff effect layer and popped at
                        // once with this group's method.
                        item.SceneNode.transform.SetParent(GameMain.Instance.GetPopEffLayer("MergedEff"));
                        item.Pop(GetPoppingMethod());
                        inTrigBlock.Lock(false);
                    });
                }
            }
        }
    }
}

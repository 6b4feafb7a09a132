/*
 * Shows one puzzle piece on screen and drives it: it holds the PuzzleNodeInstance it displays,
 * sends taps to GameMain, plays sounds, tweens and pooled effects, and owns a GamePuzzleNodeFSM
 * that Update ticks each frame after the instance's own update. Reset builds a fresh FSM once
 * NodeInstance is set, DoInit plays the spawn feedback and reports back through a callback, and
 * Kill or Unload tear the node down and return it to the pool. A pop runs through Pop, which asks
 * the instance's states whether the node may go, then DoPop, which hands over to the FSM's
 * drop-out; the OnDropOutStart and OnDropOutDone hooks then detach the instance and let it die.
 * Effects kept with the node are collected in mEffList so UnloadEffs can release them together.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;
using UnityEngine.EventSystems;

public class GamePuzzleNode : MonoBehaviourEx, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Effects this node owns; UnloadEffs unloads each entry and empties the list, so anything
    /// added here is released on Reset or Unload.
    /// </summary>
    protected List<GameObject> mEffList = new List<GameObject>();
    public PuzzleNodeInstance NodeInstance;

    [SerializeField]
    public AudioClip SFXEliminating, SFXDropOut;

    [SerializeField]
    AudioClip SFXGenerating;

    [SerializeField]
    Sprite IndicateAll, IndicateArea, IndicateLine, IndicateCombo, NormalSprite;

    [SerializeField]
    protected string GeneratingEffName;

    [SerializeField]
    protected string PoppingEffName;

    [SerializeField]
    protected float DieDelay;
    
    /// <summary>
    /// Set by Pop and read once by IsIdle, which clears it, so a pop attempt makes the node report
    /// busy for exactly one IsIdle call.
    /// </summary>
    private bool mTriedPop = false;

    protected GamePuzzleNodeFSM mFSM;

    [HideInInspector]
    public float DroppingVelocity;

    /// <summary>
    /// Indicator last applied by UpdateIndicate; a request for the same type returns early without
    /// touching the sprite.
    /// </summary>
    protected PuzzleNodeInstance.ItemType mIndicateType = PuzzleNodeInstance.ItemType.None;
    /// <summary>
    /// Single looping swap-hint effect; kept apart from the list so it can be removed on its own by
    /// RemoveIndicates.
    /// </summary>
    protected GameObject mMergingHintEff;
    /// <summary>
    /// Looping auto-pop hint started by SetAutoPop and removed by DoPop.
    /// </summary>
    protected GameObject mAutoPopEff;

    virtual protected string GetPoppingEffName()
    {
        return PoppingEffName;
    }

    virtual protected void Awake()
    {

    }

    virtual protected void Start()
    {
    }

    virtual public void Act()
    {

    }

    /// <summary>
    /// Hook for subclasses; the base node adds no offset.
    /// </summary>
    virtual public Vector3 GetStayingOffset()
    {
        return Vector3.zero;
    }

    /// <summary>
    /// Picks the colour variant by appending a suffix to the base effect name, e.g. a Red node
    /// plays FX_AllTriggeredPop_red; any colour not listed falls back to the blue variant.
    /// </summary>
    public void AddAllReadyEff()
    {
        string eff_name = "FX_AllTriggeredPop";
        switch (NodeInstance.Value)
        {
            case PuzzleNodeInstance.NodeValue.Blue:
                {
                    eff_name += "_blue";
                    break;
                }
            case PuzzleNodeInstance.NodeValue.Red:
                {

                    eff_name += "_red";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Green:
                {

                    eff_name += "_green";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Yellow:
                {

                    eff_name += "_yellow";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Orange:
                {

                    eff_name += "_orange";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Purple:
                {

                    eff_name += "_purple";
                    break;

                }
            default:
                {

                    eff_name += "_blue";
                    break;

                }
        }
        // The effect is parented to the node and only tracked if the pool returned an object.
        GameObject AllTriggeredEff = GameUtility.PlayPooledAuto(eff_name, transform, transform.position, Vector3.one, Quaternion.identity, null, 1.0f);
        if (AllTriggeredEff != null)
        {
            mEffList.Add(AllTriggeredEff);
        }
    }

    public void AddMergingEff()
    {
        string eff_name = "FX_ProducePop";
        switch (NodeInstance.Value)
        {
            case PuzzleNodeInstance.NodeValue.Blue:
                {
                    eff_name += "_blue";
                    break;
                }
            case PuzzleNodeInstance.NodeValue.Red:
                {

                    eff_name += "_red";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Green:
                {

                    eff_name += "_green";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Yellow:
                {

                    eff_name += "_yellow";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Orange:
                {

                    eff_name += "_orange";
                    break;

                }
            case PuzzleNodeInstance.NodeValue.Purple:
                {

                    eff_name += "_purple";
                    break;

                }
            default:
                {

                    eff_name += "_blue";
                    break;

                }
        }
        // Placed half a block height above the node's local origin, which sits at the bottom
        // centre because ResetSize sets the pivot to (0.5, 0).
        GameObject MergingEff = GameUtility.PlayPooledAuto(eff_name, transform, transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0)), Vector3.one, Quaternion.identity, null, 0.0f);
        mEffList.Add(MergingEff);
    }

    /// <summary>
    /// Squash target: wider and shorter than the resting scale of one.
    /// </summary>
    static Vector3 ScaleTo = new Vector3(1.15f, 0.85f, 1.0f);

    /// <summary>
    /// Landing squash: with a time scaler of 1 the node squashes to ScaleTo over 0.125 s and eases
    /// back to full size over 0.375 s, so the callback fires after 0.5 s.
    /// </summary>
    public void DoDither(Callback cb = null)
    {
        Singleton<GameSoundManager>.Instance.Play(GameMain.Instance.SFXNodeDropDone, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);

        float includingTime = 0f;
        float inTime = 0.125f * GameMain.Instance.NodeSqueezingTimeScaler;

        Sequence seq = DOTween.Sequence();

        seq.Insert(includingTime, transform.DOScale(ScaleTo, inTime));

        includingTime += inTime;

        float outTime = 0.375f * GameMain.Instance.NodeSqueezingTimeScaler;
        // Inserted at the end of the squash-in so the two scale tweens run back to back rather
        // than overlapping.
        seq.Insert(includingTime, transform.DOScale(Vector3.one, outTime).SetEase(GameMain.Instance.NodeSqueezing));

        if (cb != null)
        {
            seq.OnComplete(delegate () {
                cb();
            });
        }
    }

    /// <summary>
    /// Reparents while keeping the world position and tracks the effect so it is unloaded with the
    /// node.
    /// </summary>
    public void AttachEff(GameObject eff)
    {
        mEffList.Add(eff);
        eff.transform.SetParent(transform, true);
    }

    /// <summary>
    /// Calls OnLoadToScene first, so the row and any pending auto-pop are set before the spawn
    /// feedback; cb is called immediately when no spawn effect is set, otherwise 0.2 s after the
    /// effect starts.
    /// </summary>
    virtual public void DoInit(Callback cb)
    {
        OnLoadToScene();

        if (NodeInstance.GeneratedKey.Force)
        {
            Singleton<GameSoundManager>.Instance.Play(SFXGenerating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }

        if(!string.IsNullOrEmpty(NodeInstance.GeneratedKey.GeneratingEff))
        {
            // The marker value LocalEff means use this prefab's own GeneratingEffName instead of
            // the name stored on the key.
            string eff_name = NodeInstance.GeneratedKey.GeneratingEff.Equals("LocalEff") ? GeneratingEffName : NodeInstance.GeneratedKey.GeneratingEff;

            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0));
            GameUtility.PlayPooledAuto(eff_name, transform, pos, Vector3.one, Quaternion.identity, null, 1.0f);
            UnityTimer.Start(GameMain.Instance, 0.2f, delegate ()
            {
                cb();
            });
        }
        else
        {
            cb();
        }
    }

    virtual public bool IsIdle()
    {
        // Idle means resting or dropping out, with no pending auto-pop delay and no pop attempt
        // since the last call; the flag is cleared below whatever the result.
        var ret = (mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle) || mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.DroppingOut)) && NodeInstance.AutoPopDelay.Equals(0.0f) && !mTriedPop;
        mTriedPop = false;
        return ret;
    }

    /// <summary>
    /// Stores the delay on the instance, shows the looping hint and starts an endless pulse between
    /// full and 0.9 scale that only a DOKill on the transform stops.
    /// </summary>
    public void SetAutoPop(float time)
    {
        NodeInstance.AutoPopDelay = time;
        Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0));
        mAutoPopEff = GameUtility.PlayPooledAuto("FX_Hint", transform, pos, Vector3.one, Quaternion.identity, null, -1.0f);
        if (mAutoPopEff != null)
        {
            mEffList.Add(mAutoPopEff);
        }

        transform.DOScale(0.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// The sizeDelta assignment comes after FullInGridCell, so its value is what the node keeps;
    /// subclasses override this to change the final size.
    /// </summary>
    virtual protected void ResetSize()
    {
        (transform as RectTransform).pivot = new Vector2(0.5f, 0f);
        (transform as RectTransform).FullInGridCell();
        (transform as RectTransform).sizeDelta = new Vector2(2, 50f);
    }

    /// <summary>
    /// Returns the node to a fresh state for reuse: clears highlight tracking, coroutines and
    /// effects, restores the image, destroys child state visuals, drops the indicator and replaces
    /// the FSM.
    /// </summary>
    virtual public void Reset()
    {
        mHilitedLastFrame = false;
        StopAllCoroutines();
        ResetSize();
        UnloadEffs();

        Image img = GetComponent<Image>();
        if (img != null)
        {
            img.enabled = true;
            img.color = Color.white;
        }

        GamePuzzleState[] states = GetComponentsInChildren<GamePuzzleState>();
        foreach (var state in states)
        {
            Destroy(state.gameObject);
        }

        // Returns early if the indicator is already None, so the sprite is only reset when another
        // indicator was shown.
        UpdateIndicate(PuzzleNodeInstance.ItemType.None);

        if (mFSM != null)
        {
            mFSM.Kill();
        }

        // The new FSM is only built once an instance is assigned, so Update and SetRow have no FSM
        // to use until then.
        if (NodeInstance != null)
        {
            mFSM = new GamePuzzleNodeFSM(this);
        }
    }

    /// <summary>
    /// Converts the touch into a cell offset inside this node: the local point is divided by block
    /// size and rounded, with y negated because rows count downward. With 100x100 blocks, local
    /// (130, -260) gives x = 1 and y = 3.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Vector3 world_pos = Camera.main.ScreenToWorldPoint(eventData.position);
        Vector3 local_pos = transform.InverseTransformPoint(world_pos);
        int x = (int)(local_pos.x / GameMain.Instance.GetBlockSize().x + 0.5f);
        int y = (int)(-local_pos.y / GameMain.Instance.GetBlockSize().y + 0.5f);

        GameMain.Instance.OnPlayerPointerDown(NodeInstance.GetTouchPuzzleNode(x, y));
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Walks up from the object under the pointer to the first GamePuzzleNode; releasing over
        // nothing, or over something with no node above it, reports null. The local variable hides
        // the component's transform.
        Transform transform = eventData.pointerEnter != null ? eventData.pointerEnter.transform : null;
        GamePuzzleNode node = null;
        while (transform != null)
        {
            node = transform.GetComponent<GamePuzzleNode>();
            if (node != null) break;
            transform = transform.parent;
        }

        GameMain.Instance.OnPlayerPointerUp(node == null ? null : node.NodeInstance);
    }

    /// <summary>
    /// Breaks the link in both directions before unloading, so the instance no longer points at
    /// this scene node.
    /// </summary>
    virtual public void Kill()
    {
        NodeInstance.SceneNode = null;
        NodeInstance = null;

        if (mFSM != null)
        {
            mFSM.Kill();
        }
        Unload();
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// The swap hint is taken out of the list before the loop so it is unloaded only once.
    /// </summary>
    public void UnloadEffs()
    {
        if (mMergingHintEff != null)
        {
            GameMain.UnloadObject(mMergingHintEff);
            mEffList.Remove(mMergingHintEff);
            mMergingHintEff = null;
        }

        foreach (var eff in mEffList)
        {
            GameMain.UnloadObject(eff);
        }
        mEffList.Clear();
    }

    /// <summary>
    /// Stops every tween on the node and its image first, so looping pulses or squashes do not keep
    /// running on the pooled object.
    /// </summary>
    virtual public void Unload()
    {
        transform.DOKill();
        GetComponent<Image>().DOKill();

        UnloadEffs();

        UpdateIndicate(PuzzleNodeInstance.ItemType.None);
        GameMain.UnloadObject(gameObject);
    }

    /// <summary>
    /// Shown at most once at a time; later calls do nothing while the hint exists.
    /// </summary>
    virtual public void PlayMergingHint()
    {
        if (mMergingHintEff == null)
        {
            Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0));
            mMergingHintEff = GameUtility.PlayPooledAuto("FX_PromptExchange", transform, pos, Vector3.one, Quaternion.identity, null, -1.0f);
            if(mMergingHintEff != null)
            {
                mEffList.Add(mMergingHintEff);
            }
        }
    }

    /// <summary>
    /// Asks every state on the instance whether the node may go. With an empty state list the node
    /// pops; once one state refuses, the rest are not asked because &amp;&amp; short-circuits. A
    /// popping group can delay the outcome by its pop delay.
    /// </summary>
    public void Pop()
    {
        mTriedPop = true;
        PuzzlePoppingMethod method = NodeInstance.PopMethod;
        float countDown = 0f;

        if (method != null)
        {
            if (method.PoppingGroup != null)
            {
                countDown = method.PoppingGroup.GetPopDelay();
            }
        }

        bool popAble = true;
        foreach (PuzzleState state in NodeInstance.PuzzleStatus)
        {
            popAble = popAble && state.CanPopNode();
        }
        
        if (popAble)
        {
            // Exact zero means act now; any other delay defers the same work through a timer.
            if (countDown.Equals(0f))
            {
                foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                {
                    state.OnNodePopped();
                }
                DoPop();
            }
            else
            {
                UnityTimer.Start(GameMain.Instance, countDown, delegate ()
                {
                    foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                    {
                        state.OnNodePopped();
                    }
                    DoPop();
                });
            }
        }
        else
        {
            // Refused pops are passed to each state with the popping method and the node returns
            // to idle instead of leaving the board.
            if (countDown.Equals(0f))
            {
                foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                {
                    state.Pop(method);
                }
                FSM.DoIdle();
            }
            else
            {
                UnityTimer.Start(GameMain.Instance, countDown, delegate ()
                {
                    foreach (PuzzleState state in NodeInstance.PuzzleStatus)
                    {
                        state.Pop(method);
                    }
                    FSM.DoIdle();
                });
            }
        }
    }

    /// <summary>
    /// Tells the staying block first, drops the auto-pop hint, then starts the drop-out. The
    /// popping effect and elimination sound only play when there is no popping method or the method
    /// asks for them; every branch ends in DoDropOut.
    /// </summary>
    virtual public void DoPop()
    {
        NodeInstance.StayingBlock.PostPopNode(NodeInstance);
        if (mAutoPopEff != null)
        {
            GameMain.UnloadObject(mAutoPopEff);
            mEffList.Remove(mAutoPopEff);
            mAutoPopEff = null;
        }
        if (NodeInstance.PopMethod == null || NodeInstance.PopMethod.DoPoppingEff)
        {
            if (!string.IsNullOrEmpty(GetPoppingEffName()))
            {
                Vector3 pos = transform.parent.TransformPoint(transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize().y, 0));
                // Placed on the layer GameMain gives for this effect name rather than under the
                // node.
                GameUtility.PlayPooledAuto(GetPoppingEffName(), GameMain.Instance.GetPopEffLayer(GetPoppingEffName()), pos, Vector3.one, Quaternion.identity, null, 1.0f);

                FSM.DoDropOut();
            }
            else
            {
                FSM.DoDropOut();
            }

            
            if (SFXEliminating != null)
            {
                CitrusFramework.Singleton<GameSoundManager>.Instance.Play(SFXEliminating, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            }
        }
        else
        {
            FSM.DoDropOut();
        }
    }

    /// <summary>
    /// Leaving idle clears indicators and the swap hint and marks the frame as not all-idle, when a
    /// scene exists.
    /// </summary>
    public void OnLeavingIdle()
    {
        RemoveIndicates();
        if (GameMain.Instance.GetScene() != null)
        {
            GameMain.Instance.GetScene().GameFrameInfo.AllBlocksIdle = false;
        }
    }

    public void RemoveIndicates()
    {
        UpdateIndicate(PuzzleNodeInstance.ItemType.None);
        if (mMergingHintEff != null)
        {
            GameMain.UnloadObject(mMergingHintEff);
            mEffList.Remove(mMergingHintEff);
            mMergingHintEff = null;
        }
    }

    virtual protected void PostUpdate()
    {
    }

    virtual protected bool NeedSetRow()
    {
        return true;
    }

    /// <summary>
    /// Only nodes in Init, Idle or Dropping report their row. A non-idle node under a GeneratorMask
    /// parent whose world y is at or above the parent's is skipped.
    /// </summary>
    public void SetRow()
    {
        if (NeedSetRow())
        {
            if (mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Init)
                || mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle)
                || mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Dropping))
            {
                if (transform.parent.CompareTag("GeneratorMask") && !(transform.position.y < transform.parent.position.y) && !mFSM.IsInState(GamePuzzleNodeFSM.StateUniqueId.Idle))
                {
                    return;
                }
                GameMain.Instance.SetRow(this);
            }
        }
    }

    /// <summary>
    /// Highlight state from the previous frame, used to spot the frame a highlight ends.
    /// </summary>
    private bool mHilitedLastFrame;
    /// <summary>
    /// Needs a scene while an instance is set, since its frame info is passed to the instance. Row
    /// is reported every frame under a GeneratorMask and once when a highlight turns off. The FSM
    /// is ticked even without an instance.
    /// </summary>
    virtual protected void Update()
    {
        if (NodeInstance != null)
        {
            NodeInstance.Update(GameMain.Instance.GetScene().GameFrameInfo);
            
            PostUpdate();

            bool isHilited = GameMain.Instance.IsHilited(this.gameObject);
            if (transform.parent.CompareTag("GeneratorMask") || (!isHilited && mHilitedLastFrame))
            {
                SetRow();
            }

            mHilitedLastFrame = isHilited;
        }

        if (mFSM != null)
        {
            mFSM.Update();
        }
    }

    /// <summary>
    /// Detaches the instance from its block after GameMain is told the drop-out is starting.
    /// </summary>
    virtual public void OnDropOutStart()
    {
        if (SFXDropOut != null)
        {
            CitrusFramework.Singleton<GameSoundManager>.Instance.Play(SFXDropOut, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
        }
        GameMain.Instance.PreNodeDropOut(NodeInstance);
        NodeInstance.QuitBlock();
        NodeInstance.StayingBlock = null;
    }

    virtual public void OnMoveStart()
    {

    }

    virtual public void OnMoveDone()
    {

    }

    /// <summary>
    /// The instance dies at once when DieDelay is exactly zero, otherwise after that many seconds.
    /// </summary>
    virtual public void OnDropOutDone()
    {
        GameMain.Instance.OnNodeDropOut(NodeInstance);
        if (DieDelay.Equals(0.0f))
        {
            NodeInstance.Die();
        }
        else
        {
            UnityTimer.Start(GameMain.Instance, DieDelay, delegate ()
            {
                NodeInstance.Die();
            });
        }
    }

    /// <summary>
    /// Resumes an auto-pop carried by the instance, so a positive delay set before loading shows
    /// its hint again.
    /// </summary>
    virtual public void OnLoadToScene()
    {
        SetRow();

        if (NodeInstance.AutoPopDelay > 0)
        {
            SetAutoPop(NodeInstance.AutoPopDelay);
        }
    }

    /// <summary>
    /// Non-normal nodes never change indicator. Outside an idle scene any request becomes None:
    /// asking for HV1 while the scene is busy and HV1 is showing restores NormalSprite. A missing
    /// sprite leaves the image as is, though the new type is still recorded.
    /// </summary>
    public void UpdateIndicate(PuzzleNodeInstance.ItemType item)
    {
        if (mIndicateType == item || (NodeInstance != null && !NodeInstance.IsNormalNode()))
        {
            return;
        }

        if (GameMain.Instance.GetScene() == null || !GameMain.Instance.GetScene().IsInIdle())
        {
            item = PuzzleNodeInstance.ItemType.None;
        }

        mIndicateType = item;

        switch (item)
        {
            case PuzzleNodeInstance.ItemType.HV1:
                {
                    if (IndicateLine != null)
                    {
                        GetComponent<Image>().sprite = IndicateLine;
                    }
                    break;
                }

            case PuzzleNodeInstance.ItemType.Area3:
                {
                    if (IndicateArea != null)
                    {
                        GetComponent<Image>().sprite = IndicateArea;
                    }
                    break;
                }

            case PuzzleNodeInstance.ItemType.All:
                {
                    if (IndicateAll != null)
                    {
                        GetComponent<Image>().sprite = IndicateAll;
                    }
                    break;
                }

            case PuzzleNodeInstance.ItemType.None:
                {
                    if (NormalSprite != null)
                    {
                        GetComponent<Image>().sprite = NormalSprite;
                    }
                    break;
                }

            case PuzzleNodeInstance.ItemType.Combo:
                {
                    if (IndicateCombo != null)
                    {
                        GetComponent<Image>().sprite = IndicateCombo;
                    }
                    break;
                }

            default:
                {
                    GameDebug.LogError("Error Indicate Type!!!");
                    break;
                }
        }
    }

    public virtual float GetDefaultRotation()
    {
        return 0.0f;
    }

    public virtual void OnDeadAnimatorStateEnter()
    {

    }

    /// <summary>
    /// FSM is null until Reset runs with an instance assigned.
    /// </summary>
    public GamePuzzleNodeFSM FSM
    {
        get { return mFSM; }
    }

    public PuzzleSceneInstance LogicScene
    {
        get { return GameMain.Instance.GetScene(); }
    }

    /// <summary>
    /// Lifts the node to the top layer keeping its world position, tilts it, wobbles for eight 0.05
    /// s half-swings, then jumps to the target over duration; halfway through the jump it starts
    /// shrinking to 0.3 scale. On landing cb runs and a vanish effect plays at the target.
    /// </summary>
    public void SuckedTo(Vector3 target, int jumpPower, int jumps, float duration, CitrusFramework.Callback cb)
    {
        transform.SetParent(GameMain.Instance.UltraTopLayer, true);
        transform.Rotate(0, 0, -5, Space.Self);
        transform.DOLocalRotate(new Vector3(0, 0, 10), 0.05f).SetLoops(8, LoopType.Yoyo).OnComplete(delegate ()
        {
            UnityTimer.Start(GameMain.Instance, duration * 0.5f, delegate ()
            {
                transform.DOScale(0.3f, 0.3f);
            });
            transform.DOJump(target, jumpPower, jumps, duration).OnComplete(delegate ()
            {
                cb.Invoke();
                GameUtility.PlayPooledAuto("FX_Combodisappear", GameMain.Instance.UltraTopLayer, target, Vector3.one, Quaternion.identity, null, 1.0f);
            });
        });
    }
}

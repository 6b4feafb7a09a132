/*
 * Holds one puzzle grid cell's level settings and builds the visuals that sit on or around that
 * cell. ResetWithData copies a level's BlockData into the public fields. The first Update after
 * creation or after Reset runs DoReset, which spawns the dirt (HP) overlay, generator mask,
 * teleport and conveyor-belt markers and pan connector, and then spawns the pan block. Each later
 * Update watches the block instance's hit points, and when they reach zero it removes the dirt
 * overlay, either by flying it to a target or by destroying it on the spot. Most spawned objects
 * are first fitted inside this cell and then moved to a shared layer, so they keep the cell's
 * on-screen position but draw in that layer's order.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class GamePuzzleBlock : MonoBehaviourEx
{
    public PuzzleBlockInstance BlockInstance;
    public bool InvalidBlock = true;
    public int DropSetId = -1;
    public bool CanPass = true;

    public bool CanDropOutFrom = false;

    /// <summary>
    /// Defaults to a single entry, Up, until the level or inspector replaces it.
    /// </summary>
    public PuzzleScene.PuzzleDir[] DroppingPriority = new PuzzleScene.PuzzleDir[1] { PuzzleScene.PuzzleDir.Up };

    public bool Generating = false;

    public PuzzleScene.PuzzleDir[] BlockFilter;

    public PuzzleNodeInstance.NodeInitProp InitProp = new PuzzleNodeInstance.NodeInitProp();

    public bool LeftTurnTrigger = false;
    public bool RightTurnTrigger = false;
    public bool CanDropCollect = false;

    public int HP = 0;
    public int Fence = 0;

    public Vector2 TransTarget = Vector2.zero;
    public PuzzleScene.PuzzleDir TransDir = PuzzleScene.PuzzleDir.None;
    public PuzzleScene.PuzzleDir TransEntryDir = PuzzleScene.PuzzleDir.None;
    public bool MoleHole = false;

    /// <summary>
    /// Copied from the level data's TelepotTo in ResetWithData.
    /// </summary>
    public Vector2 TelepotTo = Vector2.zero;

    public enum Telepot
    {
        None,
        Start,
        End,
        Out,
        In
    }
    public Telepot TelepotState = Telepot.None;
    /// <summary>
    /// TelepotState is the only input here that DoReset reads to decide whether to spawn a teleport
    /// block, and only In and Out spawn one.
    /// </summary>
    public void SetTelepotState(Telepot telepotState)
    {
        TelepotState = telepotState; 
    }

    /// <summary>
    /// Maps a grid direction to a unit vector, so Down gives (0,-1,0); None and any other value
    /// give Vector3.zero.
    /// </summary>
    private Vector3 GetDir(PuzzleScene.PuzzleDir dir)
    {
        switch (dir)
        {
            case PuzzleScene.PuzzleDir.Up:
                return Vector3.up;
            case PuzzleScene.PuzzleDir.Down:
                return Vector3.down;
            case PuzzleScene.PuzzleDir.Left:
                return Vector3.left;
            case PuzzleScene.PuzzleDir.Right:
                return Vector3.right;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// InitProp is reset before the copy, so no values from an earlier level remain in it.
    /// TelepotState is always cleared to None here, whatever the data holds, so any teleport role
    /// has to be set afterwards through SetTelepotState.
    /// </summary>
    public void ResetWithData(LevelData.BlockData data)
    {
        InitProp.Reset();
        InitProp.Copy(data.InitProp);

        InvalidBlock = data.InvalidBlock;
        HP = data.HP;
        CanPass = data.CanPass;
        DropSetId = data.DropSetId;
        Generating = data.Generating;
        CanDropCollect = data.CanDropCollect;
        CanDropOutFrom = data.DropOut;
        Fence = data.Fence;
        TelepotTo = data.TelepotTo;
        TransTarget = data.TransTo;
        TransDir = data.TransDir;
        TransEntryDir = data.TransEntryDir;
        MoleHole = data.MoleHole;
        TelepotState = Telepot.None;
    }

	virtual protected void Start ()
    {
       
	}

    /// <summary>
    /// Clearing mReseted makes the next Update run DoReset and the pan-block spawn again. Only the
    /// HP node and the generator mask are destroyed here.
    /// </summary>
    virtual public void Reset()
    {
        mReseted = false;

        UnloadHPNode();

        if (mGeneratorMask != null)
        {
            Destroy(mGeneratorMask);
        }
        mGeneratorMask = null;
    }

    /// <summary>
    /// False until the first Update has built this block's visuals; Reset sets it back to false.
    /// </summary>
    protected bool mReseted = false;
    protected GameObject mHPNode;
    protected GameObject mGeneratorMask;
    protected GameObject mBeltDir;
    protected GameObject mEntryBeltDir;
    /// <summary>
    /// Builds every decoration from the current field values and BlockInstance. It runs from
    /// Update, not Start, so ResetWithData and SetTelepotState can finish before anything is
    /// spawned.
    /// </summary>
    virtual protected void DoReset()
    {
        mReseted = true;

        (transform as RectTransform).pivot = new Vector2(0.5f, 0.0f);

        // The dirt overlay depends on the block instance's HitPoint, not on the HP field of this
        // component.
        if (BlockInstance.HitPoint > 0)
        {
            // The overlay is placed as a child of this cell, centred, raised 65 units, and then
            // moved to NodeUpperLayer with its world position kept, so it draws above the nodes.
            // The centred pivot set here replaces the bottom pivot that GamePuzzleDirty sets in
            // Awake.
            mHPNode = GameObject.Instantiate(GameAssetManager.LoadPrefab("Puzzle/PuzzleObstacleDirty", false));

            mHPNode.transform.SetParent(transform, false);
            RectTransform rt = mHPNode.transform as RectTransform;
            TransformUtility.FullInGridCell(rt);

            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.anchorMax = new Vector2(0.5f, 0.5f);

            rt.sizeDelta = new Vector2(135, 142);
            rt.anchoredPosition = Vector2.zero;

            rt.localPosition = new Vector3(0, 65, 0);

            mHPNode.transform.SetParent(GameMain.Instance.NodeUpperLayer, true);

            mHPNode.GetComponent<GamePuzzleDirty>().BlockInstance = BlockInstance;
        }

        // The generator mask is added only when the block above is a valid block; a generator at
        // the top edge, or under an invalid block, gets none.
        if (Generating)
        {
            var neighbour = BlockInstance.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up);
            if (neighbour != null && neighbour.ValidBlock())
            {
                mGeneratorMask = GameObject.Instantiate(GameAssetManager.LoadPrefab("Puzzle/GeneratorMask", false), transform, false);
            }
        }

        if (TelepotState == Telepot.In || TelepotState == Telepot.Out)
        {
            GameObject telepot = GameObject.Instantiate(Resources.Load<GameObject>("Puzzle/PuzzleTelepotBlock"));
            telepot.transform.SetParent(transform, false);
            telepot.GetComponent<GamePuzzleTelepotBlock>().Setup(this.BlockInstance);
            telepot.transform.SetParent(GameMain.Instance.PanLayer, true);
        }

        // The exit arrow points along TransDir. Rotations are Up 270, Down 90, Left 0 and Right
        // 180 degrees, and the offsets of 55 and 58 move the arrow to that edge of the cell.
        if (TransDir != PuzzleScene.PuzzleDir.None)
        {
            mBeltDir = GameObject.Instantiate(Singleton<GameAssetManager>.Instance.LoadAsset<GameObject>("Puzzle/BeltDir", false));

           
            HiliteBelt(false);

            mBeltDir.transform.SetParent(transform, false);
            RectTransform rt = mBeltDir.transform as RectTransform;
            TransformUtility.FullInGridCell(rt);
          
            
            switch (TransDir)
            {
                case PuzzleScene.PuzzleDir.Up:
                    rt.localPosition = new Vector3(0, 110 , 0);
                    rt.anchoredPosition = new Vector2(0, 55);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 270, Space.World);
                    break;
                case PuzzleScene.PuzzleDir.Down:
                    rt.localPosition = new Vector3(0, 0, 0);
                    rt.anchoredPosition = new Vector2(0, -55);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 90, Space.World);
                    break;
                case PuzzleScene.PuzzleDir.Left:
                    rt.localPosition = new Vector3(-58, 55, 0);
                    rt.anchoredPosition = new Vector2(-58, 0);
                    rt.sizeDelta = new Vector2(0, -44);
                    break;
                case PuzzleScene.PuzzleDir.Right:
                    rt.localPosition = new Vector3(58, 55, 0) ;
                    rt.anchoredPosition = new Vector2(58, 0);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 180, Space.World);
                    break;
            }

            mBeltDir.transform.SetParent(GameMain.Instance.NodeUpperLayer, true);
        }

        // The entry arrow uses the opposite rotation from the exit arrow for the same direction:
        // Up is 90 here and 270 there, and Left is 180 here and 0 there.
        if (TransEntryDir != PuzzleScene.PuzzleDir.None)
        {
            mEntryBeltDir = GameObject.Instantiate(Singleton<GameAssetManager>.Instance.LoadAsset<GameObject>("Puzzle/BeltDir", false));

            mEntryBeltDir.transform.SetParent(transform, false);

            HiliteBelt(false);

            RectTransform rt = mEntryBeltDir.transform as RectTransform;
            TransformUtility.FullInGridCell(rt);

            switch (TransEntryDir)
            {
                case PuzzleScene.PuzzleDir.Up:
                    rt.localPosition = new Vector3(0, 110, 0);
                    rt.anchoredPosition = new Vector2(0, 55);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 90, Space.World);
                    break;
                case PuzzleScene.PuzzleDir.Down:
                    rt.localPosition = new Vector3(0, 0, 0);
                    rt.anchoredPosition = new Vector2(0, -55);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 270, Space.World);
                    break;
                case PuzzleScene.PuzzleDir.Left:
                    rt.localPosition = new Vector3(-58, 55, 0);
                    rt.anchoredPosition = new Vector2(-58, 0);
                    rt.sizeDelta = new Vector2(0, -44);
                    rt.Rotate(Vector3.forward, 180, Space.World);
                    break;
                case PuzzleScene.PuzzleDir.Right:
                    rt.localPosition = new Vector3(58, 55, 0);
                    rt.anchoredPosition = new Vector2(58, 0);
                    rt.sizeDelta = new Vector2(0, -44);
                    break;
            }

            mEntryBeltDir.transform.SetParent(GameMain.Instance.NodeUpperLayer, true);
        }
        
        // A passable gap that is not a generator gets a half-width connector under the pans, so
        // the pans of the cells next to it appear joined.
        if (InvalidBlock && CanPass == true && Generating == false)
        {
            GameObject pan_conn = GameObject.Instantiate(
                Singleton<GameAssetManager>.Instance.LoadAsset<GameObject>("Puzzle/PanConnector", false));

            pan_conn.transform.SetParent(transform, false);
            TransformUtility.FullInGridCell(pan_conn.transform as RectTransform);
            pan_conn.transform.localScale = new Vector3(0.5f, 1.0f, 1.0f);
            pan_conn.transform.SetParent(GameMain.Instance.PanBelowLayer, true);
        }
        
    }

    /// <summary>
    /// The belt prefab has two children; exactly one of them is active, child 0 when enable is true
    /// and child 1 otherwise.
    /// </summary>
    public void HiliteBelt(bool enable)
    {
        if (mBeltDir != null)
        {
            mBeltDir.transform.GetChild(0).gameObject.SetActive(enable);
            mBeltDir.transform.GetChild(1).gameObject.SetActive(!enable);
        }
    }

    /// <summary>
    /// Walks from this block along TransDir until GetCoordNeighbour returns null. It returns false
    /// as soon as any block on that path holds a node, so true means the rest of the line is empty.
    /// </summary>
    public bool IsBeltEnd() 
    { 
        var nb = BlockInstance.GetCoordNeighbour(TransDir);
        while (nb != null)
        {
            if (nb.StayingNode != null)
            {
                return false;
            }

            //Find next trans;
            nb = nb.GetCoordNeighbour(TransDir);
        }
        return true;
    }

    private void UnloadHPNode()
    {
        if (mHPNode != null)
        {
            Destroy(mHPNode);
            mHPNode = null;
        }
    }

    /// <summary>
    /// Parenting to this block first lets FullInGridCell size the node to the cell. Reparenting
    /// with worldPositionStays keeps that placement inside the target layer.
    /// </summary>
    virtual protected void SyncNodeToLayer(Transform node, Transform layer)
    {
        node.SetParent(transform, false);

        TransformUtility.FullInGridCell(node as RectTransform);

        node.SetParent(layer, true);
    }

    /// <summary>
    /// The first frame builds the visuals. After that, each frame checks whether the dirt overlay's
    /// block has been cleared.
    /// </summary>
    virtual protected void Update()
    {
        if (mReseted == false)
        {
            DoReset();

            GameObject pan = GameMain.Instance.LoadObject("PuzzlePanBlock");
            SyncNodeToLayer(pan.transform, GameMain.Instance.PanLayer);
            // The pan block is placed again at this block's world position after the layer move.
            pan.transform.position = transform.position;

            pan.GetComponent<GamePuzzlePanBlock>().Setup(BlockInstance);

            mReseted = true;
        }

        if (mHPNode != null)
        {
            // A HitPoint of zero or less means the dirt is cleared. The pop sound plays first, and
            // then the overlay either flies away or is destroyed at once.
            if (BlockInstance.HitPoint <= 0)
            {
                mHPNode.GetComponent<GamePuzzleDirty>().OnPop();

                Vector3 target_pos;
                bool do_pop_node = false;
                if (GameMain.Instance.GetDirtyTargetPosition(out target_pos))
                {
                    RectTransform rt = mHPNode.transform as RectTransform;
                    Vector3 world_pos = rt.parent.TransformPoint(rt.localPosition);

                    GameUtility.PlayPooledAuto("FX_RemoveCloud",
                        GameMain.Instance.GetPopEffLayer("FX_RemoveCloud"),
                        world_pos,
                        Vector3.one,
                        Quaternion.identity,
                        null,
                        1);
                 
                    GameMain.Instance.PreDirtyDropOut();

                    //Clear reference first
                    mHPNode = null;

                    GameMain.Instance.FlyToTarget(target_pos, rt, delegate()
                    {
                        GameMain.Instance.OnDirtyPopped(BlockInstance);
                        Object.Destroy(rt.gameObject);
                    });
                }
                else
                {
                    // With no dirty target position, the overlay is destroyed here without any
                    // effect or flight.
                    do_pop_node =  true;
                }

                if (do_pop_node)
                {
                    UnloadHPNode();
                }
            }
        }
    }

    /// <summary>
    /// Hook for subclasses that is called when a new turn starts; it does nothing in the base
    /// block.
    /// </summary>
    virtual public void OnNewTurn()
    { 
    }

    public bool isDirtyNode()
    {
        return mHPNode != null;
    }

    /// <summary>
    /// Only call this when isDirtyNode() returns true, because mHPNode is null otherwise.
    /// </summary>
    public GamePuzzleDirty GetHPNode()
    {
        return mHPNode.GetComponent<GamePuzzleDirty>();
    }

    public void HiliteUpperObjs()
    {
        if (mHPNode != null)
        {
            UnityScene.GetCurrentScene().HiliteObject(mHPNode, true, 100);
        }
    }
   
}

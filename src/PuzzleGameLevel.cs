/*
 * Keeps one puzzle level's rules and progress: targets and their progress counters, a move limit,
 * score and star thresholds, and the weighted drops that fill board blocks. The constructor loads
 * the LevelData, adds a default Blue target of 9999 when none are defined, makes a Move limit (99
 * when Force99Move is on) and caches each drop set's integer weights by set id. During play the
 * caller feeds progress through AddCounter, AddLimitCounter and AddScore, asks GenerateNode for
 * each new piece, and checks ReachLimit and TryWin. The end bonus comes from CalculateEndGameScore
 * and is then paid out in slices by GetStepEndScore.
 */
using UnityEngine;
using System.Collections.Generic;
using CitrusFramework;
using System;

public class PuzzleGameLevel
{
    public class EnumAndCount<T>
	{
		public T Type;
		public int Count;

		public EnumAndCount(T type, int count)
		{
			Type = type;
			Count = count;
		}
	}

	public class PuzzleDroppingSet
	{
		public PuzzleNodeInstance.NodeInitProp InitProp;
		public float Weight;

		public PuzzleDroppingSet()
		{
		}

		public PuzzleDroppingSet(GameDroppingSet.DropProp prop)
		{
			InitProp = prop.Prop;
			Weight = prop.ForceWeight;
		}
	}

    public class Target
    {
        public GameMain.TargetType Type = GameMain.TargetType.None;
        public int Count;

        public Target(GameMain.TargetType type, int count)
        {
            Type = type;
            Count = count;
        }
    }

    public int PlayerRoundCounter;

    public int Id;
    public List<Target> Targets = new List<Target>();
    protected List<int> TargetCounter = new List<int>();
    protected List<int> GeneratedTargetCounter = new List<int>();
    protected Target mDefaultTarget = new Target(GameMain.TargetType.Blue, 9999);

    public List<EnumAndCount<GameMain.LimitType>> Limits = new List<EnumAndCount<GameMain.LimitType>>();
    public bool PreWin;
    private int gameScore;
    private int endScore;
    protected EnumAndCount<GameMain.LimitType> mDefaultLimit = new EnumAndCount<GameMain.LimitType>(GameMain.LimitType.Move, 99);

    /// <summary>
    /// Used amount per limit type, indexed by the LimitType's integer value, so only values 0 and 1
    /// fit.
    /// </summary>
    public int[] LimitCounter = new int[2];	// Move, Timer

    /// <summary>
    /// Remaining-move value seen at the last collection check; -1 before any check, so the first
    /// check counts as a new turn.
    /// </summary>
    private int mPandaTurn = -1;
    /// <summary>
    /// Used-move count when the last collection dropped, used to space drops by CollectDuration.
    /// </summary>
    private int mCollectDurationCounter = 0;
    private LevelData mData;

    protected List<GamePuzzleNodeSpice> mCollectionsInLevel = new List<GamePuzzleNodeSpice>();
    /// <summary>
    /// Checks in a row that skipped a collection while none was on the board; reset to 0 when one
    /// drops.
    /// </summary>
    private int mPandaCounter = 0;

    /// <summary>
    /// Drop-set id mapped to its drops' weights in list order, cut to int; each list is parallel to
    /// that set's Drops.
    /// </summary>
    private Dictionary<int, List<int>> mDropProbs = new Dictionary<int, List<int>>();

    protected bool mTrueForWin = false;
    protected int mCurrentSubLevel;

    public PuzzleGameLevel(int levelDataId)
    {
        Id = levelDataId;

        mData = GameLevelManager.Instance.LoadLevel(Id);
        foreach (LevelData.LevelTarget lt in mData.Targets)
        {
            Targets.Add(new Target(lt.Type, lt.Count));
        }
        // Gives index 0 lookups a target even when the level defines none.
        if (Targets.Count == 0)
        {
            Targets.Add(mDefaultTarget);
        }

		// 限制
		{
			EnumAndCount<GameMain.LimitType> limit = new EnumAndCount<GameMain.LimitType>(GameMain.LimitType.Move, GameMain.Instance.Force99Move ? 99 : mData.Move);
			Limits.Add(limit);
		}

        // 更新關卡一開始的目標衝量
        foreach (Target t in Targets)
        {
            // TargetCounter and GeneratedTargetCounter stay parallel to Targets, one zero per
            // target.
            TargetCounter.Add(0);
            GeneratedTargetCounter.Add(0);
        }

        // 掉落設定的權重
        foreach (LevelData.DropSet ds in mData.DropSets)
        {
            List<int> dropProb = new List<int>();
            foreach (LevelData.DropProp dp in ds.Drops)
            {
                dropProb.Add((int)dp.ForceWeight);
            }
            // A repeated drop-set id would make Dictionary.Add throw.
            mDropProbs.Add(ds.Id, dropProb);
        }
    }

    public int GameScore
    {
        get { return gameScore; }
    }

    public LevelData LData
    {
        get { return mData; }
    }

    /// <summary>
    /// Picks uniformly from drop set 1, ignoring weights and the given block.
    /// </summary>
    public PuzzleNodeInstance.NodeValue GenerateRandValue(PuzzleBlockInstance block)
    {
        int dropSetId = 1;
        LevelData.DropSet set = mData.DropSets.Find((LevelData.DropSet s) => { return s.Id == dropSetId; });

        return set.Drops[UnityEngine.Random.Range(0, set.Drops.Count)].Prop.Value;
    }

    public PuzzleNodeInstance.NodeKey GenerateNode(PuzzleBlockInstance block, List<PuzzleBlockInstance> effectiveNeighbours = null)
    {
        // A collectible takes precedence when the block allows one and GenerateCollectionNode
        // decides one is due.
        PuzzleNodeInstance.NodeKey result = block.SceneBlock.CanDropCollect ? GenerateCollectionNode(block) : null;
        if (result != null)
        {
            return result;
        }
        else if (GameMain.Instance.State == GameMain.GameState.InLastBouns)
        {
            // In the last bonus the value comes from GenerateRandValue; if that gives None, a
            // random value below HeartAndBlack7 is used.
            result = new PuzzleNodeInstance.NodeKey();
            result.Prop.Value = GenerateRandValue(block);

            if (result.Prop.Value == PuzzleNodeInstance.NodeValue.None)
            {
                result.Prop.Value = (PuzzleNodeInstance.NodeValue)UnityEngine.Random.Range(0, (int)PuzzleNodeInstance.NodeValue.HeartAndBlack7);
            }
        }
        else
        {
            int dropSetId = block.SceneBlock.DropSetId;
            LevelData.DropSet set = mData.DropSets.Find((LevelData.DropSet s) => { return s.Id == dropSetId; });
            // A block whose drop-set id has no set gets no node.
            if (set == null)
            {
                return null;
            }

            LevelData.DropProp prop = null;

            // The block caches the sum of positive weights on first use; a negative value means
            // not yet computed.
            if (block.nTotalDropSetProb < 0)
            {
                List<int> list = mDropProbs[set.Id];
                block.nTotalDropSetProb = GetTotalProb(list);
            }

            // 有無其他鄰居區塊節點
            if (effectiveNeighbours != null && effectiveNeighbours.Count > 0)
            {
                // Drops whose value matches any neighbour's initial value are removed, e.g.
                // weights 5, 3, 2 with a neighbour matching the second leave the first and third
                // at 5 and 2; passing -1 recomputes the total.
                List<LevelData.DropProp> highLightDP = new List<LevelData.DropProp>();
                List<int> highLightProb = new List<int>();

                for (int i = 0; i < set.Drops.Count; i++)
                {
                    LevelData.DropProp dp = set.Drops[i];
                    PuzzleBlockInstance befound = effectiveNeighbours.Find((PuzzleBlockInstance n) => { return n.SceneBlock.InitProp.Value == dp.Prop.Value; });
                    if (befound == null)
                    {
                        highLightDP.Add(dp);
                        highLightProb.Add(mDropProbs[set.Id][i]);
                    }
                }
                prop = RandomFromListWithPreset<LevelData.DropProp>(highLightDP, highLightProb, block, -1);
            }
            else
            {
                prop = RandomFromListWithPreset<LevelData.DropProp>(set.Drops, mDropProbs[set.Id], block, block.nTotalDropSetProb);
            }

            result = new PuzzleNodeInstance.NodeKey();
            result.Prop.Copy(prop.Prop);
        }

        return result;
    }

    // 取得此刻距離目標還有多少
    public int GetTargetCounter(int index = 0)
    {
        // Remaining amount, e.g. target 30 with 12 counted gives 18; it goes negative once the
        // count passes the target.
        return Targets[index].Count - TargetCounter[index];
    }

    // 取得某個類型目標距離目標還有多少
    public int GetTargetCounter(GameMain.TargetType type)
    {
        int idx = GetTargetTypeIndex(type);
        // A type that is not a target reports 0 remaining.
        return idx >= 0 ? GetTargetCounter(idx) : 0;
    }

    public int GetLimitCounter(GameMain.LimitType type)
    {
        foreach (EnumAndCount<GameMain.LimitType> limit in Limits)
        {
            if (limit.Type == type)
            {
                // Remaining allowance, e.g. 25 moves with 7 used gives 18; -1 when no limit of
                // that type exists.
                return limit.Count - LimitCounter[(int)type];
            }
        }

        return -1;
    }

    public float GetLeftLimitRate(GameMain.LimitType type)
    {
        foreach (EnumAndCount<GameMain.LimitType> limit in Limits)
        {
            if (limit.Type == type)
            {
                // Fraction left, e.g. 7 of 25 moves used gives 1 - 0.28 = 0.72; 0 when the type
                // has no limit.
                return 1 - ((float)LimitCounter[(int)type] / (float)limit.Count);
            }
        }

        return 0;
    }

    public bool CheckIsTargetType(GameMain.TargetType type)
    {
        return GetTargetTypeIndex(type) >= 0;
    }

    private int GetTargetTypeIndex(GameMain.TargetType type)
    {

        for (int i = 0; i < Targets.Count; i++)
        {
            Target tgt = Targets[i];
            if (tgt.Type == type)
            {
                return i;
            }
        }

        return -1;
    }

    public void TryWin(GameMain.TargetType type, int count)
    {
        // PreWin becomes whether every target would be met if count were added to the matching
        // one, e.g. targets 20 and 10 with counts 15 and 10 and count 5 for the first give true;
        // the loop stops at the first unmet target, and an unknown type leaves PreWin as it was.
        int idx = GetTargetTypeIndex(type);
        if (idx >= 0)
        {
            PreWin = true;
            for (int i = 0; i < TargetCounter.Count; i++)
            {
                if (i == idx)
                {
                    PreWin = TargetCounter[i] + count >= Targets[i].Count;
                }
                else
                {
                    PreWin = TargetCounter[i] >= Targets[i].Count;
                }
                if (!PreWin)
                {
                    break;
                }
            }
        }
    }

    public bool AddCounter(GameMain.TargetType type, int count)
    {
        // Returns false, changing nothing, for a type that is not a target.
        int idx = GetTargetTypeIndex(type);
        if (idx >= 0)
        {
            TargetCounter[idx] += count;
            return true;
        }

        return false;
    }

    public bool AddGeneratedTargetCounter(GameMain.TargetType type, int count)
    {
        int idx = GetTargetTypeIndex(type);
        if (idx >= 0)
        {
            // Only Spice targets track generated counts; other types return false.
            if (type == GameMain.TargetType.Spice)
            {
                GeneratedTargetCounter[idx] += count;
                return true;
            }
        }

        return false;
    }

    public int GetTargetIdx(GameMain.TargetType type)
    {
        return GetTargetTypeIndex(type);
    }

    public PuzzleNodeInstance.NodeKey GenerateCollectionNode(PuzzleBlockInstance block)
    {
        // At most one collection per turn: CollectionGenerated on the scene's turn info blocks
        // further ones.
        if (!block.SceneInstance.GameTurnInfo.CollectionGenerated)
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                Target tgt = Targets[i];
                // Only Spice targets that are still unmet and have had fewer than Count pieces
                // generated qualify.
                if (tgt.Type == GameMain.TargetType.Spice && TargetCounter[i] < tgt.Count && GeneratedTargetCounter[i] < tgt.Count)
                {
                    int currentMove = GetLimitCounter(GameMain.LimitType.Move);
                    // Drops when no collection is on the board and either more than PandaTolerance
                    // checks were skipped or remaining moves changed since the last check, or when
                    // CollectDuration moves passed since the last drop, e.g. duration 5, last drop
                    // at 3 used, now 8 used gives 8 - 3 = 5, so it drops.
                    if ((mCollectionsInLevel.Count == 0 && (mPandaCounter > GameMain.Instance.PandaTolerance || mPandaTurn != currentMove))
                        || (LimitCounter[(int)GameMain.LimitType.Move] - mCollectDurationCounter >= mData.CollectDuration))
                    {
                        mPandaCounter = 0;

                        block.SceneInstance.GameTurnInfo.CollectionGenerated = true;
                        mCollectDurationCounter = LimitCounter[(int)GameMain.LimitType.Move];

                        PuzzleNodeInstance.NodeKey key = new PuzzleNodeInstance.NodeKey();
                        key.Prop.Type = PuzzleNodeInstance.NodeType.DropCollect;
                        return key;
                    }
                    else
                    {
                        if (mCollectionsInLevel.Count == 0)
                        {
                            mPandaCounter++;
                        }
                    }

                    // Stored so later checks within the same move see no change.
                    mPandaTurn = currentMove;
                }
            }
        }

        return null;
    }

    public bool TrueForWin
    {
        get { return mTrueForWin; }
    }

    public void AddScore(int addScore){
        gameScore += addScore;
    }

    public int GetStarsNum()
    {
        int starsNum = 0;
        if (gameScore >= mData.MLevelData.star3)
        { starsNum  = 3; }
        else if (gameScore >= mData.MLevelData.star2)
        { starsNum = 2; } 
        else if (gameScore >= mData.MLevelData.star1)
        {starsNum = 1;}
        return starsNum;
    }

	public void AddLimitCounter(GameMain.LimitType type, int value){
		LimitCounter[(int)type] += value;
	}

	// 算目前關卡結束時的獎勵分數
	public int CalculateEndGameScore()
	{
		// Each limit type without an entry in Limits passes a rate of 0 to the formula.
		int currentEndScore = (int)GameFormulaManager.GetResult(GameFormulaManager.FormulaName.EndGameScore, new float[]{
			GetLeftLimitRate(GameMain.LimitType.Move),
			GetLeftLimitRate(GameMain.LimitType.Timer),
		});

		// endScore only grows; a smaller later result keeps the earlier value.
		endScore = endScore >= currentEndScore ? endScore : currentEndScore;

		return endScore;
	}

	public int GetStepEndScore(int move = 1)
	{
		// Pays out 1/move of what remains with integer division, e.g. endScore 100 and move 4
		// gives 25, leaving 75; move below 1 counts as 1 and pays everything.
		if (move < 1) {
			move = 1;
		}

		int stepScore = endScore / move;
		endScore -= stepScore;

		AddScore (stepScore);

		return stepScore;
	}

    public void AddCollection(GamePuzzleNodeSpice node)
    {
        mCollectionsInLevel.Add(node);
    }

    public void RemoveCollection(GamePuzzleNodeSpice node)
    {
        mCollectionsInLevel.Remove(node);
    }

    public bool ReachLimit()
    {
        foreach (EnumAndCount<GameMain.LimitType> limit in Limits)
        {
            // True as soon as any limit's used count reaches its allowance.
            if (LimitCounter[(int)limit.Type] >= limit.Count)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsObjectNode(PuzzleNodeInstance node)
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            Target target = Targets[i];
            // A node counts as an objective only while its target still has a positive remaining
            // amount.
            if (GetTargetCounter(i) > 0 && target.Type == GameMain.Instance.GetTargetType(node))
            {
                return true;
            }
        }

        return false;
    }

    public void EndGame(bool win)
    {
        // Stored before GameMain.EndGame runs, so TrueForWin already holds the result during that
        // call.
        mTrueForWin = win;
        GameMain.Instance.EndGame();
    }

    public void SetWinStatus(bool win)
    {
        mTrueForWin = win;
    }

    /// <summary>
    /// Picks using the block's generation pointer. A positive weight there gives a weighted random
    /// pick and leaves the pointer as it is; zero or negative weights instead return entries in
    /// order, where a run of equal weights -n plays n times (with the count starting at 1) and a
    /// run of 0 repeats. E.g. weights -2, -2, 5 yield A, B, A, B, then always C.
    /// </summary>
    public static T RandomFromListWithPreset<T>(List<T> contents, List<int> probs, PuzzleBlockInstance block, int totalDropSetProb)
    {
        // The lists must be parallel; a mismatch logs an error and returns default.
        if (contents.Count != probs.Count)
        {
            GameDebug.LogError("Not same count from contents and probs");
            return default(T);
        }

        int i = block.mNodeGenerationPointer;
        if (probs[i] > 0)
        {
            int totalProb = totalDropSetProb;
            if (totalProb == -1)
            {
                totalProb = GetTotalProb(probs);
            }
            // Weighted pick, e.g. weights 5, 0, 3 give a total of 8; rand 6 skips index 0 (running
            // total 5) and the zero weight, then lands on index 2 (running total 8).
            int rand = UnityEngine.Random.Range(0, totalProb);
            int counter = 0;
            totalProb = 0;
            for (; counter < probs.Count; ++counter)
            {
                if (probs[counter] <= 0)
                {
                    continue;
                }
                totalProb += probs[counter];
                if (rand < totalProb)
                {
                    break;
                }
            }
            return contents[counter];
        }
        else
        {
            T ret = contents[i];
            int pointerProb = probs[i];
            if (i + 1 >= contents.Count)
            {
                block.mNodeGenerationPointer = block.mNodeGenerationCycleStartPointer;
                ++block.mNodeGenerationCircleCount;
            }
            else if (probs[i + 1] != pointerProb)
            {
                // End of a run: it restarts from the cycle start until the count reaches
                // -pointerProb, then the next run begins with the count at 1.
                if (block.mNodeGenerationCircleCount < -pointerProb || pointerProb == 0)
                {
                    block.mNodeGenerationPointer = block.mNodeGenerationCycleStartPointer;
                    ++block.mNodeGenerationCircleCount;
                }
                else
                {
                    block.mNodeGenerationPointer = i + 1;
                    block.mNodeGenerationCycleStartPointer = i + 1;
                    block.mNodeGenerationCircleCount = 1;
                }
            }
            else
            {
                block.mNodeGenerationPointer = i + 1;
            }
            return ret;
        }
    }

    /// <summary>
    /// Sums only positive weights, the entries the weighted pick can land on.
    /// </summary>
    private static int GetTotalProb(List<int> probs)
    {
        int totalProb = 0;
        for (int i = 0; i < probs.Count; i++)
        {
            if (probs[i] > 0)
            {
                totalProb += probs[i];
            }
        }
        return totalProb;
    }
}

/*
 * Collects the scene blocks an effect hits relative to a trigger block. The constructor turns a
 * pattern kind plus parallel offset and range arrays into a list of PatternFunc tests; Setup then
 * scans every block of scene 0 and adds each one that passes any test to BlockList. Last, the
 * trigger is added or removed as includeSelf asks. Setup is virtual and runs from the constructor
 * after SetupPatterns.
 */
using System.Collections.Generic;
using CitrusFramework;
using UnityEngine;


public class PuzzlePatternGroup
{
    public enum Pattern
    {
        Hor,//水平，偏移为Y偏移
        Ver,
        HV,//十字
        Area,//区块范围
        NodeColor,
        All,
        Count,
    }

    protected PuzzleBlockInstance mTrigger;
    public PuzzleNodeInstance.NodeValue Value;
    /// <summary>
    /// Tests are ORed: a block joins BlockList when any single test matches it.
    /// </summary>
    protected List<PatternFunc> mPatterns = new List<PatternFunc>();
    public List<PuzzleBlockInstance> BlockList = new List<PuzzleBlockInstance>();
    protected bool mIncludeSelf = true;

    /// <summary>
    /// Each offset array lists how far each line sits from the trigger: the row (y) shift for Hor,
    /// the column (x) shift for Ver and Area, and both for HV.
    /// </summary>
    public static int[] Offset1 = new int[] {0};
    public static int[] Offset3 = new int[] {-1, 0, 1};
    public static int[] Offset5 = new int[] {-2, -1, 0, 1, 2};
    public static int[] Offset7 = new int[] {-3, -2, -1, 0, 1, 2, 3};

    /// <summary>
    /// Range arrays pair index by index with an offset array: 0 means a whole line and n &gt; 0 a
    /// segment of n blocks centred on the trigger, e.g. Area with Offset3 and RangeCross3 gives
    /// columns x-1, x and x+1 spanning 1, 3 and 1 rows, a plus of five blocks.
    /// </summary>
    public static int[] RangeUnimitedLine1 = new int[] { 0 };
    public static int[] RangeLimitedLine1_3 = new[] {3};
    public static int[] RangeLimitedLine1_5 = new[] {5};
    public static int[] RangeUnlimitedLine3 = new[] {0, 0, 0};
    public static int[] RangeCross3 = new[] {1, 3, 1};
    public static int[] RangeCross5 = new[] {1, 3, 5, 3, 1};
    public static int[] RangeArea1 = new[] {1};
    /// <summary>
    /// Under Area, Offset3 with RangeArea3 gives a 3x3 square: three columns, each spanning rows
    /// y-1 to y+1.
    /// </summary>
    public static int[] RangeArea3 = new[] {3, 3, 3};
    public static int[] RangeArea5 = new[] {5, 5, 5, 5, 5};
    public static int[] RangeArea7 = new[] {7, 7, 7, 7, 7, 7, 7};

    public PuzzlePatternGroup(PuzzleBlockInstance trigger, Pattern pat, int[] offset, int[] range, PuzzleNodeInstance.NodeValue value = PuzzleNodeInstance.NodeValue.None, bool includeSelf = true)
    {
        mTrigger = trigger;
        mIncludeSelf = includeSelf;
        Value = value;
        SetupPatterns(pat, offset, range, value);
        Setup();
    }

    protected virtual void Setup()
    {
        // Only the blocks of scene 0 are searched.
        var blocks = GameMain.Instance.GetScene(0).PuzzleBlocks;
        for (int i = 0; i < blocks.Count; ++i)
        {
            var block = blocks[i];
            for (int j = 0; j < mPatterns.Count; ++j)
            {
                var pattern = mPatterns[j];
                if (pattern.Compare(mTrigger, block))
                {
                    BlockList.Add((block as PuzzleBlockInstance));
                    // The break adds a block once even when several tests match it.
                    break;
                }
            }
        }

        // The trigger is removed when includeSelf is false and added when it is true even if no
        // test matched it; with a null trigger BlockList is left as scanned.
        if (mTrigger != null)
        {
            if (BlockList.Contains(mTrigger) && !mIncludeSelf)
                BlockList.Remove(mTrigger);
            else if (!BlockList.Contains(mTrigger) && mIncludeSelf)
                BlockList.Add(mTrigger);
        }
    }

    protected PatternFunc CreateHorLine(int offset, int range)
    {
        // A positive range gives a centred segment; zero or less gives the whole row.
        if(range > 0)
            return new PatternFunHorizentalRanged(offset, range);
        else
            return new PatternFuncHorizental(offset);
    }

    protected PatternFunc CreateVerLine(int offset, int range)
    {
        if(range > 0)
            return new PatternFunVerticalRanged(offset, range);
        else
            return new PatternFuncVertical(offset);
    }

    protected void SetupPatterns(Pattern pat, int[] offset, int[] range,PuzzleNodeInstance.NodeValue value)
    {
        // Both arrays must be set with equal lengths or both be null; otherwise no tests are added
        // and BlockList ends up holding at most the trigger. NodeColor and All ignore the arrays,
        // so both may be null.
        if ((offset != null && range != null && offset.Length != range.Length) || (offset == null && range != null) || (offset != null && range == null))
        {
            GameDebug.LogError("Offset not matching range when setting up Pattern");
            return;
        }
        switch (pat)
        {
            case Pattern.Hor:
                for (int i = 0; i < offset.Length; ++i)
                    mPatterns.Add(CreateHorLine(offset[i], range[i]));
                break;
            case Pattern.Ver:
                for (int i = 0; i < offset.Length; ++i)
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                break;
            case Pattern.HV:
                for (int i = 0; i < offset.Length; ++i)
                {
                    // Each offset gives a column and a row, e.g. Offset1 with RangeUnimitedLine1
                    // gives a full cross through the trigger.
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                    mPatterns.Add(CreateHorLine(offset[i], range[i]));
                }
                break;
            case Pattern.Area:
                // An area is built from vertical segments only, one column per offset with its own
                // height, so the range array shapes it column by column.
                for(int i = 0; i < offset.Length; ++i)
                    mPatterns.Add(CreateVerLine(offset[i], range[i]));
                break;
            case Pattern.NodeColor:
                mPatterns.Add(new PatternFuncColor(value));
                break;
            case Pattern.All:
                mPatterns.Add(new PatternFuncAll());
                break;

        }
        
    }

    public abstract class PatternFunc
    {
        public abstract bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode);
        
    }

    public class PatternFuncHorizental : PatternFunc
    {
        private int mYOffset;

        public PatternFuncHorizental(int yOffset = 0)
        {
            mYOffset = yOffset;
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            // Matches every block in row trigger.y + offset, whatever its x.
            return (baseBlock.Coord.y + mYOffset == compareNode.Coord.y);
        }
    }

    public class PatternFunHorizentalRanged : PatternFuncHorizental
    {
        private int[] mRange;
        public PatternFunHorizentalRanged(int yOffset, int[] range) : base(yOffset)
        {
           
            mRange = range;
        }

        /// <summary>
        /// length becomes centred x offsets i - length / 2: 3 gives -1, 0, 1 and 4 gives -2, -1, 0,
        /// 1, so even lengths reach one further on the negative side.
        /// </summary>
        public PatternFunHorizentalRanged(int yOffset, int length) : base(yOffset)
        {
            mRange = new int[length];
            for (int i = 0; i < mRange.Length; ++i)
                mRange[i] = i - length / 2;
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            bool xMatch = false;
            foreach (var x in mRange)
            {
                if (baseBlock.Coord.x + x == compareNode.Coord.x)
                {
                    xMatch = true;
                    break;
                }
            }
            // A block must be in the offset row and at one of the listed x offsets.
            return base.Compare(baseBlock, compareNode) && xMatch;
        }
    }

    public class PatternFuncVertical : PatternFunc
    {

        private int mXOffset;


        public PatternFuncVertical(int offset = 0)
        {
            mXOffset = offset;
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            // Matches every block in column trigger.x + offset, whatever its y.
            return (baseBlock.Coord.x + mXOffset == compareNode.Coord.x);
        }
    }


    public class PatternFunVerticalRanged : PatternFuncVertical
    {
        private int[] mRange;
        public PatternFunVerticalRanged(int xOffset, int[] range) : base(xOffset)
        {

            mRange = range;
        }

        public PatternFunVerticalRanged(int xOffset, int length) : base(xOffset)
        {
            // Same centring on y: length 5 gives -2 to 2.
            mRange = new int[length];
            for (int i = 0; i < mRange.Length; ++i)
                mRange[i] = i - length / 2;
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            bool yMatch = false;
            foreach (var y in mRange)
            {

                if (baseBlock.Coord.y + y == compareNode.Coord.y)
                {
                    yMatch = true;
                    break;
                }

            }
            // A block must be in the offset column and at one of the listed y offsets.
            return base.Compare(baseBlock, compareNode) && yMatch;
        }
    }


    public class PatternFuncColor: PatternFunc
    {
        private PuzzleNodeInstance.NodeValue mValue;

        public PatternFuncColor(PuzzleNodeInstance.NodeValue value)
        {
            mValue = value;
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            var n = compareNode.StayingNode;
            if (n == null)
                return false;
            // Only Normal or LockedNormal nodes of the stored colour match; a None colour matches
            // nothing, an empty block never matches, and the trigger block plays no part.
            return (n.Type == PuzzleNodeInstance.NodeType.Normal || n.Type == PuzzleNodeInstance.NodeType.LockedNormal) && mValue == n.Value &&
                   mValue != PuzzleNodeInstance.NodeValue.None;
        }
    }

    public class PatternFuncAll : PatternFunc
    {
        public PatternFuncAll()
        {
        }

        public override bool Compare(PuzzleBlock baseBlock, PuzzleBlock compareNode)
        {
            // Every block matches, so BlockList gets every block in the scene.
            return true;
        }
    }
}

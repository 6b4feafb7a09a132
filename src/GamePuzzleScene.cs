/*
 * Builds and runs the board view for one level. InitLevel sizes the grid and sets its pivot from
 * the bounding box of valid blocks. It then builds the mask texture for invalid cells, creates one
 * block per data entry in row-major order, and finally creates SceneInstance. Update advances
 * SceneInstance and steps a highlight along each belt. GetGameBlock depends on the grid children
 * staying in that row-major order.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class GamePuzzleScene : MonoBehaviourEx
{
	public PuzzleSceneInstance SceneInstance;

	protected GridLayoutGroup mBlockGrids;

	protected LevelData mData;

	public int TopEdgeOffset = 15;

	[SerializeField]
	private float BeltDirUpdateTimer = 0.1f;

	[SerializeField]
	private float BeltDirUpdateInterval = 5f;

	private float mBeltDirCounter = 0f;

	private GamePuzzleBlock mCurrentBeltDir = null;

	private void Awake () 
	{
		mBlockGrids = GetComponent<GridLayoutGroup> ();
	}

	protected virtual void Start()
	{
	}

	/// <summary>
	/// Offsets the coordinates by the pivot's distance from centre in units of 1/11: a pivot x of
	/// 0.5909 shifts x by about 1.
	/// </summary>
	public Vector2 GetPivotedBlockCoord(PuzzleBlockInstance b) {
		float fx = (float)b.Coord.x;
		float fy = (float)b.Coord.y;

		fx -= ((transform as RectTransform).pivot.x - 0.5f) * 11f;
		fy -= ((transform as RectTransform).pivot.y - 0.5f) * 11f;

		return new Vector2 (fx, fy);
	}

	public void InitLevel(LevelData data)
	{
		mData = data;

		var BlockDataList = mData.PuzzleBlocks;

		mBlockGrids.constraintCount = mData.Width;

		// calculate pivot

		const int MaxUpped=10;
		// The bounding box starts inverted, with minimum 10 and maximum 0, so the first valid
		// block sets it.
		const int DefaultUpdMax=0;

		int maxY = DefaultUpdMax;
		int minY = MaxUpped;


		const int MaxLefted=10;
		const int DefaultRightMax=0;

		int maxX = DefaultRightMax;
		int minX = MaxLefted;

		for (int i = 0; i < BlockDataList.Count; i++) {
			var dat = BlockDataList [i];

			if (dat.InvalidBlock) {
				continue;
			}
				
			// Row-major index: with Width 9, i = 20 is x 2, y 2.
			int x = i % mData.Width;
			int y = i / mData.Width;

			if (x > maxX) {
				maxX = x;
			}

			if (x < minX) {
				minX = x;
			}

			if (y > maxY) {
				maxY = y;
			}

			if (y < minY) {
				minY = y;
			}

		}

		// The pivot moves by half the difference between the empty margins, in steps of 1/11.
		// Valid rows 1 to 8 give (1 - (10 - 8)) * 0.5 / 11 + 0.5 ≈ 0.455. With no valid block the
		// terms cancel and the pivot is 0.5.
		float outY = ((minY - (MaxUpped - maxY)) * 0.5f) / 11f + 0.5f;
		float leftX =  ((minX - (MaxLefted - maxX)) * 0.5f) /11f + 0.5f;

		Vector2 leftTop = new Vector2 (leftX, outY);
		
		var rect = (transform as RectTransform);
		rect.sizeDelta = new Vector2 (mBlockGrids.cellSize.x * mData.Width, mBlockGrids.cellSize.y * mData.Height);
		rect.pivot = leftTop;

		(GameMain.Instance.NodeMask.transform as RectTransform).pivot = leftTop;

		// Runs after mData is set, since it reads the grid size and the invalid flags.
		InitEnvelops();

		// Init GameBlock
		for( int i = 0 ; i < BlockDataList.Count ; ++i )
		{
			LevelData.BlockData blockData = BlockDataList[ i ];

			GamePuzzleBlock block = null;

			if (blockData.MoleHole) {
				block = (Instantiate(Resources.Load ("Puzzle/PuzzleBlockMoleHole")) as GameObject).GetComponent<GamePuzzleBlock>();
			} else {
                block = GameMain.Instance.LoadObject("PuzzleBlock").GetComponent<GamePuzzleBlock>();
		    }

			block.ResetWithData( blockData );

			// Passing false for worldPositionStays keeps the prefab's local layout. Children keep
			// data order, which GetGameBlock relies on.
			block.transform.SetParent( mBlockGrids.transform ,false);
			block.transform.localScale = Vector3.one;
		}

		// Build Puzzle Instance Graph ( Plain data without scene representation )
		SceneInstance = new PuzzleSceneInstance(mData.Width,mData.Height,this);
		SceneInstance.InitScene ();
	}

	void InitEnvelops() {

		int cellsizeX = (int) (BlockGrids.cellSize.x);
		int cellsizeY = (int) (BlockGrids.cellSize.y);

		//texture2d
		Texture2D tex = new Texture2D (cellsizeX * mData.Width, cellsizeY * mData.Height, TextureFormat.Alpha8, false);
		Color color = new Color (0, 0, 0, 0f);

		for (int i = 0; i < mData.Width; i++) {
			for (int j = 0; j < mData.Height; j++) {
				// Invalid cells are filled with the transparent colour. When the cell at row j - 1
				// is valid, the first TopEdgeOffset pixel rows of this cell, on that side, are
				// left unfilled.
				if (mData.PuzzleBlocks [j * mData.Width + i].InvalidBlock) {
					if (j > 0 && !(mData.PuzzleBlocks[(j-1) * mData.Width + i].InvalidBlock)) {
						FillMakePerBlock (cellsizeX * i, cellsizeY * j + TopEdgeOffset, cellsizeX, cellsizeY - TopEdgeOffset, tex, color);
					} else {
						FillMakePerBlock (cellsizeX * i, cellsizeY * j, cellsizeX, cellsizeY, tex, color);
					}
				}
			}
		}

		tex.Apply ();

		Sprite s = Sprite.Create (tex, new Rect (0,0,tex.width, tex.height), new Vector2 (0.5f, 0.5f), 100f);

		GameMain.Instance.NodeMask.sprite = s;
		GameMain.Instance.NodeMask.SetNativeSize ();

		GameMain.Instance.NodeMask.transform.localPosition = Vector3.zero;
	}

	void FillMakePerBlock(int startX, int startY, int cellsizeX, int cellsizeY, Texture2D tex, Color color) {
		for (int i = startX; i < startX + cellsizeX; i++) {
			for (int j = startY; j < startY + cellsizeY; j++) {
				tex.SetPixel (i, j, color);
			}
		}
	}

	protected virtual void Update() {
		if (!GameMain.Instance.CanUpdateScene ()) {
			return;
		}

		SceneInstance.Update (Time.deltaTime);

			foreach (var b in SceneInstance.Belts) {
				
				if (!b.CanBelt()) {
					continue;
				}

				float newBeltCounter = b.BeltUpdateCounter + Time.deltaTime;
				bool hilight = false;

				// HiliteBelt -1 means nothing is lit: the belt waits BeltDirUpdateInterval, then
				// lights each block in turn every BeltDirUpdateTimer. With 3 blocks and the
				// defaults, block 0 lights after 5 s and blocks 1 and 2 follow at 0.1 s steps.
				// Then all go off and the wait starts again.
				if (b.HiliteBelt == -1 && newBeltCounter > BeltDirUpdateInterval) {
					hilight = true;
				} else if (b.HiliteBelt != -1 && newBeltCounter > BeltDirUpdateTimer) {
					hilight = true;
				}

				if (hilight) {

					if (b.HiliteBelt >= 0) {
						b.BeltBlocks [b.HiliteBelt].SceneBlock.HiliteBelt (false);
					}

					b.HiliteBelt ++;

					if (b.HiliteBelt == b.BeltBlocks.Count) {
						b.HiliteBelt = -1;
					} else {
						b.BeltBlocks [b.HiliteBelt].SceneBlock.HiliteBelt (true);
					}

					// The counter is reset to 0 rather than reduced, so time past the threshold is
					// dropped.
					b.BeltUpdateCounter = 0f;
				} else {
					b.BeltUpdateCounter = newBeltCounter;
				}
			}
	}

	public GamePuzzleBlock GetGameBlock(int x, int y)
	{
		return mBlockGrids.transform.GetChild( y * mData.Width + x ).GetComponent<GamePuzzleBlock>();
	}

	public GridLayoutGroup BlockGrids {
		get {
			return this.mBlockGrids;
		}
	}
}

/*
 * Draws the background tile under one board cell. Setup first resets to the Deep sprite with every
 * child hidden, then lays a checkerboard of Shallow tiles. For a cell without a scene block it
 * picks an edge sprite from which orthogonal neighbours are scene blocks, and turns on diagonal
 * corner children. Tiles that show any edge or corner are registered with scene 0's EdgePans.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamePuzzlePanBlock : MonoBehaviourEx
{
	[SerializeField]
	private Sprite Shallow;
	[SerializeField]
	private Sprite Deep;

	private void Start () {
	}

	private void Reset()
	{
		GetComponent<Image> ().enabled = true;

		GetComponent<Image> ().sprite = Deep;

		for( int i = 0 ; i < transform.childCount ; ++i )
		{
			transform.GetChild (i).gameObject.SetActive (false);
		}
	}

	public void Setup( PuzzleBlockInstance BlockInstance)
	{
		Reset();

		// 处理背景底纹
		if( ( BlockInstance.Coord.x % 2 == 0 && BlockInstance.Coord.y % 2 == 1)
            || ( BlockInstance.Coord.x % 2 == 1 && BlockInstance.Coord.y % 2 == 0) )
		{
			GetComponent<Image> ().sprite = Shallow;
		}

		// 处理灰色边缘

		// 如果自己是无效块（即没有生成场景中实例）
		bool InvalidEdge = false;
        // 如果自己是灰色 并且四个对角为实体，则显示对角线
        bool bEdgeDouble = false;

		String EdgeString = string.Empty;

		// Scene blocks skip all edge logic, so EdgeString stays empty and InvalidEdge stays false:
		// they keep the checker sprite and move to the front of the sibling list.
		if( !BlockInstance.IsSceneBlock () )
		{
			InvalidEdge = true;

			// Left
			PuzzleBlock LeftBlock =  BlockInstance.GetCoordNeighbour( PuzzleScene.PuzzleDir.Left );
			// Letters are appended in the order L, R, D, U. A cell with scene blocks to its left
			// and below gets the key LD, and one with scene blocks on all four sides gets LRDU.
			if( LeftBlock != null )
			{
				// 如果左边是场景中实体
				if( LeftBlock.IsSceneBlock() )
				{
					EdgeString += "L";
					InvalidEdge = false;
				}
				else
				{
                    {
                        // A corner piece appears only when the left neighbour is not a scene
                        // block, its lower neighbour is, and this cell's own lower neighbour is
                        // not. A missing left neighbour skips both corner checks.
                        PuzzleBlock LeftDownBlock = LeftBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);
                        if (LeftDownBlock != null && LeftDownBlock.IsSceneBlock())
                        {
                            PuzzleBlock DownBlock = BlockInstance.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);
                            if (DownBlock != null && !DownBlock.IsSceneBlock())
                            {
                                transform.FindChild("LD").gameObject.SetActive(true);
                                bEdgeDouble = true;
                            }
                        }
                        PuzzleBlock LeftUpBlock = LeftBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up);
                        if (LeftUpBlock != null && LeftUpBlock.IsSceneBlock())
                        {
                            PuzzleBlock UpBlock = BlockInstance.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up);
                            if (UpBlock != null && !UpBlock.IsSceneBlock())
                            {
                                transform.FindChild("LU").gameObject.SetActive(true);
                                bEdgeDouble = true;
                            }
                        }
                    }
				}
			}

			// Right
			PuzzleBlock RightBlock = BlockInstance.GetCoordNeighbour( PuzzleScene.PuzzleDir.Right );
			if( RightBlock != null )
			{
				// 如果右边是场景中实体
				if( RightBlock.IsSceneBlock() )
				{
					EdgeString += "R";
					InvalidEdge = false;
				}
				else
				{
                    {
                        // Mirrors the left-side corner checks, for RD and RU.
                        PuzzleBlock RightDownBlock = RightBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);
                        if (RightDownBlock != null && RightDownBlock.IsSceneBlock())
                        {
                            PuzzleBlock DownBlock = BlockInstance.GetCoordNeighbour(PuzzleScene.PuzzleDir.Down);
                            if (DownBlock != null && !DownBlock.IsSceneBlock())
                            {
                                transform.FindChild("RD").gameObject.SetActive(true);
                                bEdgeDouble = true;
                            }
                        }
                        PuzzleBlock RightUpBlock = RightBlock.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up);
                        if (RightUpBlock != null && RightUpBlock.IsSceneBlock())
                        {
                            PuzzleBlock UpBlock = BlockInstance.GetCoordNeighbour(PuzzleScene.PuzzleDir.Up);
                            if (UpBlock != null && !UpBlock.IsSceneBlock())
                            {
                                transform.FindChild("RU").gameObject.SetActive(true);
                                bEdgeDouble = true;
                            }
                        }
                    }
				}
			}

			// Down
			PuzzleBlock DownBlock1 = BlockInstance.GetCoordNeighbour( PuzzleScene.PuzzleDir.Down );
			// Up and down neighbours only add letters; corners are tested only from the left and
			// right.
			if( DownBlock1 != null )
			{
				// 如果下面是场景中实体
				if( DownBlock1.IsSceneBlock() )
				{
					EdgeString += "D";
					InvalidEdge = false;
				}
			}

			// Up
			PuzzleBlock UpBlock1 = BlockInstance.GetCoordNeighbour( PuzzleScene.PuzzleDir.Up );
			if( UpBlock1 != null )
			{
				// 如果上面是场景中实体
				if( UpBlock1.IsSceneBlock() )
				{
					EdgeString += "U";
					InvalidEdge = false;
				}
			}


		}

		// The built key is looked up directly in BlockEdgeDic. Edge tiles go last among siblings
		// and all others first, so edges draw above plain tiles.
		if( !String.IsNullOrEmpty( EdgeString ) )
		{
			GetComponent<Image> ().sprite = GameMain.Instance.BlockEdgeDic [EdgeString];
			transform.SetAsLastSibling();
		}
		else
		{
			transform.SetAsFirstSibling ();
		}

        if (!String.IsNullOrEmpty(EdgeString) || bEdgeDouble)
		{
			GameMain.Instance.GetScene(0).EdgePans.Add (this);
		}
        // The tile is hidden when no orthogonal neighbour is a scene block, even if corner
        // children were turned on, since those are separate objects.
        GetComponent<Image>().enabled = !InvalidEdge;

    }

	private void Update () {
	}
}

/*
 * Pet skill that targets a poppable H1 or V1 item node and, when cast, reverses that node's line
 * direction. OnPickNode stores and locks the node, reports its cell to GameMain and ends picking.
 * CastingSkill relies on the stored mPickNode: it plays a hit effect, then after 0.2 seconds calls
 * UseFromBlock, which unlocks the node and idles it before ChangeDir.
 */
using UnityEngine;
using CitrusFramework;

public class PuzzleSkillActBeecketing : PuzzleSkillAct
{
	public PuzzleSkillActBeecketing(GameDataSkill.SkillActData data) : base(data)
	{

	}
	
	GameObject mTargetEff;
	public override void UseFromBlock(PuzzleBlockInstance trigger)
	{	
		base.UseFromBlock(trigger);
		mPickNode.UnLock();
		mPickNode.SceneNode.FSM.DoIdle();
		// Only a Line1 item node changes direction; any other staying node is left alone.
		PuzzleItemNodeInstanceLine1 beecket = trigger.StayingNode as PuzzleItemNodeInstanceLine1;
		if(beecket != null) {
			beecket.ChangeDir();
		}
	}
	public override bool DarkOnPanOrNode()
	{
		return false;
	}	
	public override bool IsTargetNode(PuzzleNodeInstance node)
	{
		return node.CanBePopped()
				&& (node.Item == PuzzleNodeInstance.ItemType.H1 || node.Item == PuzzleNodeInstance.ItemType.V1);
	}
	public override bool OnPickNode(PuzzleNodeInstance node)
	{
		if (!IsTargetNode(node)) {return false;}		
		
		base.OnPickNode(node);
		
		mPickNode = node;
		mPickNode.Lock();			
		Vector2 t_coord = node.StayingBlock.PuzzleCoreScene.GameScene.GetPivotedBlockCoord(node.StayingBlock);
		// Turns the pivoted block coordinate into a cell index, e.g. 9 gives (9-1)/4-1 = 1.
		t_coord.x = (t_coord.x - 1) / 4 - 1;
		t_coord.y = (t_coord.y - 1) / 4 - 1;
		GameMain.Instance.OnPetSkillCasting(t_coord.x, t_coord.y);
		GameMain.Instance.EndPicking(this);

		return true;
	}
	
	public override void CastingSkill(CharacterAnimControll.CastSkillDoneEvent e)
	{				
		// Places the hit effect half a block above the node and shifted -100 on z, in the parent's
		// world space.
		Vector3 hitPosition = mPickNode.SceneNode.transform.parent.TransformPoint(mPickNode.SceneNode.transform.localPosition
			+ new Vector3(0f, 0.5f*GameMain.Instance.GetBlockSize(0).y, -100f));
		GameUtility.PlayPooledAuto(e.HitEffName, GameMain.Instance.GetPopEffLayer("default"), hitPosition, Vector3.one, Quaternion.identity);

		UnityTimer.Start(GameMain.Instance, 0.2f, () =>
		{
			this.UseFromBlock(mPickNode.StayingBlock);
			GameSoundManager.Instance.Play(e.SFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		});
	}
	

}

/*
 * Base view for a puzzle state: each frame it checks whether State reports dead, then clears it
 * and destroys its own GameObject.
 */
using UnityEngine;
using CitrusFramework;

public class GamePuzzleState : MonoBehaviour
{
	public PuzzleState State;

	[SerializeField]
	private string PoppingEffName;

	[SerializeField]
	private AudioClip SFXPop;

	private void Start()
	{
	}

	protected virtual void Update()
	{
		if (this.State != null && this.State.IsDead())
		{
			this.OnDead();
		}
	}

	protected virtual void OnDead()
	{
		this.State = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public virtual void Pop() {
		// The pooled effect and the pop sound both need PoppingEffName; the effect appears half a
		// block height above the object, in the parent's space.
		if ( !string.IsNullOrEmpty(this.PoppingEffName) )
		{
			var peffPos = base.transform.parent.TransformPoint(base.transform.localPosition + new Vector3(0, 0.5f * GameMain.Instance.GetBlockSize(0).y, 0));
				GameUtility.PlayPooledAuto(this.PoppingEffName, GameMain.Instance.GetPopEffLayer( this.PoppingEffName ), peffPos, Vector3.one, Quaternion.identity);
			Singleton<GameSoundManager>.Instance.Play(this.SFXPop, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Kismet particle tween.
/// 给出在官方的ParticleSystem.Play()不管用的时候的替代方案
/// With particle cell without a continuing emission, it dosen't work.
/// With custom particle cell, I need to care about the life of it, and as it stops, I need to remove it.
/// </summary>
public class KismetParticleTween : KismetTask
{
	private List<ParticleSystem> mParticleSys;

	public KismetParticleTween (GameObject host)
	{
		var ps = host.GetComponentsInChildren<ParticleSystem> ();
		mParticleSys = new List<ParticleSystem> ();
		foreach (var p in ps)
			mParticleSys.Add (p);
	}

	public override void Start ()
	{
        base.Start ();
		foreach (var p in mParticleSys) {
            p.Play();
		}
	}

	public override bool Update ()
	{
		if (Done)
			return true;

		// A host with no particle systems finishes on the first Update.
		if (mParticleSys.Count <= 0)
			return FireFinishEvent ();

		for (int i = 0; i < mParticleSys.Count; ++i) {
			ParticleSystem ps = mParticleSys [i];
			// Each system is dropped once it stops playing; the task ends when none are left.
			if (!ps.isPlaying) {
				mParticleSys.RemoveAt (i--);
				continue;
			}
		}

		return mParticleSys.Count <= 0 && FireFinishEvent ();
	}
}

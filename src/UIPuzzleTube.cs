/*
 * Plays the tube effects: a looping suction effect follows GameMain's flying-node state every
 * frame, and one-shot suck and sucked effects fire on request.
 */
using UnityEngine;
using CitrusFramework;

public class UIPuzzleTube : MonoBehaviour {
    [SerializeField]
    private ParticleSystem SuckingFX;
    [SerializeField]
    private ParticleSystem SuckedFX;

    private Animator mAnimator;

	void Awake ()
    {
        mAnimator = GetComponent<Animator>();
	}
	
	void Start ()
    {
	
	}

    /// <summary>
    /// The effect and the child canvas start or stop only when the flying-node state and the
    /// playing state disagree, so nothing restarts each frame.
    /// </summary>
    void Update()
    {
        if (SuckingFX != null)
        {
            if (!GameMain.Instance.HasFlyingNode() && SuckingFX.isPlaying)
            {
                SuckingFX.Stop();
                GetComponentInChildren<Canvas>().enabled = false;
            }
            else if (GameMain.Instance.HasFlyingNode() && !SuckingFX.isPlaying)
            {
                SuckingFX.Play();
                GetComponentInChildren<Canvas>().enabled = true;
            }
        }
    }

	public void Suck()
	{
        mAnimator.SetTrigger("Suck");
	}
    public void SuckDone()
    {
        SuckedFX.Play();
        // The sucked effect stops after one second, on a timer owned by GameMain.
        UnityTimer.Start(GameMain.Instance, 1.0f, delegate
        {
            SuckedFX.Stop();
        });
    }
}

/*
 * Plays the level-target intro through an Animator. Play sets bShow, triggers the pet entry and
 * stores the callback. OnTargetInComplete clears bShow. OnTargetOutComplete fades the mask for 0.3
 * s, then disables it and runs the stored callback. A game reset destroys every child of the grid.
 */
using UnityEngine;
using System.Collections;
using CitrusFramework;
using DG.Tweening;
using UnityEngine.UI;

public class UIGameTargeting : MonoBehaviour
{

    Animator anim;

    [SerializeField]
    Image Mask;

    /// <summary>
    /// Must be set by Play before OnTargetOutComplete, because it is invoked without a null check.
    /// </summary>
    Callback OnComp = null;

	void Awake()
	{
        anim = GetComponent<Animator>();
	}

    void Update()
    {
    }

	void OnEnable()
	{
		CitrusEventManager.instance.AddListener<GameMain.GameResetEvent>(Reset);
	}

	void OnDisable()
	{
		CitrusEventManager.instance.RemoveListener<GameMain.GameResetEvent>(Reset);
	}

	public void Reset(GameMain.GameResetEvent e)
	{
		for (int i = 0, imax = Grid.transform.childCount; i < imax; ++i)
		{
			GameObject.Destroy(Grid.transform.GetChild(i).gameObject);
		}
	}

    public void Play(CitrusFramework.Callback onComplete)
    {
        // 啟動動畫
        anim.SetBool("bShow", true);
        GameMain.Instance.PetEntry();
        OnComp = onComplete;
    }

    public UnityEngine.UI.GridLayoutGroup Grid
    {
        // Looked up on every access with GetComponentInChildren, not cached.
        get
        {
            return GetComponentInChildren<UnityEngine.UI.GridLayoutGroup>();
        }
    }
      

    public void OnTargetInComplete()
    {
        StartToHide(); 
    }

    public void OnTargetOutComplete()
    { 
		Mask.DOFade(0, 0.3f);
        StartCoroutine( StartCompleteCallBack()); 
    }

    IEnumerator StartCompleteCallBack()
    {
        // The wait matches the 0.3 s mask fade, so the callback runs once the fade has ended.
        yield return new WaitForSeconds(0.3f);
        Mask.enabled = false;
        OnComp();
    }

    public void StartToHide()
    {
        anim.SetBool("bShow", false); 
    }


}

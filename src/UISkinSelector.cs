/*
 * One entry in the ally selector list. It shows the ally's icon, a locked icon or a first-unlock
 * animation, plus a highlight frame that depends on which child is centered. UpdateInformation
 * must run first, because it sets the ally, prefab name and level view that the lock, highlight
 * and click logic read. Listeners added in Start refresh the highlight on centering, the lock
 * after map rewards, and a free badge after a free-skin video. The unlock runs PlayUnlockAnimation
 * and then FinalizeAnimation, which clears the stored unlock flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

public class UISkinSelector : MonoBehaviour {
	private string CharaPrefeb;
	private int allyId;
	private GameDataCharacterAlly ally;
	private UILoadLevelView loadLevelView;

	public Text price;
	public Image currency;
	public Sprite spriteGold;
	public Sprite spriteDiamond;
	public Image free;

	public System.Collections.Generic.List<Vector3> iconPositions;
	public System.Collections.Generic.List<Sprite> iconSprites;
	public Image icon;

	public Image highlight;
	public System.Collections.Generic.List<Sprite> highlightSprites;
	public System.Collections.Generic.List<Vector3> highlightLocations;

	public Sprite unlockSprite;
	public Vector3 unlockLocation;

	public GameObject mainGroup;

	/// <summary>
	/// bAllyAvailable and firstUnlock are set only in UpdateLock and FinalizeAnimation;
	/// currentHighlight holds the last centered child index.
	/// </summary>
	private bool bAllyAvailable;
	private int currentHighlight;
	private bool firstUnlock;

	public GameObject animationGroup;
	private Animator anim;
	/// <summary>
	/// True from PlayUnlockAnimation until AnimationComplete is called.
	/// </summary>
	private bool bUnlocking = false;
	
	// Use this for initialization
	void Start ()
	{
		anim = this.GetComponent<Animator>();

		CitrusEventManager.instance.AddListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
		CitrusEventManager.instance.AddListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
		CitrusEventManager.instance.AddListener<CenterFinishEvent>(OnCenterFinishEvent);
        CitrusEventManager.instance.AddListener<MapRewardCollectFinishEvent>(OnMapRewardCollectFinishEvent);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
    public void UpdateInformation(int index, UILoadLevelView view)
    {
		allyId = index;
		loadLevelView = view;
        ally = GameSkillManager.Instance.LoadAlly(allyId);
		CharaPrefeb = ally.Info;

		free.gameObject.SetActive(false);

		currentHighlight = 1;
		// While no unlock animation is pending, a click re-sends CenterFinishEvent with the
		// current index and reports a tutorial NEXT. During an animation it shows the ally's
		// warning instead.
		mainGroup.GetComponent<Button>().onClick.AddListener(() => {
			if(!animationGroup.activeInHierarchy) {
				CitrusEventManager.instance.Raise(new CenterFinishEvent(currentHighlight));
				GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
			} else {
				CitrusEventManager.instance.Raise(new ShowMessageEvent(ally.Warning));
			}
		});

		highlight.gameObject.SetActive(false);

		UpdateLock();
		ResetPrice();
		UpdateHighlight(1);
    }

	void UpdateLock()
	{
		bAllyAvailable = GameSkillManager.Instance.AllyAvailable(allyId);
		// Unlock flags are stored 0-based, so ally 1 reads entry 0; a value of 1 marks an unlock
		// that has not been animated yet.
		firstUnlock = UserStatusManager.Instance.GetUnlocks()[allyId - 1] == 1;

		// If the ally's tutorial chapter is unfinished and the cleared level equals its last
		// collect level, availability alone decides the animation, and the start-level button is
		// disabled.
		if(ally.TutorialChapter >= 1 && 
			UserStatusManager.Instance.GetTutorials()[ally.TutorialChapter - 1] != 1L &&
			UserStatusManager.Instance.GetClearedLevel() == ally.CollectLevels[ally.CollectLevels.Count - 1])
		{
			firstUnlock = bAllyAvailable;

			loadLevelView.startLevleBtn.enabled = false;
		}

		if (bAllyAvailable == false)
		{
			icon.sprite = unlockSprite;
			icon.rectTransform.localPosition = unlockLocation;
			icon.SetNativeSize();
		}
		else {
			// Per-ally sprites and positions are indexed by allyId - 1.
			icon.sprite = iconSprites[allyId - 1];
		    icon.rectTransform.localPosition = iconPositions[allyId - 1];
			icon.SetNativeSize();
		}

		currency.gameObject.SetActive(false);
		price.gameObject.SetActive(false);

		if (bAllyAvailable && firstUnlock)
		{
			// The icon is made transparent at once so FinalizeAnimation can fade it back in. The
			// active animationGroup is what the click handler and ShouldPlayUnlockAnimation check.
			icon.DOFade(0.0f, 0.0f);
			animationGroup.SetActive(true);
		}
	}

	public void UpdateHighlight(int position)
	{
		bool PetPrefebEqual = string.IsNullOrEmpty (GameLevelManager.Instance.PetPrefeb) == false && GameLevelManager.Instance.PetPrefeb == CharaPrefeb;
		currentHighlight = position;

		// The offset allyId - position must be 0 to 2, the ally must be available, and its prefab
		// must be the chosen pet. Example: allyId 4 with position 3 gives offset 1, so sprite and
		// location 1 are used.
		if (allyId - position >= 0 && allyId - position <= 2 && bAllyAvailable && PetPrefebEqual != false) {
			highlight.gameObject.SetActive (true);
			highlight.sprite = highlightSprites [allyId - position];
			highlight.gameObject.GetComponent<RectTransform> ().localPosition = highlightLocations [allyId - position];
			highlight.SetNativeSize();
		} else {
			highlight.gameObject.SetActive (false);
		}
	}

	void OnDestroy()
	{
		CitrusEventManager.instance.RemoveListener<ResourceUpdateEvent>(OnResourceUpdateEvent);
		CitrusEventManager.instance.RemoveListener<FreeSkinVideoEvent>(OnFreeSkinVideoEvent);
		CitrusEventManager.instance.RemoveListener<CenterFinishEvent>(OnCenterFinishEvent);
        CitrusEventManager.instance.RemoveListener<MapRewardCollectFinishEvent>(OnMapRewardCollectFinishEvent);
	}

	void OnCenterFinishEvent(CenterFinishEvent e)
	{
		UpdateHighlight(e.childIndex);
	}

	void OnFreeSkinVideoEvent(FreeSkinVideoEvent e)
	{
		if (bAllyAvailable)
		{
			free.gameObject.SetActive(true);
		}
	}

	void OnResourceUpdateEvent(ResourceUpdateEvent e)
	{
		ResetPrice();
	}

	void OnMapRewardCollectFinishEvent(MapRewardCollectFinishEvent e)
	{
		UpdateLock();
		UpdateHighlight(currentHighlight);
	}

	public bool PlayUnlockAnimation()
	{
		bool bResult = animationGroup.activeInHierarchy;

		if (bResult)
		{
			bUnlocking = true;
			// Centers the list two levels up on this entry's 0-based index.
			this.transform.parent.parent.GetComponent<CenterOnChild>().SetCenterPosition(allyId - 1);
			anim.SetBool("bUnlock", true);
		}

		return bResult;
	}

	public bool ShouldPlayUnlockAnimation()
	{
		return animationGroup.activeInHierarchy;
	}

	void ResetPrice()
	{
	}

	public void AnimationComplete()
	{
		bUnlocking = false;
	}

	public bool IsUnlocking()
	{
		return bUnlocking;
	}

	/// <summary>
	/// Both branches hide the animation, fade the icon in over 0.5 s and clear the stored unlock
	/// flag. Only the last entry also tries to finish the FirstAlly tutorial delay and, when it
	/// matches, sets FreeSkin.
	/// </summary>
	public void FinalizeAnimation(bool IsLast)
	{
		if (IsLast == false)
		{
			firstUnlock = false;
			animationGroup.SetActive(false);
			anim.SetBool("bUnlock", false);
			icon.DOFade(1.0f, 0.5f);
			UserStatusManager.Instance.SetUnlocks(allyId - 1, 0);
		}
		else
		{
			firstUnlock = false;
			animationGroup.SetActive(false);
			anim.SetBool("bUnlock", false);

			bool delayDone = GameTutorialMain.Instance.CheckDelayMatch(TutorialStage.FirstAlly);
			icon.DOFade(1.0f, 0.5f);

			if (delayDone == false) {
				loadLevelView.ToggleButtonActive(true);
			}
			else {
				loadLevelView.ToggleButtonActive(true);
				GameTutorialMain.Instance.CheckIsDeleyDone(TutorialStage.FirstAlly);
				GameLevelManager.Instance.FreeSkin = true;
			}
			UserStatusManager.Instance.SetUnlocks(allyId - 1, 0);
		}
	}
}

/*
 * Shows one level target's remaining count. Start sets the icon sprite at 116 units wide. Update
 * reads the counter each frame, plays a shake trigger and a hit effect when the value changes, and
 * finishes the target with a fill tween and a sound once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PuzzleCounter : MonoBehaviourEx
{
	[SerializeField]
	Transform CounterTextNode;
	[SerializeField]
	AudioClip TargetSFX;

	[SerializeField]
	protected ParticleSystem HitTargetFX;
	[HideInInspector]
	public GameMain.TargetType Type = GameMain.TargetType.None;
	[HideInInspector]
	public int CollectionId;
	[HideInInspector]
	public int TargetId;

	const float width = 116;

	/// <summary>
	/// -1 means no value has been read yet, so the first read plays no animation.
	/// </summary>
	protected int mLastCounter = -1;
	bool mTargetAnimPlayedThisTurn = false;

	// Use this for initialization
	void Start ()
	{
		string lPath = UIUtilityManager.GetPicPath(Type, CollectionId);
		Sprite lSprite = Resources.Load<GameObject>(lPath).GetComponent<Image>().sprite;
		Image lCollectionImage = GetComponentInChildren<Image>();
		lCollectionImage.sprite = lSprite;
		// Height keeps the sprite's aspect ratio; a 200 by 100 sprite becomes 116 by 58.
		lCollectionImage.rectTransform.sizeDelta = new Vector2(width,lSprite.rect.height/lSprite.rect.width * width);
	}

	
	// Update is called once per frame)
	void Update () 
	{
		if(GameMain.Instance.Level == null)
			return;

		int lCounter = GameMain.Instance.Level.GetTargetCounter(TargetId);

		// The first read and negative counts do not trigger the animation.
		if(lCounter != mLastCounter && mLastCounter != -1 && lCounter >= 0)
		{
			GetComponent<Animator> ().SetTrigger ("Dither");
			mTargetAnimPlayedThisTurn = true;
			HitTargetFX.Stop();
			HitTargetFX.Play();
		}

		mLastCounter = lCounter;

		UIUtility.SetText(CounterTextNode, lCounter.ToString());
		// The active first child serves as a one-shot flag: it is switched off here, so the fill
		// and sound happen only once.
		if (lCounter <= 0 && CounterTextNode.GetChild(0).gameObject.activeSelf) {
			CounterTextNode.GetChild(0).gameObject.SetActive(false);
			CounterTextNode.GetComponent<Image>().DOFillAmount(1, 0.5f);
			GameSoundManager.Instance.Play(TargetSFX, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
		}
	}


	public void DisableText()
	{
		CounterTextNode.gameObject.SetActive(false);
	}
}

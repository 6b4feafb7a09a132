/*
 * Tutorial dialog box driven by GameTutorialMain. An Animator shows and positions it, and the
 * content is filled in per step. SetMode picks the layout before UpdateImage and UpdateText run.
 * Mode 1 uses a head portrait and one text; mode 2 uses a full image with a normal and an extra
 * text. isShow stays true from ShowBox(true) until OnFinish.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CitrusFramework;

public class UITutorialBox : MonoBehaviour {

	public Image 	headImage;
	public Image 	image;
  	public System.Collections.Generic.List<Sprite>	headList;
	public System.Collections.Generic.List<Sprite>	imageList;
	public System.Collections.Generic.List<Vector2>	positionList;
	public Text 	normalText;
	public Text 	extraText;
      bool isShow = false;
	private Animator anim;
	private int nBoxMode = 1;

    // Use this for initialization
	void Start () {
		anim = this.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowBox(bool bShow)
	{
		if(anim != null)
		{
			anim.SetBool("bShow", bShow);
		}
		if(bShow) isShow = true;
	}

	public void SetLocation(int nAnimationMode)
	{
		// Looks up the Animator again instead of using the cached field, so this works even before
		// Start has run.
		Animator anim = this.GetComponent<Animator>();
		if(anim != null)
		{
			anim.SetInteger("nAnimationMode", nAnimationMode);
		}
	}

	public void UpdateImage(int faceIndex, int imageIndex)
	{
		// Indices are 1-based, and positionList is shared by the head and image layouts.
		if (nBoxMode == 1) {
			if (headImage != null) {
				headImage.GetComponent<RectTransform> ().anchoredPosition = positionList [faceIndex - 1];
				headImage.sprite = headList [faceIndex - 1];
				headImage.SetNativeSize ();
			}
		} else {
			image.sprite = imageList[imageIndex - 1];
			image.GetComponent<RectTransform> ().anchoredPosition = positionList [imageIndex - 1];
            image.SetNativeSize ();
		}
	}

	public void UpdateText(GameDataTutorial.TutorialStep data)
	{
		RectTransform normalTextTransform = normalText.GetComponent<RectTransform>();
		RectTransform extraTextTransform = null;

		if (nBoxMode == 2) {
			extraTextTransform = extraText.GetComponent<RectTransform>();
		}
	
		// The localized path keeps the box's own font. The fallback switches to built-in Arial
		// with a fixed size, spacing and color.
		if (GameUtility.NeedUsingDefaultFont () == false) 
		{
			normalText.text = data.GetLocalizedText();

			if (nBoxMode == 2) 
			{
				// For non-English text the box is widened and scaled down. With 0.84 the width
				// becomes about 1101.19 at scale 0.798, so it spans the same 878.75 on screen as
				// English (925 × 0.95), with more room for text.
				float ratio = I2.Loc.LocalizationManager.CurrentLanguage == "English (United States)" ? 1.0f : 0.84f;

				extraText.rectTransform.sizeDelta = new Vector2(925f / ratio, 195f);
				normalText.rectTransform.sizeDelta = new Vector2(925f / ratio, 195f);
				extraText.transform.localScale = Vector3.one * 0.95f * ratio;
				normalText.transform.localScale = Vector3.one * 0.95f * ratio;
				
				extraText.text = data.GetLocalizedExtraText();

				normalTextTransform.localPosition = new Vector3 (1.0f, 494f, 0.0f);
				extraTextTransform.localPosition = new Vector3 (-1.0f, -128f, 0.0f);
			} 
			else 
			{
				normalTextTransform.localPosition = new Vector3(90f, -100f, 0f);
			}
		}
		else 
		{
			normalText.font = UnityEngine.Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
			normalText.fontSize = 70;
			normalText.lineSpacing = 1.0f;
			normalText.color = new Color(0.545f, 0.373f, 0.396f);
			normalText.text = data.GetLocalizedText();

			if (nBoxMode == 2) {
				extraText.font = UnityEngine.Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
				extraText.fontSize = 70;
				extraText.lineSpacing = 1.0f;
				extraText.color = new Color(0.545f, 0.373f, 0.396f);
				extraText.text = data.GetLocalizedExtraText();
				normalTextTransform.localPosition = new Vector3(1f, 450f, 0f);
				extraTextTransform.localPosition = new Vector3(-1f, -162f, 0f);
			} 
			else 
			{
				normalTextTransform.localPosition = new Vector3(90f, -201f, 0f);
			}
		}
	}

	public void SetMode(int mode)
	{
		nBoxMode = mode;
	}

	public void OnFinish(){
		isShow = false;

		GameTutorialMain.Instance.CheckIsDeleyDone(TutorialStage.TutorialText);
		// Every tutorial element is hidden only once the tutorial manager reports that no tutorial
		// is running.
		if(GameTutorialManager.Instance.RunTutorial == false) 
		{
			GameTutorialMain.Instance.HideAllComponents();
		}
	}

	public void NextButtonPressed()
	{
		GameTutorialMain.Instance.CheckIsTutorialBtn(GameTutorialMain.ButtonFunctionType.NEXT);
	}

	public void OnCompleteShow() {
		GameTutorialMain.Instance.StartType ();
	}

      public bool IsTutorialShow()
      {
        return isShow;
      }

	public void CharAnimation()
	{
		// Uses anim cached in Start, so Start must have run.
		anim.SetTrigger("bChar");
	}
}

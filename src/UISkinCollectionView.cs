/*
 * Pop-up that presents one ally. UpdateInformation loads the ally and its first skill, fills in
 * the localized name and description, and shows the view with the pet and both buttons hidden.
 * StartAnimation then spawns the pet model under petAnchor and reveals one of the two buttons. The
 * pet comes from PoolManager and goes back to it in PostClose. Close raises a ShareFinishedEvent.
 * Share instead closes through the base class directly, so it skips that event and starts a share
 * for the stored id.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UISkinCollectionView : UIMoveAnimationView
{
	public Text name;
	public Text desc;
	public GameObject petGroup;
	public Transform petAnchor;
	public Button okButton;
	public Button closeButton;
	public AudioClip sound;

	int id;
	GameDataCharacterAlly ally;
	GameDataSkill skill;
	/// <summary>
	/// Pooled instance spawned by StartAnimation; it is null while none is out.
	/// </summary>
	GameObject pet;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void UpdateInformation(int petId)
	{
        id = petId;

		ally = GameSkillManager.Instance.LoadAlly(id);
        name.text = I2.Loc.ScriptLocalization.Get(ally.Name);
		skill = GameSkillManager.Instance.LoadSkill(ally.SkillId[0]);
        desc.text = I2.Loc.ScriptLocalization.Get(skill.Desc);

		petGroup.SetActive(false);
		okButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);

		base.Show();

        Singleton<BIUtility>.Instance.ShareContent("outfit_page");
	}

	public override void PostClose() {
		if (pet != null)
		{
			PoolManager.Despawn(pet.transform);
			pet = null;
		}
		base.PostClose();

	}


	public void StartAnimation()
	{
		Singleton<GameSoundManager>.Instance.Play(sound);

		petGroup.SetActive(true);

		// Reads ally, so UpdateInformation must have run first. Because SetParent is called with
		// false, local values are kept, and the world position is then copied from the anchor.
		pet = PoolManager.Spawn(ally.Info, Vector3.zero, Quaternion.identity).gameObject;
		pet.transform.SetParent(petAnchor, false);
		pet.transform.position = petAnchor.position;
		pet.transform.localScale = Vector3.one;
		pet.transform.localRotation = Quaternion.identity;
		pet.GetComponent<CharacterAnimControll>().GetAllSkin();

		// Exactly one of the two buttons ends up visible: close during the lottery tutorial, ok
		// otherwise.
		bool bInTutorial = false;

		if (UnityScene.GetCurrentScene().CurrentSceneType == UnityScene.SceneType.GameMainMenu) {
			bInTutorial = GameMenuMain.Instance.LottoryView.IsInTutor();
		} else {
			bInTutorial = GameMain.Instance.LottoryView.IsInTutor();
		}

		okButton.gameObject.SetActive(!bInTutorial);
		closeButton.gameObject.SetActive(bInTutorial);
	}

	public override void Close()
	{
		base.Close();
                CitrusEventManager.instance.Raise (new ShareFinishedEvent (FacebookShareMode.GetCharacter));
	}

	public void Share()
	{
		base.Close ();

		FacebookShareMode mode = FacebookShareMode.GetCharacter;
		Singleton<NetworkHost>.Instance.TryToShare (mode, 0, id, string.Empty);

        Singleton<BIUtility>.Instance.ShareContent("share_outfits");
	}
}

/*
 * Fills one row of the friend ranking: score, rank, name and avatar. UpdateInformation fills it,
 * showing a medal sprite for the top three and using the player's own texture and the name Me for
 * their own row. While enabled, the row listens for updates to the player's image and refreshes
 * the avatar only when it holds the player's own ID.
 */
using UnityEngine;
using CitrusFramework;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;

public class UIRankUser : MonoBehaviour 
{
    public Text scoreText;
    public Image userImage;
    public Sprite defaultSprite;
    public Image mask;
    public Text nameText;
    public Text rankText;
    public Image background;
    public Image rankImage;

    public List<Sprite> rankSprite;
    /// <summary>
    /// The ID of the friend shown in this row; the image event compares it with the current user's
    /// Facebook ID.
    /// </summary>
    string udid;

    bool bOnlyBackground = false;

	void Start () 
    {
	
	}

	void Update () 
    {
	
	}
    void OnEnable()
    {
        CitrusEventManager.instance.AddListener<UpdateSelfImageEvent>(OnUpdateSelfImageEvent);
    }
    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<UpdateSelfImageEvent>(OnUpdateSelfImageEvent);
    }
    void OnUpdateSelfImageEvent(UpdateSelfImageEvent e)
    {
        if(udid == UserStatusManager.Instance.GetCurrentUserFBId())
        {
            Texture2D tex = Singleton<NetworkHost>.Instance.GetSelfImageTexture();
            if (tex != null)
            {
                userImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            }
        }
    }

    public void UpdateUserInformation()
    {
        
    }

    public void OnlyShowBackground(int rank)
    {
        bOnlyBackground = true;
        SetAllUI(false);
    }
    /// <summary>
    /// Turns every part back on before filling it, undoing OnlyShowBackground, and hides the
    /// background on the last row.
    /// </summary>
    public void UpdateInformation(FriendScore score, int rank, bool isLast)
    {
        bOnlyBackground = false;
        SetAllUI(true);
        if (isLast)
            background.gameObject.SetActive(false);

        udid = score.UDID;
        scoreText.text = score.Score.ToString();
        rankText.text = rank.ToString();
        // The first three ranks use medal sprites, so rankSprite needs at least 3 entries: rank 2
        // shows rankSprite[1].
        if(rank <= 3)
        {
            rankText.gameObject.SetActive(false);
            rankImage.gameObject.SetActive(true);
            rankImage.sprite = rankSprite[rank - 1];
        }
        else
        {
            rankText.gameObject.SetActive(true);
            rankImage.gameObject.SetActive(false);
        }
         
        // For the player's own row, a missing texture is requested from the network when logged
        // in, and OnUpdateSelfImageEvent fills it in later.
        if(udid == UserStatusManager.Instance.GetCurrentUserFBId())
        {
            nameText.text = "Me";
            Texture2D tex = Singleton<NetworkHost>.Instance.GetSelfImageTexture();
            if(tex != null)
            {
                userImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
            }
            else if(Facebook.Unity.FB.IsLoggedIn)
            {
                Singleton<NetworkHost>.Instance.GetSelfInformation();
            }
        }
        else
        {
            nameText.text = score.Name;
            if(!string.IsNullOrEmpty(score.Image))
            {
                // Other players' avatars load in a coroutine on NetworkHost, which writes straight
                // into this row's image.
                Singleton<NetworkHost>.Instance.StartCoroutine(Singleton<NetworkHost>.Instance.UpdateImage(score.Image, userImage));
            }        
        }     
    }

    /// <summary>
    /// The background is not in this list, so OnlyShowBackground leaves it visible.
    /// </summary>
    void SetAllUI(bool active)
    {
        scoreText.gameObject.SetActive(active);
        userImage.gameObject.SetActive(active);
        nameText.gameObject.SetActive(active);
        rankText.gameObject.SetActive(active);
        rankImage.gameObject.SetActive(active);
        mask.gameObject.SetActive(active);
    }
    public void ResetSprite()
    {
        userImage.sprite = defaultSprite;
    }
}

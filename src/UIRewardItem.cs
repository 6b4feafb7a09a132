/*
 * Fills one reward slot: it picks the icon from the item id and the item's type, writes the count,
 * and in preview mode fades alternate rows and enables a button that opens the lottery reward
 * popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameDataManager;
using CitrusFramework;

public class UIRewardItem : MonoBehaviour
{
    public Image Background;
    public Image CharImage;
    public Image ItemImage;
    public Image DiamondImage;
    public Image SkinCoinImage;
    public Image CouponImage;
    public Image PackageImage;
    public List<Sprite> CharSprites;
    public List<Sprite> ItemSprites;
    public List<Sprite> CouponSprites;

    public Text RewardNumber;
    public Button DescButton;

    private bool bInPreview;
    private GameDataLottory lottoryReward;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void UpdateInformation(int itemId, int count, int index = -1, GameDataLottory reward = null)
    {
        // A non-negative index means preview; the default -1 turns preview off and disables the
        // description button.
        bInPreview = (index >= 0);
        lottoryReward = reward;
        if (bInPreview)
        {
            // Odd rows are opaque and even rows use alpha 0.4: index 0 gives 0.4, index 1 gives 1.
            Background.color = new Color(1, 1, 1, (index % 2 == 1) ? 1f : 0.4f);
        }

        DescButton.enabled = bInPreview;
        if(RewardNumber != null)
            RewardNumber.text = count.ToString();

        bool bIsDiamond = itemId == UserItemManager.diamondId;
        bool bIsCoin = itemId == UserItemManager.skinCoinId;
        bool bIsItem = false;
        bool bIsChar = false;
        bool bIsCoupon = false;

        GameDataItem gdi = null;
        // Negative ids skip the item lookup. Id -1 shows the package image; other negative ids
        // show no icon. Diamond and skin coin are matched by id alone.
        if(itemId >= 0)
        {
            gdi = GameItemManager.Instance.GetItem(itemId);

            bIsItem = gdi.Type == (int)GameItem.Type.Reward;
            bIsChar = gdi.Type == (int)GameItem.Type.MachineSkin;
            bIsCoupon = gdi.Type == (int)GameItem.Type.MachineSkinCoupon;
        }

        CharImage.gameObject.SetActive(bIsChar);
        ItemImage.gameObject.SetActive(bIsItem);
        DiamondImage.gameObject.SetActive(bIsDiamond);
        SkinCoinImage.gameObject.SetActive(bIsCoin);
        CouponImage.gameObject.SetActive(bIsCoupon);
        PackageImage.gameObject.SetActive(itemId == -1);

        if (bIsChar)
        {
            // Value is 1-based: value 1 selects the first sprite.
            CharImage.sprite = CharSprites[gdi.Value - 1];
            CharImage.SetNativeSize();
        }

        if (bIsItem)
        {
            // The sprite is chosen by the last decimal digit of the id: id 23 gives index 2.
            ItemImage.sprite = ItemSprites[((itemId % 10) - 1)];
            ItemImage.SetNativeSize();
        }

        if (bIsCoupon)
        {
            CouponImage.sprite = CouponSprites[gdi.Value - 1];
            CouponImage.SetNativeSize();
        }
    }

    public void ShowDesc()
    {
        // Does nothing when no lottery reward was passed.
        if(lottoryReward != null)
            UnityScene.GetCurrentSceneWithCommonPopups().ShowLottoryReward(lottoryReward);
    }
}

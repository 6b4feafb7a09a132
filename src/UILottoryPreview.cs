using UnityEngine;
using CitrusFramework;

/// <summary>
/// Lists what the paid claw can give, one row per reward; a row's button shows that reward's
/// description.
/// </summary>
public class UILottoryPreview : UIMoveAnimationView
{
    [SerializeField] Transform grid;
    [SerializeField] UIRewardItem rewardItemPrefab;

    private bool mFilled = false;

    public override void Show()
    {
        // The table does not change while the game runs, so the rows are made once.
        if (!mFilled)
        {
            mFilled = true;
            int index = 0;
            foreach (var pair in GameLottoryManager.Instance.LottoryDic)
            {
                GameDataLottory reward = pair.Value as GameDataLottory;
                if (reward == null || reward.LottoryType != GameLottoryManager.LottoryType.Paid.ToString() || reward.RewardContent.Count == 0)
                    continue;
                UIRewardItem item = Instantiate(rewardItemPrefab);
                TransformUtility.SetParent(item.transform, grid, false);
                item.UpdateInformation(reward.RewardContent[0], reward.RewardNumber.Count > 0 ? reward.RewardNumber[0] : 1, index++, reward);
            }
        }
        ResetGrid();
        base.Show();
    }
}

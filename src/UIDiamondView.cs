using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using CitrusFramework;

/// <summary>
/// Pooled shop popup listing the diamond packs of GameDiamondManager; a pack is bought through the
/// store. Closing raises DiamondViewPostCloseEvent so the view that sent the player here can retry.
/// </summary>
public class UIDiamondView : UIMoveAnimationView
{
    // Pack rows: a Button with "Diamond" and "Price" texts under it, one per pack, made from
    // packPrefab when the grid is short.
    [SerializeField] Transform grid;
    [SerializeField] GameObject packPrefab;

    private bool mOpen = false;

    public override void CommonPopupShow(bool bNoFade = false)
    {
        mOpen = true;
        UpdatePacks();
        base.CommonPopupShow(bNoFade);
    }

    void UpdatePacks()
    {
        if (grid == null)
            return;
        var packs = GameDiamondManager.Instance.DiamondProductDic;
        int n = 0;
        // Ids run 0..Count-1, the order of the store.
        for (int i = 0; i < packs.Count; i++)
        {
            GameDataDiamond pack = packs[i] as GameDataDiamond;
            if (pack == null)
                continue;

            Transform row;
            if (n < grid.childCount)
            {
                row = grid.GetChild(n);
            }
            else
            {
                row = Instantiate(packPrefab).transform;
                TransformUtility.SetParent(row, grid, false);
            }
            row.gameObject.SetActive(true);
            n++;

            SetPack(row, pack);
        }
        for (int i = n; i < grid.childCount; i++)
            grid.GetChild(i).gameObject.SetActive(false);
    }

    void SetPack(Transform row, GameDataDiamond pack)
    {
        string purchaseId = pack.diamondInformation.PurchaseId;
        UIUtility.SetText(row.Find("Diamond"), pack.diamondInformation.Diamond.ToString());

        // The store's localized price when the product is known, the table's dollar price otherwise.
        Product product = Singleton<NetworkHost>.Instance.iapController.GetProductById(purchaseId);
        string priceText = product != null
            ? GameUtility.ShortenPriceString(product.metadata.localizedPriceString)
            : "$" + pack.diamondInformation.Price.ToString();
        UIUtility.SetText(row.Find("Price"), priceText);

        Button btn = row.GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => { Buy(purchaseId); });
        }
    }

    /// <summary>
    /// Input stays blocked until the store answers; a failure unblocks it.
    /// </summary>
    public void Buy(string purchaseId)
    {
        CitrusEventManager.instance.Raise(new BlockUserInput(true));
        Singleton<NetworkHost>.Instance.iapController.PurchaseIAP(purchaseId);
    }

    public override void Close()
    {
        if (!mOpen)
            return;
        mOpen = false;
        CommonPopupClose();
        CitrusEventManager.instance.Raise(new DiamondViewPostCloseEvent());
    }
}

/*
 * Shows one quest's coin bonus and a grid of item slots. Start shows the first quest. The Submit
 * and GiveUp handlers read mCurrentQuest when clicked, so later Set calls retarget both buttons
 * without rewiring them.
 */
using CitrusFramework;
using UnityEngine;
using UnityEngine.UI;

public class UIQuestDetail : MonoBehaviour
{

    [SerializeField]
    private GridLayoutGroup Items;

    [SerializeField]
    private UIItem ItemPrefeb;


    [SerializeField]
    private Button Submit;


    public Button GiveUp;

    [SerializeField]
    private Transform Coins;


    private Quest mCurrentQuest;


    // Use this for initialization
    void Start()
    {
        Set(GameQuestMain.Instance.Quests[0]);
        Submit.onClick.AddListener(() =>
        {
            GameQuestMain.Instance.SubmitQuest(mCurrentQuest);
        });

        GiveUp.onClick.AddListener(() => {
            GameQuestMain.Instance.GiveUpQuest(mCurrentQuest);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Set(Quest q)
    {
        mCurrentQuest = q;
        UIUtility.SetText(Coins, q.Bonus.ToString());

        // DestroyImmediate removes the child at once, so childCount falls and the loop ends; a
        // deferred Destroy would leave childCount unchanged and the loop would never finish.
        while (Items.transform.childCount > 0)
        {
            DestroyImmediate(Items.transform.GetChild(0).gameObject);
        }

        for (int i = 0; i < q.Source.Count; i++)
        {
            // Source and SourceCount are read as parallel lists by index, so SourceCount needs at
            // least as many entries as Source.
            int itemId = q.Source[i];
            UIItem item = Instantiate(ItemPrefeb);
            item.transform.SetParent(Items.transform, false);
            item.SetItem(itemId, q.SourceCount[i], true);
        }
    }
}

/*
 * Registers itself as GameMain's star view. Each frame, UpdateScore grows the displayed score
 * toward the level score and writes its digits, and ShowScoreAndStars maps that score onto a bar
 * whose fill moves piecewise between fixed points at each star threshold. A particle follows a
 * Bezier curve along with the fill and plays only while the score is growing. The ShowStars
 * override only switches on the first child of star images.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleStarsAndSocre : PuzzleStars
{
	public Image scroeBar;
	public Text[] scoreTexts;

    [SerializeField]
    private BezierCurve ParticleCurve;
    [SerializeField]
    private GameObject GrowingParticlePrefeb;

    private GameObject mParticle;

    /// <summary>
    /// Bar fill at score 0; Star1 to Star3 are the fills at each threshold, and End is the fill at
    /// or past the third.
    /// </summary>
    private const float Start = 0.18f;
    private const float Star1 = 0.48f;
    private const float Star2 = 0.69f;
    private const float Star3 = 0.85f;
    private const float End = 0.9f;
	
	private int LevelStar1 = 0;
	private int LevelStar2 = 0;
	private int LevelStar3 = 0;

	protected GrowingNumber mGrowingScore;


	// Use this for initialization
	void Awake() {
		// Runs in Awake, so GameMain.Instance must be reachable before this object wakes.
		GameMain.Instance.puzzleStars = this;
		mGrowingScore = GetComponent<GrowingNumber>();

        mParticle = Instantiate<GameObject>(GrowingParticlePrefeb);
        mParticle.transform.SetParent(this.transform);
	}

	void Update() {
		UpdateScore ();
		ShowScoreAndStars ();
	}
    public void ShowScoreAndStars()
    {
       
        if (GameMain.Instance.Level == null)
            return;
		LevelStar1 = GameMain.Instance.Level.LData.MLevelData.star1;
		LevelStar2 = GameMain.Instance.Level.LData.MLevelData.star2;
		LevelStar3 = GameMain.Instance.Level.LData.MLevelData.star3;

        ShowStars(GameMain.Instance.Level.GetStarsNum(), true);

        float lScore = mGrowingScore.GetCurrent();

		float lPos = 0;
		// With thresholds 1000, 2000 and 3000 and a score of 1500, the second branch gives 0.5 and
		// a fill of 0.48 + 0.5 × 0.21 = 0.585.
		if(lScore < LevelStar1){
			lPos = lScore / LevelStar1;
			lPos = Start + lPos * (Star1 - Start);
		}else if(lScore < LevelStar2){
			lPos = (lScore - LevelStar1)/(LevelStar2 - LevelStar1);
			lPos = Star1 + lPos * (Star2 - Star1);
		}
		else if(lScore < LevelStar3){
			lPos = (lScore - LevelStar2)/(LevelStar3 - LevelStar2);
			lPos = Star2 + lPos * (Star3 - Star2);
		}
		else{
			lPos = End;
		}
        
        scroeBar.fillAmount = lPos;

        // Rescales the fill to 0 to 1 along the curve, so Start maps to 0 and End to 1; a fill of
        // 0.585 gives 0.405 / 0.72 = 0.5625.
        mParticle.transform.position = ParticleCurve.GetPointAt((lPos - Start) / (End - Start));


        bool bIsGrowing = mGrowingScore.IsGrowing();
        var parSystem = mParticle.GetComponentInChildren<ParticleSystem>();
        if (bIsGrowing && !parSystem.isPlaying)
        {
            parSystem.Play(true);
        }
        else if (!bIsGrowing && parSystem.isPlaying)
        {
            parSystem.Stop(true);
        }
    }

    /// <summary>
    /// scoreTexts[i] holds the 10^i digit for i from 5 down to 1, and scoreTexts[0] the units, so
    /// at least six texts are needed. Leading zero digits are hidden; for 4072, indices 5 and 4 are
    /// hidden, and 3, 2, 1 and 0 show 4, 0, 7 and 2.
    /// </summary>
    void UpdateScore()
    {
        if (GameMain.Instance.Level == null)
            return;
        mGrowingScore.AddTo(GameMain.Instance.Level.GameScore);
        int lScore = mGrowingScore.GetCurrent();

        bool lFind = false;
        for (int i = 5; i > 0; i--)
        {
            int lPow = (int)Mathf.Pow(10, i);
            int lResult = lScore / lPow;
            scoreTexts[i].text = lResult.ToString();
            lScore = lScore % lPow;
            if (!lFind && lResult > 0)
                lFind = true;
            scoreTexts[i].enabled = lFind;
        }
        scoreTexts[0].text = lScore.ToString();
    }

    /// <summary>
    /// Does not change nowStarsNum, so from its initial 0 a count of 2 activates the first child of
    /// star images 1 and 0 on each call.
    /// </summary>
    public override void ShowStars(int starNumber, bool needPopAnimation = false, bool needOneByOne = false)
    {
        if (starNumber == nowStarsNum)
        {
            return;
        }
    	for(int i = starNumber - nowStarsNum - 1; i >= 0; i --)
		{
            starsList[i].transform.GetChild(0).gameObject.SetActive(true);
		}
    }
}

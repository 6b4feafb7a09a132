/*
 * Runs the startup loading scene. Awake sets the low-memory flag and starts the music. Start waits
 * two seconds, then shows the progress bar and starts the asset download. While the bar is
 * visible, Update shows the download rate and a status line with animated dots. The UpdateUI
 * coroutine waits for the download to end, then initialises game data, user managers, the network
 * host and each pool in turn, and waits for the Facebook SDK. Only after all that does it reveal
 * the content and the buttons that leave the scene.
 */
using UnityEngine;
using System.Collections;
using CitrusFramework;
using DG.Tweening;
using UnityEngine.UI;

public class GameInitLoading : UnityScene {

    #region member variables.
    [SerializeField]
    private GameObject LoadingAnim;
    [SerializeField]
    private GameObject LoadingInfo;

    [SerializeField]
    private Button JumpToNextScene;

    [SerializeField]
    private Button LogInFacebookButton;

    [SerializeField]
    private Transform FadeLayer;

    [SerializeField]
    private GameObject Content;

    [SerializeField]
    private GameObject LoadingBar;

    [SerializeField]
    private Image Bar;

    [SerializeField]
    private Text LoadingTxt;

    [SerializeField]
    private Text WelcomeText;

    public Transform root;

    /// <summary>
    /// Seconds accumulated for the dot animation; Update wraps it back to 0 once it passes 1.5.
    /// </summary>
    private float mLoadingTxtBarCounter = 0.0f;

    #endregion


    #region member functions.

    protected override void Awake()
    {
        base.Awake();

        // Runs before the first scene switch, so GameUtility.isLowMemory is already set when later
        // code reads it.
        UpdateImageQuality();

        Singleton<GameSoundManager>.Instance.PlayBGM(BGMClip);
    }

    // Use this for initialization
    void Start () {
        // Bar and download are delayed two seconds; until then WelcomeText stays visible.
        UnityTimer.Start(this, 2.0f, () =>
        {
            LoadingBar.SetActive(true);
            LoadingTxt.gameObject.SetActive(true);
            WelcomeText.gameObject.SetActive(false);
            Singleton<BIUtility>.Instance.StartLoading();
            Singleton<GameAssetManager>.Instance.StartDownloading();
        });

        JumpToNextScene.onClick.AddListener(() =>
        {
            // Turning the Button component off stops further clicks from starting a second scene
            // load.
            JumpToNextScene.enabled = false;
            int level = UserStatusManager.Instance.GetClearedLevel();
            // A returning player (any cleared level, or remote save data) goes to the main menu. A
            // new player goes straight into level 1 with the cat pet.
            if (level > 0 || Singleton<NetworkHost>.Instance.HaveRemoteData())
            {
                UILoadLevelManager.LoadMainMenu(true, FadeLayer);
            }
            else
            {
                UserStatusManager.Instance.SetLastVisitedLevel(1);
                GameLevelManager.Instance.PetPrefeb = "Character_cat";

                UILoadLevelManager.LoadLevle(FadeLayer, true);
            }

            Singleton<BIUtility>.Instance.EnterMap();

        });

        LogInFacebookButton.onClick.AddListener(() =>
        {
            // Login is attempted only when the network host exists and the Facebook SDK has
            // finished initialising; otherwise the click does nothing.
            if (Singleton<NetworkHost>.Instance != null && Facebook.Unity.FB.IsInitialized)
            {
                Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None, -1);
            }
        });

        // Both buttons stay hidden until UpdateUI has finished every initialisation step.
        JumpToNextScene.gameObject.SetActive(false);
        LogInFacebookButton.gameObject.SetActive(false);

        StartCoroutine(UpdateUI());
    }

	void OnEnable()
	{
        // Paired with the removal in OnDisable, so a disabled scene no longer reacts to login
        // events.
        CitrusEventManager.instance.AddListener<FacebookLogInEvent>(OnFacebookLogInEvent, false);
    }

    void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<FacebookLogInEvent>(OnFacebookLogInEvent);
    }

    void UpdateImageQuality()
    {
        /*********************/
        /* 確認系統記憶體大小 */
        /*********************/
        bool isLowMemorySystem = false;
        int systemMemorySize = SystemInfo.systemMemorySize;
        GameDebug.Log("ANDROID MEMORY SIZE: " + systemMemorySize);
        // SystemInfo.systemMemorySize is in megabytes, so any device reporting under 300 MB counts
        // as low-memory.
        isLowMemorySystem = systemMemorySize < 300;

        // 記憶體小於300MB為低記憶體
        GameUtility.isLowMemory = isLowMemorySystem;
    }

    // Update is called once per frame
    void Update()
    {
        if (LoadingBar.activeSelf)
        {
            // After "Done!" has been written once, the bar and text are no longer updated.
            if (LoadingTxt.text != "Done!")
            {
                Bar.fillAmount = Singleton<GameAssetManager>.Instance.GetBundleLoadingRate();
                string loadingString = string.Empty;
                // A state not listed here leaves loadingString empty, so only the dots are shown.
                switch (Singleton<GameAssetManager>.Instance.GetBundleLoadingState())
                {
                    case GameAssetManager.BundleLoadingState.None:
                        loadingString = "Checking Update";
                        break;

                    case GameAssetManager.BundleLoadingState.VersionMapLoaded:
                        loadingString = "Updating";
                        break;

                    case GameAssetManager.BundleLoadingState.BundleTableLoaded:
                        loadingString = "Loading";
                        break;

                    case GameAssetManager.BundleLoadingState.Done:
                        loadingString = "Done!";
                        break;
                }
                if (!loadingString.Equals("Done!"))
                {

                    // Dot cycle by counter value: up to 0.5 gives one dot, above 0.5 two, above
                    // 1.0 three. Above 1.5 it resets to 0 and the text is left unchanged for that
                    // frame. For example, a counter of 0.7 with the state "Loading" shows "Loading
                    // . .".
                    if (mLoadingTxtBarCounter > 1.5f)
                    {
                        mLoadingTxtBarCounter = 0f;
                    }
                    else if (mLoadingTxtBarCounter > 1.0f)
                    {
                        LoadingTxt.text = loadingString + " . . .";
                    }
                    else if (mLoadingTxtBarCounter > 0.5f)
                    {
                        LoadingTxt.text = loadingString + " . .";
                    }
                    else
                    {
                        LoadingTxt.text = loadingString + " .";
                    }
                }
                else
                {
                    LoadingTxt.text = loadingString;
                }
                mLoadingTxtBarCounter += Time.deltaTime;
            }
        }
    }

    IEnumerator UpdateUI()
    {
        // Polled once per frame. The steps below need the downloaded assets, so nothing else runs
        // until the download is reported ended.
        while (!Singleton<GameAssetManager>.Instance.IsDownloadEnd())
        {
            yield return null;
        }

        // User item and status refreshes follow this call, so data must be loaded first.
        GDEDataManagerEx.InitData("assets/abbundlesource/gde_data");

        UserItemManager.Instance.ForceRefresh();

        UserStatusManager.Instance.RefreshStatus();
        UserStatusManager.Instance.CheckLogin();
        
        yield return new WaitForSeconds(0.2f);
        
        Singleton<NetworkHost>.Instance.Init();

        yield return new WaitForSeconds(0.2f);

        // Each pool adds a 0.2 s pause. With three pools, the fixed waits in this coroutine total
        // 0.4 + 0.6 = 1.0 s.
        foreach (var go in Pools)
        {
            PoolManager.Init(go);
            yield return new WaitForSeconds(0.2f);
        }
        // Waiting here guarantees FB.IsLoggedIn below is read from an initialised SDK.
        while (!Facebook.Unity.FB.IsInitialized)
        {
            yield return null;
        }
        LoadingTxt.gameObject.SetActive(false);
        // Forces the bar full before it is hidden, regardless of the last reported rate.
        Bar.fillAmount = 1f;

        Singleton<BIUtility>.Instance.EndLoading();

        LoadingBar.SetActive(false);
        Content.SetActive(true);
        JumpToNextScene.gameObject.SetActive(true);
        // The login button appears only for players not already logged in to Facebook.
        LogInFacebookButton.gameObject.SetActive(!Facebook.Unity.FB.IsLoggedIn);
    }

    void OnFacebookLogInEvent(FacebookLogInEvent e)
    {
        LogInFacebookButton.gameObject.SetActive(false);
    }

   #endregion
}

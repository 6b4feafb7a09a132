using UnityEngine;

/// <summary>
/// Comic page played by its Animator ("Play" state) when the scene opens on the comic's level at
/// its location; once its last state ends it is marked seen and never plays again.
/// </summary>
public class UIComic : MonoBehaviour
{
    // Where in the game the page sits (the Comic table's Location)
    [SerializeField] string location = "Start";

    private GameDataComic mComic;

    void Start()
    {
        int level = UserStatusManager.Instance.GetLastVisitedLevel();
        mComic = GameComicManager.Instance.GetComicByLevelAndLocation(level, location);
        if (mComic == null || UserStatusManager.Instance.GetComics()[mComic.Id] == 1)
        {
            gameObject.SetActive(false);
            return;
        }
        GetComponent<Animator>().Play("Play");
    }

    public bool IsPlaying()
    {
        return mComic != null && gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Called by GameAnimationSceneEndBehaviour on the comic's state exit.
    /// </summary>
    public void ComicCompleteEvent()
    {
        if (mComic != null)
            UserStatusManager.Instance.SetComic(mComic.Id, 1);
        gameObject.SetActive(false);
    }
}

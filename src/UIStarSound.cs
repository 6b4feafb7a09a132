/*
 * Plays one clip as each star's finish callback fires, but only for stars that were earned.
 * starCount defaults to 3, so SetStarCount(1) leaves stars 2 and 3 silent.
 */
using UnityEngine;
using CitrusFramework;

public class UIStarSound : MonoBehaviour {

    public AudioClip    star1Clip;
    public AudioClip    star2Clip;
    public AudioClip    star3Clip;
    int starCount = 3;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetStarCount(int count) {
        starCount = count;
    }

    public void Star1Finished() {
        if (starCount >= 1)
            Singleton<GameSoundManager>.Instance.Play(star1Clip);
    }

    public void Star2Finished() {
        if (starCount >= 2)
            Singleton<GameSoundManager>.Instance.Play(star2Clip);

    }

    public void Star3Finished() {
        if (starCount >= 3)
            Singleton<GameSoundManager>.Instance.Play(star3Clip);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Final score text that counts up from 0 to the score over a set duration once started.
/// </summary>
public class PoppingScore : MonoBehaviour
{
    [SerializeField] Text scoreText;

    private int mFinalScore;
    private float mDuration;
    private float mTime;
    private bool mPopping = false;

    public void SetFinalScoreAndDuration(int score, float duration)
    {
        mFinalScore = score;
        mDuration = duration;
    }

    public void ResetText()
    {
        mPopping = false;
        scoreText.text = "0";
    }

    public void StartPopping()
    {
        mTime = 0f;
        mPopping = true;
    }

    void Update()
    {
        if (!mPopping)
            return;
        mTime += Time.deltaTime;
        // A duration of 0 or less shows the score at once.
        float rate = mDuration > 0f ? Mathf.Clamp01(mTime / mDuration) : 1f;
        scoreText.text = ((int)(mFinalScore * rate)).ToString();
        if (rate >= 1f)
            mPopping = false;
    }
}

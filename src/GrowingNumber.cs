using UnityEngine;

/// <summary>
/// A number that eases toward its target every frame instead of jumping to it.
/// </summary>
public class GrowingNumber : MonoBehaviour
{
    // Share of the remaining distance covered per second; at least one unit a frame.
    [SerializeField] float growRate = 5f;

    private int mTarget;
    private int mCurrent;

    public void AddTo(int target)
    {
        mTarget = target;
    }

    public int GetCurrent()
    {
        return mCurrent;
    }

    public bool IsGrowing()
    {
        return mCurrent != mTarget;
    }

    void Update()
    {
        if (mCurrent == mTarget)
            return;
        int diff = mTarget - mCurrent;
        int step = (int)(diff * Mathf.Clamp01(growRate * Time.deltaTime));
        if (step == 0)
            step = diff > 0 ? 1 : -1;
        mCurrent += step;
    }
}

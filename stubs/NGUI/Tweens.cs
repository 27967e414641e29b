// Stand-in for NGUI's tweens: each moves its value from "from" to "to" over the frames, forward
// or in reverse, and disables itself at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public Method method = Method.Linear;
    public float duration = 1f;
    public float delay;

    private float mFactor;
    private float mDirection = 1f;
    private float mDelayLeft;

    /// <summary>
    /// 0 at "from", 1 at "to".
    /// </summary>
    public float tweenFactor
    {
        get { return mFactor; }
    }

    public void ResetToBeginning()
    {
        mFactor = mDirection > 0 ? 0f : 1f;
        mDelayLeft = delay;
        Sample();
    }

    public void PlayForward()
    {
        Play(1f);
    }

    public void PlayReverse()
    {
        Play(-1f);
    }

    private void Play(float direction)
    {
        mDirection = direction;
        enabled = true;
    }

    void Update()
    {
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= Time.deltaTime;
            return;
        }
        mFactor = Mathf.Clamp01(mFactor + mDirection * Time.deltaTime / duration);
        Sample();
        if (mFactor == (mDirection > 0 ? 1f : 0f))
        {
            enabled = false;
        }
    }

    private void Sample()
    {
        float f = mFactor;
        switch (method)
        {
            case Method.EaseIn:
                f = 1f - Mathf.Cos(f * Mathf.PI / 2f);
                break;
            case Method.EaseOut:
                f = Mathf.Sin(f * Mathf.PI / 2f);
                break;
            case Method.EaseInOut:
                f = (1f - Mathf.Cos(f * Mathf.PI)) / 2f;
                break;
        }
        OnUpdate(f);
    }

    protected abstract void OnUpdate(float value);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float value)
    {
        transform.localPosition = Vector3.Lerp(from, to, value);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float value)
    {
        transform.localScale = Vector3.Lerp(from, to, value);
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float value)
    {
        transform.localEulerAngles = Vector3.Lerp(from, to, value);
    }
}

/// <summary>
/// The alpha it moves is the widget's; widgets are not drawn here, so the value is kept on the tween.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    public float value = 1f;

    protected override void OnUpdate(float factor)
    {
        value = from + (to - from) * factor;
    }
}

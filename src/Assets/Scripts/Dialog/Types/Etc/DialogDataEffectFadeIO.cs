/*
 * Holds the settings for the fade-in/out dialog, plus a one-shot IsInitalized flag that the
 * controller clears when it starts the fade. The constructor takes fadeOutTIme before fadeInTime;
 * FadeOutTime drives the controller's second lerp and FadeInTime drives its first.
 */
using UnityEngine;
using System;
public class DialogDataEffectFadeIO : DialogData
{
    /// <summary>
    /// This flag is publicly writable so the controller can mark the data as used.
    /// </summary>
    public bool IsInitalized;
    public bool IsInverse { get; private set; }
    public Color StartColor { get; private set; }
    public Color TargetColor { get; private set; }
    public float FadeInTime { get; private set; }
    public float FadePauseTime { get; private set; }
    public float FadeOutTime { get; private set; }
    public Action FadeOutFinishCallBack { get; private set; }
    public Action FadeInFinishCallBack { get; private set; }

    public DialogDataEffectFadeIO(Color startColor, Color targetColor, float fadeOutTIme, float fadePauseTime, float fadeInTime, bool isInverse = false, Action fadeoutFinish = null, Action fadeinFinish = null) : base(DialogType.EffectFadeIO)
    {
        IsInitalized = true;

        IsInverse = isInverse;
        StartColor = startColor;
        TargetColor = targetColor;
        FadeInTime = fadeInTime;
        FadePauseTime = fadePauseTime;
        FadeOutTime = fadeOutTIme;

        FadeOutFinishCallBack = fadeoutFinish;
        FadeInFinishCallBack = fadeinFinish;
    }
}

/*
 * Holds three optional animation-stage callbacks and a flag that lets the animation start only
 * once. The controller clears the flag when it first fires the animation trigger.
 */
using System;

class DialogDataRebirthAnimation : DialogData
{
    public bool bInitalized;
    public DialogDataRebirthAnimation(Action callBackFadeinStart, Action callbackFadeInMost, Action callbackAfterAnimation) : base(DialogType.RebirthAnimation)
    {
        bInitalized = true;
        CallBackFadeinStart = callBackFadeinStart;
        CallbackFadeInMost = callbackFadeInMost;
        CallbackAfterAnimation = callbackAfterAnimation;
    }

    public Action CallBackFadeinStart { get; private set; }
    public Action CallbackFadeInMost { get; private set; }
    public Action CallbackAfterAnimation { get; private set; }
}

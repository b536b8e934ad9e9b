/*
 * Carries the alert text, an optional callback that runs after the fade finishes, and the opaque
 * hold time, which defaults to 1.5 seconds.
 */
using System;

public class DialogDataFadeAlert : DialogData
{
    public string Message { get; private set; }
    public Action Callback { get; private set; }
    public float WaitTime { get; private set; }

    public DialogDataFadeAlert(string message, Action callback = null, float waitTime = 1.5f) : base(DialogType.FadeAlert)
    {
        Message = message;
        Callback = callback;
        WaitTime = waitTime;
    }
}

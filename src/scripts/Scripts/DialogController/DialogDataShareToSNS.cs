/*
 * Holds the screenshot texture that the share dialog displays and posts.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class DialogDataShareToSNS : DialogData 
{
    public Texture2D CapturedScreentexture
    {
        get;
        private set;
    }

    public DialogDataShareToSNS(Texture2D screenCapture) : base(DialogType.ShareToSNS)
    {
        CapturedScreentexture = screenCapture;
    }
}

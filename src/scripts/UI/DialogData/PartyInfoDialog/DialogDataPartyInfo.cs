/*
 * Holds a player's profile JSON reply and whether it should be shown in the hall-of-fame format.
 */
using Boomlagoon.JSON;
using System;

public class DialogDataPartyInfo : DialogData
{
    public JSONObject Json { get; private set; }
    public bool IsHOFBuffer { get; private set; }
    public Action UpdateUI { get; private set; }

    public DialogDataPartyInfo(JSONObject json, bool isHOFBuffer) : base(DialogType.PartyInfo)
    {
        Json = json;
        IsHOFBuffer = isHOFBuffer;
    }
}

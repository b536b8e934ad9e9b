/*
 * Gives the guild mark change dialog a callback that takes two ints and two strings.
 */
using System;

public class DialogDataGuildMarkChange : DialogData
{
    public Action<int, int, string, string> Callback { get; private set; }

    public DialogDataGuildMarkChange(Action<int, int, string, string> callback)
        : base(DialogType.GuildMarkChange)
    {
        Callback = callback;
    }
}

/*
 * Rebirth dialog data carrying the callback run after rebirth results are applied.
 */
using System;

public class DialogDataRebirth : DialogData
{
    public DialogDataRebirth(Action updateUI) : base(DialogType.Rebirth)
    {
        UpdateUI = updateUI;
    }

    public Action UpdateUI { get; private set; }
}

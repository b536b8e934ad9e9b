/*
 * Data for the daily attendance dialog, carrying an optional callback that is null when omitted.
 */
using System;

public class DialogDataDailyAttendance : DialogData
{
    public DialogDataDailyAttendance(Action callback = null) : base(DialogType.DailyAttendance)
    {
        Callback = callback;
    }

    public Action Callback { get; private set; }
}

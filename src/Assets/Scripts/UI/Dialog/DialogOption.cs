/*
 * Dialog data for the options dialog; it carries only the DialogType.Option tag.
 */
using Boomlagoon.JSON;

public class DialogDataOption : DialogData
{
	public DialogDataOption() : base(DialogType.Option)
	{
	}
}

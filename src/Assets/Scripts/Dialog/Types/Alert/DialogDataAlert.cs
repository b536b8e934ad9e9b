using System;

// A message with one button. The texts are shown as given (callers pass them localised); OkCallback runs once the
// message has been closed, by its button or by the back button.
public class DialogDataAlert : DialogData
{
	public string Title { get; private set; }
	public string Message { get; private set; }
	public Action OkCallback { get; private set; }

	public DialogDataAlert(string title, string message, Action okCallback = null) : base(DialogType.Alert)
	{
		Title = title;
		Message = message;
		OkCallback = okCallback;
	}
}

using System;

// A question with OK and Cancel. The texts are shown as given (callers pass them localised); an empty OkText or
// CancelText keeps the button's usual label. OkCallback runs on OK; CancelCallback on Cancel, and also when the dialog
// is closed without an answer (the back button, a PopAllDialogs).
public class DialogDataConfirm : DialogData
{
	public string Title { get; private set; }
	public string Message { get; private set; }
	public Action OkCallback { get; private set; }
	public string OkText { get; private set; }
	public string CancelText { get; private set; }
	public Action CancelCallback { get; private set; }

	public DialogDataConfirm(string title, string message, Action okCallback, string okText = null, string cancelText = null, Action cancelCallback = null) : base(DialogType.Confirm)
	{
		Title = title;
		Message = message;
		OkCallback = okCallback;
		OkText = okText;
		CancelText = cancelText;
		CancelCallback = cancelCallback;
	}
}

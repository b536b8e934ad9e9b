using UnityEngine.UI;

// Shows a DialogDataConfirm: title (hidden when empty), message, and OK and Cancel buttons. Either button closes the
// dialog and then runs its callback; closing it without an answer counts as Cancel.
public class DialogControllerConfirm : DialogController
{
	private const string OkTextKey = ConstantValue.confirmText;
	private const string CancelTextKey = ConstantValue.Cancel;

	public Text TitleText;
	public Text MessageText;
	public Button OkButton;
	public Text OkButtonText;
	public Button CancelButton;
	public Text CancelButtonText;

	// The question waiting for its answer; null once answered.
	private DialogDataConfirm _data;

	protected override void Awake()
	{
		base.Awake();
		OkButton.onClick.AddListener(OnClickOkButton);
		CancelButton.onClick.AddListener(OnClickCancelButton);
	}

	public override void Build(DialogData data)
	{
		if (!(data is DialogDataConfirm))
		{
			return;
		}
		_data = data as DialogDataConfirm;

		TitleText.text = _data.Title;
		TitleText.gameObject.SetActive(!string.IsNullOrEmpty(_data.Title));
		MessageText.text = _data.Message;
		OkButtonText.text = string.IsNullOrEmpty(_data.OkText) ? OkTextKey.ToLocalized("OK") : _data.OkText;
		CancelButtonText.text = string.IsNullOrEmpty(_data.CancelText) ? CancelTextKey.ToLocalized("Cancel") : _data.CancelText;
	}

	public void OnClickOkButton()
	{
		UISoundController.Play(UISoundType.Button);

		DialogDataConfirm data = _data;
		_data = null;
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Confirm);
		if (data != null && data.OkCallback != null)
		{
			data.OkCallback();
		}
	}

	public void OnClickCancelButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Confirm);
	}

	public override void OnClose()
	{
		base.OnClose();

		DialogDataConfirm data = _data;
		_data = null;
		if (data != null && data.CancelCallback != null)
		{
			data.CancelCallback();
		}
	}
}

using UnityEngine.UI;

// Shows a DialogDataAlert: its title (hidden when empty) and message, and an OK button that closes it; closing it, by
// the button or otherwise, runs the data's callback.
public class DialogControllerAlert : DialogController
{
	private const string OkTextKey = ConstantValue.confirmText;

	public Text TitleText;
	public Text MessageText;
	public Button OkButton;
	public Text OkButtonText;

	private DialogDataAlert _data;

	protected override void Awake()
	{
		base.Awake();
		OkButton.onClick.AddListener(OnClickOkButton);
	}

	public override void Build(DialogData data)
	{
		if (!(data is DialogDataAlert))
		{
			return;
		}
		_data = data as DialogDataAlert;

		TitleText.text = _data.Title;
		TitleText.gameObject.SetActive(!string.IsNullOrEmpty(_data.Title));
		MessageText.text = _data.Message;
		OkButtonText.text = OkTextKey.ToLocalized("OK");
	}

	public void OnClickOkButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.Alert);
	}

	public override void OnClose()
	{
		base.OnClose();

		DialogDataAlert data = _data;
		_data = null;
		if (data != null && data.OkCallback != null)
		{
			data.OkCallback();
		}
	}
}

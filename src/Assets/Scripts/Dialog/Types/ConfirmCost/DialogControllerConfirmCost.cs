using System;
using System.Globalization;
using UnityEngine.UI;

// Shows a DialogDataConfirmCost: title (hidden when empty), description, the cost with its currency's icon, and OK and
// Cancel buttons. Either button closes the dialog and then runs its callback; closing it without an answer counts as
// Cancel.
public class DialogControllerConfirmCost : DialogController
{
	private const string OkTextKey = ConstantValue.confirmText;
	private const string CancelTextKey = ConstantValue.Cancel;

	public Text TitleText;
	public Text DescriptionText;
	public Image CostIcon;
	public Text CostText;
	public Button OkButton;
	public Text OkButtonText;
	public Button CancelButton;
	public Text CancelButtonText;

	// The question waiting for its answer; null once answered.
	private DialogDataConfirmCost _data;

	protected override void Awake()
	{
		base.Awake();
		OkButton.onClick.AddListener(OnClickOkButton);
		CancelButton.onClick.AddListener(OnClickCancelButton);
	}

	public override void Build(DialogData data)
	{
		if (!(data is DialogDataConfirmCost))
		{
			return;
		}
		_data = data as DialogDataConfirmCost;

		TitleText.text = _data.Title;
		TitleText.gameObject.SetActive(!string.IsNullOrEmpty(_data.Title));
		DescriptionText.text = _data.Description;
		CostIcon.sprite = _data.CostType.ToIcon();
		CostText.text = ToCostText(_data.Cost);
		OkButtonText.text = OkTextKey.ToLocalized("OK");
		CancelButtonText.text = CancelTextKey.ToLocalized("Cancel");
	}

	// A number as the game shows big numbers; a text (a cash price) as it is.
	private static string ToCostText(object cost)
	{
		if (cost == null)
		{
			return string.Empty;
		}
		if (cost is string)
		{
			return (string)cost;
		}
		return Convert.ToDouble(cost, CultureInfo.InvariantCulture).BigNumberToString();
	}

	public void OnClickOkButton()
	{
		UISoundController.Play(UISoundType.Button);

		DialogDataConfirmCost data = _data;
		_data = null;
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConfirmCost);
		if (data != null && data.PositiveCallback != null)
		{
			data.PositiveCallback();
		}
	}

	public void OnClickCancelButton()
	{
		UISoundController.Play(UISoundType.Button);
		Singleton.Normal<DialogManager>.Instance.PopTargetedDialog(DialogType.ConfirmCost);
	}

	public override void OnClose()
	{
		base.OnClose();

		DialogDataConfirmCost data = _data;
		_data = null;
		if (data != null && data.NegativeCallback != null)
		{
			data.NegativeCallback();
		}
	}
}

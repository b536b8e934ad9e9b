using System;

// A question to pay a price: OK pays (PositiveCallback), Cancel doesn't (NegativeCallback, also run when the dialog is
// closed without an answer). The cost is a number (shown as the game shows big numbers) or a text shown as it is, as a
// cash price ("₩1,100") comes.
public class DialogDataConfirmCost : DialogData
{
	public string Title { get; private set; }
	public string Description { get; private set; }
	public COST_TYPE CostType { get; private set; }
	public object Cost { get; private set; }
	public Action PositiveCallback { get; private set; }
	public Action NegativeCallback { get; private set; }

	public DialogDataConfirmCost(string title, string description, COST_TYPE costType, object cost, Action positiveCallback, Action negativeCallback = null) : base(DialogType.ConfirmCost)
	{
		Title = title;
		Description = description;
		CostType = costType;
		Cost = cost;
		PositiveCallback = positiveCallback;
		NegativeCallback = negativeCallback;
	}
}

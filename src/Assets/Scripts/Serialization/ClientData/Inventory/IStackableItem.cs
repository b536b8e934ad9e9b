// An item the inventory holds as a count, shown in stacks of at most AmountLimit (StackableItemHelper.GetStackCounts).
public interface IStackableItem
{
	int Count { get; }

	int AmountLimit { get; }
}

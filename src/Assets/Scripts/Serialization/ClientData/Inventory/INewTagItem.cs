// An item the inventory marks as new until the player has looked at it (NewTagItemHelper.SetNewTag / SetOldTag).
public interface INewTagItem
{
	bool IsNew { get; set; }
}

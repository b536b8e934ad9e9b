/// <summary>
/// Extension methods that set or clear an item's new mark.
/// </summary>
public static class NewTagItemHelper
{
    public static void SetNewTag(this INewTagItem item)
    {
        item.IsNew = true;
    }

    public static void SetOldTag(this INewTagItem item)
    {
        if (item.IsNew == true)
        {
            item.IsNew = false;
        }
    }
}

/*
 * Splits a stackable item's Count into stacks of at most AmountLimit, with any leftover placed
 * last.
 */
using System.Collections;
using System.Collections.Generic;

public static class StackableItemHelper
{
    /// <summary>
    /// AmountLimit must be nonzero. For example, Count 25 with limit 10 yields 10, 10, 5; Count 20
    /// yields 10, 10; Count 0 yields nothing.
    /// </summary>
    public static IEnumerable<int> GetStackCounts(this IStackableItem item)
    {
        int quotient = item.Count / item.AmountLimit;
        int remainder = item.Count % item.AmountLimit;

        for (int i = 0; i < quotient; ++i)
        {
            yield return item.AmountLimit;
        }

        if (remainder > 0)
        {
            yield return remainder;
        }
    }
}

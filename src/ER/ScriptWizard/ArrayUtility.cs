/*
 * Copies an array into a new list; a null array gives an empty list.
 */
using System.Collections.Generic;

namespace ER.ScriptWizard
{
	public static class ArrayUtility
	{
		public static List<T> ToList<T>(T[] array)
		{
			return array == null ? new List<T>() : new List<T>(array);
		}
	}
}

using System.Collections.Generic;

namespace ER.ScriptWizard
{
	public static class ListUtility
	{
		/// <summary>Judges candidates for FindBestHaving: the value to compare of each, and whether a new value beats the best so far.</summary>
		public interface IFindBest<T, V>
		{
			bool Compare(V newCandidateValue, V originalCandidateValue);
			V GetCompareValue(T currentCandidate);
		}

		/// <summary>The values of all the dictionaries (null ones skipped), in order, in one list.</summary>
		public static List<V> MergeList<K, V>(params Dictionary<K, V>[] dictionaries)
		{
			List<V> merged = new List<V>();
			for (int i = 0; i < dictionaries.Length; ++i)
			{
				if (dictionaries[i] != null)
					merged.AddRange(dictionaries[i].Values);
			}
			return merged;
		}

		/// <summary>The items of the list that are also TSubtype, in order.</summary>
		public static List<TSubtype> PickSpecificSubtype<TBase, TSubtype>(List<TBase> list)
		{
			List<TSubtype> picked = new List<TSubtype>();
			for (int i = 0; i < list.Count; ++i)
			{
				// The cast goes through object because a generic TBase cannot be cast to TSubtype
				// directly.
				if (list[i] is TSubtype)
					picked.Add((TSubtype)(object)list[i]);
			}
			return picked;
		}

		/// <summary>The item whose value beats all the others' by the finder's Compare (the first one on a tie); default when the list is empty.</summary>
		public static T FindBestHaving<T, V>(this List<T> list, IFindBest<T, V> finder)
		{
			T best = default(T);
			V bestValue = default(V);
			bool found = false;
			for (int i = 0; i < list.Count; ++i)
			{
				V value = finder.GetCompareValue(list[i]);
				// The first item is always taken. After that, an item wins only when Compare
				// returns true, so "first on a tie" holds only if Compare is false for equal
				// values.
				if (!found || finder.Compare(value, bestValue))
				{
					best = list[i];
					bestValue = value;
					found = true;
				}
			}
			return best;
		}

		/// <summary>Adds the item unless it is null (or a destroyed engine object).</summary>
		public static void AddSafe<T>(this List<T> list, T item)
		{
			if (!IsNull(item))
				list.Add(item);
		}

		/// <summary>Adds the items that are not null; a null collection adds nothing.</summary>
		public static void AddRangeSafe<T>(this List<T> list, IEnumerable<T> items)
		{
			if (items == null)
				return;
			foreach (T item in items)
				list.AddSafe(item);
		}

		/// <summary>Adds the items that are not null, leaving out the excepted one; a null collection adds nothing.</summary>
		public static void AddRangeExcept<T>(this List<T> list, IEnumerable<T> items, T except)
		{
			if (items == null)
				return;
			// The default comparer uses IEquatable where it exists and does not box value types.
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			foreach (T item in items)
			{
				if (!comparer.Equals(item, except))
					list.AddSafe(item);
			}
		}

		/// <summary>Puts the list in a random order (in place) and returns it.</summary>
		public static List<T> Shuffle<T>(this List<T> list)
		{
			// Fisher–Yates: position i swaps with a random j in [0, i]. The int Range leaves out
			// its maximum, hence i + 1.
			for (int i = list.Count - 1; i > 0; --i)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
			return list;
		}

		private static bool IsNull<T>(T item)
		{
			object boxed = item;
			if (boxed == null)
				return true;
			UnityEngine.Object engineObject = boxed as UnityEngine.Object;
			// The engine's == on Object reports a destroyed object as null while the reference is
			// still set. Boxing to object lets generic T reach that check.
			return !ReferenceEquals(engineObject, null) && engineObject == null;
		}
	}
}

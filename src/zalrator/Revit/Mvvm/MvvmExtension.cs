/*
 * Sorts an ObservableCollection in place. It computes the order on a copy and then moves each item
 * to its new index, so bound views receive Move notifications rather than a reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace zalrator.Revit.Mvvm
{
    /// <summary>
    /// MvvmExtension
    /// </summary>
    public static class MvvmExtension
    {
        /// <summary>
        /// Extension Sort 
        /// </summary>
        public static void Sort<T>(this ObservableCollection<T> collection, System.Comparison<T> comparison)
        {
            var sortableList = new List<T>(collection);
            // List.Sort is not stable, so items that compare equal may change their relative
            // order.
            sortableList.Sort(comparison);
            collection.Move(sortableList);
        }

        /// <summary>
        /// Extension OrderBy 
        /// </summary>
        public static void OrderBy<TSource, TKey>(this ObservableCollection<TSource> collection, System.Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            // Enumerable.OrderBy is stable, so items with equal keys keep their current order.
            sortableList = sortableList.OrderBy(keySelector).ToList();
            collection.Move(sortableList);
        }

        /// <summary>
        /// Extension OrderByDescending 
        /// </summary>
        public static void OrderByDescending<TSource, TKey>(this ObservableCollection<TSource> collection, System.Func<TSource, TKey> keySelector)
        {
            var sortableList = new List<TSource>(collection);
            sortableList = sortableList.OrderByDescending(keySelector).ToList();
            collection.Move(sortableList);
        }

        /// <summary>
        /// Move <paramref name="sortableList"/> in <paramref name="collection"/>
        /// </summary>
        private static void Move<T>(this ObservableCollection<T> collection, List<T> sortableList)
        {
            // Each pass puts the right item at index i, looking for it only among the items not yet
            // placed, so an equal item already in place stays. Example: [C, A, B] sorted to
            // [A, B, C]: A moves from 1 to 0 giving [A, C, B], B moves from 2 to 1 giving
            // [A, B, C], and C's move from 2 to 2 changes nothing.
            for (int i = 0; i < sortableList.Count; i++)
            {
                collection.Move(collection.Skip(i).ToList().IndexOf(sortableList[i]) + i, i);
            }
        }

    }
}

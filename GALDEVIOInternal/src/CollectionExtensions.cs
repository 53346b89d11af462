/*
 * Extension helpers that check a collection for null or empty, copy dictionaries and lists into
 * serializable, typed or observable collections, and insert or replace a dictionary entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Collections.ObjectModel;
using GALDEVIOCommon;

namespace GALDEVIOInternal
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this ICollection<T> item)
        {
            // Null counts as empty, so callers need no separate null check.
            if (item == null || item.Count == 0)
                return true;
            
            return false;
        }

        public static SerializableDictionary<TKey, TValue> ToSerializableDictionary<TKey, TValue>(this Dictionary<TKey,TValue> source)
        {
            SerializableDictionary<TKey, TValue> items = new SerializableDictionary<TKey, TValue>();
            // Entries are copied one by one. A null source throws before anything is copied.
            foreach (TKey key in source.Keys)
            {
                items.Add(key, source[key]);
            }
            return items;
        }

        public static List<T> ToList<T>(this IList listObjects)
        {
            List<T> returnQuery = new List<T>(listObjects.Count);
            foreach (Object item in listObjects)
            {
                // Each element is cast to T, so an element of another type throws
                // InvalidCastException. A null element throws when T is a value type.
                returnQuery.Add((T)item);
            }
            return returnQuery;
        }


        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> collection)
        {
            var data = new List<T>(collection.Count());
            using (var itr = collection.GetEnumerator())
            {
                while (itr.MoveNext())
                {
                    data.Add(itr.Current);
                }
            }
            return new ObservableCollection<T>(data);
        }

        /// <summary>
        /// For a List argument the compiler picks this overload over the IEnumerable one, and the
        /// list goes straight to the ObservableCollection constructor.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this List<T> collection)
        {
            return new ObservableCollection<T>(collection);
        }


        public static void Upsert<TKey, TValue>(this Dictionary<TKey,TValue> dictionary, TKey key, TValue val)
        {
            // Inserts or replaces, so a duplicate key overwrites the old value instead of throwing
            // as Add would.
            if(dictionary.ContainsKey(key))
            {
                dictionary[key] = val;
            }
            else
            {
                dictionary.Add(key, val);
            }
        }
    }
}

/*
 * Makes a collection of entities match a new set by key. Current items whose key is missing from
 * the new set are removed. Each new key not yet present is then added as the entity that the
 * context finds for that key, not the incoming object. Items present in both sets stay untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace DrasaLio
{
    public static class DbContextExtensions
    {
        public static void MergeCollections<T, TKey>(this DbContext context, ICollection<T> currentItems, ICollection<T> newItems, Func<T, TKey> keyFunc) where T : class
        {
            List<T> removes = null;
            foreach(T item in currentItems)
            {
                TKey currentKey = keyFunc(item);
                // Linear search for each item, so the cost grows with the current count times the
                // new count.
                T exists = newItems.FirstOrDefault(x => currentKey.Equals(keyFunc(x)));
                if (exists == null)
                {
                    // Removals are gathered first, because removing from currentItems while the
                    // foreach enumerates it would break the enumeration.
                    if (removes == null) removes = new List<T>();
                    removes.Add(item);
                }
            }
            if(removes != null)
            {
                foreach(var remove in removes)
                {
                    currentItems.Remove(remove);
                }
            }
            foreach(T item in newItems)
            {
                TKey newKey = keyFunc(item);
                var existing = currentItems.FirstOrDefault(x => newKey.Equals(keyFunc(x)));
                if(existing == null)
                {
                    // The key is passed as Find's only key value, so this works with single-column
                    // keys.
                    currentItems.Add(context.Find<T>(keyFunc(item)));
                }
            }
        }
    }
}

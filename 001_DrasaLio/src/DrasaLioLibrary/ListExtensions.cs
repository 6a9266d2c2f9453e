/*
 * Adds an item to a list only when Contains, using default equality, doesn't already find it.
 */
using System.Collections.Generic;

namespace DrasaLio.Library
{
    public static class ListExtensions
    {
        public static void AddIfNew<T> (this List<T> list, T itemtoadd) 
        {
            if (!list.Contains(itemtoadd))
            {
                list.Add(itemtoadd);
            }
        }
    }
}

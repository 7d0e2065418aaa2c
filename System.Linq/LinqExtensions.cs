using System.Collections.Generic;

namespace System.Linq
{
    public static class LinqExtensions
    {
        /// <summary>
        /// If a collection is too big,
        /// you could use this function to 
        /// split it into a list of page of the same size.
        /// Each one has a pageSize element.
        /// </summary>
        /// <typeparam name="T">Type of elements in the list</typeparam>
        /// <param name="collection">What to page.</param>
        /// <param name="pageSize">Size of each sub list. The last sub list may hold fewer elements.</param>
        public static IEnumerable<IEnumerable<T>> SplitTo<T>(this IEnumerable<T> collection, int pageSize = 100)
        {
            for (int i = 0; ; i++)
            {
                // Each page re-runs the source from the start and is lazy, so a one-shot or
                // changing sequence yields wrong pages; page 3 of size 100 skips 300 items.
                var risp = collection.Skip(pageSize * i).Take(pageSize);
                // Any() enumerates the page once more; Take never returns null. A pageSize of zero
                // or less makes every page empty, so nothing is returned.
                if (risp == null || risp.Any() == false) break;
                yield return risp;
            }
        }

        /// <summary>
        /// Take item within a given distance of the given item.
        /// </summary>
        /// <typeparam name="T">Type of element in the list</typeparam>
        /// <param name="list">The collection</param>
        /// <param name="item">The starting item to find item around it</param>
        /// <param name="distance">Distance from the given item to include in result</param>
        public static IEnumerable<T> TakeAround<T>(this IList<T> list, T item, int distance)
        {
            // If the item is absent, IndexOf gives -1, and there is nothing around it.
            var itemIndex = list.IndexOf(item);
            return itemIndex < 0 ? Enumerable.Empty<T>() : TakeAround(list, itemIndex, distance);
        }

        /// <summary>
        /// Take item within a given distance of the given item.
        /// </summary>
        /// <typeparam name="T">Type of element in the list</typeparam>
        /// <param name="list">The collection</param>
        /// <param name="itemIndex">The index of the starting item to find item around it</param>
        /// <param name="distance">Distance from the given item to include in result</param>
        public static IEnumerable<T> TakeAround<T>(this IList<T> list, int itemIndex, int distance)
        {
            if (list != null && list.Any())
            {
                // The window spans 2*distance+1 positions, clipped to the list; index 1 with
                // distance 2 gives indexes 0 to 3.
                for (int i = itemIndex - distance; i <= itemIndex + distance; i++)
                {
                    if (i >= 0 && i < list.Count)
                    {
                        yield return list[i];
                    }
                }
            }
        }

        /// <summary>
        /// Take argument from command line
        /// </summary>
        public static string TakeArgument(this string[] args, string prefix)
        {
            if (args == null || !args.Any() || string.IsNullOrEmpty(prefix)) return null;
            // "name" and "-name" match the same switch.
            if (!prefix.StartsWith("-"))
            {
                prefix = string.Format("-{0}", prefix);
            }

            if (!args.Contains(prefix)) return null;

            int index = args.ToList().IndexOf(prefix);
            if (index >= args.Length - 1) return null;

            string risp = "";
            // Collection stops at the next switch: an argument starting with a hyphen that is not a
            // negative number. A value such as a date or hyphenated word is kept whole.
            foreach (var s in args.Skip(index + 1).TakeWhile(w => !w.StartsWith("-") || (w.Length > 1 && char.IsDigit(w[1]))))
            {
                risp += string.Format(" {0}", s.Trim(@"""".ToCharArray()));
            }
            // The loop prefixes each value with a space, removed here.
            return risp.Trim(@"""".ToCharArray()).Trim();
        }
    }
}

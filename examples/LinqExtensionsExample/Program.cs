/*
 * Prints SplitTo, TakeAround and TakeArgument results for the numbers 1 to 10 and for the
 * command-line arguments.
 */
using System;
using System.Linq;

namespace LinqExtensionsExample
{
    class Program
    {
        static void Main(string[] args)
        {
            var list = Enumerable.Range(1, 10).ToList();

            foreach (var page in list.SplitTo(4))
                Console.WriteLine("Page: {0}", string.Join(", ", page));
            Console.WriteLine("Around index 5 by 2: {0}", string.Join(", ", list.TakeAround(5, 2)));
            // The words in a page are joined by spaces, and the pages are joined by vertical bars.
            Console.WriteLine("Arguments split by 2: {0}", string.Join(" | ", args.SplitTo(2).Select(page => string.Join(" ", page))));
            Console.WriteLine("-name: {0}", args.TakeArgument("name"));
        }
    }
}

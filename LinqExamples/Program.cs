/*
 * Builds a series of LINQ queries over the numbers 1 to 1000 and small inline arrays, showing
 * filtering, projection, flattening, grouping, paging and joining. None of them is ever
 * enumerated, so no query actually runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LinqExamples
{
    class Program
    {
        static void Main(string[] args)
        {
            IEnumerable<int> items = Enumerable.Range(1, 1000); //call for large in memory collections; still lazy code

            //Restriciton
            //Where
            IEnumerable<int> query =
                from i in items where i <= 100 select i;

            // TakeWhile stops at the first element over 100, while the Where query still tests all
            // 1000 values; the two give the same result only because the range is ascending.
            IEnumerable<int> query2 = items.TakeWhile(i => i <= 100);


            //Projection
            //Select
            var query3 =
                from i in items select new { i };

            int[][] itemArray = { new int[] { 1, 2, 3 }, new int[] { 4, 5, 6 }, new int[] { 7, 8, 9 } };

            //SelectMany
            var query7 = itemArray.SelectMany(i => i);

            //Group
            IEnumerable<IGrouping<bool, int>> query8 =
                from i in items group i by i % 2 == 0;

            //Partitioning
            //Top N
            IEnumerable<int> query9 = items.Take(10);
            //Remove first N
            IEnumerable<int> query10 = items.Skip(10);
            // Skip(20).Take(10) yields 21 through 30, the third page of ten.
            IEnumerable<int> query11 = items.Skip(20).Take(10);
            
            //Join
            var invoices = new[] { new { InvoiceID = 10, Total = 44.50 }, new { InvoiceID = 11, Total = 34.50 }, new { InvoiceID = 12, Total = 74.50 } };
            // Each invoice ID (10, 11, 12) matches exactly one range value, so the join yields
            // three rows.
            var query12 =
                from a in invoices
                join i in items on a.InvoiceID equals i
                select new { Prop1 = a.InvoiceID, Prop2 = a.Total, Prop3 = i };

        }
    }
}

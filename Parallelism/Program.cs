/*
 * Runs the same three save steps for one invoice record twice: first one after another, then as
 * three concurrent tasks sharing that record.
 */
using System.Threading.Tasks;

namespace Parallelism
{
    partial class Program
    {
        static void Main(string[] args)
        {
            OrderToInvoice i = new OrderToInvoice()
            {
                OrderID = 125213,
                InvoiceNr = 10,
                InvoiceAmount = 1500,
                InvoiceCustomerID = 150
            };

            // The sequential run finishes all three steps before the parallel run starts.
            SaveSequentially(i);
            SaveWithTaskParallelism(i);
        }

        private static void SaveSequentially(OrderToInvoice i)
        {
            SaveNewInvoiceToDB(i);
            UpdateOrderStatusInDB(i);
            SaveNewInvoiceDataToAdminDB(i);
        }

        private static void SaveWithTaskParallelism(OrderToInvoice i)
        {
            Task t1 = Task.Run(() => SaveNewInvoiceToDB(i));
            Task t2 = Task.Run(() => UpdateOrderStatusInDB(i));
            Task t3 = Task.Run(() => SaveNewInvoiceDataToAdminDB(i));

            // Blocks until every task ends; the steps may finish in any order, and an exception
            // from any of them is rethrown here as an AggregateException.
            Task.WaitAll(new Task[] { t1, t2, t3 });
        }
    }

    public class OrderToInvoice
    {
        public int OrderID { get; set; }

        public int InvoiceNr { get; set; }

        public decimal InvoiceAmount { get; set; }

        public int InvoiceCustomerID { get; set; }
    }
}

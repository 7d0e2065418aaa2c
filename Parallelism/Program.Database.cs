/*
 * Keeps three in-memory tables that the invoice-saving steps write into. Each step stores one
 * record, keyed from the same OrderToInvoice, and then prints a line about it. The steps touch
 * separate dictionaries, so they can run in any order or side by side.
 */
using System;
using System.Collections.Concurrent;

namespace Parallelism
{
    /// <summary>
    /// The invoicing and admin databases, as in-process tables; concurrent, since
    /// SaveWithTaskParallelism writes all three at once.
    /// </summary>
    partial class Program
    {
        static readonly ConcurrentDictionary<int, OrderToInvoice> Invoices = new ConcurrentDictionary<int, OrderToInvoice>();
        static readonly ConcurrentDictionary<int, string> OrderStatus = new ConcurrentDictionary<int, string>();
        static readonly ConcurrentDictionary<int, Tuple<decimal, int>> AdminInvoices = new ConcurrentDictionary<int, Tuple<decimal, int>>();

        private static void SaveNewInvoiceToDB(OrderToInvoice i)
        {
            // The indexer adds or replaces. Saving the same invoice number twice keeps the later
            // object and does not fail.
            Invoices[i.InvoiceNr] = i;
            Console.WriteLine("Invoice {0} saved for order {1}", i.InvoiceNr, i.OrderID);
        }

        private static void UpdateOrderStatusInDB(OrderToInvoice i)
        {
            OrderStatus[i.OrderID] = "Invoiced";
            Console.WriteLine("Order {0} status set to {1}", i.OrderID, OrderStatus[i.OrderID]);
        }

        private static void SaveNewInvoiceDataToAdminDB(OrderToInvoice i)
        {
            // Only the amount and the customer ID are kept, keyed by invoice number. A repeated
            // save replaces the pair.
            AdminInvoices[i.InvoiceNr] = Tuple.Create(i.InvoiceAmount, i.InvoiceCustomerID);
            Console.WriteLine("Admin: invoice {0} amount {1} customer {2}", i.InvoiceNr, i.InvoiceAmount, i.InvoiceCustomerID);
        }
    }
}

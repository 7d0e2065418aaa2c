/*
 * Represents an invoice with its number, date and customer. Its base and total amounts come from
 * its elements.
 */
namespace EntityFrameworkWorkbanch.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public class Invoice
    {
        public Invoice()
        {
            this.InvoiceElement = new HashSet<InvoiceElement>();
        }
    
        public int InvoiceID { get; set; }
        public int CustomerCustomerID { get; set; }
        public string Number { get; set; }
        public System.DateTime Date { get; set; }
    
        public virtual Customer Customer { get; set; }
        public virtual ICollection<InvoiceElement> InvoiceElement { get; set; }
        /// <summary>
        /// Sums Amount times UnitPrice over the elements, so an invoice with no elements gives 0;
        /// elements of 2×10 and 1×5 give 25.
        /// </summary>
        public double BaseAmount { get => InvoiceElement.Sum(x => x.BaseAmount); }
        /// <summary>
        /// The same sum as BaseAmount, with each element's VAT multiplier applied.
        /// </summary>
        public double TotalAmount { get => InvoiceElement.Sum(x => x.TotalAmount); }
    }
}

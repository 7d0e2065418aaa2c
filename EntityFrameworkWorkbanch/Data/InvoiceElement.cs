/*
 * Describes one invoice line with a quantity, unit price and VAT multiplier, and works out its
 * amounts on each read.
 */
namespace EntityFrameworkWorkbanch.Data
{
    public class InvoiceElement
    {
        public int InvoiceElementID { get; set; }
        public int InvoiceInvoiceID { get; set; }
        public double Amount { get; set; }
        public string Description { get; set; }
        public double UnitPrice { get; set; }
        public double VatMultiplier { get; set; }
    
        public virtual Invoice Invoice { get; set; }
        public double BaseAmount { get { return Amount * UnitPrice; } }
        /// <summary>
        /// For example, Amount 2 and UnitPrice 10 give a base of 20, and a multiplier of 1.2 turns
        /// that into 24.
        /// </summary>
        public double TotalAmount { get { return Amount * UnitPrice * VatMultiplier; } }
    }
}

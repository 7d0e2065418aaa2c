/*
 * Holds one customer's company name, three address lines, the key of its owning tenant and the
 * invoices that belong to it.
 */
namespace EntityFrameworkWorkbanch.Data
{
    using System.Collections.Generic;
    
    public class Customer
    {
        public Customer()
        {
            // Starting with an empty set means Invoice is never null on a new customer.
            this.Invoice = new HashSet<Invoice>();
        }
    
        public int CustomerID { get; set; }
        public string CompanyName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public int TenantTenantID { get; set; }
    
        public virtual Tenant Tenant { get; set; }
        public virtual ICollection<Invoice> Invoice { get; set; }
    }
}

/*
 * Holds a tenant's name and the set of customers linked to it.
 */
namespace EntityFrameworkWorkbanch.Data
{
    using System.Collections.Generic;
    
    public class Tenant
    {
        public Tenant()
        {
            this.Customer = new HashSet<Customer>();
        }
    
        public int TenantID { get; set; }
        public string TenantName { get; set; }
    
        public virtual ICollection<Customer> Customer { get; set; }
    }
}

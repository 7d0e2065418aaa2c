/*
 * Exposes the customer, tenant, invoice and element sets through a DbContext whose connection is
 * read from the connection string named InvoicingDBContainer.
 */
namespace EntityFrameworkWorkbanch.Data
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public class InvoicingDBContainer : DbContext
    {
        public InvoicingDBContainer()
            : base("name=InvoicingDBContainer")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops a model from being built from these classes by convention, so
            // the mapping has to come from that connection string.
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<Customer> Customer { get; set; }
        public virtual DbSet<Tenant> Tenant { get; set; }
        public virtual DbSet<Invoice> Invoice { get; set; }
        public virtual DbSet<InvoiceElement> InvoiceElement { get; set; }
    }
}

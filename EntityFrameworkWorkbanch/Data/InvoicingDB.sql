-- The four tables of the InvoicingDB model in TestDB, as ObjectContext.CreateDatabaseScript() generates them from InvoicingDB.edmx.
create table [dbo].[Customer] (
    [CustomerID] [int] not null identity,
    [CompanyName] [nvarchar](max) not null,
    [Address1] [nvarchar](max) not null,
    [Address2] [nvarchar](max) not null,
    [Address3] [nvarchar](max) not null,
    [TenantTenantID] [int] not null,
    primary key ([CustomerID])
);
create table [dbo].[Invoice] (
    [InvoiceID] [int] not null identity,
    [CustomerCustomerID] [int] not null,
    [Number] [nvarchar](max) not null,
    [Date] [datetime] not null,
    primary key ([InvoiceID])
);
create table [dbo].[InvoiceElement] (
    [InvoiceElementID] [int] not null identity,
    [InvoiceInvoiceID] [int] not null,
    [Amount] [float] not null,
    [Description] [nvarchar](max) not null,
    [UnitPrice] [float] not null,
    [VatMultiplier] [float] not null,
    primary key ([InvoiceElementID])
);
create table [dbo].[Tenant] (
    [TenantID] [int] not null identity,
    [TenantName] [nvarchar](max) not null,
    primary key ([TenantID])
);
alter table [dbo].[Invoice] add constraint [FK_CustomerInvoice] foreign key ([CustomerCustomerID]) references [dbo].[Customer]([CustomerID]);
alter table [dbo].[InvoiceElement] add constraint [FK_InvoiceInvoiceElement] foreign key ([InvoiceInvoiceID]) references [dbo].[Invoice]([InvoiceID]) on delete cascade;
alter table [dbo].[Customer] add constraint [FK_TenantCustomer] foreign key ([TenantTenantID]) references [dbo].[Tenant]([TenantID]);


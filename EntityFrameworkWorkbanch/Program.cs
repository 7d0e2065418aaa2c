/*
 * Runs timing and behaviour experiments that compare Entity Framework with raw ADO.NET against a
 * single invoicing database of tenants, customers, invoices and invoice elements. Main runs only
 * EF.SlidingCopy and then waits for Enter, so any other experiment runs only if that call is
 * changed. InitDatabase drops, recreates and seeds the schema through the EF context. Several
 * experiments hard-code keys such as customer 1, invoice 15 or element 9, so matching rows must
 * already exist. TraceTime is the one helper shared by the EF and ADONET classes; otherwise each
 * method opens its own context or connection and shares no state.
 */
using EntityFrameworkWorkbanch.Data;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace EntityFrameworkWorkbanch
{
    public class Program
    {
        /// <summary>
        /// Runs one experiment and then blocks on Console.ReadLine so the console output stays
        /// visible until Enter is pressed.
        /// </summary>
        static void Main(string[] args)
        {
            EF.SlidingCopy();

            Console.ReadLine();
        }
        
        #region Support

        /// <summary>
        /// Rebuilds the database from scratch and seeds one tenant with one customer. When add is
        /// true, it also creates 100 invoices whose elements are derived from word counts in a
        /// downloaded text. Everything runs in one context, so the invoices and elements hang off
        /// the customer object saved in the first step.
        /// </summary>
        static void InitDatabase(bool add)
        {
            using (var net = new WebClient())
            {
                using (var context = new InvoicingDBContainer())
                {
                    // Delete followed by Create drops every existing row, so any ids hard-coded
                    // elsewhere refer to rows created from this point on.
                    context.Database.Delete();
                    context.Database.Create();

                    var t = new Tenant()
                    {
                        TenantName = "Red Book Inc."
                    };
                    context.Tenant.Add(t);

                    var c = new Customer()
                    {
                        CompanyName = "Plato Publishing. Inc.",
                        Address1 = "24, Ancient Art Square",
                        Address2 = "Athina, GR",
                        Address3 = ""
                    };
                    t.Customer.Add(c);

                    // The first save stores the tenant and customer on their own, so they persist
                    // even when add is false and the method returns early.
                    context.SaveChanges();

                    if (!add) return;

                    // The download happens inside the WebClient using block and only when add is
                    // true. A failed request throws before any invoice is added, so only the
                    // tenant and customer from the first save remain.
                    var book = net.DownloadString("http://www.gutenberg.org/cache/epub/1656/pg1656.txt");
                    
                    // Each of the 100 invoices gets the same element set, because the ranking
                    // below is rebuilt from the same text on every pass.
                    for (var i = 0; i < 100; i++)
                    {
                        var inv = new Invoice()
                        {
                            Date = new DateTime(2015, 01, 01),
                            Number = "001/2015/GR"
                        };
                        c.Invoice.Add(inv);

                        // ToCharArray makes Split break on CR and LF separately, and
                        // RemoveEmptyEntries drops the blank pieces between them. The first 410
                        // non-empty lines are then skipped.
                        var lines = book.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Skip(410);
                        // Words are split on spaces, trimmed of the listed punctuation at both
                        // ends and lower-cased, so for example "Virtue," and "virtue" count as the
                        // same word.
                        var words = lines.SelectMany(x => x.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                            .Select(x => x.Trim(".,;:'-_".ToCharArray())).Select(x => x.ToLowerInvariant());
                        // Groups identical words and counts them. ToArray runs the whole pipeline
                        // once per invoice instead of once per element.
                        var rank = words.GroupBy(x => x).Select(x => new { Word = x.Key, Count = x.Count() }).ToArray();
                        foreach (var r in rank)
                        {
                            // Only words of at least five letters seen at least ten times become
                            // elements. The price tiers are 0.03 for counts 10–20, 0.70 for 21–40,
                            // 0.14 for 41–80 and 0.39 above 80; for example, a word seen 35 times
                            // gives Amount 35 at 0.70 each.
                            if (r.Word.Length >= 5 && r.Count >= 10)
                                inv.InvoiceElement.Add(new InvoiceElement()
                                {
                                    Description = string.Format("Word translation from ancient Greek to English for '{0}'", r.Word),
                                    Amount = r.Count,
                                    UnitPrice = r.Count <= 20 ? 0.03 : r.Count <= 40 ? 0.70 : r.Count <= 80 ? 0.14 : 0.39,
                                    VatMultiplier = 1.08//%8
                                });
                        }
                    }
                    // The second save writes all 100 invoices and their elements in one call,
                    // through the customer's Invoice collection.
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Times an action with a Stopwatch and prints the elapsed whole milliseconds with group
        /// separators, for example "-&gt; in 1,234 ms". If the action throws, the exception
        /// propagates and nothing is printed.
        /// </summary>
        static void TraceTime(Action action)
        {
            Stopwatch w = new Stopwatch();
            w.Start();
            action();
            w.Stop();
            Console.WriteLine("-> in {0:N0} ms", w.ElapsedMilliseconds);
        }
        #endregion

        #region Entity Framework

        public static class EF
        {
            /// <summary>
            /// Copies each invoice whose Number ends in "0" as a new invoice with "/BIS" appended
            /// and the date moved four days later. It reads at most 100000 rows.
            /// </summary>
            public static void SlidingCopy()
            {
                using (var context = new InvoicingDBContainer())
                using (var context2 = new InvoicingDBContainer())
                {
                    // The first context streams rows without tracking while the foreach holds its
                    // reader open. Inserts therefore go through the second context, which has its
                    // own connection, instead of the one still being read.
                    foreach (var i in context.Invoice.Take(100000).AsNoTracking())
                        if (i.Number.EndsWith("0"))
                        {
                            context2.Invoice.Add(new Invoice()
                            {
                                Date = i.Date.AddDays(4),
                                Number = string.Format("{0}/BIS", i.Number),
                                CustomerCustomerID = i.CustomerCustomerID
                            });
                            // SaveChanges runs once per copied invoice, so each copy is written
                            // before the next source row is read.
                            context2.SaveChanges();
                        }
                }
            }
            /// <summary>
            /// Times two ways of updating invoice 15 a thousand times, with a fresh context on each
            /// pass: loading the row and then changing it, versus attaching a key-only stub.
            /// </summary>
            public static void SimpleUpdate1000()
            {
                var id = 15;

                Console.WriteLine("EF UPDATE");
                TraceTime(() =>
                {
                    for (int i = 0; i < 1000; i++)
                    {
                        using (var context = new InvoicingDBContainer())
                        {
                            var dbset = context.Invoice;
                            // FirstOrDefault issues a SELECT before each update, and the later
                            // SaveChanges sends the UPDATE, so this variant makes two round trips
                            // per iteration.
                            var invoice = dbset.FirstOrDefault(x => x.InvoiceID == id);
                            invoice.Number = "updated nr";
                            context.SaveChanges();
                        }
                    }
                });

                Console.WriteLine("EF UPDATE + WA");
                TraceTime(() =>
                {
                    for (int i = 0; i < 1000; i++)
                    {
                        using (var context = new InvoicingDBContainer())
                        {
                            // A stub that carries only the key is attached in the Unchanged state,
                            // so no SELECT is issued. Setting Number afterwards makes change
                            // detection mark only that property, and SaveChanges sends a single
                            // UPDATE.
                            var invoice = new Invoice() { InvoiceID = id };
                            context.Invoice.Attach(invoice);
                            invoice.Number = "updated again";
                            context.SaveChanges();
                        }
                    }
                });
            }
            /// <summary>
            /// Deletes invoice element 9 without loading it: the attached key-only stub is marked
            /// Deleted and SaveChanges issues a DELETE by key. If no row has that key, EF reports
            /// that zero rows were affected and SaveChanges throws.
            /// </summary>
            public static void ElementDelete()
            {
                var id = 9;

                using (var context = new InvoicingDBContainer())
                {
                    var element = new InvoiceElement() { InvoiceElementID = id };
                    context.InvoiceElement.Attach(element);
                    context.InvoiceElement.Remove(element);
                    context.SaveChanges();
                }
            }
            /// <summary>
            /// Loads the invoice together with its InvoiceElement collection through Include, then
            /// removes it. Both the SELECT and the DELETE are inside the timed section.
            /// </summary>
            public static void StupidDelete(int id)
            {
                Console.WriteLine("EF DELETE 1");
                TraceTime(() =>
                {
                    using (var context = new InvoicingDBContainer())
                    {
                        var invoice = context.Invoice.Include("InvoiceElement").FirstOrDefault(x => x.InvoiceID == id);
                        context.Invoice.Remove(invoice);
                        context.SaveChanges();
                    }
                });
            }
            /// <summary>
            /// Removes the invoice through an attached key-only stub, so only the DELETE reaches
            /// the server. The elements are not loaded, so what happens to them is left to the
            /// database.
            /// </summary>
            public static void StupidDeleteWA(int id)
            {
                Console.WriteLine("EFWA DELETE 1");
                TraceTime(() =>
                {
                    using (var context = new InvoicingDBContainer())
                    {
                        var invoice = new Invoice() { InvoiceID = id };
                        context.Invoice.Attach(invoice);
                        context.Invoice.Remove(invoice);
                        context.SaveChanges();
                    }
                });
            }

            /// <summary>
            /// Times three ways of reading invoices with their customer names and totals. The first
            /// query defines no Include, so any Customer reached through navigation is not part of
            /// its SQL. The second brings Customer and InvoiceElement in the same statement. The
            /// third projects only the needed columns and computes the sums on the server.
            /// </summary>
            public static void ReadWithEF()
            {
                using(var context = new InvoicingDBContainer())
                {
                    var lazy_query = context.Invoice.AsNoTracking();
                    // Include takes navigation property names as strings, so a misspelled name
                    // fails only when the query runs, not at compile time.
                    DbQuery<Invoice> eager_query = context.Invoice.AsNoTracking()
                                                                    .Include("Customer")
                                                                    .Include("InvoiceElement");

                    // The projection is translated into a single SQL statement in which the two
                    // sums become aggregates over each invoice's elements, so no entities are
                    // materialised.
                    var shaped_query = context.Invoice.AsNoTracking()
                                                        .Select(i => new
                                                        {
                                                            Number = i.Number,
                                                            Date = i.Date,
                                                            CustomerName = i.Customer.CompanyName,
                                                            BaseAmount = i.InvoiceElement.Sum(x=> x.Amount * x.UnitPrice),
                                                            TotalAmount = i.InvoiceElement.Sum(x=> x.Amount * x.UnitPrice * x.VatMultiplier)
                                                        });

                    Console.WriteLine("Simple (lazy) query");
                    TraceTime(() => {
                        // The queries are defined outside the timed lambdas but run only when
                        // enumerated, so each TraceTime measures the SQL execution and
                        // materialisation of its own query.
                        foreach (var v in lazy_query)
                        {
                            var d = v.Date;
                            var t = v.TotalAmount;
                            var c = v.Customer.CompanyName;
                        }
                    });

                    Console.WriteLine("Simple (eager) query");
                    TraceTime(() =>
                    {
                        foreach (var v in eager_query)
                        {
                            var d = v.Date;
                            var t = v.TotalAmount;
                            var c = v.Customer.CompanyName;
                        }
                    });

                    Console.WriteLine("Shaped query");
                    TraceTime(() =>
                    {
                        // The empty loop body only forces the shaped query to execute and
                        // materialise its rows.
                        foreach (var v in shaped_query) { };
                    });
                }
            }
            /// <summary>
            /// The captured filter becomes a query parameter. Because it is null, IsNullOrEmpty is
            /// true and the second Where passes every row, leaving only the date condition.
            /// </summary>
            public static void SimpleDynamicQueryEF()
            {
                using (var context = new InvoicingDBContainer())
                {
                    string filter = null;

                    var query = context.Invoice.Where(x => x.Date >= new DateTime(2015, 1, 1))
                                                .Where(x => string.IsNullOrEmpty(filter) || x.Number.Contains(filter));

                    // OrderBy returns an IOrderedQueryable, which still fits the IQueryable
                    // variable, so the ordering is folded into the same SQL that ToArray runs.
                    query = query.OrderBy(x => x.Date);
                    var result = query.ToArray();
                }
            }
            /// <summary>
            /// Runs an update, an insert and a delete, each in its own context that the finally
            /// block disposes even when SaveChanges throws.
            /// </summary>
            public static void SimpleCrudEF()
            {
                InvoicingDBContainer context;

                context = new InvoicingDBContainer();
                try
                {
                    // Takes whichever invoice the server returns first without an ordering and
                    // moves its date back one day. Change tracking turns that change into an
                    // UPDATE at SaveChanges.
                    var invoice = context.Invoice.FirstOrDefault();
                    invoice.Date = invoice.Date.AddDays(-1);
                    context.SaveChanges();
                }
                finally
                {
                    context.Dispose();
                }

                context = new InvoicingDBContainer();
                try
                {
                    context.Invoice.Add(new Invoice()
                    {
                        Date = DateTime.Now.Date,
                        Number = "NUMBER",
                        CustomerCustomerID = 1
                    });

                    context.SaveChanges();
                }
                finally
                {
                    context.Dispose();
                }

                context = new InvoicingDBContainer();
                try
                {
                    // FirstOrDefault here may return a different invoice from the one updated
                    // above, because neither query specifies an order.
                    var invoice = context.Invoice.FirstOrDefault();
                    context.Invoice.Remove(invoice);
                    context.SaveChanges();
                }
                finally
                {
                    context.Dispose();
                }
            }
            
            /// <summary>
            /// On a DbSet, ToString returns the SQL text that EF would run, so the first line
            /// prints the query itself. The second prints only the array's type name, not its rows.
            /// </summary>
            public static void SimpleReadEF()
            {
                using (var context = new InvoicingDBContainer())
                {
                    var query = context.Invoice;
                    Console.WriteLine("query: {0}", query.ToString());

                    var data = context.Invoice.ToArray();
                    Console.WriteLine("data: {0}", data.ToString());
                }
            }
            public static void ComplexQueryingEF()
            {
                using (var context = new InvoicingDBContainer())
                {
                    string filter = null;

                    // The first Select computes the element count and sums per invoice. VATAmount
                    // uses VatMultiplier minus one; for example, Amount 12 at 0.03 with a
                    // multiplier of 1.08 gives a base of 0.36 and VAT of 0.0288. The second Select
                    // adds these into TotalAmount (0.3888) on top of the first projection. EF
                    // composes both projections and the ordering into one SQL statement, which
                    // runs at ToArray.
                    var query = context.Invoice
                                        .Where(x => x.Date >= new DateTime(2015, 1, 1))
                                        .Where(x => string.IsNullOrEmpty(filter) || x.Number.Contains(filter))
                                        .Select(x => new
                                        {
                                            CustomerID = x.CustomerCustomerID,
                                            Number = x.Number,
                                            Date = x.Date,
                                            ElementCount = x.InvoiceElement.Count(), //from -> join -> count
                                            BaseAmount = x.InvoiceElement.Sum(e => e.Amount * e.UnitPrice),
                                            VATAmount = x.InvoiceElement.Sum(e => e.Amount * e.UnitPrice * (e.VatMultiplier - 1)),
                                        })
                                        .Select(x => new
                                        {
                                            CustomerID = x.CustomerID,
                                            Number = x.Number,
                                            Date = x.Date,
                                            ElementCount = x.ElementCount,
                                            BaseAmount = x.BaseAmount,
                                            VATAmount = x.VATAmount,
                                            TotalAmount = x.BaseAmount + x.VATAmount
                                        })
                                        .OrderBy(x => x.Date)
                                        .ThenBy(x => x.Number);

                    var result = query.ToArray();
                }
            }

            /// <summary>
            /// Saves one invoice first so that the one-off cost of the first insert is paid before
            /// timing starts. It then adds 1000 invoices to the same context and measures the
            /// single SaveChanges that writes them all. Dates start 31 days back for the first row
            /// and run from 30 days back plus i in the loop.
            /// </summary>
            public static void InsertInto1000()
            {
                using (var context = new InvoicingDBContainer())
                {
                    var set = context.Invoice;

                    set.Add(new Invoice()
                    {
                        CustomerCustomerID = 1,
                        Number = string.Format("2015/test/test/{0}", -1),
                        Date = DateTime.Now.Date.AddDays(-30).AddDays(-1)
                    });
                    context.SaveChanges();    

                    DateTime t0 = DateTime.Now;

                    for (int i = 0; i < 1000; i++)
                    {
                        set = context.Invoice;
                        set.Add(new Invoice()
                        {
                            CustomerCustomerID = 1,
                            Number = string.Format("2015/test/test/{0}", i),
                            Date = DateTime.Now.Date.AddDays(-30).AddDays(i)
                        });
                    }
                    context.SaveChanges();
                    Console.WriteLine("EF: 1000 adds in {0:N0}ms", (DateTime.Now - t0).TotalMilliseconds);
                }
            }
            public static void Select1000()
            {
                // The warm-up query at the start runs outside TraceTime, so any first-query setup
                // cost stays out of the measured SELECT of 1000 invoices.
                Action action = null;
                using (var context = new InvoicingDBContainer())
                {
                    context.Invoice.Take(1000).ToArray();
                    Console.WriteLine("EF SELECT");
                    if (action == null)
                        action = () =>
                        {
                            var data = context.Invoice.Take(1000).ToArray();
                            int a = data.Count();
                        };
                    TraceTime(action);
                }
            }

            
        }

        #endregion
        #region ADO.NET

        public static class ADONET
        {
            /// <summary>
            /// Every ADONET method builds its connections from this string, with Windows
            /// authentication against the local server.
            /// </summary>
            const string ConnStr = "data source=(local);initial catalog=TestDB;integrated security=true;";

            /// <summary>
            /// FOR XML AUTO returns each row as an element named after the table, with the selected
            /// columns as attributes. The XmlRoot and XmlAttribute attributes make this class match
            /// that shape for XmlSerializer. Inside ADONET, the name Invoice refers to this class
            /// rather than the EF entity.
            /// </summary>
            [XmlRoot("Invoice")]
            public class Invoice
            {
                [XmlAttribute()]
                public string Number { get; set; }
                [XmlAttribute()]
                public DateTime Date { get; set; }
            }

            /// <summary>
            /// Runs 1000 parameterised UPDATEs on invoice 15, each on a new SqlConnection. Opening
            /// and disposing a connection per pass goes through SqlClient's connection pool. Number
            /// ends as the last loop index, "999".
            /// </summary>
            public static void Update1000()
            {
                var id = 15;
                Console.WriteLine("ADO UPDATE");
                TraceTime(() =>
                {
                    for (int i = 0; i < 1000; i++)
                        using (var conn = new SqlConnection(ConnStr))
                        using (var comm = new SqlCommand("UPDATE [Invoice] SET Number = @nr WHERE InvoiceID=@id", conn))
                        {
                            // AddWithValue infers the SQL type from the CLR value, here int for
                            // the id and string for the number.
                            comm.Parameters.AddWithValue("id", id);
                            comm.Parameters.AddWithValue("nr", i.ToString());
                            conn.Open();
                            comm.ExecuteNonQuery();
                        }
                });
            }
            /// <summary>
            /// Sends a single DELETE by key and times it. ExecuteNonQuery's affected-row count is
            /// ignored, so a missing id goes unnoticed.
            /// </summary>
            public static void Delete(int id)
            {
                Console.WriteLine("ADO DELETE");
                TraceTime(() =>
                {
                    using (var conn = new SqlConnection(ConnStr))
                    using (var comm = new SqlCommand("DELETE FROM [Invoice] WHERE InvoiceID=@id",conn))
                    {
                        comm.Parameters.AddWithValue("id", id);
                        conn.Open();
                        comm.ExecuteNonQuery();
                    }
                });
            }

            /// <summary>
            /// SqlDataAdapter.Fill opens the connection itself and closes it again when it finds it
            /// closed, so no Open call is needed. The rows are then printed from the DataTable
            /// after the connection has been disposed.
            /// </summary>
            public static void SelectIntoDataTable()
            {
                using (var dt = new DataTable())
                {
                    using (var conn = new SqlConnection(ConnStr))
                    using (var comm = new SqlCommand("SELECT [Number], [Date] from [Invoice]", conn))
                    using (var data = new SqlDataAdapter(comm))
                    {
                        data.Fill(dt);
                    }
                    foreach (DataRow r in dt.Rows)
                    {
                        // Columns can be read by ordinal or by name. The {1:d} format prints the
                        // date in the current culture's short date pattern.
                        Console.WriteLine("Number:{0}\tDate:{1:d}", r[0], r["Date"]);
                    }
                }
            }

            internal static void Select1000()
            {
                Console.WriteLine("ADO");
                // Each row's three columns are copied into an anonymous object. The direct casts
                // throw if a column holds DBNull or a different type.
                ArrayList data = new ArrayList();
                TraceTime(() =>
                {
                    using (var conn = new SqlConnection(ConnStr))
                    using (var comm = new SqlCommand("SELECT top 1000 * from [Invoice]", conn))
                    {
                        conn.Open();
                        using (var reader = comm.ExecuteReader())
                        {
                            while (reader.Read())
                                data.Add(new { InvoiceID = (int)reader["InvoiceID"], Number = (string)reader["Number"], Date = (DateTime)reader["Date"] });
                        }
                    }

                });
            }
            /// <summary>
            /// Fills and discards a DataTable so the timing covers only the adapter load, for
            /// comparison with the hand-written reader loop above.
            /// </summary>
            internal static void Select1000DT()
            {
                Console.WriteLine("ADO DT");
                TraceTime(() =>
                {
                    using (var dt = new DataTable())
                    {
                        using (var conn = new SqlConnection(ConnStr))
                        using (var comm = new SqlCommand("SELECT top 1000 * from [Invoice]", conn))
                        using (var data = new SqlDataAdapter(comm))
                        {
                            data.Fill(dt);
                        }
                    }
                });
            }
            internal static void StreamedCopy()
            {
                //dont copy/paste me: i'm just for reference
                using (var conn1 = new SqlConnection(ConnStr))
                using (var conn2 = new SqlConnection(ConnStr))
                {
                    // Two connections are needed because conn1 stays busy with an open reader for
                    // the whole loop, while the inserts go through conn2.
                    conn1.Open();
                    conn2.Open();
                    using (var comm = new SqlCommand("SELECT TOP 100000 * FROM Invoice", conn1))
                    using (var reader = comm.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var InvoiceID = (int)reader["InvoiceID"];
                            var CustomerCustomerID = (int)reader["CustomerCustomerID"];
                            var Number = (string)reader["Number"];
                            var Date = (DateTime)reader["Date"];
                            if (Number.EndsWith("0"))
                            {
                                // INSERT … SELECT with parameters inserts one row per matching
                                // source row. The command is created and disposed for every copied
                                // invoice.
                                using (var c2 = new SqlCommand("INSERT INTO [Invoice](CustomerCustomerID,Number,Date) SELECT @customerid, @number, @date", conn2))
                                {
                                    c2.Parameters.AddWithValue("customerid", CustomerCustomerID);
                                    c2.Parameters.AddWithValue("number", string.Format("{0}/BIS", Number));
                                    c2.Parameters.AddWithValue("date", Date.AddDays(4));
                                    c2.ExecuteNonQuery();
                                }
                            }
                        }

                    }
                }
            }
            /// <summary>
            /// Builds one million rows in memory and streams them with SqlBulkCopy in batches of
            /// 1000. With no ColumnMappings, the four columns are matched to the destination table
            /// by ordinal position. Columns added with an empty name get default names, so the
            /// DataTable accepts all four.
            /// </summary>
            internal static void BulkInsert()
            {
                Console.WriteLine("BULK INSERT");
                TraceTime(() =>
                {
                    using (var data = new DataTable())
                    {
                        data.Columns.Add("", typeof(int));
                        data.Columns.Add("", typeof(int));
                        data.Columns.Add("", typeof(string));
                        data.Columns.Add("", typeof(DateTime));
                        for (int i = 0; i < 1000000; i++)
                            data.Rows.Add(null, 1, string.Format("2015/001/{0}", i), new DateTime(2015, 1, 1).AddDays(i));
                        using (var conn = new SqlConnection(ConnStr))
                        {
                            conn.Open();
                            new SqlBulkCopy(conn) { BatchSize = 1000, DestinationTableName = "Invoice" }.WriteToServer(data);
                        }
                    }
                });
            }
            /// <summary>
            /// Runs 1000 single-row INSERTs on one open connection. It throws as soon as any INSERT
            /// reports an affected-row count other than 1, and the inserts made before that remain.
            /// </summary>
            internal static void InsertInto1000()
            {
                var dtStart = DateTime.Now;
                using (var conn = new SqlConnection(ConnStr))
                {
                    conn.Open();
                    for (int i = 0; i < 1000; i++)
                    {
                        using (var comm = new SqlCommand("INSERT INTO [Invoice](CustomerCustomerID,Number,Date) SELECT @customerid, @number, @date", conn))
                        {
                            comm.Parameters.AddWithValue("customerid", 1);
                            comm.Parameters.AddWithValue("number", "2015/test/test");
                            // DateTime.Now.Date drops the time part, so every row gets the current
                            // day at midnight.
                            comm.Parameters.AddWithValue("date", DateTime.Now.Date);
                            var n = comm.ExecuteNonQuery();
                            if (n != 1) throw new ArgumentException("No insert made within database server. Check values");
                        }
                    }
                }
                Console.WriteLine("ADO.NET 1000 INSERTS in: {0:N0}ms", (DateTime.Now - dtStart).TotalMilliseconds);
            }

            public static void ReadXml()
            {
                using (var conn = new SqlConnection(ConnStr))
                using (var comm = new SqlCommand("SELECT [Number], [Date] from [Invoice] FOR XML AUTO", conn))
                {
                    conn.Open();
                    using (var r = comm.ExecuteXmlReader())
                    {
                        // Checking EOF first stops the loop once the reader has run past the last
                        // element. ReadOuterXml leaves the reader on the node after the element,
                        // which may be the next invoice already.
                        while (!r.EOF && (r.IsStartElement("Invoice") || r.ReadToFollowing("Invoice")))
                            Console.WriteLine(r.ReadOuterXml());
                    }
                }
            }
            /// <summary>
            /// Turns each Invoice element from the FOR XML stream into an ADONET.Invoice through
            /// XmlSerializer. The serializer is built once, outside the loop, and reused for every
            /// element.
            /// </summary>
            public static void ReadXmlAsObject()
            {
                XmlSerializer ser = new XmlSerializer(typeof(Invoice));
                using (var conn = new SqlConnection(ConnStr))
                using (var comm = new SqlCommand("SELECT [Number], [Date] from [Invoice] FOR XML AUTO", conn))
                {
                    conn.Open();
                    using (var r = comm.ExecuteXmlReader())
                    {
                        while (!r.EOF && (r.IsStartElement("Invoice") || r.ReadToFollowing("Invoice")))
                        {
                            // we read subtree as text, that is just for clarification, and
                            // deserialize that copy
                            var x = r.ReadOuterXml();
                            using (XmlReader sub = XmlReader.Create(new StringReader(x))) // add using  System.Xml
                            {
                                // The deserialised object goes out of scope at the end of each
                                // iteration, so this loop only shows the conversion path.
                                object data = ser.Deserialize(sub); // values will be assigned serializer-reflected 
                            }
                        }
                    }
                }
            }

            public static void ReadParametrizedWithAdoC()
            {
                using (var conn = new SqlConnection(ConnStr))
                using (var comm = new SqlCommand("SELECT @a+@b+@c", conn))
                {
                    comm.Parameters.AddWithValue("a", 10);
                    comm.Parameters.AddWithValue("b", 10);
                    comm.Parameters.AddWithValue("@c", 10);
                    conn.Open();
                    // ExecuteScalar returns the first column of the first row as object. The cast
                    // to int succeeds only because the sum of three int parameters comes back as
                    // an integer.
                    var r = (int)comm.ExecuteScalar();
                    // r will not be parsed from string automatically by ado.c
                    // so we must assume that server will return us the valid type 
                }
            }
            /// <summary>
            /// GETDATE returns the server's current datetime, which SqlClient hands back boxed as a
            /// DateTime, so the cast matches.
            /// </summary>
            public static void ReadScalarWithAdoC()
            {
                using (var conn = new SqlConnection(ConnStr))
                using (var comm = new SqlCommand("SELECT GETDATE()", conn))
                {
                    conn.Open();
                    var r = (DateTime)comm.ExecuteScalar();
                    // r will not be parsed from string automatically by ado.c
                    // so we must assume that server will return us the valid type 
                }
            }
            /// <summary>
            /// Streams rows one at a time through a forward-only reader and prints each one,
            /// reading the first column by ordinal and the second by name.
            /// </summary>
            public static void ReadReaderWithAdoC()
            {
                using (var conn = new SqlConnection(ConnStr))
                using (var comm = new SqlCommand("SELECT [Number],[Date] from [Invoice]", conn))
                {
                    conn.Open();
                    using (var reader = comm.ExecuteReader())
                    {
                        while (reader.Read())
                            Console.WriteLine("Number:{0}\tDate:{1:d}", reader[0], reader["Date"]);
                    }
                }
            }

        }

        #endregion
    }
}

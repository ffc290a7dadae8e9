/*
 * Runs the EasyUploader connector against a real MySQL-protocol database built fresh for each
 * test. The constructor creates a uniquely named database, loads the schema from easyuploader.sql
 * beside the test assembly and fills rows through Insert. Connector writes the server, database
 * and account list into the test's settings file and builds the connector through the factory.
 * Dispose drops the database and restores the settings. Only orders of the listed accounts are
 * visible, so account 8's order never shows up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Broker.Tests.EasyUploader
{
    /// <summary>
    /// Against the MariaDB server on this machine (EU_Server from the environment, else Debian's socket), logged in
    /// as the current system user like the client; each test has its own database made from easyuploader.sql.
    /// </summary>
    [Collection("Settings")]
    public class EasyUploaderTests : IDisposable
    {
        /// <summary>
        /// MySqlConnector takes a path given as Server as a Unix socket.
        /// </summary>
        readonly string server = Environment.GetEnvironmentVariable("EU_Server") ?? "/run/mysqld/mysqld.sock";
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so the name goes into CREATE and
        /// DROP DATABASE unquoted.
        /// </summary>
        readonly string database = "eu_test_" + Guid.NewGuid().ToString("N");
        readonly SettingsFile settings = new SettingsFile();

        // Accounts 7 and 8 with orders, the dictionaries, two categories and two products.
        public EasyUploaderTests()
        {
            // Connects with no default database, since this one does not exist yet.
            Execute(null, "CREATE DATABASE " + database + " CHARACTER SET utf8mb4");
            Execute(database, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "easyuploader.sql")));
            // Without a column list, the values fill the table's columns in order.
            Insert("order_statuses", null, new object[] { "new", "Nowe" }, new object[] { "sent", "Wysłane" });
            Insert("payment_methods", null, new object[] { "transfer", "Przelew" }, new object[] { "cod", "Pobranie" });
            Insert("shipping_methods", null, new object[] { "dpd", "Kurier DPD" }, new object[] { "inpost", "Paczkomat" });
            Insert("categories", "id, parent_id, name", new object[] { 1, 0, "Narzędzia" }, new object[] { 2, 1, "Młotki" });
            Insert("products", "KOD, EAN, name, price_gross, quantity, category_id",
                new object[] { "MLT-1", "5900000000011", "Młotek", 24.60m, 10, 2 }, new object[] { "KLC-2", null, "Klucz", 12.30m, 3, 1 });
            Insert("product_images", null, new object[] { 1, 0, "http://img.example/mlt-1.jpg" });
            // order_positions and the tests refer to these orders as ids 1, 2 and 3.
            Insert("orders", "account_id, number, created, status_id, payment_method_id, shipping_method_id, shipping_cost, buyer_name, delivery_city",
                new object[] { 7, "EU/1", new DateTime(2026, 3, 1, 10, 0, 0), "new", "transfer", "dpd", 12.30m, "Jan Nowak", "Kraków" },
                new object[] { 7, "EU/2", new DateTime(2026, 3, 2, 10, 0, 0), "sent", "cod", null, 0, "Ewa Kowalska", null },
                new object[] { 8, "EU/3", new DateTime(2026, 3, 3, 10, 0, 0), "new", "cod", null, 0, "Obcy", null });
            // Order 1 holds 2 × 24.60 = 49.20, which with 12.30 shipping makes the listed total of
            // 61.50.
            Insert("order_positions", "order_id, product_id, symbol, name, quantity, price_gross, vat_rate",
                new object[] { 1, 1, "MLT-1", "Młotek", 2, 24.60m, 23 }, new object[] { 2, 2, "KLC-2", "Klucz", 1, 12.30m, 23 }, new object[] { 3, 2, "KLC-2", "Klucz", 5, 12.30m, 23 });
        }

        // Inserts the rows into the test's database, every value a parameter.
        void Insert(string table, string columns, params object[][] rows)
        {
            // One counter runs across all rows, so the placeholders line up with the flattened
            // values that Execute binds as @p0, @p1 and so on. For example, two rows of two values
            // give "(@p0, @p1), (@p2, @p3)".
            var n = 0;
            var values = String.Join(", ", rows.Select(row => "(" + String.Join(", ", row.Select(v => "@p" + n++)) + ")"));
            Execute(database, "INSERT INTO " + table + (columns == null ? "" : " (" + columns + ")") + " VALUES " + values, rows.SelectMany(row => row).ToArray());
        }

        void Execute(string db, string sql, params object[] values)
        {
            // Logs in as the current system user with no password. A null database becomes an
            // empty one, so the server can be reached before the test database exists.
            using (var connection = new MySqlConnection(new MySqlConnectionStringBuilder { Server = server, Database = db ?? "", UserID = Environment.UserName, CharacterSet = "utf8mb4" }.ConnectionString))
            {
                connection.Open();
                var command = new MySqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        BrokerProxy Connector(string accounts = "7")
        {
            // Rewrites the whole settings file on each call; accounts is the raw list the
            // connector parses.
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["EU_Server"] = server, ["EU_DB"] = database, ["EU_Accounts"] = accounts }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.EasyUploader);
        }

        public void Dispose()
        {
            Execute(null, "DROP DATABASE " + database);
            settings.Dispose();
        }

        [Fact]
        public void ImportsTheAccountsOrdersAndMarksThemImported()
        {
            var eu = Connector();

            // Only EU/1 is new for account 7; EU/3 is new too but belongs to account 8.
            var listed = eu.GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10).Orders;
            // Order 99 does not exist and becomes an error entry, while order 1 is still read.
            var orders = eu.GetOrdersCommand(new List<long> { 1, 99 }, null);
            var marked = eu.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 1 }, new OrderImportFlag { order_id = 99 } });

            Assert.Equal(new[] { "EU/1" }, listed.Select(o => o.sub_id));
            Assert.Equal(61.5m, listed[0].total);
            var order = orders.Orders.Single();
            // Net prices come from gross at 23%: 24.60 / 1.23 = 20, and shipping 12.30 / 1.23 =
            // 10. The shipping position is named after the shipping method.
            Assert.Equal(new[] { "Młotek:20", "Kurier DPD:10" }, order.Positions.Select(p => p.name + ":" + p.Price.price_net.ToString("0.##")));
            Assert.Equal("Przelew", order.payment_method);
            Assert.Equal("Kraków", order.CustomerShipping.city);
            Assert.Equal(99, orders.Errors.Single().id);
            Assert.Equal(new[] { true, false }, marked.Results.Select(r => r.success));
            // With no statuses and a limit of 0, all of account 7's orders are listed, newest
            // first, and EU/1 now shows as imported.
            Assert.Equal(new[] { "EU/2:False", "EU/1:True" }, eu.GetOrderListCommand(new List<int>(), new List<string>(), 0).Orders.Select(o => o.sub_id + ":" + o.imported));
            // A limit of 1 keeps only the newest.
            Assert.Equal("EU/2", eu.GetOrderListCommand(new List<int>(), new List<string>(), 1).Orders.Single().sub_id);
        }

        [Fact]
        public void StatusesPaymentsAndShippingMethodsComeFromTheirTables()
        {
            var eu = Connector();

            Assert.Equal(new[] { "new:Nowe", "sent:Wysłane" }, eu.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            // Payment methods come back sorted, not in insert order: cod was inserted after
            // transfer.
            Assert.Equal(new[] { "cod:Pobranie", "transfer:Przelew" }, eu.GetPaymentMethodsCommand().Payments.Select(s => s.id + ":" + s.name));
            Assert.Equal(new[] { "dpd:Kurier DPD", "inpost:Paczkomat" }, eu.GetShippingMethodsCommand().ShippingMethods.Select(s => s.id + ":" + s.name));
        }

        [Fact]
        public void SetsTheStatusOfAKnownOrder()
        {
            var eu = Connector();

            var results = eu.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 1, status = "sent" }, new OrderStatusFlag { order_id = 99, status = "sent" } }).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            // Order 1 now joins EU/2 in the sent list, newest first.
            Assert.Equal(new[] { "EU/2", "EU/1" }, eu.GetOrderListCommand(new List<int>(), new List<string> { "sent" }, 10).Orders.Select(o => o.sub_id));
        }

        [Fact]
        public void ListsGetsCreatesUpdatesAndAssignsSymbolsOfProducts()
        {
            var eu = Connector();

            // Read before the new product is created, so only the two seeded products appear.
            var list = eu.GetProductsListCommand(0, false).ProductListItem;
            // The first product gets id 3, returned as its message. The second has no name, so the
            // database's null-column error comes back as its message.
            var created = eu.CreateProductsCommand(new List<Product> {
                new Product { local_id = 5, symbol = "SRB-3", name = "Śrubokręt", quantity = 4, Price = new Price { price_gross = 9.99m, vat_rate = 23 }, image_urls = new List<string> { "http://img.example/a.jpg" } },
                new Product { local_id = 6, symbol = "X" } }, null, null, null).Results;
            var updated = eu.UpdateProductsCommand(new List<Product> { new Product { local_id = 1, id = 1, name = "Młotek duży", quantity = 7, Price = new Price { price_gross = 30, vat_rate = 8 } } },
                null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null).Results.Single();
            // Updating the images of the unknown product 99 returns the connector's not-found
            // message naming the id.
            var unknownImages = eu.UpdateProductsCommand(new List<Product> { new Product { local_id = 99, id = 99, image_urls = new List<string> { "http://img.example/b.jpg" } } },
                null, null, false, false, false, false, true, false, false, false, false, false, false, false, false, null).Results.Single();
            // Product 2 takes the new symbol; 99 is unknown and fails.
            var assigned = eu.AssignProductSymbolCommand(new List<ProductSymbolAssignment> { new ProductSymbolAssignment { product_id = 2, symbol = "KLC-22" }, new ProductSymbolAssignment { product_id = 99, symbol = "Z" } }).Results;
            // Ids 1 to 3 exist after the creation above, and 99 ends up in Errors.
            var products = eu.GetProductsCommand(new List<long> { 1, 2, 3, 99 }, new List<long>(), false, true, 0);

            Assert.Equal(new[] { "MLT-1", "KLC-2" }, list.Select(p => p.symbol));
            Assert.Equal(new[] { "3", "Column 'name' cannot be null" }, created.Select(r => r.message));
            Assert.True(updated.success);
            Assert.Equal("Nie znaleziono rekordu o ID 99", unknownImages.message);
            Assert.Equal(new[] { true, false }, assigned.Select(r => r.success));
            // Product 1 keeps its name but takes quantity 7, gross 30 and rate 8 from the update.
            // Product 2 shows its assigned symbol, and product 3 is the created one.
            Assert.Equal(new[] { Tuple.Create("MLT-1", "Młotek", 7m, 30m, 8m), Tuple.Create("KLC-22", "Klucz", 3m, 12.3m, 23m), Tuple.Create("SRB-3", "Śrubokręt", 4m, 9.99m, 23m) },
                products.Products.Select(p => Tuple.Create(p.symbol, p.name, p.quantity.Value, p.Price.price_gross, p.Price.vat_rate)));
            Assert.Equal(new[] { "http://img.example/a.jpg" }, products.Products[2].image_urls);
            Assert.Equal(99, products.Errors.Single().id);
            // Category 2 lists category 1 as its parent, and the root reports 0.
            Assert.Equal(new[] { "1:0", "2:1" }, eu.GetCategoriesCommand(0).Categories.Select(c => c.id + ":" + c.parent_id));
        }

        [Fact]
        public void AnAccountListWithABadEntryIsRefused()
        {
            // The account list is parsed when the connector is built, so the non-numeric entry
            // makes the factory call fail.
            Assert.Throws<FormatException>(() => Connector("7;x"));
        }
    }
}

/*
 * Exercises the Telvatro connector end to end against a StubHost that serves JSON files written
 * into a temporary folder for each test. Each test gets a proxy through Connector. Connector first
 * rewrites the shared settings file and then asks BrokerProxy's factory for a Telvatro proxy, so
 * the settings must be in place before the proxy is built. The tests cover listing and reading
 * orders, the shop's status, payment and shipping lists, writing statuses and import markers,
 * reading products and options, creating and updating products, and a failed login. Writes are
 * checked by reading them back through a second connector.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Telvatro
{
    /// <summary>
    /// The Settings collection keeps these tests from running in parallel with other classes that
    /// rewrite the single settings file at SOLVONIX_Broker.Settings.FilePath.
    /// </summary>
    [Collection("Settings")]
    public class TelvatroTests : IDisposable
    {
        /// <summary>
        /// A unique folder under the temp path for each test instance, holding the stub's data;
        /// Dispose deletes it recursively.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Telvatro stand-in with three orders (one older than the date window) and two products, the second
        // with two options.
        public TelvatroTests()
        {
            // Files go in a telvatro subfolder, the same name later passed to host.Url to build
            // the service URL.
            var dir = Path.Combine(data, "telvatro");
            Directory.CreateDirectory(dir);
            // Order dates are relative to now and use the sortable "s" format, e.g. daysAgo(40)
            // gives a local timestamp 40 days back, so the date-window test holds on any day.
            Func<int, string> daysAgo = d => DateTime.Now.AddDays(-d).ToString("s");
            // Single quotes in the literals become double quotes before writing, which avoids
            // escaping but means no value here may contain an apostrophe.
            Action<string, string> write = (name, json) => File.WriteAllText(Path.Combine(dir, name + ".json"), json.Replace('\'', '"'));
            // This password is Connector's default; the failed-login test passes a different one.
            write("credentials", "[{'username': 'admin', 'password': 'tajne'}]");
            write("order_statuses", "[{'id': 1, 'opt_name': 'Nowe'}, {'id': 2, 'opt_name': 'Wysłane'}]");
            write("users", "[{'id': 5, 'username': 'jan@example.com'}]");
            write("payment_types", "[{'id': 1, 'name': 'Przelew'}, {'id': 2, 'name': 'Pobranie'}]");
            // Order 1 has two product lines, a discount on the first, a delivery and one payment.
            // Order 2 has no registered user but a client e-mail and a billing company. Order 3 is
            // 40 days old and falls outside the default date window.
            write("orders", @"[
                {'id': 1, 'number': '1', 'created_at': '" + daysAgo(1) + @"', 'order_status_id': 1, 'sf_guard_user_id': 5, 'order_currency_shortcut': 'PLN', 'total_amount': 60,
                 'order_delivery_name': 'Kurier', 'order_delivery_cost': 15, 'order_delivery_tax': 23, 'client_request_invoice': true, 'order_user_data_billing_name': 'Jan',
                 'order_user_data_billing_surname': 'Nowak', 'order_user_data_billing_address': 'Polna 5', 'order_user_data_billing_country': 'Polska', 'order_user_data_delivery_country': 'Polska',
                 'products': [{'id': 11, 'product_id': 1, 'code': 'A-1', 'name': 'Kubek', 'price': 8.13, 'price_brutto': 10, 'vat': 23, 'quantity': 2, 'discount_in_percent': 10},
                              {'id': 12, 'product_id': 2, 'code': 'K-S', 'name': 'Koszulka S', 'price': 16.26, 'price_brutto': 20, 'vat': 23, 'quantity': 1}],
                 'payments': [{'id': 1, 'amount': 60, 'status': '1', 'cancel': '0', 'payment_opt_name': 'Przelew'}]},
                {'id': 2, 'number': 'Z2', 'created_at': '" + daysAgo(2) + @"', 'order_status_id': 2, 'sf_guard_user_id': 0, 'client_email': 'ewa@example.com', 'total_amount': 30,
                 'order_delivery_name': 'Paczkomat', 'order_delivery_cost': 0, 'order_user_data_billing_company': 'Lis sp. z o.o.',
                 'order_user_data_billing_country': 'PL', 'order_user_data_delivery_country': 'PL'},
                {'id': 3, 'number': '3', 'created_at': '" + daysAgo(40) + @"', 'order_status_id': 1, 'total_amount': 7, 'order_delivery_name': 'Poczta'}]");
            write("taxes", "[{'id': 1, 'vat': 23, 'is_default': '1'}, {'id': 2, 'vat': 8, 'is_default': '0'}]");
            write("products", @"[{'id': 1, 'code': 'A-1', 'name': 'Kubek', 'price': 8.13, 'price_brutto': 10, 'vat': 23, 'stock': 5, 'active': '1', 'man_code': '590'},
                {'id': 2, 'code': 'K', 'name': 'Koszulka', 'price': 24.39, 'price_brutto': 30, 'vat': 23, 'stock': 0, 'active': '1'}]");
            // Option 23 has an empty code and price, and the listing test expects it to be missing
            // from the product list.
            write("options", @"[{'id': 21, 'product_id': 2, 'parent_id': 20, 'code': 'K-S', 'name': 'Rozmiar', 'value': 'S', 'price': '33', 'image_id': 2},
                {'id': 22, 'product_id': 2, 'parent_id': 20, 'code': 'K-M', 'name': 'Rozmiar', 'value': 'M', 'price': '35'},
                {'id': 23, 'product_id': 2, 'parent_id': 20, 'code': '', 'name': 'Rozmiar', 'value': 'XL', 'price': ''}]");
            // Image 2 belongs to product 2, and option 21 points at it through image_id.
            write("images", "[{'id': 1, 'product_id': 1, 'image': 'AQI=', 'is_default': '1'}, {'id': 2, 'product_id': 2, 'image': 'AwQ=', 'is_default': '1'}]");
            write("currencies", "[{'id': 1, 'name': 'EUR'}]");
            // The empty parent_id of the top category is expected to read back as parent 0.
            write("categories", "[{'id': 1, 'name': 'Kuchnia', 'parent_id': ''}, {'id': 3, 'name': 'Kubki', 'parent_id': 1}]");
            // The stub host is started only after all files exist.
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// more is pasted inside the JSON object just before the closing brace, so it must begin
        /// with a comma, as in the calls that add TelvatroMaxDateOffset or the wholesale and
        /// currency marks.
        /// </summary>
        BrokerProxy Connector(string password = "tajne", string more = "")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, @"{""TelvatroServiceUrl"": """ + host.Url("telvatro") + @""", ""TelvatroUsername"": ""admin"",
                ""TelvatroPassword"": """ + password + @""", ""TelvatroDiscountInfoInNotes"": ""true""" + more + "}");
            // Each call rewrites the settings file before creating a proxy, so a proxy built by a
            // later call sees that call's settings.
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Telvatro);
        }

        public void Dispose()
        {
            // Disposal runs settings first, then the host, then the data folder, so the host is
            // stopped before its folder is removed.
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsOrdersOfTheStatusesWithinTheDateWindow()
        {
            var telvatro = Connector();

            // With the default window, only order 1 of the status-1 orders is listed; order 3 also
            // has status 1 but is 40 days old.
            Assert.Equal(new[] { 1L }, telvatro.GetOrderListCommand(null, new List<string> { "1" }, 10).Orders.Select(o => o.id));
            // A 60-day offset widens the window enough to include order 3, and asking for statuses
            // 1 and 2 adds order 2.
            var orders = Connector(more: @", ""TelvatroMaxDateOffset"": ""60""").GetOrderListCommand(null, new List<string> { "1", "2" }, 10).Orders;
            Assert.Equal(new[] { 3L, 2L, 1L }, orders.Select(o => o.id));
            // sub_id carries the shop's order number, which differs from the id for order 2.
            Assert.Equal("Z2", orders[1].sub_id);
            // Order 2 has no billing name, so the customer name comes from the billing company.
            Assert.Equal("Lis sp. z o.o.", orders[1].customer_name);
            Assert.Equal("Wysłane", orders[1].Status.name);
        }

        [Fact]
        public void ReadsAnOrderWithPaymentDeliveryAndDiscountNote()
        {
            // Id 99 does not exist, so it is expected as the one entry in Errors while orders 1
            // and 2 are still read.
            var result = Connector().GetOrdersCommand(new List<long> { 1, 2, 99 }, null);

            var order = result.Orders[0];
            // Order 1's e-mail comes from the users file through sf_guard_user_id 5, and the
            // country name in the order is expected back as the ISO code PL.
            Assert.Equal("jan@example.com", order.CustomerPayment.email);
            Assert.Equal("PL", order.CustomerPayment.country_iso_code);
            Assert.Equal("Przelew", order.payment_method);
            Assert.Equal(60m, order.payment_amount);
            Assert.True(order.want_invoice);
            // Positions are the two products, the delivery and an extra-cost line. The asserted
            // extra cost of 5 equals total_amount 60 minus 2 × 10 + 20 + 15, which leaves the 10%
            // discount out of the sum. The discount appears as a note instead, with
            // TelvatroDiscountInfoInNotes set to true.
            Assert.Equal(new[] { "A-1", "K-S", "Kurier", "Koszt dodatkowy" }, order.Positions.Select(p => p.symbol ?? p.name));
            Assert.Equal("Rabat 10%", order.Positions[0].notes);
            Assert.Equal(5m, order.Positions[3].Price.price_gross);
            // Order 2 has no user, so its e-mail comes from client_email.
            Assert.Equal("ewa@example.com", result.Orders[1].CustomerPayment.email);
            Assert.Equal(99, result.Errors.Single().id);
        }

        [Fact]
        public void StatusesPaymentAndShippingMethodsComeFromTheShop()
        {
            var telvatro = Connector();

            // Status ids and names come from order_statuses, while payment method ids are the
            // payment type names.
            Assert.Equal(new[] { "1:Nowe", "2:Wysłane" }, telvatro.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            Assert.Equal(new[] { "Przelew", "Pobranie" }, telvatro.GetPaymentMethodsCommand().Payments.Select(p => p.id));
            // Only two delivery names are expected, those of orders 1 and 2, not the one on the
            // 40-day-old order 3.
            Assert.Equal(new[] { "Paczkomat", "Kurier" }, telvatro.GetShippingMethodsCommand().ShippingMethods.Select(m => m.name));
        }

        [Fact]
        public void WritesStatusAndImportMarkerShownOnTheNextRead()
        {
            var telvatro = Connector();

            // Status 9 is not in order_statuses, so the second flag is expected to fail while the
            // first succeeds and reports the new status name.
            var status = telvatro.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 1, status = "2" }, new OrderStatusFlag { order_id = 2, status = "9" } });
            var marked = telvatro.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 1, notes1 = "FV 1/2026" } });

            Assert.Equal(new[] { true, false }, status.Results.Select(r => r.success));
            Assert.Equal("Wysłane", status.Results[0].message);
            Assert.True(marked.Results.Single().success);
            // A fresh connector lists status-2 orders, which now include order 1 because of the
            // status write above.
            var order = Connector().GetOrderListCommand(null, new List<string> { "2" }, 10).Orders.Single(o => o.id == 1);
            Assert.True(order.imported);
            Assert.Equal("FV 1/2026", order.document);
            // The order URL is the service URL plus the backend edit path and the order id.
            Assert.Equal(host.Url("telvatro") + "backend.php/order/edit/id/1", telvatro.GetOrderUrl(1, null));
        }

        [Fact]
        public void ListsAndReadsProductsAndOptions()
        {
            var telvatro = Connector();

            // Options follow the products in the list, with negative ids (option 21 as -21) and
            // their product's id as parent_id; option 23, which has no code, is left out.
            var list = telvatro.GetProductsListCommand(0, false).ProductListItem;
            // GetProductsCommand takes product ids and option ids separately, and option ids keep
            // the negative form used in the list.
            var products = telvatro.GetProductsCommand(new List<long> { 1 }, new List<long> { -21 }, true, true, 0).Products;

            Assert.Equal(new[] { "1:A-1", "2:K", "-21:K-S", "-22:K-M" }, list.Select(p => p.id + ":" + p.symbol));
            Assert.Equal(new long?[] { 0, 0, 2, 2 }, list.Select(p => p.parent_id));
            // An option's name joins the product name with the option's name and value.
            Assert.Equal("Koszulka (Rozmiar: S)", list[2].name);
            Assert.Equal(new byte[] { 1, 2 }, products[0].images.Single());
            Assert.Equal(5m, products[0].quantity);
            // products[1] is option 21, whose own price of 33 is used rather than its product's
            // 30.
            Assert.Equal(33m, products[1].Price.price_gross);
            Assert.Equal(new byte[] { 3, 4 }, products[1].images.Single());
            Assert.Equal(new[] { "0:Kuchnia", "1:Kubki" }, telvatro.GetCategoriesCommand(0).Categories.Select(c => c.parent_id + ":" + c.name));
            Assert.EndsWith("backend.php/product/edit/id/2", telvatro.GetProductUrl(2, false));
        }

        [Fact]
        public void CreatesNewCodesAndUpdatesPricesStockAndOptions()
        {
            // HURT and EUR are set as the wholesale-A and currency-price marks, matching the marks
            // in the ExtendedPrices XML below.
            var telvatro = Connector(more: @", ""TelvatroWholesaleA"": ""HURT"", ""TelvatroCurrencyPrices"": ""EUR""");
            var prices = XElement.Parse("<ExtendedProperties><ExtendedPrices><IndividualPrice><mark>HURT</mark><price>7</price></IndividualPrice>" +
                "<IndividualPrice><mark>EUR</mark><price>3</price></IndividualPrice></ExtendedPrices></ExtendedProperties>");

            // The second product reuses the code K-M, already held by option 22, so its creation
            // is expected to fail. The first gets shop id 3, the next after products 1 and 2.
            var created = telvatro.CreateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "C-3", name = "Miska", enabled = true, quantity = 2, Price = new Price { price_gross = 12.3m, vat_rate = 8 }, categories = new List<int> { 3, 1 },
                    manufacturer = "Ikea", images = new List<byte[]> { new byte[] { 5, 6 } }, ExtendedProperties = new XElement("ExtendedProperties") },
                new Product { local_id = 2, symbol = "K-M", name = "Koszulka M", Price = new Price { price_gross = 1, vat_rate = 23 } },
            }, null, null, null);
            // Updating by symbol finds A-1 as product 1 and K-M as option 22 of product 2,
            // reported as "1" and "2 / 22".
            var updated = telvatro.UpdateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "A-1", Price = new Price { price_gross = 11, vat_rate = 23 }, quantity = 7, ExtendedProperties = prices },
                new Product { local_id = 2, symbol = "K-M", Price = new Price { price_gross = 40, vat_rate = 23 }, quantity = 1 },
            }, null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null);
            telvatro.UpdateFinalVariantDataCommand();

            Assert.Equal(new[] { true, false }, created.Results.Select(r => r.success));
            Assert.Equal("3", created.Results[0].message);
            Assert.Equal(new[] { "1", "2 / 22" }, updated.Results.Select(r => r.message));
            var products = Connector().GetProductsCommand(new List<long> { 3, 1 }, new List<long>(), false, true, 0).Products;
            // Net prices follow from gross and VAT rate rounded to cents: 12.3 / 1.08 = 11.388…
            // gives 11.39, and 11 / 1.23 = 8.943… gives 8.94.
            Assert.Equal(new[] { 12.3m, 11m }, products.Select(p => p.Price.price_gross));
            Assert.Equal(new[] { 11.39m, 8.94m }, products.Select(p => p.Price.price_net));
            Assert.Equal(7m, products[1].quantity);
            Assert.Equal(new byte[] { 5, 6 }, products[0].images.Single());
            // The fresh reader lists products before asking for option -22, the same order of
            // calls as in the listing test.
            var reader = Connector();
            reader.GetProductsListCommand(0, false);
            var options = reader.GetProductsCommand(new List<long>(), new List<long> { -22 }, false, false, 0).Products;
            Assert.Equal(40m, options.Single().Price.price_gross);
            // After UpdateFinalVariantDataCommand, product 2 is expected at 33, the price of
            // option S, rather than its stored 30 or option M's new 40.
            Assert.Equal(33m, reader.GetProductsCommand(new List<long> { 2 }, new List<long>(), false, false, 0).Products.Single().Price.price_gross);
        }

        [Fact]
        public void WrongPasswordFailsWithTheShopsFault()
        {
            // The exception message is the fault text the shop returns for a bad login, passed
            // through unchanged.
            var ex = Assert.ThrowsAny<Exception>(() => Connector("zle").GetOrderStatusesCommand());

            Assert.Equal("Błędny login lub hasło.", ex.Message);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Allegro
{
    [Collection("Settings")]
    public class AllegroTests : IDisposable
    {
        /// <summary>
        /// The ids of the two paid checkout forms; tests pass them as sub_id and expect them back
        /// as the orders' sub_id.
        /// </summary>
        const string Paid = "29738e61-7f6a-11e8-ac45-09db60ede9d6", Cod = "4a1b2c3d-0000-11e8-ac45-09db60ede9d6";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and copy of
        /// the data, and changes to statuses, offers or tokens do not carry over.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings = new SettingsFile();

        // The stand-in with one application (tokens A1/R1), two offers with a GTIN and one without, two paid checkout
        // forms (one with an invoice and a pickup point, one with lines at 8 % and 23 %) and one not yet paid.
        public AllegroTests()
        {
            Directory.CreateDirectory(Path.Combine(data, "allegro"));
            Write("tokens", "[{'client_id': 'app1', 'client_secret': 'S3CRET', 'access_token': 'A1', 'refresh_token': 'R1'}]");
            Write("offers", @"[
                {'id': 7700000001, 'name': 'Kubek', 'ean': '5901234123457', 'external': {'id': 'KUB-300'}, 'parameters': [{'id': 225693, 'values': ['5901234123457']}], 'sellingMode': {'price': {'amount': '24.60'}},
                 'tax': {'percentage': '23.00'}, 'publication': {'status': 'ACTIVE'}},
                {'id': 7700000002, 'name': 'Talerz', 'ean': '5901234123464', 'external': {'id': 'TAL-27'}, 'parameters': [{'id': 245669, 'values': ['5901234123464']}], 'sellingMode': {'price': {'amount': '32.00'}},
                 'tax': {'percentage': '8.00'}, 'publication': {'status': 'INACTIVE'}},
                {'id': 7700000003, 'name': 'Widelec', 'sellingMode': {'price': {'amount': '5.00'}}}]");
            Write("checkout-forms", @"[
                {'id': '" + Paid + @"', 'status': 'READY_FOR_PROCESSING', 'fulfillment': {'status': 'NEW'},
                 'buyer': {'login': 'jan_k', 'firstName': 'Jan', 'lastName': 'Kowalski', 'address': {'city': 'Warszawa'}},
                 'payment': {'provider': 'P24', 'type': 'ONLINE', 'finishedAt': '2026-12-01T10:15:00Z'}, 'summary': {'totalToPay': {'amount': '61.60', 'currency': 'PLN'}},
                 'invoice': {'required': true, 'address': {'company': {'name': 'Kowalski Sp. z o.o.', 'taxId': '5250000000'}}},
                 'delivery': {'address': {'city': 'Warszawa'}, 'method': {'name': 'Paczkomaty InPost'}, 'cost': {'amount': '12.40'},
                              'pickupPoint': {'id': 'WAW01A', 'name': 'Paczkomat WAW01A', 'address': {'city': 'Warszawa'}}},
                 'lineItems': [{'id': 'l1', 'offer': {'id': '7700000001', 'name': 'Kubek', 'external': {'id': 'KUB-300'}}, 'quantity': 2, 'price': {'amount': '24.60'}, 'tax': {'rate': '23.00'}}]},
                {'id': '" + Cod + @"', 'status': 'READY_FOR_PROCESSING',
                 'buyer': {'login': 'ewa_n', 'address': {'city': 'Kraków'}}, 'payment': {'provider': 'PAYU', 'type': 'CASH_ON_DELIVERY'},
                 'summary': {'totalToPay': {'amount': '67.00', 'currency': 'PLN'}}, 'delivery': {'address': {'city': 'Kraków'}, 'method': {'name': 'Kurier DPD'}, 'cost': {'amount': '15.00'}},
                 'lineItems': [{'id': 'l2', 'offer': {'id': '7700000002', 'name': 'Talerz'}, 'quantity': 1, 'price': {'amount': '32.00'}, 'tax': {'rate': '8.00'}, 'boughtAt': '2026-12-02T08:30:00Z'},
                               {'id': 'l3', 'offer': {'id': '7700000003', 'name': 'Widelec'}, 'quantity': 4, 'price': {'amount': '5.00'}, 'tax': {'rate': '23.00'}}]},
                {'id': 'unpaid', 'status': 'BOUGHT', 'buyer': {'login': 'ola', 'address': {}}, 'summary': {'totalToPay': {'amount': '0'}}}]");
            host = new StubHost(0, data);
        }

        void Write(string name, string json)
        {
            // The seed JSON is written with single quotes so it reads easily inside verbatim
            // strings, and every single quote becomes a double quote here, so seed values must not
            // contain apostrophes.
            File.WriteAllText(Path.Combine(data, "allegro", name + ".json"), json.Replace('\'', '"'));
        }

        BrokerProxy Connector(string accessToken = "A1", object more = null)
        {
            var values = JObject.FromObject(new { AllegroApiUrl = host.Url("allegro"), AllegroClientId = "app1", AllegroClientSecret = "S3CRET", AllegroAccessToken = accessToken, AllegroRefreshToken = "R1" });
            // Keys from the optional anonymous object are added or override these; with none, the
            // empty object adds nothing.
            values.Merge(JObject.FromObject(more ?? new object()));
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, values.ToString());
            // The file is written before the factory call so that the new connector is built from
            // these values.
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Allegro);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsPaidOrdersAndReadsThemWithVatAndPickupPoint()
        {
            // FromMinProductPosition gives the delivery line the lowest VAT rate among the order's
            // product lines, which the cod assertions below depend on.
            var allegro = Connector(more: new { AllegroShippingTaxMode = "FromMinProductPosition" });

            // The unpaid form with status BOUGHT is left out; the last assertion shows that
            // AllegroShowAllOrders brings the count to 3.
            var listed = allegro.GetOrderListCommand(new List<int>(), new List<string>(), 10).Orders;
            // The listed numeric id and the checkout form's sub_id lead to the same kind of order
            // through two different commands.
            var paid = allegro.GetOrdersCommand(new List<long> { listed[0].id }, null).Orders.Single();
            var cod = allegro.GetOrdersBySubIdsCommand(new List<string> { Cod }, null).Orders.Single();

            Assert.Equal(new[] { Paid, Cod }, listed.Select(o => o.sub_id));
            // The paid form's fulfillment status NEW is shown with the name "Nowe".
            Assert.Equal("Nowe", listed[0].Status.name);
            Assert.Equal(61.60m, listed[0].total);
            Assert.Equal("5250000000", paid.CustomerPayment.vat_id);
            // The pickup point id comes from delivery.pickupPoint, and it is repeated at the start
            // of the last position's notes.
            Assert.Equal("WAW01A", paid.pickup_point);
            Assert.StartsWith("Punkt odbioru: WAW01A", paid.Positions.Last().notes);
            // Net is gross divided by 1 + rate, rounded to cents: 32.00 / 1.08 = 29.63 and 5.00 /
            // 1.23 = 4.07. The 15.00 delivery takes the lowest product rate, 8 %, so 15.00 / 1.08
            // = 13.89.
            Assert.Equal(new[] { 29.63m, 4.07m, 13.89m }, cod.Positions.Select(p => p.Price.price_net));
            Assert.Equal(new[] { 8m, 23m, 8m }, cod.Positions.Select(p => p.Price.vat_rate));
            Assert.Equal(3, Connector(more: new { AllegroShowAllOrders = "true" }).GetOrderListCommand(new List<int>(), new List<string>(), 10).Orders.Count);
        }

        [Fact]
        public void UnknownCheckoutFormIsALineError()
        {
            var result = Connector().GetOrdersBySubIdsCommand(new List<string> { "nie-ma" }, null);

            Assert.Empty(result.Orders);
            Assert.Contains("(404) NOT_FOUND", result.Errors.Single().error);
        }

        [Fact]
        public void StatusesPaymentsAndShippingsComeFromTheOrders()
        {
            var allegro = Connector();

            // SENT is listed with the name "Wysłane".
            Assert.Contains(allegro.GetOrderStatusesCommand().Statuses, s => s.id == "SENT" && s.name == "Wysłane");
            // Each payment id joins the form's payment provider and type with a space; the unpaid
            // form has no payment and adds nothing.
            Assert.Equal(new[] { "P24 ONLINE", "PAYU CASH_ON_DELIVERY" }, allegro.GetPaymentMethodsCommand().Payments.Select(p => p.id));
            // Shipping names come from delivery.method.name in form order.
            Assert.Equal(new[] { "Paczkomaty InPost", "Kurier DPD" }, allegro.GetShippingMethodsCommand().ShippingMethods.Select(p => p.name));
        }

        [Fact]
        public void FulfillmentStatusIsSetAndShownOnTheNextList()
        {
            var allegro = Connector();

            var results = allegro.SetOrderStatusCommand(new List<OrderStatusFlag> {
                new OrderStatusFlag { order_id = 1, sub_id = Cod, status = "SENT" }, new OrderStatusFlag { order_id = 2, sub_id = Paid, status = "(nowe)" } }).Results;

            Assert.True(results[0].success);
            Assert.Contains("(422) VALIDATION_ERROR", results[1].message);
            Assert.Equal(Cod, allegro.GetOrderListCommand(new List<int>(), new List<string> { "SENT" }, 10).Orders.Single().sub_id);
        }

        [Fact]
        public void InvoiceFileLandsOnTheFormThatAsksForOne()
        {
            var pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4");

            // Paid asks for an invoice and Cod does not, while the third entry sends a single byte
            // that is not a PDF.
            var results = Connector().UploadInvoicesCommand(new List<OrderInvoice> {
                new OrderInvoice { sub_id = Paid, local_invoice_number = "FV 1/2026", pdfInvoce = pdf },
                new OrderInvoice { sub_id = Cod, local_invoice_number = "FV 2/2026", pdfInvoce = pdf },
                new OrderInvoice { sub_id = Paid, local_invoice_number = "FV 3/2026", pdfInvoce = new byte[] { 1 } } }).Results;

            Assert.Matches(@"^OK \([0-9a-f-]{36}\)$", results[0].message);
            // A form that has no invoice request gets OK with a reason in brackets instead of an
            // upload.
            Assert.Equal("OK (to zamówienie nie może mieć dokumentu sprzedaży)", results[1].message);
            Assert.False(results[2].success);
            Assert.StartsWith("(422) INVALID_FILE", results[2].message);
        }

        [Fact]
        public void ListsAndReadsOffersBySymbol()
        {
            var allegro = Connector();

            // Symbols come from external.id, and Widelec has none so it is not listed. is_checked
            // is true for the ACTIVE offer and false for the INACTIVE one.
            var listed = allegro.GetProductsListCommand(0, false).ProductListItem;
            var read = allegro.GetProductsCommand(new List<long> { 7700000002, 7700000003 }, new List<long>(), false, false, 0);

            Assert.Equal(new[] { "KUB-300", "TAL-27" }, listed.Select(p => p.symbol));
            Assert.Equal(new[] { true, false }, listed.Select(p => p.is_checked));
            // 7700000002 costs 32.00 gross at 8 %, so its net is 29.63. 7700000003 has no external
            // id and becomes an error rather than a product.
            Assert.Equal(29.63m, read.Products.Single().Price.price_net);
            Assert.Equal("Pusty symbol oferty", read.Errors.Single().error);
            // With IdFieldShop = EAN, the symbols become the two offers' GTINs.
            Assert.Equal(new[] { "5901234123457", "5901234123464" }, Connector(more: new { IdFieldShop = "EAN" }).GetProductsListCommand(0, false).ProductListItem.Select(p => p.symbol));
        }

        [Fact]
        public void CreatesAnOfferOnlyForANewSymbol()
        {
            var allegro = Connector();
            // MIS-1 matches no offer, while kub-300 differs from the existing KUB-300 only in
            // case.
            var products = new List<Product> {
                new Product { local_id = 11, symbol = "MIS-1", name = "Miska", quantity = 5, Price = new Price { price_gross = 19.99m, vat_rate = 8 } },
                new Product { local_id = 12, symbol = "kub-300", name = "Kubek" } };

            var results = allegro.CreateProductsCommand(products, null, null, null).Results;
            // The result message for a created offer is the new offer id, and reading that offer
            // back gives the symbol, VAT rate and gross price that were sent.
            var created = allegro.GetProductsCommand(new List<long> { long.Parse(results[0].message) }, new List<long>(), false, false, 0).Products.Single();

            Assert.Equal("MIS-1", created.symbol);
            Assert.Equal(8m, created.Price.vat_rate);
            Assert.Equal(19.99m, created.Price.price_gross);
            // The existing offer is matched regardless of case and is reported with its id.
            Assert.Equal("Istnieje już oferta o ExternalId = 'KUB-300': 7700000001", results[1].message);
            // With the bogus token "stale" the symbol check fails with 401. Each product still
            // gets its own result, carrying its local_id and the error.
            var unchecked_results = Connector("stale").CreateProductsCommand(products, null, null, null).Results;
            Assert.Equal(new[] { 11L, 12L }, unchecked_results.Select(r => r.id));
            Assert.All(unchecked_results, r => Assert.StartsWith("Nie udało się sprawdzić produktu w sklepie: (401)", r.message));
        }

        [Fact]
        public void UpdatesPriceAndQuantityOfTheOfferWithTheSymbol()
        {
            // AllegroLimitQuantity caps the stock that is written to an offer.
            var allegro = Connector(more: new { AllegroLimitQuantity = "5" });

            // A quantity of 7.9 is above the limit of 5. BRAK matches no offer's external id.
            var results = Update(allegro, new Product { local_id = 1, symbol = "kub-300", quantity = 7.9m, Price = new Price { price_gross = 26, vat_rate = 8 } },
                                          new Product { local_id = 2, symbol = "BRAK", Price = new Price() });

            Assert.Equal("⌚ 7700000001", results[0].message);
            // A missing offer is a failed line with a message, not an exception.
            Assert.Equal("Nie znalazłem oferty o ExternalId = 'BRAK'", results[1].message);
            var offer = allegro.GetProductsCommand(new List<long> { 7700000001 }, new List<long>(), false, false, 0).Products.Single();
            Assert.Equal(26m, offer.Price.price_gross);
            Assert.Equal(8m, offer.Price.vat_rate);
            using (var web = new WebClient())
            {
                web.Headers["Authorization"] = "Bearer A1";
                Assert.Equal(5, (int)JObject.Parse(web.DownloadString(host.Url("allegro") + "sale/offers/7700000001"))["stock"]["available"]);
            }
        }

        [Fact]
        public void PendingUpdateIsFollowedToTheOffersValidation()
        {
            // With operation lookup on, each result reflects how the offer's validation ended
            // after the update, and not only whether the request was accepted.
            var allegro = Connector(more: new { AllegroOperationsLookup = "true", AllegroOperationsTimeout = "1" });

            var results = Update(allegro, new Product { local_id = 1, symbol = "KUB-300", Price = new Price { price_gross = 0, vat_rate = 23 } },
                                          new Product { local_id = 2, symbol = "TAL-27", Price = new Price { price_gross = 30, vat_rate = 8 } });

            // A gross price of 0 fails the offer's validation, and that message becomes the line's
            // failed result; TAL-27 at 30 passes and is reported by its offer id.
            Assert.Equal("Cena musi być większa od zera", results[0].message);
            Assert.False(results[0].success);
            Assert.Equal("7700000002", results[1].message);
        }

        static List<CommandResult> Update(BrokerProxy allegro, params Product[] products)
        {
            // The long argument list is the same for every update test here; only the products
            // change.
            return allegro.UpdateProductsCommand(products.ToList(), null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null).Results;
        }

        [Fact]
        public void RefreshesTheTokenOnlyWhenItIsNearItsExpiry()
        {
            // A1 is treated as due for renewal, so the refresh returns two tokens, and the first
            // works as the new access token.
            var tokens = ((Platforms.Allegro)Connector()).RefreshToken();

            Assert.Equal(2, tokens.Length);
            // A freshly issued token is not near expiry, so a refresh returns nothing, and the
            // token still works for calls.
            Assert.Empty(((Platforms.Allegro)Connector(tokens[0])).RefreshToken());
            Assert.Equal(2, Connector(tokens[0]).GetProductsListCommand(0, false).ProductListItem.Count);
            var ex = Assert.Throws<Exception>(() => ((Platforms.Allegro)Connector()).RefreshToken());
            Assert.Equal("(400) invalid_grant: Invalid refresh token: R1", ex.Message);
        }

        [Fact]
        public void RefreshWithoutTokensInMemoryUsesTheStoredOnes()
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, JObject.FromObject(new { AllegroApiUrl = host.Url("allegro"), AllegroClientId = "app1", AllegroClientSecret = "S3CRET" }).ToString());
            // This connector is built from settings without tokens, and then Connector() writes A1
            // and R1 to the same file.
            var allegro = (Platforms.Allegro)BrokerProxy.BrokerProxyFactory(StorePlatform.Allegro);
            Connector();

            // The refresh still succeeds, so the connector reads the stored tokens when it
            // refreshes, and not only when it is built.
            Assert.Equal(2, allegro.RefreshToken().Length);
        }

        [Fact]
        public void SignatureCopyWindowWritesTheGtinToTheTickedOffers()
        {
            var allegro = (Platforms.Allegro)Connector();
            var clicked = false;
            var started = DateTime.Now;
            // The window runs modal on this thread; a timer in its message loop clicks "Wykonaj" once the loaded list is
            // unlocked, then closes the "Zakończono" box and the window (or both after 20 s).
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // Both windows are looked up again on every tick; any open form other than the
            // signature window counts as the box that shows the run is done.
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<AllegroClient.SignatureCopyForm>().FirstOrDefault();
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                // The 20 s limit closes everything, so a stuck window cannot hang the test run.
                if (box != null || DateTime.Now - started > TimeSpan.FromSeconds(20))
                {
                    box?.Close();
                    form?.Close();
                }
                else if (!clicked && form != null && form.Controls.OfType<DataGridView>().Single().RowCount == 2 && form.Controls.OfType<ToolStrip>().All(t => t.Enabled))
                {
                    clicked = true;
                    // The click happens once, after the grid holds the two offers that have a GTIN
                    // and every toolbar is enabled again.
                    form.Controls.OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Wykonaj").PerformClick();
                }
            };
            timer.Start();
            allegro.SignatureCopyForm(null);
            timer.Dispose();

            // clicked shows that the run was started. The list now shows the GTINs as symbols, so
            // the window wrote them into both offers' external ids.
            Assert.True(clicked);
            Assert.Equal(new[] { "5901234123457", "5901234123464" }, allegro.GetProductsListCommand(0, false).ProductListItem.Select(p => p.symbol));
        }

        [Fact]
        public void OrderAndOfferAddressesCarryTheirIds()
        {
            var allegro = Connector();

            // The order address is built from the sub_id alone, and the offer address from the
            // offer id.
            Assert.Equal("https://allegro.pl/moje-allegro/sprzedaz/zamowienia/" + Cod, allegro.GetOrderUrl(1, Cod));
            Assert.Equal("https://allegro.pl/oferta/7700000001", allegro.GetProductUrl(7700000001, false));
        }
    }
}

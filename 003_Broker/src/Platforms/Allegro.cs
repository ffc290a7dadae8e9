/*
 * Adapts the Allegro marketplace REST client to the broker's common command interface. It covers
 * offers, orders, order statuses, invoices and access tokens, and most other commands throw
 * NotImplementedAllegro. Product symbols are matched to offers by the offer's external id, which
 * is upper-cased for case-insensitive matching, or by a GTIN parameter, depending on
 * context.productIdField. Orders get a numeric id from the hash of their string id, and the static
 * order_ids_mapping translates it back. GetOrderListCommand fills that mapping, so
 * GetOrdersCommand, and SetOrderStatusCommand without a sub_id, need it to have run first for
 * those ids. Offer updates that the platform has not yet accepted can be polled until a configured
 * timeout.
 */
using AllegroClient;
using AllegroClient.Config;
using AllegroClient.REST_Types;
using Broker.BrokerTypes;
using Erpbox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Broker.Platforms
{
    /// <summary>
    /// Each instance owns a Context and a REST client built from it; the two static dictionaries
    /// are shared by every instance in the process.
    /// </summary>
    public class Allegro : BrokerProxy
    {
        /// <summary>
        /// Thrown by every command this platform does not support, with a Polish user-facing
        /// message that points to support.
        /// </summary>
        public class NotImplementedAllegro : NotImplementedException
        {
            public NotImplementedAllegro() : base("Ta funkcja obecnie nie jest dostępna dla platformy 'Allegro'. Jeśli jesteś zainteresowany, skontaktuj się z wsparcie.example")
            {
            }

            /// <summary>
            /// Names the unsupported feature, for example "Kategorie" when UpdateProductsCommand is
            /// asked to update categories.
            /// </summary>
            public NotImplementedAllegro(string text) : base($"'{text}' obecnie nie jest dostępny dla platformy 'Allegro'. Jeśli jesteś zainteresowany, skontaktuj się z wsparcie.example")
            {
            }
        }

        private Context context;
        private AllegroRESTClient client;
        private const string NoweZamowienie = "(nowe)";
        
        /// <summary>
        /// Maps the hash-code order id handed to callers back to the platform's string order id;
        /// entries are added by GetOrderListCommand and no code here removes them.
        /// </summary>
        private static Dictionary<long, string> order_ids_mapping = new Dictionary<long, string>();
        /// <summary>
        /// Cache of offer id to GTIN symbol used by GetEANForOffer(string); an empty symbol is
        /// cached as well, so it is not fetched again.
        /// </summary>
        private static Dictionary<string, string> offer_ean_mapping = new Dictionary<string, string>();

        /// <summary>
        /// Parameter ids searched, in this order of preference by first match in the offer's
        /// parameter list, for a GTIN value.
        /// </summary>
        private static long[] gtin_parameter_ids = new long[] { 225693, 245669, 245673 };

        public Allegro(StorePlatform storePlatform) : base(storePlatform)
        {
            // The second argument is passed as true whenever the context is built from a store
            // platform, here and in RefreshToken.
            context = new Context(storePlatform, true);
            client = new AllegroRESTClient(context);
        }

        public Allegro(ConfigPage configPage) : base(configPage)
        {
            // The cast throws InvalidCastException if the page is not a ConnectionSettings, such
            // as one created by GetConfigPage.
            var c = (ConnectionSettings)configPage;
            context = c.GetBrokerContext();
            client = new AllegroRESTClient(context);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.Urls;
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Creates a new offer per product only when no existing offer carries its symbol; each
        /// product gets exactly one CommandResult, with the new offer id as message on success.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            var results = new CommandResults();

            List<GetSaleOffersResult.Offer> offers;
            // Looks up existing offers for all symbols in batches; a batch that fails adds failed
            // results to results before this loop runs.
            var product_mapping = TranslateProductSymbolsToIdsBySignature(Products, ref results, out offers);
            // A product whose lookup failed keeps that failed result and gets no offer, since an
            // offer for its symbol may already exist.
            var lookup_failed = results.Results.Select(r => r.id).ToList();
            
            foreach (var product in Products)
            {
                if (lookup_failed.Contains(product.local_id.Value)) continue;
                var result = new CommandResult();
                result.success = true;

                result.id = product.local_id.Value;
                // Upper-cased because the mapping keys are upper-cased external ids.
                var symbol = product.symbol?.ToUpper();

                try
                {
                    // An existing offer for the symbol turns into a per-product failure listing
                    // the offer ids, rather than creating a duplicate.
                    if (product_mapping.ContainsKey(symbol) && product_mapping[symbol].Any())
                    {
                        throw new Exception($"Istnieje już oferta o {context.productIdField:F} = '{symbol}': {string.Join(", ", product_mapping[symbol])}");
                    }
                    var item_id = client.CreateOffer(product);
                    result.message = item_id.ToString();
                }
                catch (Exception e)
                {
                    result.message = e.Message;
                    result.success = false;
                }
                finally {
                    results.Results.Add(result);
                }
            }
            return results;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedAllegro();
        }

        public override void Dispose()
        {
        }

   
        /// <summary>
        /// Fills the shop-notes template from context.shop_notes by plain text replacement; a
        /// placeholder whose value is missing becomes an empty string, e.g.
        /// "{buyer_login}/{payment_id}" with no payment gives "abc/" for login "abc".
        /// </summary>
        private string InsertShopNotes(GetOrderDetailsResult item)
        {
            var sn = context.shop_notes ?? "";
            sn = sn.Replace("{item_id}", item.id ?? "");
            sn = sn.Replace("{message_to_seller}", item.messageToSeller ?? "");
            sn = sn.Replace("{buyer_email}", item.buyer?.email ?? "");
            sn = sn.Replace("{payment_id}", item.payment?.id ?? "");
            sn = sn.Replace("{buyer_login}", item.buyer?.login ?? "");
            sn = sn.Replace("{pickup_point}", GetDeliveryNotes(item));
            sn = sn.Replace("{seller_note}", item.note?.text ?? "");
			return sn;
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedAllegro();
        }

        public override ConfigPage GetConfigPage()
        {
            var c = new ConnectionSettings();
            c.storePlatform = storePlatform;

            return c;
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Lists orders and records each one's string id in order_ids_mapping under its hash-code
        /// id, so later calls that receive only the numeric id can find the order.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            var result = new GetOrderListCommandResult();

            // A limit equal to this exact value returns an empty list without contacting the
            // platform.
            if (limit == 68858065) return result;

            // odfiltruj statusy, one nie istnieją w Allegro
            order_statuses?.Remove("ALL");

            // The platform has no "ALL" status, so it was removed above before the statuses are
            // passed here as a filter.
            var checkout_forms = client.GetOrdersList(order_statuses, limit);

            foreach (var order in checkout_forms)
            {
                var item = new OrderListItem();
                // The numeric id is the string id's hash code; sub_id keeps the real id.
                item.id = order.id.GetHashCode();
                item.sub_id = order.id;
                // The platform reports UTC; the list shows local time.
                item.date = TimeZoneInfo.ConvertTimeFromUtc(order.lastOrderDate, TimeZoneInfo.Local);
                item.customer_name = order.buyer.login + " (" + order.buyer.firstName + " " + order.buyer.lastName + ")";
                item.currency = order.payment?.paidAmount?.currency ?? "PLN";
                // The note source is chosen by configuration: the buyer's message or the seller's
                // own note, with null becoming "".
                item.notes = (context.order_list_note_source == Context.OrderListNoteSources.MessageToSeller ? order.messageToSeller : order.note?.text) ?? "";
                item.total = order.summary?.totalToPay?.amount ?? 0;
                // Orders without a fulfillment status get the "(nowe)" placeholder as both id and
                // name.
                item.Status = new IdNamePair(order.fulfillment?.status ?? NoweZamowienie, order.fulfillment?.status ?? NoweZamowienie);
                if (order.fulfillment?.status != null)
                {
                    // Replaces the raw status id with its display name; this fetches the full
                    // status list from the platform again for every order that has a status.
                    var status_name = GetOrderStatusesCommand().Statuses.Where(s => s.id == item.Status.id).FirstOrDefault()?.name;
                    if (status_name != null)
                        item.Status.name = status_name;
                }
                
                result.Orders.Add(item);
                order_ids_mapping[item.id] = item.sub_id;
            }

            return result;
        }

        /// <summary>
        /// Per-order failures become LineErrors keyed by the numeric id, so one bad order does not
        /// stop the rest.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();
           
            foreach (var oid in order_ids)
            {
                try
                {
                    // An id never seen by GetOrderListCommand makes the dictionary indexer throw
                    // KeyNotFoundException, which the catch reports as that order's error.
                    var sub_id = order_ids_mapping[oid];
                    if (sub_id == null) throw new Exception($"Nie znalazłem w pamięci podręcznej identyfikatora zamówienia '{oid}'");
                    var order = client.GetOrder(sub_id);
                    Order res_order = CollectOrder(order);
	                result.Orders.Add(res_order);
                }
                catch (Exception e)
                {
                    result.Errors.Add(new LineError() { id = oid, error = e.Message, inner_exception = e });
                }
            }

            return result;
        }

        /// <summary>
        /// Fetches the offer only on a cache miss and stores the result, so each offer id costs at
        /// most one request per process.
        /// </summary>
        private string GetEANForOffer(string id)
        {
            if (offer_ean_mapping.ContainsKey(id))
                return offer_ean_mapping[id];
            var offer = client.GetOffer(id);
            var symbol = GetEANForOffer(offer);
            offer_ean_mapping[id] = symbol;
            return symbol;
        }

        /// <summary>
        /// Returns the first value of the first parameter whose id is in gtin_parameter_ids, or ""
        /// when the offer is null or has no such parameter.
        /// </summary>
        private string GetEANForOffer(GetSaleOffersResult.Offer offer)
        {
            var symbol = offer?.parameters
                             .Where(p => gtin_parameter_ids.Contains(p.id))
                             .FirstOrDefault()?.values?.FirstOrDefault() ?? "";
            return symbol;
        }

        /// <summary>
        /// Builds the pickup-point line used both in the {pickup_point} shop-notes placeholder and
        /// as the shipping position's notes; returns "" when there is no pickup point.
        /// </summary>
        private static string GetDeliveryNotes(GetOrderDetailsResult order)
        {
            if (order.delivery.pickupPoint != null)
                return $"Punkt odbioru: {order.delivery.pickupPoint.id} ({order.delivery.pickupPoint.name}), {order.delivery.pickupPoint.address.street} {order.delivery.pickupPoint.address.zipCode} {order.delivery.pickupPoint.address.city}";
            return string.Empty;
        }

        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var result = new GetOrderStatusesCommandResult();
            result.Statuses = client.GetOrderStatuses().Select(s => new IdNamePair(s.Key, s.Value)).ToList();
            return result;
        }

        /// <summary>
        /// The payment methods are whatever "provider type" pairs occur in up to 1000 fetched
        /// orders, deduplicated and sorted, with id and name equal; methods not used in those
        /// orders do not appear.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var result = new GetPaymentMethodsCommandResult();

            var forms = client.GetOrdersList(null, 1000);
            var payments = forms.Select(o => $"{o.payment?.provider} {o.payment?.type}".Trim()).Where(p => !string.IsNullOrEmpty(p)).Distinct().OrderBy(p => p);
            result.Payments = new List<IdNamePair>(payments.Select(p => new IdNamePair(p, p)));
            return result;
        }

        /// <summary>
        /// Only include_descriptions aborts the whole command; every other failure is recorded as a
        /// per-product LineError keyed by the requested id.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var result = new GetProductsCommandResult();

            if (include_descriptions)
            {
                throw new Exception("Dla platformy 'Allegro' pobieranie opisów nie jest obecnie możliwe.");
            }

            foreach (var pid in product_ids)
            {
                try
                {

                    var offer = client.GetOffer(pid.ToString());
                    var product = new Product();
                    product.id = offer.id;
                    product.name = offer.name;
                    // The symbol source must match the one used when matching symbols, or callers
                    // cannot pair products with offers.
                    if (context.productIdField == Context.ProductIdField.ExternalId)
                    {
                        product.symbol = offer.external?.id;
                    }
                    else
                    {
                        product.symbol = GetEANForOffer(offer);
                    }
                    if (string.IsNullOrWhiteSpace(product.symbol))
                    {
                        throw new Exception("Pusty symbol oferty");
                    }

                    product.Price = new Price();
                    // Takes the first price that is set: the buy-now price, then the minimal
                    // price, then the starting price, and 0 if none exists.
                    product.Price.price_gross = offer.sellingMode.price?.amount ?? offer.sellingMode.minimalPrice?.amount ?? offer.sellingMode.startingPrice?.amount ?? 0;
                    // Falls back to the configured default rate when the offer carries no tax
                    // percentage.
                    product.Price.vat_rate = offer.tax?.percentage ?? context.default_vat_rate;
                    // Price is entered gross, so the net value is derived afterwards through
                    // FromGrossToNet(2).
                    product.Price.FromGrossToNet(2);

                    product.url = client.CreateOfferUrl(offer.id.Value);

                    // The primary image comes first, followed by every image in the offer's image
                    // list.
                    if (include_images)
                    {
                        product.image_urls = new List<string>();
                        if (!string.IsNullOrEmpty(offer.primaryImage?.url))
                        {
                            product.image_urls.Add(offer.primaryImage?.url);
                        }
                        if (offer.images != null && offer.images.Any())
                        {
                            product.image_urls.AddRange(offer.images.Select(img => img.url));
                        }
                    }
                    result.Products.Add(product);
                }
                catch (Exception ex)
                {
                    result.Errors.Add(new LineError() { id = pid, error = ex.Message, inner_exception = ex });
                }
            }

            return result;
        }

        /// <summary>
        /// Lists all sale offers as product list items; offers without a usable symbol are left out
        /// so that every listed item can be matched by symbol.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var result = new GetProductsListCommandResult();

			var offers = client.GetSaleOffers();
			foreach (var offer in offers)
			{
				var product = new ProductListItem();
				product.id = offer.id.Value;
				// is_checked carries the offer's active state as reported by IsActive.
				product.is_checked = offer.IsActive();
				product.name = offer.name;
				if (context.productIdField == Context.ProductIdField.ExternalId)
				{
					product.symbol = offer.external?.id;
				}
				else
				{
					// In GTIN mode each offer not yet cached costs one extra GetOffer request.
					product.symbol = GetEANForOffer(product.id.ToString());
				}

                // avoid empty symbols
                if (string.IsNullOrWhiteSpace(product.symbol))
                    continue;

				result.ProductListItem.Add(product);
			}

			return result;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedAllegro();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Sets each order's fulfillment status and reports per order; the message is the requested
        /// status on success, or the flag text plus the error on failure.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            var result = new CommandResults();

            foreach (var ns in OrderStatusFlags)
            {
                var res = new CommandResult();
                res.id = ns.order_id;
                res.success = true;
                res.message = ns.status;
                try
                {
                    // An explicit sub_id is used as is; without one the numeric id must be in
                    // order_ids_mapping from an earlier GetOrderListCommand, or the lookup throws
                    // and the order fails.
                    var sub_id = string.IsNullOrEmpty(ns.sub_id) ? order_ids_mapping[ns.order_id] : ns.sub_id;
                    client.SetOrderFulfillmentStatus(sub_id, ns.status);
                }
                catch (Exception e)
                {
                    res.success = false;
                    res.message = $"{ns}: {e.Message}";
                }
                finally {
                    result.Results.Add(res);
                }
            }

            return result;
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            return new CommandResults();
        }

        /// <summary>
        /// Updates quantity, price with tax, and name of every offer matching each product's
        /// symbol. Unsupported flags abort before any request is made.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            var result = new CommandResults();
            var pending_offer_update_results = new List<OfferUpdateResult>();

            if (update_categories) throw new NotImplementedAllegro("Kategorie");
            if (update_attributes) throw new NotImplementedAllegro("Atrybuty");
            if (update_ean) throw new NotImplementedAllegro("Kody kreskowe");
            if (update_manufacturer) throw new NotImplementedAllegro("Producenci");
            if (update_desc) throw new NotImplementedAllegro("Opisy");
            if (update_images) throw new NotImplementedAllegro("Zdjęcia");
            if (update_weight) throw new NotImplementedAllegro("Wagi");
            if (update_url) throw new NotImplementedAllegro("Linki SEO");
            if (update_status) throw new NotImplementedAllegro("Statusy");
            if (update_short_desc) throw new NotImplementedAllegro("Krótkie opisy");

            // sprawdź czy nie ma pustych symboli
            foreach (var p in Products)
            {
                // Blank symbols get their failure here; the lookup below skips them and the main
                // loop produces no result for them, so they are not reported twice.
                if (string.IsNullOrWhiteSpace(p.symbol))
                {
                    result.Results.Add(new CommandResult { id = p.local_id.Value, message = "Pusty symbol produktu", success = false });
                    continue;
                }
            }

            List<GetSaleOffersResult.Offer> offers = null;
            // Offers collects every matching offer object, which the loop needs to read
            // publication status and numeric ids.
            var product_mapping = TranslateProductSymbolsToIdsBySignature(Products, ref result, out offers);

            
            foreach (var product in Products)
            {
                var res = new CommandResult();
                res.id = product.local_id.Value;
                res.success = true;

                int? update_offer_quantity = null;
                decimal? update_offer_price = null;
                decimal? update_offer_tax = null;
                string update_offer_name = null;

                if (update_quantity)
                {
                    // Fractions are dropped and the result is capped when limit_quantity is
                    // positive, e.g. 7.9 becomes 7, and with a limit of 5 it becomes 5; a limit of
                    // 0 disables the cap.
                    update_offer_quantity = (int)Math.Floor(product.quantity ?? 0m);
                    if (context.limit_quantity > 0)
                    {
                        if (update_offer_quantity > context.limit_quantity)
                            update_offer_quantity = context.limit_quantity;
                    }
                }
                if (update_price)
                {
                    update_offer_price = product.Price.price_gross;
                    update_offer_tax = product.Price.vat_rate;
                }
                if (update_name)
                {
                    update_offer_name = product.name;
                }

                string current_offer_id = null;

                // Upper-cased to match the mapping keys; a null symbol becomes "" and so finds no
                // offer.
                var fsymbol = product.symbol?.ToUpper() ?? "";

                try
                {
                    if (!product_mapping.ContainsKey(fsymbol) || product_mapping[fsymbol] == null || !product_mapping[fsymbol].Any())
                    {
                        // oferta nie istnieje
                        res = null;
                        // Leaving the iteration still runs the finally block; res was set to null
                        // so that block adds nothing, and the product is reported later among the
                        // lost offers.
                        continue;
                    }

                    res.message = string.Join("; ", product_mapping[fsymbol]);
                    // One product may map to several offers with the same external id; all of them
                    // are updated and the message lists their ids.
                    foreach (var item_id in product_mapping[fsymbol])
                    {
                        current_offer_id = item_id;
                        var items = offers.Where(o => o.id.ToString() == item_id);
                        foreach (var item in items)
                        {
                            // Passed so the update keeps an inactive offer inactive.
                            var ensure_inactive = item.publication?.status == "INACTIVE";
                            var offer_update_result = client.UpdateOffer(item.id.Value, update_offer_quantity, update_offer_price, update_offer_tax, 
                                                                         update_offer_name, ensure_inactive);
                            offer_update_result.local_product_id = res.id;
                            // An update not yet accepted goes into the pending list; when no
                            // polling timeout is configured, the clock mark is added at once
                            // because nothing will check it later.
                            if (!offer_update_result.accepted)
                            {
                                pending_offer_update_results.Add(offer_update_result);
                                if (context.operations_timeout == null)
                                    if (!res.message.StartsWith("⌚"))
                                        res.message = $"⌚ {res.message}";
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // current_offer_id names the offer being processed when the exception
                    // occurred.
                    res.success = false;
                    res.message = $"{current_offer_id}: {ex.Message}";
                }
                finally {
                    if (res != null) {
                        result.Results.Add(res);
                    }
                }
            }

            // Polling runs only after all products are sent, so one wait covers every pending
            // update.
            if (context.operations_timeout != null && pending_offer_update_results.Any())
                GetOperationsResults(pending_offer_update_results, result);

            // oferty, których nie znalazłem; a blank symbol or a failed lookup already has its result
            var lost_offers = Products.Except(Products.Where(p => product_mapping.Where(pm => pm.Value.Any()).Select(pm => pm.Key).Contains(p.symbol, StringComparer.CurrentCultureIgnoreCase)))
                .Where(p => !result.Results.Any(r => r.id == p.local_id.Value));
            // Lost offers are products whose symbol is not a key with at least one offer id,
            // compared case-insensitively, and that have no result yet, e.g. from a blank symbol
            // or failed lookup.
            foreach (var lost_offer in lost_offers)
            {
                var r = new CommandResult();
                r.id = lost_offer.local_id.Value;
                r.success = false;
                r.message = $"Nie znalazłem oferty o {context.productIdField:F} = '{lost_offer.symbol}'";
                result.Results.Add(r);
            }

            return result;
        }

        /// <summary>
        /// Polls pending offer operations until all are accepted or operations_timeout minutes
        /// pass, then marks with a clock those still pending. A null, zero or negative timeout
        /// returns at once, leaving results unchanged.
        /// </summary>
        private void GetOperationsResults(List<OfferUpdateResult> pending_offer_update_results, CommandResults ret)
        {
            if (context.operations_timeout == null || context.operations_timeout <= 0) return;
            var t0 = DateTime.Now;

            // With a timeout of 5, polling stops at 5 minutes after the start.
            var timeout_date = t0.AddMinutes(context.operations_timeout.Value);

            do
            {
                // The earliest retry_after is handled first, so sleeps are as short as possible.
                foreach (var offer_update_result in pending_offer_update_results.Where(o => !o.accepted).OrderBy(o => o.retry_after))
                {
                    if (DateTime.Now >= timeout_date)
                        break;

                    // Waits until the platform's suggested retry time before asking again.
                    if (offer_update_result.retry_after > DateTime.Now)
                        System.Threading.Thread.Sleep(offer_update_result.retry_after - DateTime.Now);

                    // Updates the same OfferUpdateResult object in place, including accepted,
                    // which the surrounding loop conditions read.
                    client.GetProductOfferOperation(offer_update_result);

                    // An accepted operation can still leave the offer with validation errors;
                    // these replace the message of every result for that local product and mark it
                    // failed.
                    if (offer_update_result.accepted)
                    {
                        // sprawdź poprawne parametry
                        var validations = client.GetProductOfferValidationErrors(offer_update_result.offer_id.ToString());
                        if (validations != null && validations.Any())
                        {
                            var results = ret.Results.Where(r => r.id == offer_update_result.local_product_id);
                            foreach (var failed_result in results)
                            {
                                failed_result.message = string.Join(". ", validations);
                                failed_result.success = false;
                            }
                        }
                    }
                }
            }
            while (pending_offer_update_results.Where(o => !o.accepted).Any() && DateTime.Now < timeout_date);

            // Anything still unaccepted at the deadline gets the clock mark, signalling that the
            // outcome is unknown rather than failed.
            foreach (var offer_update_result in pending_offer_update_results.Where(o => !o.accepted))
            {
                var results = ret.Results.Where(r => r.id == offer_update_result.local_product_id);
                foreach (var timed_out_result in results)
                {
                    timed_out_result.message = $"⌚ {timed_out_result.message}";
                }
            }

        }

        /// <summary>
        /// Returns upper-cased external id → list of offer id strings, and every matching offer in
        /// offers. Products with blank symbols are not queried. When commandResults is given, each
        /// product of a batch whose request throws gets a failed result.
        /// </summary>
        private Dictionary<string, List<string>> TranslateProductSymbolsToIdsBySignature(IEnumerable<Product> Products, ref CommandResults commandResults, out List<GetSaleOffersResult.Offer> offers)
        {
            offers = new List<GetSaleOffersResult.Offer>();
            var ret = new Dictionary<string, List<string>>();

            // Symbols are sent 50 per request; 120 non-blank symbols make Math.Ceiling(2.4) = 3
            // requests of 50, 50 and 20.
            var partitionSize = 50;

            for (int i = 0; i < Math.Ceiling((decimal)Products.Where(p => !string.IsNullOrWhiteSpace(p.symbol)).Count() / partitionSize); i++)
            {
                var part = Products.Where(p => !string.IsNullOrWhiteSpace(p.symbol)).Skip(i * partitionSize).Take(partitionSize).ToArray();
                try
                {
                    var items = client.GetSaleOffers(part.Select(p => p.symbol).ToArray());
                    foreach (var item in items)
                    {
                        // The key is always the external id, even in GTIN mode, so offers without
                        // one are not indexed.
                        if (string.IsNullOrWhiteSpace(item.external?.id))
                            continue;

                        var index_item_id = item.external.id.ToUpper(); // Allegro ignoruje wielkość liter
                        if (!ret.ContainsKey(index_item_id))
                        {
                            ret[index_item_id] = new List<string>();
                        }
                        // Duplicates are kept as separate entries, so one symbol can map to
                        // several offers.
                        ret[index_item_id].Add(item.id.ToString());

                        offers.Add(item);
                    }
                }
                catch (Exception e)
                {
                    if (commandResults != null)
                    {
                        foreach (var product in part)
                        {
                            commandResults.Results.Add(new CommandResult { id = product.local_id.Value, message = "Nie udało się sprawdzić produktu w sklepie: " + e.Message, success = false });
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Accepts only 8-, 12-, 13- or 14-digit strings.
        /// </summary>
        private static Regex _gtinRegex = new Regex(@"^(\d{8}|\d{12,14})$");
        /// <summary>
        /// Checks the GS1 check digit after left-padding to 14 digits. Weights 3 and 1 alternate
        /// from the left over the first 13 digits, e.g. "40123455" pads to "00000040123455", whose
        /// weighted sum is 45, giving check digit (10 - 5) % 10 = 5, which matches. A null code
        /// makes IsMatch throw.
        /// </summary>
        public static bool IsValidGtin(string code)
        {
            if (!_gtinRegex.IsMatch(code))
                return false;

            // Pad zeros to make 14 digits
            code = code.PadLeft(14, '0');

            // Calculate the checksum digit
            int[] a = code.Substring(0, 13).Select((c, i) => (c - '0') * (i % 2 == 0 ? 3 : 1)).ToArray();
            int sum = a.Sum();
            // The outer % 10 turns a remainder of 0 into check digit 0 instead of 10.
            int checksum = (10 - (sum % 10)) % 10;

            // Check against the last digit
            return checksum == int.Parse(code[13].ToString());
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Creates an invoice record for each order and uploads its PDF, reporting per order under
        /// the hash of the order's string id.
        /// </summary>
        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            var result = new CommandResults();

            foreach (var invoice in OrderInvoices)
            {
                var res = new CommandResult();
                res.id = invoice.sub_id.GetHashCode();
                res.message = "OK";
                res.success = true;
                try
                {
                    String invoice_id = null;
                    bool upload_invoice = true;
                    bool ok_not_required = false;
                    try
                    {
                        // The record must exist first because UploadInvoice needs the id it
                        // returns.
                        invoice_id = client.CreateInvoice(invoice.sub_id, "DokumentSprzedazy.pdf", invoice.local_invoice_number);
                    }
                    catch (Exception e)
                    {
                        // Only a web error whose message contains ORDER-WITHOUT-INVOICE counts as
                        // success without upload; any other error is rethrown to the outer catch.
                        if (e.InnerException != null && e.InnerException is System.Net.WebException)
                        {
                            // 400: Invalid Request (code = ORDER-WITHOUT-INVOICE)
                            if (e.Message?.Contains("ORDER-WITHOUT-INVOICE") ?? false)
                            {
                                ok_not_required = true;
                                upload_invoice = false;
                            }
                        }
                        if (!ok_not_required)
                        {
                            throw e;
                        }
                    }
                    // An empty invoice id is treated as a failure rather than uploading with it.
                    if (upload_invoice)
                    {
                        if (string.IsNullOrEmpty(invoice_id))
                            throw new ArgumentNullException("Pusty invoice_id");
                        client.UploadInvoice(invoice.sub_id, invoice_id, invoice.pdfInvoce);
                        res.message = $"OK ({invoice_id})";
                    }
                    else
                    {
                        res.message = $"OK (to zamówienie nie może mieć dokumentu sprzedaży)";
                    }
                }
                catch (Exception e)
                {
                    res.success = false;
                    // The stack trace is appended to the user-visible message.
                    res.message = e.Message + "\r\n" + e.StackTrace;
                }
                finally {
                    result.Results.Add(res);
                }
            }
            return result;
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedAllegro("Funkcja niedostępna dla platformy Allegro z uwagi na ograniczenia API");
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Declares which command groups this platform supports; most commands outside them throw
        /// NotImplementedAllegro.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.OrderList | Scope.Products | Scope.RealizeOrders | Scope.UploadInvoices | Scope.ProductList;
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedAllegro();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// The only SKU field offered is the external id.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string> { { "External_Id", "Kod w systemie zewnętrznym" } };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Opens the dialog modally over parent, handing it this instance's client.
        /// </summary>
        public void SignatureCopyForm(Form parent)
        {
            var f = new SignatureCopyForm(client);
            f.ShowDialog(parent);
        }

        /// <summary>
        /// Refreshes the access token when it expires within tokenLifetimeSeconds. Returns the new
        /// access and refresh tokens for the caller to store, or an empty array when no refresh
        /// happened or the tokens were saved to the token file.
        /// </summary>
        public string[] RefreshToken()
        {
            var refresh = true;
            try
            {
                // With no tokens at all, the context and client are rebuilt from the default
                // Allegro configuration, optionally loading tokens from the token file.
                if (context.access_token == null && context.refresh_token == null)
                {
                    context = new Context(StorePlatform.Allegro, true);
                    if (context.useTokenFile)
                    {
                        context.ReadTokensFromTokenFile();
                    }
                    client = new AllegroRESTClient(context);
                }
                // If the token cannot be read or any step above throws, refresh stays true and a
                // refresh is forced.
                var expire_date = AllegroRESTClient.GetTokenExpirationDate(context.access_token, context.serviceType);
                // E.g. with 3600 seconds as the lifetime, a token expiring in 50 minutes is
                // refreshed and one expiring in 2 hours is not.
                refresh = (expire_date - DateTime.Now).TotalSeconds <= context.tokenLifetimeSeconds;
            } catch {
            }
            if (refresh) {
                client.RefreshToken();
                var token_strings = new string[] { client.token, client.refresh_token };
				// In token-file mode the tokens are persisted here and the caller receives nothing
				// to store.
				if (context.useTokenFile)
				{
					context.access_token = client.token;
					context.refresh_token = client.refresh_token;
					context.SaveTokensToTokenFile();
					return new string[] { };
				}
				else
					return token_strings;
            }
            return new string[] {};
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedAllegro();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedAllegro();
        }

        /// <summary>
        /// Shipping methods are the distinct delivery method names in up to 1000 fetched orders, in
        /// first-seen order, with id and name equal.
        /// </summary>
        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            List<string> methods = new List<string>();

            var orders = client.GetOrdersList(null, 1000);

            foreach (var order in orders)
            {
                var method = order.delivery?.method?.name;
                if (string.IsNullOrWhiteSpace(method)) continue;
                if (!methods.Contains(method))
                {
                    methods.Add(method);
                }
            }

            var result = new GetShippingMethodsCommandResult { ShippingMethods = new List<IdNamePair>(methods.Select(m => new IdNamePair(m, m))) };
            return result;
        }

        /// <summary>
        /// Declares the advanced settings keys this platform reads, with their Polish labels and
        /// value types.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new[] {
                new AdvancedConfigItem("AllegroTestMode", "Tryb testowy Allegro", AdvancedConfigItem.ValueType.Logical),
                new AdvancedConfigItem("AllegroDefaultOfferInvoiceType", "Domyślny typ VAT dla ofert (VAT, VAT_MARGIN, WITHOUT_VAT, NO_INVOICE)", AdvancedConfigItem.ValueType.Text),
                new AdvancedConfigItem("AllegroUseDefaultVatRate", "Używaj domyślnej stawki VAT", AdvancedConfigItem.ValueType.Logical),
                new AdvancedConfigItem("AllegroDefaultVatRate", "Domyślna stawka VAT (wartość)", AdvancedConfigItem.ValueType.Number),
                new AdvancedConfigItem("AllegroLimitQuantity", "Limit wysyłanej ilości produktów", AdvancedConfigItem.ValueType.Number),
                new AdvancedConfigItem("AllegroPickupPointAsShippingAddress", "Pobierz punkt odbioru jako adres odbiorcy", AdvancedConfigItem.ValueType.Logical)
            };
        }

        /// <summary>
        /// Fetches orders directly by string id, so it does not depend on order_ids_mapping; errors
        /// are keyed by the id's hash, the same numeric id CollectOrder assigns.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            var result = new GetOrdersCommandResult();

            foreach (var sid in sub_ids)
            {
                try
                {
					var order = client.GetOrder(sid);
					var res_order = CollectOrder(order);
					result.Orders.Add(res_order);
				}
				catch (Exception e)
				{
					result.Errors.Add(new LineError { id = sid.GetHashCode(), error = e.Message, inner_exception = e });
				}
            }

            return result;
        }

        /// <summary>
        /// Maps platform order details to the broker Order: billing and shipping customers, line
        /// items with any additional services, and a final shipping position.
        /// </summary>
        private Order CollectOrder(GetOrderDetailsResult order)
        {
            var res_order = new Order();
            res_order.id = order.id.GetHashCode();
            res_order.sub_id = order.id;
            // The date is the payment finish time, otherwise the latest purchase time among line
            // items, with a missing purchase time counting as the current UTC time; it is then
            // converted to local time.
            res_order.date = TimeZoneInfo.ConvertTimeFromUtc((order.payment?.finishedAt ?? order.lineItems.Max(o => o.boughtAt ?? DateTime.UtcNow)), TimeZoneInfo.Local);
            res_order.currency = order.summary.totalToPay.currency;
            res_order.total = order.summary.totalToPay.amount;
            res_order.want_invoice = order.invoice?.required ?? false;
            res_order.notes = order.messageToSeller;
            res_order.Status = new IdNamePair(order.fulfillment?.status ?? NoweZamowienie, order.fulfillment?.status ?? NoweZamowienie);
            // Same "provider type" text as GetPaymentMethodsCommand, so the values match.
            res_order.payment_method = $"{order.payment.provider} {order.payment.type}".Trim();

            // payment
            res_order.CustomerPayment = new Customer();
            res_order.CustomerPayment.email = order.buyer.email;
            res_order.CustomerPayment.id = order.buyer.login;
            res_order.CustomerPayment.first_name = order.buyer.firstName;
            res_order.CustomerPayment.last_name = order.buyer.lastName;
            res_order.CustomerPayment.name = order.buyer.companyName;
            // The delivery phone is preferred even for the billing customer, with the buyer's
            // phone as fallback.
            res_order.CustomerPayment.phone = order.delivery.address.phoneNumber ?? order.buyer.phoneNumber;
            res_order.CustomerPayment.address = order.buyer.address.street;
            res_order.CustomerPayment.postcode = order.buyer.address.postCode;
            res_order.CustomerPayment.city = order.buyer.address.city;
            res_order.CustomerPayment.country_iso_code = order.buyer.address.countryCode;

            // When an invoice is required, the invoice address replaces the buyer's billing data;
            // company name and tax id become "" for a natural person.
            if (order.invoice != null && order.invoice.required)
            {
                res_order.CustomerPayment.first_name = order.invoice.address.naturalPerson?.firstName;
                res_order.CustomerPayment.last_name = order.invoice.address.naturalPerson?.lastName;
                res_order.CustomerPayment.name = order.invoice.address.company?.name ?? "";
                res_order.CustomerPayment.vat_id = order.invoice.address.company?.taxId ?? "";
                res_order.CustomerPayment.address = order.invoice.address.street;
                res_order.CustomerPayment.postcode = order.invoice.address.zipCode;
                res_order.CustomerPayment.city = order.invoice.address.city;
                res_order.CustomerPayment.country_iso_code = order.invoice.address.countryCode;
            }

            // shipping
            res_order.CustomerShipping = new Customer();
            res_order.CustomerShipping.email = order.buyer.email;
            res_order.CustomerShipping.id = order.buyer.login;
            res_order.CustomerShipping.first_name = order.delivery.address.firstName;
            res_order.CustomerShipping.last_name = order.delivery.address.lastName;
            res_order.CustomerShipping.name = order.delivery.address.companyName;
            res_order.CustomerShipping.phone = order.delivery.address.phoneNumber;
            res_order.CustomerShipping.address = order.delivery.address.street;
            res_order.CustomerShipping.postcode = order.delivery.address.zipCode;
            res_order.CustomerShipping.city = order.delivery.address.city;
            res_order.CustomerShipping.country_iso_code = order.delivery.address.countryCode;

            if (res_order.ExtendedProperties == null) res_order.ExtendedProperties = new Dictionary<string, object>();

            res_order.ExtendedProperties["payment_id"] = order.payment?.id ?? "";

            // The pickup point replaces the delivery address only when configured and the point
            // has a name; person names are cleared, so the point acts as the recipient.
            if (context.pickup_point_as_shipping_address)
            {
                if (order.delivery.pickupPoint != null && !string.IsNullOrEmpty(order.delivery.pickupPoint?.name))
                {
                    res_order.CustomerShipping.id = order.delivery.pickupPoint?.id ?? order.buyer.login;
                    res_order.CustomerShipping.name = order.delivery.pickupPoint?.name ?? "";

                    // ręcznie dodaj id paczkomatu do adresu (bo brakuje go w Allegro)
                    if (!(order.delivery.method?.name ?? "").ToLower().Contains("inpost"))
                    {
                        // The point id is appended to the name unless the delivery method name
                        // contains the text checked above; Trim removes the extra space when the
                        // name was empty.
                        res_order.CustomerShipping.name += $" {order.delivery.pickupPoint?.id}";
                        res_order.CustomerShipping.name = res_order.CustomerShipping.name.Trim();
                    }

                    res_order.CustomerShipping.first_name = "";
                    res_order.CustomerShipping.last_name = "";
                    res_order.CustomerShipping.address = order.delivery.pickupPoint?.address?.street ?? "";
                    res_order.CustomerShipping.postcode = order.delivery.pickupPoint?.address?.zipCode ?? "";
                    res_order.CustomerShipping.city = order.delivery.pickupPoint?.address?.city;
                }
            }

            // The pickup point id is set regardless of the setting above, or "" without one.
            res_order.pickup_point = order.delivery?.pickupPoint?.id ?? "";

            // positions
            res_order.Positions = new List<OrderPosition>();


            // When the default rate is not enabled, 0 is passed as the fallback to GetRate.
            var defaultVatRate = context.use_default_vat_rate ? context.default_vat_rate : 0m;
            foreach (var line_item in order.lineItems)
            {
                var op = new OrderPosition();
                op.type = OrderPosition.PositionType.Product;
                op.remote_line_id = line_item.id.GetHashCode();
                op.name = line_item.offer.name;
                // Lazy defers the offer request, so it is made only in GTIN mode, once per line
                // item.
                var lazy_offer = new Lazy<GetSaleOffersResult.Offer>(() => client.GetOffer(line_item.offer.id));
                if (context.productIdField == Context.ProductIdField.ExternalId)
                {
                    op.symbol = line_item.offer.external?.id;
                }
                else
                {
                    op.symbol = GetEANForOffer(lazy_offer.Value);
                }
                op.quantity = line_item.quantity;
                op.Price = new Price();
                op.Price.price_gross = line_item.price.amount;
                // GetRate resolves the line's tax rate, using defaultVatRate as the fallback
                // value.
                op.Price.vat_rate = GetOrderDetailsResult.Lineitem.Tax.GetRate(line_item.tax?.rate, defaultVatRate);
                decimal vat_rate = op.Price.vat_rate;
                op.Price.FromGrossToNet(2);

                res_order.Positions.Add(op);

                // Each additional service becomes its own position taking the parent line's VAT
                // rate.
                if (line_item.selectedAdditionalServices != null)
                {
                    foreach (var service in line_item.selectedAdditionalServices)
                    {
                        op = new OrderPosition();
                        op.type = OrderPosition.PositionType.Product;
                        op.name = service.name;
                        op.symbol = service.definitionId;
                        // E.g. a service total of 10.00 with quantity 3 gives a unit price of
                        // 3.33.
                        op.quantity = service.quantity;
                        op.Price = new Price();
                        // Unfortunately allegro treats single quantity position as multi unit position
                        op.Price.price_gross = Math.Round(service.price.amount / op.quantity, 2);
                        op.Price.vat_rate = vat_rate;
                        op.Price.FromGrossToNet(2);

                        res_order.Positions.Add(op);
                    }
                }

            }
            // sztuczna pozycja z kosztami wysyłki
            var shipping_position = new OrderPosition();

            shipping_position.type = OrderPosition.PositionType.Shipping;
            shipping_position.name = order.delivery.method.name;
            shipping_position.notes = order.delivery.method.name;
            shipping_position.quantity = 1.0m;
            shipping_position.Price = new Price();
            shipping_position.Price.price_gross = order.delivery.cost.amount;
            // Starts from the configured shipping rate; the tax modes below may replace it with a
            // rate taken from positions, services included.
            shipping_position.Price.vat_rate = context.default_shipping_vat_rate;

            // E.g. positions at 23, 8 and 5 give 23 for max, 5 for min and 5 for last.
            if (context.shipping_tax_mode == Context.ShippingTaxMode.FromMaxProductPosition)
            {
                shipping_position.Price.vat_rate = res_order.Positions.Max(p => p.Price.vat_rate);
            }

            if (context.shipping_tax_mode == Context.ShippingTaxMode.FromMinProductPosition)
            {
                shipping_position.Price.vat_rate = res_order.Positions.Min(p => p.Price.vat_rate);
            }

            if (context.shipping_tax_mode == Context.ShippingTaxMode.FromLastProductPosition)
            {
                // The last position is still a product or service, because the shipping position
                // is added only at the end.
                shipping_position.Price.vat_rate = res_order.Positions.LastOrDefault()?.Price?.vat_rate ?? shipping_position.Price.vat_rate;
            }

            shipping_position.Price.FromGrossToNet(2);

            // With a pickup point, the notes show the point's details instead of the method name.
            if (order.delivery.pickupPoint != null)
            {
                shipping_position.notes = GetDeliveryNotes(order);
            }

            if (order.delivery?.calculatedNumberOfPackages != null)
            {
                res_order.ExtendedProperties["calculatedNumberOfPackages"] = order.delivery?.calculatedNumberOfPackages ?? 0;
            }

            // Runs after the pickup-point fields are set, since the {pickup_point} placeholder
            // reads them.
            res_order.shop_notes = this.InsertShopNotes(order);

            // Added last so the tax-mode rules above saw only product and service positions.
            res_order.Positions.Add(shipping_position);

            return res_order;
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            return client.GetOfferUrl(product_id);
        }

        /// <summary>
        /// Only the string sub_id identifies the order; the numeric id is not used.
        /// </summary>
        public override string GetOrderUrl(long order_id, string sub_id)
        {
            return client.GetOrderUrl(sub_id);
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedAllegro();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedAllegro();
        }

        
        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // The tag reads the payment_id entry that CollectOrder stores in ExtendedProperties.
            return new[] { new IdNamePair("{ExtendedProperties[\"payment_id\"]}", "Identyfikator płatności") };
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedAllegro();
        }
    }
}

/*
 * Connects the broker to a Sellasist shop by turning broker commands into calls on a
 * SellasistRestClient, which is built from a Context, and by mapping the shop's REST types to the
 * broker's Product, Order, Category and result types and back. Context settings steer the mapping:
 * which field identifies products, how many days back orders are read, default VAT rates, the
 * shipping VAT mode and which description data cells to use. Batch commands handle each item
 * inside its own try block and add one CommandResult or LineError per item, so one bad item does
 * not stop the others. Reading orders goes through GetOrdersList over a date window ending one day
 * from now, and full orders are assembled by CollectOrder. Products and variants are read by
 * FetchProduct and FetchProductVariant, and variants find their parent through a static map that
 * is filled on first use and shared by every instance.
 */
using Broker;
using Broker.BrokerTypes;
using SellasistClient;
using SellasistClient.Config;
using SellasistClient.REST.Types;
using SellasistClient.REST.Types.Orders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Broker.Platforms
{
    /// <summary>
    /// Sellasist implementation of BrokerProxy; every remote call goes through restClient, and the
    /// settings that shape the mapping are read from context.
    /// </summary>
    internal class Sellasist : BrokerProxy
    {
        /// <summary>
        /// Set by both constructors from the same context, so the client and the mapping code
        /// always share one set of settings.
        /// </summary>
        private SellasistRestClient restClient;
        /// <summary>
        /// Supplies shop_url, product_id_field, orders_date_offset, tax settings, data cell names,
        /// pdf_field_id and the other options read throughout the class.
        /// </summary>
        private Context context;
        /// <summary>
        /// Variant id to parent product id; static, so it is shared by every instance in the
        /// process, and it is filled in full by the first GetParentProductId call.
        /// </summary>
        private static Dictionary<long, long> variants_to_products;

        public Sellasist(StorePlatform storePlatform) : base(storePlatform)
        {
            // The context is built from the store platform before the client, because the client
            // is constructed from it.
            this.context = new Context(storePlatform, true);
            this.restClient = new SellasistRestClient(this.context);
            // Sets TLS 1.2 on the process-wide ServicePointManager, which affects every later
            // HttpWebRequest connection in the application domain and not just this client.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public Sellasist(ConfigPage configPage) : base(configPage)
        {
            // The cast throws InvalidCastException unless the page passed in is a
            // ConnectionSettings, such as the page made by GetConfigPage.
            ConnectionSettings _settings = (ConnectionSettings)configPage;
            // The broker context comes from the saved settings, so this constructor works with
            // whatever values the page holds.
            this.context = _settings.GetBrokerContext();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.restClient = new SellasistRestClient(this.context);
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Creates products one by one after checking that the symbol is not blank, that no product
        /// or variant already uses it and that the name is not blank; on success the message holds
        /// the new remote id. ExtendedProperties, IndividualPrices and store_id are not read.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, dynamic ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            CommandResults _value = new CommandResults();
            
            foreach (Product _product in Products)
            {
                CommandResult _result = new CommandResult();
                // Starts as success and is set to false only in the catch, so any exception from
                // the checks or the remote calls marks this product as failed.
                _result.success = true;

                try
                {
                    // A product without a local id becomes a failed result line.
                    _result.id = _product.local_id.Value;

                    // Checked before the remote lookup, because a blank symbol cannot be resolved.
                    if(string.IsNullOrWhiteSpace(_product.symbol))
                    {
                        throw new Exception("Pusty symbol produktu");
                    }

                    // A symbol can match products and variants alike, and any match blocks
                    // creation.
                    var existing_products = this.restClient.ResolveProductSymbol(_product.symbol);
                    if (existing_products.Any())
                    {
                        // The message lists each match as "id" for a product or "id [parent_id]"
                        // for a variant, for example "15; 22 [15]". The same catch below handles
                        // it like any other exception.
                        throw new KeyNotFoundException(
                            "W sklepie istnieje już produkt lub wariant o takim symbolu (" +
                            string.Join("; ", existing_products.Select(item =>
                                item.type == ProductOrVariant.Type.product ? string.Format("{0}", item.id) :
                                    string.Format("{0} [{1}]", item.id, item.parent_id))) + ")");
                    }
                    
                    // The name is checked only after the symbol lookup, so a blank name still
                    // costs one remote call.
                    if(string.IsNullOrWhiteSpace(_product.name))
                    {
                        throw new Exception("Pusta nazwa produktu");
                    }
                    
                    // The product is created only after all three checks have passed.
                    long remote_product_id = this.restClient.CreateProduct(_product);
                    _result.message = remote_product_id.ToString();
                }
                catch (Exception _e)
                {
                    _result.success = false;
                    _result.message = _e.Message;
                    _result.message = _e.Message + " " + _e.StackTrace;
                }
                finally
                {
                    // In finally, so each input product adds exactly one result, in input order,
                    // whether or not it failed.
                    _value.Results.Add(_result);
                }
            }

            return _value;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedSellasist();
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Advanced settings this platform offers, each with a key, a Polish label and a value type
        /// (INTEGER or BOOLEAN).
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[] {
                new AdvancedConfigItem("Sellasist_GetOrdersMetadataLimit", "Limit zamówień przy pobieraniu metod płatności/dostawy", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("Sellasist_DefaultItemTaxRate", "Domyślna stawka VAT za przedmiot", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("Sellasist_DefaultShippingTaxRate", "Domyślna stawka VAT za usługę dostawy", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("Sellasist_StockMappingSuppliers", "Mapowanie magazynów na dostawców", AdvancedConfigItem.ValueType.BOOLEAN),
            };
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Maps shop categories to broker categories; a category with no parent gets parent_id 0.
        /// store_id is not used.
        /// </summary>
        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            GetCategoriesCommandResult _value = new GetCategoriesCommandResult();

            var _categories = this.restClient.GetCategories();
            _value.Categories = new List<Category>(
                _categories.Select(c => new Category
                {
                    id = c.id,
                    parent_id = c.parent ?? 0,
                    name = c.title
                })
            );

            return _value;
        }

        public override ConfigPage GetConfigPage()
        {
            ConnectionSettings _value = new ConnectionSettings();
            _value.storePlatform = this.storePlatform;
            return _value;
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Customer groups are taken straight from the shop's additional price fields.
        /// </summary>
        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            return this.restClient.GetAdditionalPriceFields();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedSellasist();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedSellasist();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Lists orders in a date window with the given numeric status ids. A status string that is
        /// not a number makes Convert.ToInt32 throw, which fails the whole command and not just one
        /// order.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            GetOrderListCommandResult _value = new GetOrderListCommandResult();

            // The window ends one day after now so that orders placed today fall inside it; for
            // example, at 10:00 with orders_date_offset 30, it runs from 29 days ago at 10:00 to
            // tomorrow at 10:00.
            DateTime _today = DateTime.Now.AddDays(1);
            DateTime _dateFrom = _today.AddDays(this.context.orders_date_offset * (-1));

            var _orders = this.restClient.GetOrdersList(
                order_statuses.Select(o => Convert.ToInt32(o)),
                limit,
                _today,
                _dateFrom);

            // The list is created before the loop, so an empty order response yields an empty list
            // and never null.
            _value.Orders = new List<OrderListItem>();

            foreach (var _order in _orders)
            {
                OrderListItem _item = new OrderListItem();
                _item.id = _order.id;
                _item.date = _order.date;
                _item.Status = new IdNamePair(_order.status.id.ToString(), _order.status.name);
                // If both parts are null, this yields a single space, which counts as whitespace,
                // so the company name is used instead.
                string customerName = _order.bill_address?.name + " " + _order.bill_address?.surname;
                if (string.IsNullOrWhiteSpace(customerName))
                {
                    customerName = _order.bill_address?.company_name;
                }
                // Gives "name surname (email)" or "company (email)", or just the email, or an
                // empty string if there is no email either.
                if (!string.IsNullOrWhiteSpace(customerName))
                {
                    _item.customer_name = customerName + " (" + _order.email + ")";
                }
                else
                {
                    _item.customer_name = _order.email ?? "";
                }
                // PLN is used when the order has no payment or the payment has no currency.
                _item.currency = _order.payment?.currency ?? "PLN";
                _item.notes = _order.comment;
                _item.total = _order.total;

                _value.Orders.Add(_item);
            }

            return _value;
        }

        /// <summary>
        /// Collects the distinct order source names from up to 5000 orders in the same date window,
        /// with no status filter. Orders with no source show as "(ręczne)", the same label
        /// CollectOrder uses.
        /// </summary>
        public IEnumerable<string> GetOrderSources()
        {
            DateTime _today = DateTime.Now.AddDays(1);
            int _limit = 5000;
            DateTime _dateFrom = _today.AddDays(this.context.orders_date_offset * (-1));

            var _orders = this.restClient.GetOrdersList(
                null,
                _limit,
                _today,
                _dateFrom
                );

            // Distinct uses the default case-sensitive string comparison, so names that differ
            // only in case are listed separately.
            return _orders.Select(o => o.source ?? "(ręczne)").Distinct();
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // Import markers live in the order notes, which is where SetOrdersAsImportedCommand
            // writes them through SetOrderDocumentNumber.
            return OrderMarkerStorage.OrderNotes;
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Fetches and maps each order on its own; any failure, including one inside CollectOrder,
        /// becomes a LineError that keeps the order id and the exception. vat_id_field is not used.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            GetOrdersCommandResult _value = new GetOrdersCommandResult();

            foreach (long order_id in order_ids)
            {
                try
                {
                    GetResult order = this.restClient.GetOrder(order_id);
                    _value.Orders.Add(this.CollectOrder(order));
                }
                catch (Exception _e)
                {
                    LineError _error = new LineError();
                    _error.id = order_id;
                    _error.error = _e.Message;
                    _error.inner_exception = _e;
                    _value.Errors.Add(_error);
                }
            }

            return _value;
        }

        /// <summary>
        /// Builds a broker Order from a full Sellasist order: both customers, product lines,
        /// discounts, a shipping line, an extra line for any remaining positive difference from the
        /// order total, and extended properties. bill_address and shipment_address are used without
        /// null checks, so a missing address throws, and GetOrdersCommand records that as a
        /// LineError.
        /// </summary>
        private Order CollectOrder(GetResult order) 
        {
            Order _value = new Order();
            
            // Gross sum of the product lines and the shipping line, compared with order.total at
            // the end.
            decimal cart_positions_total_gross = 0m;
            _value.id = order.id;
            _value.notes = order.comment;
            _value.date = order.date;
            _value.order_source = order.source ?? "(ręczne)";
            // Only an invoice value of exactly 1 counts as a request for an invoice.
            _value.want_invoice = order.invoice == 1;
            _value.Status = new IdNamePair(order.status.id.ToString(), order.status.name);
            _value.total = order.total;
            _value.payment_method = order.payment?.name;
            _value.currency = order.payment?.currency ?? "PLN";
            _value.CustomerPayment = new Customer();
            _value.CustomerShipping = new Customer();

            // The email is used as the customer id, so orders with the same email map to the same
            // customer id.
            _value.CustomerPayment.id = order.email;
            _value.CustomerPayment.first_name = order.bill_address.name;
            _value.CustomerPayment.last_name = order.bill_address.surname;
            _value.CustomerPayment.name = order.bill_address.company_name;
            _value.CustomerPayment.vat_id = order.bill_address.company_nip;
            _value.CustomerPayment.email = order.email;
            _value.CustomerPayment.phone = order.bill_address.phone;
            _value.CustomerPayment.postcode = order.bill_address.postcode;
            _value.CustomerPayment.city = order.bill_address.city;
            _value.CustomerPayment.address = order.bill_address.street;
            // PL is used when the address has no country.
            _value.CustomerPayment.country_iso_code = order.bill_address.country?.code ?? "PL";
            // Builds the address as street, then a space and the house number, then a slash and
            // the flat number; for example "Długa", "5", "12" gives "Długa 5/12". A flat number
            // with no house number gives "Długa/12".
            if(!string.IsNullOrWhiteSpace(order.bill_address.home_number))
                _value.CustomerPayment.address += " " + order.bill_address.home_number;
            if (!string.IsNullOrWhiteSpace(order.bill_address.flat_number))
                _value.CustomerPayment.address += "/" + order.bill_address.flat_number;

            _value.CustomerShipping.id = order.email;
            _value.CustomerShipping.first_name = order.shipment_address.name;
            _value.CustomerShipping.last_name = order.shipment_address.surname;
            _value.CustomerShipping.name = order.shipment_address.company_name;
            _value.CustomerShipping.vat_id = order.shipment_address.company_nip;
            _value.CustomerShipping.email = order.email;
            _value.CustomerShipping.phone = order.shipment_address.phone;
            _value.CustomerShipping.postcode = order.shipment_address.postcode;
            _value.CustomerShipping.city = order.shipment_address.city;
            _value.CustomerShipping.address = order.shipment_address.street;
            _value.CustomerShipping.country_iso_code = order.shipment_address.country?.code ?? "PL";
            if (!string.IsNullOrWhiteSpace(order.shipment_address.home_number))
                _value.CustomerShipping.address += " " + order.shipment_address.home_number;
            if (!string.IsNullOrWhiteSpace(order.shipment_address.flat_number))
                _value.CustomerShipping.address += "/" + order.shipment_address.flat_number;

            // When the shipping customer reports IsEmpty, the payment Customer object itself is
            // reused, so both properties then refer to the same instance.
            if (_value.CustomerShipping.IsEmpty())
            {
                _value.CustomerShipping = _value.CustomerPayment;
            }

            _value.tracking_number = order.tracking_number;

            decimal total_discount = 0m;
            _value.Positions = new List<OrderPosition>();
            // Cart lines with a negative price are treated as discounts: their absolute values are
            // summed and they add no position. For example, lines of 100 and -15 give one position
            // of 100 and a total discount of 15.
            foreach (var item in order.carts)
            {
                if(item.price < 0m)
                {
                    total_discount += Math.Abs(item.price);
                }
                else
                {
                    OrderPosition _position = new OrderPosition();
                    // The position symbol comes from the product id field chosen in the context.
                    // Any other value throws and fails the whole order, whereas FetchProduct keeps
                    // the plain symbol in that case.
                    if (this.context.product_id_field == Context.ProductIdField.Symbol)
                    {
                        _position.symbol = item.symbol;
                    }
                    else if (this.context.product_id_field == Context.ProductIdField.EAN)
                    {
                        _position.symbol = item.ean;
                    }
                    else if (this.context.product_id_field == Context.ProductIdField.catalog_number)
                    {
                        _position.symbol = item.catalog_number;
                    }
                    else
                        throw new ArgumentOutOfRangeException("product_id_field");
                    _position.name = item.name;
                    _position.remote_line_id = item.id;
                    _position.quantity = item.quantity;
                    _position.Price = new Price();
                    // price_gross is the unit price; the line total is worked out below as price
                    // times quantity.
                    _position.Price.price_gross = item.price;
                    // A line without its own tax rate uses the context's default item rate.
                    _position.Price.vat_rate = item.tax_rate ?? this.context.default_item_tax_rate;
                    _position.Price.FromGrossToNet(2);
                    _position.notes = item.additional_information;
                    _position.type = OrderPosition.PositionType.product;
                    _value.Positions.Add(_position);

                    // Adds the line's gross total, for example 2 × 49.99 = 99.98.
                    cart_positions_total_gross += (_position.Price.price_gross * _position.quantity);
                }
            }

            // Set only when there was at least one negative line; otherwise total_discount is left
            // as Order sets it.
            if (total_discount > 0m)
            {
                _value.total_discount = total_discount;
            }

            // The shipping VAT rate stays 0 unless a mode below sets it, and the extra-cost line
            // reuses it.
            decimal shipping_vat_rate = 0m;
            // szukamy stawki vat dla kosztu wysyłki
            try
            {
                // The custom mode uses the fixed rate from the context; the other modes derive the
                // rate from the product lines' rates.
                if(this.context.shippingTaxMode == Context.ShippingTaxMode.custom)
                {
                    shipping_vat_rate = this.context.shipping_tax_rate;
                }
                else if (this.context.shippingTaxMode == Context.ShippingTaxMode.max)
                {
                    // Max throws InvalidOperationException when there are no product lines (empty
                    // cart or only discount lines); the catch below then leaves the rate at 0.
                    shipping_vat_rate = _value.Positions.Where(p => p.type == OrderPosition.PositionType.product).Select(p => p.Price.vat_rate).Max();
                }
                else if (this.context.shippingTaxMode == Context.ShippingTaxMode.min)
                {
                    // Min behaves as Max does on an empty list, leaving the rate at 0.
                    shipping_vat_rate = _value.Positions.Where(p => p.type == OrderPosition.PositionType.product).Select(p => p.Price.vat_rate).Min();
                }
                else if (this.context.shippingTaxMode == Context.ShippingTaxMode.last)
                {
                    // LastOrDefault returns 0 for an empty list without throwing, so it takes the
                    // rate of the last product line or 0.
                    shipping_vat_rate = _value.Positions.Where(p => p.type == OrderPosition.PositionType.product).Select(p => p.Price.vat_rate).LastOrDefault();
                }
            }
            catch(InvalidOperationException) 
            { }

            // The shipping line is added only when the order has a shipment with a non-null total.
            if (order.shipment?.total != null)
            {
                OrderPosition _position = new OrderPosition();
                _position.remote_id = order.shipment?.id;
                _position.type = OrderPosition.PositionType.shipping;
                _position.name = order.shipment.name;
                _position.notes = order.shipment.name;
                // Shipping is one unit, so its gross price equals its line total.
                _position.quantity = 1;
                _position.Price = new Price();
                _position.Price.vat_rate = shipping_vat_rate;
                _position.Price.price_gross = order.shipment.total;
                _position.Price.FromGrossToNet(2);
                _value.Positions.Add(_position);

                cart_positions_total_gross += (_position.Price.price_gross * _position.quantity);
            }

            // The total minus the sum of lines, rounded to 2 places. Only a result above 0.01 adds
            // a line, so 0.01 itself, zero and negative results add nothing. For example, a total
            // of 120.00 with 100.00 of products and 15.00 of shipping gives a 5.00 "Koszt
            // dodatkowy" line at the shipping VAT rate.
            decimal order_difference = Math.Round(order.total - cart_positions_total_gross, 2);
            if (order_difference > 0.01m)
            {
                // wiersz "z kosmosu"
                OrderPosition _position = new OrderPosition();
                _position.type = OrderPosition.PositionType.other;
                _position.name = "Koszt dodatkowy";
                _position.quantity = 1;
                _position.Price = new Price();
                _position.Price.vat_rate = shipping_vat_rate;
                _position.Price.price_gross = order_difference;
                _value.Positions.Add(_position);
                _position.Price.FromGrossToNet(2);
            }

            // These eight keys are always present, holding an empty string when external_data or
            // the field is missing; they match the tags listed by GetAvailableTags.
            _value.ExtendedProperties = new Dictionary<string, object>();
            _value.ExtendedProperties["external_id"] = order.external_data?.external_id ?? "";
            _value.ExtendedProperties["external_login"] = order.external_data?.external_login ?? "";
            _value.ExtendedProperties["external_paytype"] = order.external_data?.external_paytype ?? "";
            _value.ExtendedProperties["external_account"] = order.external_data?.external_account ?? "";
            _value.ExtendedProperties["external_type"] = order.external_data?.external_type ?? "";
            _value.ExtendedProperties["external_shipment_name"] = order.external_data?.external_shipment_name ?? "";
            _value.ExtendedProperties["external_site"] = order.external_data?.external_site ?? "";
            _value.ExtendedProperties["external_user_id"] = order.external_data?.external_user_id ?? "";
            // The payment keys are set only when the order has payments. Every payment_id is
            // joined with ", ", while payment_data and payment_name skip empty entries.
            if (order.payments?.Any() == true)
            {
                _value.ExtendedProperties["payment_id"] = string.Join(", ", order.payments?.Select(p => p.payment_id));
                _value.ExtendedProperties["payment_data"] = string.Join(", ", order.payments?.Where(p => !string.IsNullOrEmpty(p.payment_data)).Select(p => p.payment_data));
                _value.ExtendedProperties["payment_name"] = string.Join(", ", order.payments?.Where(p => !string.IsNullOrEmpty(p.name)).Select(p => p.name));
            }

            // Additional fields are added under their own names. A later field with the same name
            // overwrites an earlier one, and a field named like a fixed key above replaces that
            // key's value. Fields with a blank name are skipped.
            if (order.additional_fields?.Any() == true)
            {
                foreach (var item in order.additional_fields)
                {
                    if (string.IsNullOrWhiteSpace(item.field_name))
                    {
                        continue;
                    }

                    _value.ExtendedProperties[item.field_name] = item.field_value;
                }
            }

            return _value;
        }

        /// <summary>
        /// Turns the shop's order statuses into IdNamePair entries, with the numeric id as a
        /// string.
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            GetOrderStatusesCommandResult _value = new GetOrderStatusesCommandResult();

            var _statuses = this.restClient.GetOrderStatuses();
            _value.Statuses = new List<IdNamePair>(
                _statuses.Select(s => new IdNamePair(
                    s.id.ToString(),
                    s.name.ToString()
                ))
            );

            return _value;
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // Trailing slashes are trimmed from shop_url, so "X/" and "X" both give
            // "X/admin/orders/edit/42" for order 42. sub_id is not used.
            return string.Format("{0}/admin/orders/edit/{1}",
                            this.context.shop_url.TrimEnd('/'),
                            order_id);
        }

        /// <summary>
        /// Pobiera formy płatności.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            // The shop's payment methods are inferred from recent orders: up to
            // get_orders_metadata_limit orders in the usual date window, with any status.
            GetPaymentMethodsCommandResult _value = new GetPaymentMethodsCommandResult();
            
            DateTime _today = DateTime.Now.AddDays(1);
            DateTime _dateFrom = _today.AddDays(this.context.orders_date_offset * (-1));

            var _orders = this.restClient.GetOrdersList(
                null,
                this.context.get_orders_metadata_limit,
                _today,
                _dateFrom);

            // Names are compared without regard to case and the first spelling seen is kept, so
            // "Przelew" and "przelew" give one entry.
            List<string> _seenMethodNames = new List<string>();

            foreach (var _order in _orders)
            {
                if (!string.IsNullOrEmpty(_order.payment?.name))
                {
                    if (!_seenMethodNames.Contains(_order.payment?.name, StringComparer.InvariantCultureIgnoreCase))
                    {
                        _seenMethodNames.Add(_order.payment?.name);
                    }
                }
            }

            // Each method uses its name as both id and display name, because no separate id is
            // taken from the orders.
            _value.Payments.AddRange(_seenMethodNames.Select(p => new IdNamePair(p, p)));
            
            return _value;
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Reads plain products first and then variants; each id fails on its own as a LineError.
        /// store_id is not used.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            GetProductsCommandResult _value = new GetProductsCommandResult();

            foreach (long product_id in product_ids)
            {
                try
                {
                    var remote_product = this.restClient.GetProduct(product_id);
                    var product = FetchProduct(remote_product, include_descriptions, include_images);
                    // local_id is the requested id, which may differ from the remote id when the
                    // product id field is not the shop id.
                    product.local_id = product_id;
                    if (include_images)
                    {
                        // For plain products, the list FetchProduct built from the original images
                        // is replaced by thumbnail URLs from a separate call; variants keep
                        // FetchProduct's list.
                        product.image_urls = new List<string>();
                        var images = this.restClient.GetProductImages(product_id);
                        if (images != null && images.Any())
                        {
                            product.image_urls.AddRange(images.Select(i => i.thumb_url));
                        }
                    }
                    _value.Products.Add(product);
                }
                catch (Exception _e)
                {
                    _value.Errors.Add(new LineError() { id = product_id, error = _e.Message, inner_exception = _e });
                }
            }

            // Holds each parent product for this call only, so several variants of one parent
            // fetch it once.
            Dictionary<long, SellasistClient.REST.Types.Products.GetResult> cached_products = new Dictionary<long, SellasistClient.REST.Types.Products.GetResult>();

            foreach (long variant_id in variant_ids)
            {
                try
                {
                    // Throws KeyNotFoundException for a variant missing from the static map, and
                    // that becomes this variant's LineError.
                    long parent_product_id = this.GetParentProductId(variant_id);
                    if (!cached_products.ContainsKey(parent_product_id))
                    {
                        cached_products[parent_product_id] = this.restClient.GetProduct(parent_product_id);
                    }
                    SellasistClient.REST.Types.Products.GetResult parent_product = cached_products[parent_product_id];
                    var variant = FetchProductVariant(variant_id, parent_product, include_descriptions, include_images);
                    variant.local_id = variant_id;
                    _value.Products.Add(variant);
                }
                catch (Exception _e)
                {
                    _value.Errors.Add(new LineError() { id = variant_id, error = _e.Message, inner_exception = _e });
                }
            }

            return _value;
        }

        /// <summary>
        /// Maps a variant by first mapping its parent through FetchProduct and then replacing the
        /// identity, symbol and price with the variant's own values.
        /// </summary>
        private Product FetchProductVariant(long variant_id, SellasistClient.REST.Types.Products.GetResult product, bool include_descriptions, bool include_images)
        {
            var _value = this.FetchProduct(product, include_descriptions, include_images);

            // Single throws unless exactly one variant of the parent has this id.
            var variant = product.variants.Where(v => v.id == variant_id).Single();
            // The parent's symbol, already taken from the configured id field, becomes the
            // variant's model; this must run before symbol is replaced below.
            _value.model = _value.symbol;
            _value.is_variant = true;
            // The parent id must be copied before id is replaced by the variant id.
            _value.parent_id = _value.id;
            _value.id = variant_id;
            _value.symbol = variant.symbol;
            if(this.context.product_id_field == Context.ProductIdField.EAN)
            {
                _value.symbol = variant.ean;
            }
            else if(this.context.product_id_field == Context.ProductIdField.catalog_number)
            {
                _value.symbol = variant.catalog;
            }
            // A variant price of 0 means the variant inherits the parent's gross price; for
            // example, a variant at 0 under a parent at 59.00 gets 59.00.
            _value.Price = new Price()
            {
                price_gross = variant.price != 0 ? variant.price : _value.Price.price_gross
            };

            // The VAT rate always comes from the parent product, with 0 when the parent has none,
            // and the net price is computed again for the new Price.
            _value.Price.vat_rate = product.vat ?? 0;
            _value.Price.FromGrossToNet(2);

            return _value;
        }

        /// <summary>
        /// Fills the static map from one call that lists all product variants, then answers from
        /// the map for every instance; an unknown variant id throws KeyNotFoundException.
        /// </summary>
        private long GetParentProductId(long variant_id)
        {
            if(variants_to_products == null)
            {
                var variants = this.restClient.GetProductsVariants();
                variants_to_products = new Dictionary<long, long>();
                foreach(var variant in variants)
                {
                    // If the response lists a variant id twice, the later entry wins.
                    variants_to_products[variant.id] = variant.product_id;
                }
            }

            if (!variants_to_products.ContainsKey(variant_id))
            {
                throw new KeyNotFoundException(string.Format("Wariant produktu #{0} nie jest powiązany z żadnym produktem nadrzędnym", variant_id));
            }

            return variants_to_products[variant_id];
        }

        /// <summary>
        /// Maps a shop product to a broker Product. The symbol comes from the configured id field,
        /// and any mode other than EAN or catalog_number keeps the plain symbol.
        /// </summary>
        private Product FetchProduct(SellasistClient.REST.Types.Products.GetResult product, bool include_descriptions, bool include_images)
        {
            Product _value = new Product();
            _value.id = product.id;
            _value.name = product.title;
            _value.symbol = product.symbol;
            if(this.context.product_id_field == Context.ProductIdField.EAN)
            {
                _value.symbol = product.ean;
            }
            else if (this.context.product_id_field == Context.ProductIdField.catalog_number)
            {
                _value.symbol = product.catalog_number;
            }

            _value.Price = new Price();
            _value.Price.price_gross = product.price;
            // A product with no VAT rate gets 0.
            _value.Price.vat_rate = product.vat ?? 0;
            _value.Price.FromGrossToNet(2);

            if (include_descriptions)
            {
                // Descriptions are picked by the data cell names set in the context; the content
                // of the first match is used, or null when none matches or there are no
                // descriptions.
                _value.description = product.description?.Where(pd => pd.datacell_name == this.context.datacell_description).FirstOrDefault()?.content;
                _value.short_description = product.description?.Where(pd => pd.datacell_name == this.context.datacell_description_short).FirstOrDefault()?.content;
            }

            if (include_images)
            {
                _value.image_urls = new List<string>(product.images.Select(img => img.original));
            }

            if(product.categories != null)
            {
                // The main category is moved to the front: List.Remove deletes its first
                // occurrence and Insert puts it at index 0, so [3, 7, 9] with main category 7
                // becomes [7, 3, 9]. A main category not in the list is still inserted.
                _value.categories = new List<int>(product.categories.Select(c => c.id));
                if (product.category_id.HasValue)
                {
                    _value.categories.Remove(product.category_id.Value);
                    _value.categories.Insert(0, product.category_id.Value);
                }
            }

            _value.ean = product.ean;
            // Only status 1 counts as enabled.
            _value.enabled = product.status == 1;
            _value.weight = product.weight;

            return _value;
        }

        /// <summary>
        /// Lists products for matching. A product with variants is listed only through its
        /// variants, each with parent_id and model set to the product's identifier.
        /// skip_variable_main_products and store_id are not read.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            GetProductsListCommandResult _value = new GetProductsListCommandResult();

            var _products = this.restClient.GetProductsList();

            foreach (var _product in _products)
            {
                ProductListItem _listElement = new ProductListItem();
                _listElement.id = _product.id;
                _listElement.name = _product.name;
                _listElement.symbol = _product.symbol;
                if (this.context.product_id_field == Context.ProductIdField.EAN)
                {
                    _listElement.symbol = _product.ean;
                }
                else if (this.context.product_id_field == Context.ProductIdField.catalog_number)
                {
                    _listElement.symbol = _product.catalog_number;
                }

                // A product without an identifier in the chosen field is skipped together with all
                // its variants, because this check runs before the variants are looked at.
                if (string.IsNullOrEmpty(_listElement.symbol))
                {
                    continue;
                }

                if (_product.variants?.Any() == true)
                {
                    foreach (var _variant in _product.variants)
                    {
                        ProductListItem _variantElement = new ProductListItem();
                        _variantElement.id = _variant.id;
                        _variantElement.parent_id = _listElement.id;
                        // Variants carry the parent's name, since no variant name is read here.
                        _variantElement.name = _product.name;
                        _variantElement.symbol = _variant.symbol;
                        _variantElement.model = _listElement.symbol;
                        if (this.context.product_id_field == Context.ProductIdField.EAN)
                        {
                            _variantElement.symbol = _variant.ean;
                        }
                        else if (this.context.product_id_field == Context.ProductIdField.catalog_number)
                        {
                            _variantElement.symbol = _variant.catalog_number;
                        }

                        // Only this variant is skipped; its siblings are still listed.
                        if (string.IsNullOrEmpty(_variantElement.symbol))
                        {
                            continue;
                        }

                        _variantElement.is_variant = true;

                        _value.ProductListItem.Add(_variantElement);
                    }
                }
                else
                {
                    _value.ProductListItem.Add(_listElement);
                }
            }

            return _value;
        }

        // Zwraca adres url strony z danymi produktu.
        public override string GetProductUrl(long product_id, bool is_variant)
        {
            // For a variant, the parent id is taken from the static variant map, because the admin
            // page is the parent's; "#tab_5" is then added to the URL to select that page's tab.
            long _parent_product_id = product_id;
            if (is_variant)
            {
                _parent_product_id = this.GetParentProductId(product_id);
            }

            string _url = string.Format("{0}/admin/catalog_products/edit/{1}",
                            this.context.shop_url.TrimEnd('/'),
                            _parent_product_id);

            if (is_variant)
            {
                _url += "#tab_5";
            }

            return _url;
        }

        /// <summary>
        /// Zwraca zasięg dostępnych metod
        /// </summary>
        /// <returns></returns>
        public override Scope GetScope()
        {
            // Product read, update and create, order read and update, and category read are the
            // scopes reported; customer scopes are not included.
            return Scope.ProductGet | Scope.ProductSet | Scope.ProductCreate |
                   Scope.OrderGet | Scope.OrderSet | 
                   Scope.CategoryGet;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            throw new NotImplementedSellasist();
        }

        public override Dictionary<string, string> GetSkuFields()
        {
            // The keys are spelled like the Context.ProductIdField members that the mapping code
            // checks.
            return new Dictionary<string, string>
            {
                { "Symbol", "Symbol towaru" },
                { "EAN", "Kod kreskowy" },
                { "catalog_number", "Numer katalogowy" }
            };
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            GetStoresCommandResult _value = new GetStoresCommandResult();

            // The stock_mapping_suppliers setting decides whether suppliers or storages are
            // reported as stores. A null response leaves Stores as GetStoresCommandResult sets it.
            if (this.context.stock_mapping_suppliers)
            {
                var _suppliers = this.restClient.GetSuppliers();
                if (_suppliers != null)
                {
                    _value.Stores = new List<IdNamePair>(
                        _suppliers.Select(s => new IdNamePair(s.id.ToString(), s.name)));
                }
            }
            else
            {
                var _storages = this.restClient.GetStorages();
                if (_storages != null)
                {
                    _value.Stores = new List<IdNamePair>(
                        _storages.Select(s => new IdNamePair(s.id.ToString(), s.title)));
                }
            }

            return _value;
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedSellasist();
        }

        // Oznacza zamówienia jako "Pobrane" w sklepie, w formacie [
        //{id: id_zamowienia, notes1: "fv0009/01/0823"},
        //{id: id_zamowienia2, notes1: "fv0009/01/0823"}
        //]
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            CommandResults _value = new CommandResults();

            foreach (var _flag in OrderImportFlags)
            {
                CommandResult _result = new CommandResult();
                // The result id is the order id, so the caller can match results to its flags.
                _result.id = _flag.order_id;
                _result.success = true;

                try
                {
                    // The notes1 text is added to the order's notes. Each order succeeds or fails
                    // on its own.
                    this.restClient.SetOrderDocumentNumber(_flag.order_id, _flag.notes1);
                }
                catch (Exception _e)
                {
                    _result.success = false;
                    _result.message = _e.Message;
                    _result.message = _e.Message + " " + _e.StackTrace;
                }
                finally
                {
                    _value.Results.Add(_result);
                }
            }

            return _value;
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedSellasist();
        }

        /// <summary>
        /// Passes an invoice request straight to the client; no result or errors are wrapped here.
        /// </summary>
        public void UploadDocument(SellasistClient.REST.Types.Invoices.PostRequest request)
        {
            this.restClient.UploadDocument(request);
        }

        /// <summary>
        /// Zmienia status zamówienia.
        /// Przykład listy pól <code>flagi</code>:
        /// [
        ///  {id: id_zamowienia, status: "5"},
        ///  {id: id_zamowienia2, status: "4"}
        /// ]
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            // Statuses are fetched once, before the loop, to turn status ids into names for the
            // result messages; a failure here throws out of the whole command.
            var status_list = this.restClient.GetOrderStatuses();

            CommandResults _value = new CommandResults();
            foreach (var flag in OrderStatusFlags)
            {
                CommandResult _result = new CommandResult();
                _result.id = flag.order_id;
                _result.success = true;

                try
                {
                    // A non-numeric status makes Convert.ToInt32 throw inside the try, so only
                    // that order fails.
                    this.restClient.SetOrderStatus(flag.order_id, Convert.ToInt32(flag.status));
                    // On success the message holds the new status name; if the id is not among the
                    // fetched statuses, the message stays unset.
                    var newStatus = status_list.Where(s => s.id == Convert.ToInt32(flag.status)).FirstOrDefault();
                    if(newStatus != null)
                    {
                        _result.message = newStatus.name;
                    }
                }
                catch (Exception _e)
                {
                    _result.success = false;
                    _result.message = _e.Message;
                    // A plain Exception keeps its message alone, while any derived exception type
                    // also gets its stack trace added.
                    if (_e.GetType() != typeof(Exception))
                    {
                        _result.message = _e.Message + " " + _e.StackTrace;
                    }
                }
                finally
                {
                    _value.Results.Add(_result);
                }
            }

            return _value;
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults UpdateProductsCommand(List<Product> Products, dynamic ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name = true, bool update_desc = true, bool update_price = true, bool update_quantity = true, bool update_images = true, bool update_categories = true, bool update_weight = true, bool update_url = true, bool update_status = true, bool update_attributes = true, bool update_short_desc = true, bool update_ean = true, bool update_manufacturer = true, List<int> store_ids = null)
        {
            CommandResults _value = new CommandResults();
            // The update flags are packed into one mode object that is passed to every client
            // update call.
            var mode_rest = new ProductUpdateMode(update_name, update_desc, update_price,
                update_quantity, update_images, update_categories, update_weight,
                update_url, update_status, update_attributes, update_short_desc, update_ean, update_manufacturer);

            // Attribute and SEO link updates are rejected before any product is touched. Both
            // flags default to true, so callers must pass false for both.
            if (mode_rest.update_attributes)
                throw new NotImplementedSellasist("Atrybuty");
            if (mode_rest.update_url)
                throw new NotImplementedSellasist("Linki SEO");

            foreach (var _product in Products)
            {
                CommandResult _result = new CommandResult();
                // Unlike in CreateProductsCommand, this runs outside the try, so a product without
                // local_id throws out of the whole command.
                _result.id = _product.local_id.Value;
                _result.success = true;

                try
                {
                    // One symbol can match several products and variants, and each match is
                    // updated.
                    var resolved_products = restClient.ResolveProductSymbol(_product.symbol);
                    if (!resolved_products.Any())
                    {
                        throw new KeyNotFoundException("W sklepie nie istnieje taki produkt");
                    }

                    foreach (var item in resolved_products)
                    {
                        if (item.type == ProductOrVariant.Type.product)
                        {
                            // Edycja produktu dla transportu REST
                            this.restClient.UpdateProduct(_product, item.id, mode_rest);
                            // Images are uploaded only for product matches, never for variants.
                            if (mode_rest.update_images)
                                this.restClient.UploadProductImages(_product, item.id, true);
                        }
                        else if (item.type == ProductOrVariant.Type.variant)
                        {
                            this.restClient.UpdateVariant(_product, item.id, item.parent_id, mode_rest);
                        }
                        else
                            throw new ArgumentOutOfRangeException("type");
                    }

                    // On success the message lists what was updated, in the same "id" or "id
                    // [parent_id]" format used by CreateProductsCommand.
                    _result.message = string.Join("; ",
                        resolved_products.Select(item =>
                            item.type == ProductOrVariant.Type.product ? string.Format("{0}", item.id) :
                                string.Format("{0} [{1}]", item.id, item.parent_id)));
                }
                catch (Exception _e)
                {
                    _result.success = false;
                    _result.message = _e.Message;
                    if (_e.GetType() != typeof(Exception))
                    {
                        _result.message = _e.Message + " " + _e.StackTrace;
                    }
                }
                finally
                {
                    _value.Results.Add(_result);
                }
            }

            return _value;
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedSellasist();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            // The order field that holds PDF documents must be a positive id; 0 or a negative
            // value fails the whole command before any upload.
            if (!(this.context.pdf_field_id > 0))
            {
                throw new Exception("Nie wskazano pola dodatkowego zamówienia dla dokumentów PDF. Sprawdź konfigurację programu: Połączenie ze sklepem");
            }

            CommandResults _value = new CommandResults();

            foreach (OrderInvoice invoice in OrderInvoices)
            {
                CommandResult _result = new CommandResult();
                _result.id = invoice.order_id;
                _result.success = true;

                try
                {
                    // Each invoice is uploaded on its own; a failure records only the exception
                    // message for that order.
                    this.restClient.UploadInvoice(invoice);
                }
                catch (Exception _e)
                {
                    _result.success = false;
                    _result.message = _e.Message;
                }
                finally
                {
                    _value.Results.Add(_result);
                }
            }

            return _value;
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // These tags point to the ExtendedProperties keys and tracking_number filled by
            // CollectOrder; keys that come from additional fields are not listed.
            return new IdNamePair[] {
                new IdNamePair("{ExtendedProperties[\"external_id\"]}", "Zewnętrzny identyfikator przedmiotu/aukcji"),
                new IdNamePair("{ExtendedProperties[\"external_login\"]}", "Login kupującego w zewnętrznym portalu"),
                new IdNamePair("{ExtendedProperties[\"external_paytype\"]}", "Sposób płatności"),
                new IdNamePair("{ExtendedProperties[\"external_account\"]}", "Identyfikator konta zewnętrznego w Sellasist"),
                new IdNamePair("{ExtendedProperties[\"external_type\"]}", "Rodzaj źródła zewnętrznego"),
                new IdNamePair("{ExtendedProperties[\"external_shipment_name\"]}", "Sposób wysyłki"),
                new IdNamePair("{ExtendedProperties[\"external_site\"]}", "Strona (Ebay)"),
                new IdNamePair("{ExtendedProperties[\"external_user_id\"]}", "Identyfikator kupującego w zewnętrznym portalu"),
                new IdNamePair("{ExtendedProperties[\"payment_id\"]}", "Identyfikator płatności"),
                new IdNamePair("{ExtendedProperties[\"payment_data\"]}", "Opis płatności w serwisie zewnętrznym"),
                new IdNamePair("{ExtendedProperties[\"payment_name\"]}", "Nazwa płatności w serwisie zewnętrznym"),
                new IdNamePair("{tracking_number}", "Numer przesyłki"),
            };
        }

        /// <summary>
        /// Dodaje zamówienie do sklepu i zwraca jego numer.
        /// </summary>
        public override long UploadOrder(Order order)
        {
            // The returned number is whatever the client reports for the new order.
            return restClient.UploadOrder(order);
        }
    }
}

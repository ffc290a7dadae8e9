/*
 * Adapts the valrilix SOAP proxy to broker commands: it creates and updates products, lists and
 * fetches orders, reports order states, deduces payment and shipping methods from existing orders,
 * and changes order states. All calls go through one proxy set up in the constructor from the
 * Context URL and API key. context.product_identification decides whether a broker symbol is
 * treated as SKU or EAN in queries, new products and order positions. Order state names are
 * fetched once and cached for GetOrderList, GetOrders and SetOrderStatus. Batch methods record an
 * outcome per item, so one failing item does not stop the others.
 */
using Broker;
using Broker.BrokerTypes;
using ElmeRio.pl.valrilix;
using SOLVONIX_Broker;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElmeRio
{
    public class ValrilixSOAPClient : IDisposable
    {
        private Context context;
        private ValriLixAPI service;

        // lista statusów rzadko się zmienia, stosunkowo łatwo go wygenerować jednym zapytaniem API
        // ale aby być aktualnym, trzeba się tej listy zapytać za każdym razem od nowa
        // oszczędzmy kilka sekund (i minut na dużych zakupach) na robieniu tego raz
        private Dictionary<int, string> _order_statuses;
        /// <summary>
        /// Filled on first read by a single OrdersStatesList call that maps StateId to StateName,
        /// and a repeated StateId keeps the last name. The cache lives as long as this client, so
        /// states added on the server later are not seen here.
        /// </summary>
        private Dictionary<int, string> order_statuses
        {
            get
            {
                if (_order_statuses == null)
                {
                    OrderState[] statuses = service.OrdersStatesList();
                    _order_statuses = new Dictionary<int, string>();
                    foreach (OrderState s in statuses)
                    {
                        _order_statuses[s.StateId] = s.StateName;
                    }
                }
                return _order_statuses;
            }
        }

        public ValrilixSOAPClient(Context context)
        {
            this.context = context;

            service = new ValriLixAPI();
            service.Url = (context.service_url ?? "").TrimEnd('/') + "/Api.asmx";
            service.ApiKey = context.api_key;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// A small request (page 1, 10 orders) whose result is discarded, used only to check that
        /// the URL and key work, so a failure shows up as the exception from the call.
        /// </summary>
        public void Test()
        {
            // wystarczy listo zamówień, z małą liczbą wyników
            service.OrdersList(new OrderQuery() { Page = 1, PageSize = 10 });
        }

        public CommandResults CreateProducts(IEnumerable<Broker.BrokerTypes.Product> products)
        {
            CommandResults cr = new CommandResults();

            foreach (var product in products)
            {
                var cr_item = new CommandResult();
                // local_id is read before the try block, so it must be set or the whole method
                // throws instead of recording a failed item.
                cr_item.id = product.local_id.Value;
                cr_item.success = true;

                try
                {

                    if (String.IsNullOrEmpty(product.symbol))
                        throw new Exception("Pusty symbol produktu");

                    // If any product already exists with this symbol in the chosen field, the item
                    // fails and the message lists the ProductIds that clash.
                    var existing_products = GetProducts(product.symbol);
                    if (existing_products != null && existing_products.Any())
                        throw new Exception(String.Format(
                            "Istnieje już produkt o {0:F} = '{1}' ({2})",
                        context.product_identification,
                        product.symbol,
                        String.Join(", ", existing_products.Select(p => p.ProductId))
                        ));

                    var ps = new ProductAddStruct();
                    ps.Active = product.enabled;
                    // With symbol S and ean E, SKU mode sends BaseSKU=S and BaseEAN=E, while EAN
                    // mode sends BaseSKU=E and BaseEAN=S.
                    ps.BaseSKU = context.product_identification == Context.ProductIdentification.SKU ? product.symbol : product.ean;
                    ps.BaseEAN = product.ean;
                    if(context.product_identification == Context.ProductIdentification.EAN)
                    {
                        ps.BaseEAN = product.symbol;
                    }
                    ps.CategoryId = product.categories?.ToArray();
                    ps.Name = product.name;
                    ps.ProducerName = product.manufacturer;
                    ps.FullHtmlDescription = product.description;
                    ps.ShortDescription = product.short_description;
                    ps.Weight = product.weight.GetValueOrDefault();
                    
                    // The VAT rate is truncated to an int, so 23.0 gives 23 and 5.5 gives 5. A
                    // product without Price gets 0.
                    ps.TaxRate = (int)(product.Price?.vat_rate ?? decimal.Zero);

                    // The product is created first because its id is needed for the basic option,
                    // which carries the SKU, EAN, gross price and stock.
                    var product_id = service.ProductAdd(ps);

                    var option_base_add_info = service.AddBasicOption(new OptionAddRequest()
                    {
                        SKU = ps.BaseSKU,
                        EAN = ps.BaseEAN,
                        PriceGross = product.Price?.price_gross ?? decimal.Zero,
                        Stock = (int)product.quantity.GetValueOrDefault(),
                        ProductId = product_id
                    });

                    // On success the message is "productId/optionId", for example "120/340".
                    cr_item.message = $"{product_id}/{option_base_add_info.OptionId}";
                }
                catch (Exception exc)
                {
                    cr_item.success = false;
                    // The stack trace is appended to the message so the broker sees where the
                    // failure happened.
                    cr_item.message = exc.Message + "\r\n" + exc.StackTrace;
                }
                finally
                {
                    // Runs on success and failure, so there is exactly one result per product, in
                    // input order.
                    cr.Results.Add(cr_item);
                }
            }

            return cr;
        }

        /// <summary>
        /// Fetches only the first page, up to max_page_size matches, filtered by BaseSKU or
        /// BaseEAN. An empty symbol throws before any API call.
        /// </summary>
        IEnumerable<pl.valrilix.Product> GetProducts(string symbol)
        {
            if (String.IsNullOrEmpty(symbol))
                throw new Exception("Pusty symbol produktu");

            var res = new ProductQuery()
            { Page = 1, PageSize = context.max_page_size };

            if (context.product_identification == Context.ProductIdentification.SKU)
            {
                res.BaseSKU = symbol;
            }
            else
            {
                res.BaseEAN = symbol;
            }

            return service.ProductsList(res);

        }

        /// <summary>
        /// Asks the API every time and leaves the cached order_statuses untouched. State ids are
        /// returned as strings.
        /// </summary>
        public GetOrderStatusesCommandResult GetOrderStatuses()
        {
            var statuses = service.OrdersStatesList();

            return new GetOrderStatusesCommandResult()
            {
                Statuses = new List<IdNamePair>(statuses
                                    .Select(r => new IdNamePair(r.StateId.ToString(), r.StateName))
                                    )
            };
        }

        /// <summary>
        /// Reads up to 10 pages of orders, which is at most 1000 with the default page size, and
        /// skips orders without Payment. Orders are grouped by PaymentId, and the first order in
        /// each group gives the pair, whose id and name are both Payment.Name.
        /// </summary>
        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            // GO API nie ma usługi wyciągającej listę metod płatności;
            // metoda płatności jest przypisana do zamówienia
            // jedyne co rozsądnego można zrobić to pobrać wszystkie zamówienia i dedukować metody płatności z list zamówień
            List<pl.valrilix.Order> orders = new List<pl.valrilix.Order>();

            for (int page = 1; page <= 10; page++)
            {
                var current_batch = service.OrdersList(new OrderQuery()
                { PageSize = context.max_page_size, Page = page }
                );

                orders.AddRange(current_batch.Where(r => r.Payment != null));

                // A page shorter than max_page_size is taken as the last one. If the total is an
                // exact multiple of the page size, one more request returns an empty page before
                // the loop stops.
                if (current_batch.Count() < context.max_page_size)
                    break;
            }

            return new GetPaymentMethodsCommandResult()
            {
                Payments = new List<IdNamePair>(
                 orders.GroupBy(r => r.Payment.PaymentId)
                 .Select(r => new IdNamePair(r.First().Payment.Name.ToString(), r.First().Payment.Name))
                )
            };
        }

        /// <summary>
        /// The order_statuses parameter hides the cached property of the same name. Each entry is
        /// converted with Convert.ToInt32 and sent as the InStateId filter, and reading stops after
        /// 100 pages.
        /// </summary>
        public GetOrderListCommandResult GetOrderList(IEnumerable<string> order_statuses, int limit)
        {
            List<pl.valrilix.Order> orders = new List<pl.valrilix.Order>();
            int limit_loops = 100; // maksymalnie 100 stron

            for (int page = 1; page <= limit_loops; page++)
            {
                var current_batch = service.OrdersList(new OrderQuery()
                { PageSize = context.max_page_size, Page = page, InStateId = order_statuses.Select(os => Convert.ToInt32(os)).ToArray() }
                );

                orders.AddRange(current_batch);

                // A limit of 0 or less means no limit other than the page cap. For example, a
                // limit of 150 with 100 per page keeps 100, then 200, which is trimmed to 150
                // before stopping.
                if (orders.Count() >= limit && limit > 0)
                {
                    orders = new List<pl.valrilix.Order>(orders.Take(limit));
                    break;
                }

                if (current_batch.Count() < context.max_page_size)
                    break;
            }

            GetOrderListCommandResult res = new GetOrderListCommandResult();

            foreach (var order in orders)
            {
                var c = new OrderListItem();

                c.id = order.OrderId;
                c.date = order.CreatedOn;
                // Total is the shipping gross plus the sum of each item's TotalPriceGross.
                c.total = order.ShipmentPriceGross + order.Items.Sum(i => i.TotalPriceGross);
                c.notes = order.CustomerNotes ?? "";

                c.customer_name = order.BillingFirstName + " " + order.BillingSecondName;
                // Collapsing the double space and trimming removes the gap left by a missing first
                // or last name. If both are missing, the email is used alone. Otherwise the result
                // is "First Last (email)".
                c.customer_name = c.customer_name.Replace("  ", " ").Trim();
                if (String.IsNullOrWhiteSpace(c.customer_name))
                {
                    c.customer_name = order.Email;
                }
                else
                {
                    c.customer_name = c.customer_name + " (" + order.Email + ")";
                }

                // this. reaches the cached state map rather than the parameter. Orders whose
                // StateId is not in that map are left out of the result.
                if (!this.order_statuses.ContainsKey(order.StateId))
                    continue;

                c.Status = new IdNamePair(order.StateId.ToString(), this.order_statuses[order.StateId]);

                res.Orders.Add(c);
            }

            return res;
        }

        public GetShippingMethodsCommandResult GetShippingMethods()
        {
            // GO API nie ma usługi wyciągającej listę sposobów dostawy;
            // sposób dostawy jest przypisany do zamówienia
            // jedyne co rozsądnego można zrobić to pobrać wszystkie zamówienia i dedukować sposoby dostawy z list zamówień
            List<pl.valrilix.Order> orders = new List<pl.valrilix.Order>();

            for (int page = 1; page <= 10; page++)
            {
                var current_batch = service.OrdersList(new OrderQuery()
                { PageSize = context.max_page_size, Page = page });

                orders.AddRange(current_batch.Where(r => r.Delivery != null));

                if (current_batch.Count() < context.max_page_size)
                    break;
            }

            return new GetShippingMethodsCommandResult()
            {
                ShippingMethods = new List<IdNamePair>(
                 orders.GroupBy(r => r.Delivery.DeliveryId)
                 .Select(r => new IdNamePair(r.First().Delivery.DeliveryId.ToString(), r.First().Delivery.Name))
                )
            };
        }

        /// <summary>
        /// Each id is queried separately and narrowed from long to int for the OrdersId filter. Any
        /// exception for one id, such as no match or an unknown state id, becomes a LineError with
        /// that id, and the remaining ids are still processed.
        /// </summary>
        public GetOrdersCommandResult GetOrders(IEnumerable<long> order_ids)
        {
            GetOrdersCommandResult res = new GetOrdersCommandResult();

            foreach (var order_id in order_ids)
            {
                try
                {
                    var order_array = service.OrdersList(new OrderQuery() { OrdersId = new int[] { (int)order_id }, PageSize = 1, Page = 1 });

                    if (!order_array.Any()) throw new KeyNotFoundException(String.Format("Nie znaleziono zamówienia o ID '{0}'", order_id));

                    // The match on OrderId is checked again, and if the returned order has another
                    // id, First throws and the id is reported as an error.
                    var order = order_array.Where(i=>i.OrderId == order_id).First();
                    var o = new Broker.BrokerTypes.Order();

                    o.id = order.OrderId;
                    o.Status = new IdNamePair(order.StateId.ToString(), order_statuses[order.StateId]);
                    o.date = order.CreatedOn;
                    o.total = order.ShipmentPriceGross + order.Items.Sum(i => i.TotalPriceGross);
                    o.notes = order.CustomerNotes ?? "";
                    o.payment_method = order.Payment?.Name ?? "";

                    o.CustomerPayment = new Customer();
                    o.CustomerPayment.id = order.Email;
                    o.CustomerPayment.first_name = order.BillingFirstName ?? "";
                    o.CustomerPayment.last_name = order.BillingSecondName ?? "";
                    o.CustomerPayment.name = order.BillingCompany ?? "";
                    o.CustomerPayment.address = order.BillingAddres + " " + order.BillingAddres2;
                    // For example, "Main 5" with an empty second line becomes "Main 5 ", trimmed
                    // to "Main 5", and a third line "3" then gives "Main 5/3".
                    o.CustomerPayment.address = o.CustomerPayment.address.Replace("  ", " ").Trim();
                    if (!String.IsNullOrEmpty(order.BillingAddres3))
                    {
                        o.CustomerPayment.address += "/" + order.BillingAddres3.Trim();
                    }
                    o.CustomerPayment.vat_id = order.BillingTaxIdentifier ?? "";
                    o.CustomerPayment.postcode = order.BillingPostal ?? "";
                    o.CustomerPayment.city = order.BillingCity ?? "";
                    // Both customers are always given the country code PL.
                    o.CustomerPayment.country_iso_code = "PL"; // tylko PL
                    o.CustomerPayment.phone = order.BillingPhone ?? "";
                    o.CustomerPayment.email = order.Email ?? "";

                    o.CustomerShipping = new Customer();
                    o.CustomerShipping.id = order.Email;
                    o.CustomerShipping.first_name = order.DeliveryFirstName ?? "";
                    o.CustomerShipping.last_name = order.DeliveryLastName ?? "";
                    o.CustomerShipping.name = "";
                    o.CustomerShipping.address = order.DeliveryAddress + " " + order.DeliveryAddress2;
                    o.CustomerShipping.address = o.CustomerShipping.address.Replace("  ", " ").Trim();
                    if (!String.IsNullOrEmpty(order.DeliveryAddress3))
                    {
                        o.CustomerShipping.address += "/" + order.DeliveryAddress3.Trim();
                    }
                    o.CustomerShipping.postcode = order.DeliveryPostalCode ?? "";
                    o.CustomerShipping.city = order.DeliveryCity ?? "";
                    o.CustomerShipping.country_iso_code = "PL";
                    o.CustomerShipping.phone = order.DeliveryPhone ?? "";
                    o.CustomerShipping.email = order.Email ?? "";

                    // Set only when BillingDocumentType is exactly "invoice", and the comparison
                    // is case-sensitive.
                    o.want_invoice = order.BillingDocumentType == "invoice";

                    o.Positions = new List<OrderPosition>();

                    foreach (var item in order.Items)
                    {
                        var pp = new OrderPosition();

                        pp.type = OrderPosition.PositionType.product;
                        pp.name = item.Name;
                        pp.notes = item.Name;
                        pp.Price = new Price();
                        pp.Price.price_gross = item.UnitPriceGross;
                        pp.Price.vat_rate = item.TaxRate;
                        pp.Price.FromGrossToNet(2);
                        pp.quantity = item.Quantity;
                        // The symbol comes from the same field CreateProducts put it in for the
                        // current mode, so positions line up with broker products.
                        pp.symbol = context.product_identification == Context.ProductIdentification.SKU ? item.SKU : item.EAN;
                        pp.remote_id = item.ProductId;

                        o.Positions.Add(pp);
                    }

                    // Delivery is appended after the items as one position with quantity 1, priced
                    // from ShipmentPriceGross and ShipmentTaxRate and identified by DeliveryId.
                    var pd = new OrderPosition();

                    pd.type = OrderPosition.PositionType.delivery;
                    pd.name = order.Delivery.Name;
                    pd.notes = pd.name;
                    pd.Price = new Price();
                    pd.Price.price_gross = order.ShipmentPriceGross;
                    pd.Price.vat_rate = order.ShipmentTaxRate;
                    pd.Price.FromGrossToNet(2);
                    pd.quantity = 1;
                    pd.remote_id = order.Delivery.DeliveryId;

                    o.Positions.Add(pd);

                    res.Orders.Add(o);
                }
                catch (Exception exc)
                {
                    res.Errors.Add(new LineError()
                    {
                        id = order_id,
                        error = exc.Message,
                        inner_exception = exc
                    });
                }

            }

            return res;
        }

        /// <summary>
        /// Price and quantity are sent as an option update located by SKU or EAN. The other fields
        /// are sent as a product update located by ProductId. Lazy lets each request be built and
        /// sent only if at least one of its flags is set.
        /// </summary>
        public CommandResults UpdateProductsCommand(IEnumerable<Broker.BrokerTypes.Product> products, bool update_price,
                                                    bool update_quantity, bool update_name, bool update_desc,
                                                    bool update_short_desc, bool update_weight, bool update_manufacturer)
        {

            // A call that sets none of the flags is rejected.
            if (!update_price && !update_quantity && !update_name && !update_desc && !update_short_desc && !update_weight && !update_manufacturer)
                throw new Exception("Nic do zaktualizowania");

            CommandResults cr = new CommandResults();

            foreach (var product in products)
            {
                var cr_item = new CommandResult();
                cr_item.id = product.local_id.Value;
                cr_item.success = true;

                int? product_id = null;

                try
                {

                    if (String.IsNullOrEmpty(product.symbol))
                        throw new Exception("Pusty symbol produktu");

                    // najpierw update opcji (cena, ilość) potem produktu (pozostałe pola)
                    var up = new Lazy<ProductUpdateStruct>();
                    var upo = new Lazy<OptionUpdateRequest>();

                    if (update_price)
                    {
                        // When the flag is set, Price must be present, and quantity must have a
                        // value for update_quantity, or the item fails through the catch.
                        upo.Value.PriceGross = product.Price.price_gross;
                    }
                    if (update_quantity)
                    {
                        upo.Value.Stock = (int)product.quantity.Value;
                    }
                    if (update_name)
                    {
                        up.Value.Name = product.name;
                    }
                    if (update_desc)
                    {
                        up.Value.FullHtmlDescription = product.description;
                    }
                    if (update_short_desc)
                    {
                        up.Value.ShortDescription = product.short_description;
                    }
                    if (update_manufacturer)
                    {
                        up.Value.ProducerName = product.manufacturer;
                    }
                    if (update_weight)
                    {
                        up.Value.Weight = product.weight;
                    }

                    if (upo.IsValueCreated)
                    {
                        if (context.product_identification == Context.ProductIdentification.SKU)
                        {
                            upo.Value.UpdateBySKU = product.symbol;
                        }
                        else
                        {
                            upo.Value.UpdateByEAN = product.symbol;
                        }

                        // The API takes an array, but one request is sent and only the first
                        // result is read. ItemWasFound false fails this product.
                        var result = service.OptionsStockAndPriceUpdate(new OptionUpdateRequest[] { upo.Value }).First(); // API przyjmuje tablicę, wysyłamy jeden element
                        if (!result.ItemWasFound)
                        {
                            throw new Exception(String.Format("Nie znaleziono wariantu o {0:F} = '{1}'", context.product_identification, product.symbol));
                        }

                        cr_item.message = $"{result.ProductId}/{result.OptionId}";
                        // Reusing the ProductId from the option result lets the product update
                        // skip its own lookup.
                        product_id = result.ProductId;
                    }

                    if (up.IsValueCreated)
                    {
                        if (!product_id.HasValue) // jeśli nie było option update'u, szukamy produktu ręcznie
                        {
                            var product_query = new ProductQuery();
                            if (context.product_identification == Context.ProductIdentification.SKU)
                            {
                                product_query.BaseSKU = product.symbol;
                            }
                            else
                            {
                                product_query.BaseEAN = product.symbol;
                            }

                            var p = service.ProductsList(product_query);

                            if (p.Any())
                            {
                                // Several products can share a symbol, and the highest ProductId
                                // is taken. This query sets no Page or PageSize.
                                product_id = p.Select(p_x => p_x.ProductId).Max(); // może być kilka produktów o tym samym symbolu; bierzemy najnowszy
                            }
                        }

                        if (!product_id.HasValue)
                        {
                            throw new Exception(String.Format("Nie znaleziono produktu o {0:F} = '{1}'", context.product_identification, product.symbol));
                        }

                        up.Value.ProductId = product_id.Value;

                        var result = service.ProductUpdate(new ProductUpdateStruct[] { up.Value }); // API przyjmuje tablicę, wysyłamy jeden element

                        // When an option update ran, the "productId/optionId" message is kept.
                        // Otherwise the message is just the ProductId.
                        if(String.IsNullOrEmpty(cr_item.message))
                            cr_item.message = $"{product_id}";
                    }
                }
                catch (Exception exc)
                {
                    cr_item.success = false;
                    cr_item.message = exc.Message + "\r\n" + exc.StackTrace;
                }
                finally
                {
                    cr.Results.Add(cr_item);
                }
            }

            return cr;
        }

        /// <summary>
        /// Each status is converted to an int. The state name is looked up in the cached map before
        /// OrderUpdate, so an unknown state id fails the item before any update is sent. On success
        /// the message is the state name.
        /// </summary>
        public CommandResults SetOrderStatus(IEnumerable<OrderStatusFlag> orderStatusFlags)
        {
            CommandResults cr = new CommandResults();

            foreach (var p in orderStatusFlags)
            {
                var r = new CommandResult();
                r.id = p.order_id;
                r.success = true;
                try
                {
                    r.message = order_statuses[Convert.ToInt32(p.status)];
                    service.OrderUpdate(new OrderUpdateQuery() { OrderId = (int)p.order_id, NewStateId = Convert.ToInt32(p.status) });
                }
                catch (Exception exc)
                {
                    r.success = false;
                    r.message = exc.Message + "\r\n" + exc.StackTrace;
                }
                finally
                {
                    cr.Results.Add(r);
                }
            }

            return cr;
        }

    }
}

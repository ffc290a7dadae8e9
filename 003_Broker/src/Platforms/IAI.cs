/*
 * Connects the broker's platform-neutral commands to an IAI shop, with every call going through
 * one IAIHTTPClient that either constructor builds from a Context. Order reads fetch raw orders
 * and the shop's status list. Each order's status is matched against that list, and addresses,
 * prices and extra costs are mapped into BrokerTypes orders. Write commands (import flags, status
 * changes, product and stock updates, invoices) are passed to the client and turned into per-item
 * CommandResults. Payment and shipping method lists are built by sampling up to 1000 orders across
 * all statuses. Many commands just throw NotImplementedException.
 */
using IAIHTTP;
using IAIHTTP.IAI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Broker.BrokerTypes;

namespace Broker.Platforms
{
    /// <summary>
    /// Both constructors assign client and context, so the command methods use the client without a
    /// null check; only Dispose guards against null.
    /// </summary>
    class IAI : BrokerProxy
    {
        IAIHTTPClient client = null;
        /// <summary>
        /// Kept next to the client because UpdateProductsCommand reads its stock_update_mode to
        /// choose how quantities are sent.
        /// </summary>
        IAIHTTP.Context context = null;

        /// <summary>
        /// The F format specifier writes the enum's name (or its comma-joined flag names) instead
        /// of its number; the Polish text says the method does not apply to that platform.
        /// </summary>
        string not_implemented_reason { get { return string.Format("Ta metoda nie ma zastosowania dla platformy {0:F}", storePlatform); } }

        public IAI(StorePlatform storePlatform)
            : base(storePlatform)
        {
            // Sets TLS 1.2 on the process-wide ServicePointManager before the client exists, so it
            // also governs every other connection made through that manager in the same process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Context comes from the platform alone here, and the client is then built from it, so
            // the order of these two lines matters.
            this.context = new Context(storePlatform, true);
            this.client = new IAIHTTPClient(this.context);
        }

        public IAI(BrokerTypes.ConfigPage configPage)
            : base(configPage)
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // Explicit downcast: the page must be a ConnectionSettings, the type GetConfigPage
            // hands out, or InvalidCastException is thrown before any client is created.
            var settings = (IAIHTTP.Config.ConnectionSettings)configPage;
            // Here the context is produced from the page's connection values rather than from the
            // platform alone.
            this.context = settings.GetBrokerContext();
            this.client = new IAIHTTP.IAI.IAIHTTPClient(this.context);
        }

        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            // Orders are marked in the first note field, which SetOrdersAsImportedCommand fills by
            // passing notes1 to UpdateOrder.
            return OrderMarkerStorage.NOTE1;
        }

        public override BrokerTypes.CommandResults CreateCustomersCommand(List<BrokerTypes.Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults CreateProductPacksCommand(List<BrokerTypes.ProductPack> productPacks)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults CreateProductsCommand(List<BrokerTypes.Product> Products, object ExtendedProperties, List<BrokerTypes.IndividualPrice> IndividualPrices, int? store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults CreateVariableProductsCommand(List<BrokerTypes.VariableProduct> products, int? store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override void Dispose()
        {
            // Only the client is disposed; the context is not.
            if (this.client != null)
            {
                this.client.Dispose();
            }
        }

        public override BrokerTypes.GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.ConfigPage GetConfigPage()
        {
            // Returns a new, otherwise default settings page tagged with this instance's platform,
            // the type the second constructor casts back from.
            var cfg = new IAIHTTP.Config.ConnectionSettings();
            cfg.storePlatform = storePlatform;
            return cfg;
        }

        public override BrokerTypes.GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            var result = new BrokerTypes.GetOrderListCommandResult();
            // Orders are filtered by the given status ids and limit, then the status list is read
            // once so each order's lookup below runs in memory.
            var orders = this.client.GetOrderList(order_statuses, limit);
            var statuses = this.client.GetOrderStatuses();
            foreach (var item in orders)
            {
                try
                {
                    // Every order must carry a status that is in the shop's list. An unknown one
                    // throws, and through the catch below it aborts the whole call with no partial
                    // result.
                    var status = statuses.Where(s => s.id == item.orderDetails.orderStatus).FirstOrDefault();
                    if (status == null)
                    {
                        throw new Exception("Nieprawidłowy status zamówienia '" + item.orderDetails.orderStatus + "'");
                    }
                    var order = new BrokerTypes.OrderListItem();
                    // id carries the order's serial number and sub_id the internal orderId.
                    order.id = item.orderSerialNumber;
                    order.sub_id = item.orderId;
                    // Convert.ToDateTime parses the text with the current culture, so a date
                    // format that culture rejects throws here.
                    order.date = Convert.ToDateTime(item.orderDetails.orderAddDate);
                    // Built as "First Last (e-mail)" from the billing names and the account
                    // e-mail.
                    order.customer_name = item.clientResult.clientBillingAddress.clientFirstName + " " + item.clientResult.clientBillingAddress.clientLastName + " (" + item.clientResult.clientAccount.clientEmail + ")";
                    // An order counts as imported only when apiFlag equals the Item2 enum member;
                    // every other value reads as not imported.
                    order.imported = item.orderDetails.apiFlag == IAIHTTP.com.iai.orders.get.apiFlagType.Item2;
                    // A display copy of date, formatted with the current culture.
                    order._date = order.date.ToString();
                    order.notes = item.orderDetails.clientNoteToOrder ?? string.Empty;
                    order.document = item.orderDetails.orderNote ?? string.Empty;
                    // Sums product, delivery, payment-form and insurance costs in the order
                    // currency before converting to decimal, e.g. 100 + 15 + 4 + 1 = 120.
                    order.total = Convert.ToDecimal(item.orderDetails.payments.orderCurrency.orderProductsCost + item.orderDetails.payments.orderCurrency.orderDeliveryCost + item.orderDetails.payments.orderCurrency.orderPayformCost + item.orderDetails.payments.orderCurrency.orderInsuranceCost);
                    order.currency = item.orderDetails.payments.orderCurrency.currencyId;
                    // Status keeps the id and name exactly as found in the shop's list.
                    order.Status = new IdNamePair(status.id, status.name);
                    result.Orders.Add(order);
                }
                catch (Exception ex)
                {
                    // Wraps any mapping failure with the internal orderId and keeps the original
                    // as InnerException; the loop stops at the first bad order.
                    throw new Exception("Błąd parsowania zamówienia #" + item.orderId + ": " + ex.Message, ex);
                }
            }
            return result;
        }

        public override BrokerTypes.GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            var result = new BrokerTypes.GetOrdersCommandResult();
            // Same pattern as GetOrderListCommand: orders are fetched by id, then the status list
            // is read once for in-memory matching.
            var orders = this.client.GetOrdersById(order_ids);
            var statuses = this.client.GetOrderStatuses();
            foreach (var item in orders)
            {
                try
                {
                    var status = statuses.Where(s => s.id == item.orderDetails.orderStatus).FirstOrDefault();
                    if (status == null)
                    {
                        throw new Exception($"Nieprawidłowy status zamówienia '{item.orderDetails.orderStatus}'");
                    }
                    var order = new BrokerTypes.Order();
                    // Only the serial number becomes id here; unlike the list item, no sub_id is
                    // set.
                    order.id = item.orderSerialNumber;
                    order.date = Convert.ToDateTime(item.orderDetails.orderAddDate);
                    order.currency = item.orderDetails.payments.orderCurrency.currencyId;
                    // Takes the name of the first prepaid with status y, else one with n, else the
                    // first not marked c, else the first prepaid at all, else orderPaymentType.
                    // Each ?. step makes a missing list or name fall through to the next choice
                    // instead of throwing, and the result is null if every choice is missing.
                    order.payment_method = item.orderDetails?.prepaids?.Where(pf => pf?.paymentStatus == "y")?.FirstOrDefault()?.payformName?.ToString()
                        ?? item.orderDetails?.prepaids?.Where(pf => pf?.paymentStatus == "n")?.FirstOrDefault()?.payformName?.ToString()
                        ?? item.orderDetails?.prepaids?.Where(pf => pf?.paymentStatus != "c")?.FirstOrDefault()?.payformName?.ToString()
                        ?? item.orderDetails?.prepaids?.FirstOrDefault()?.payformName?.ToString()
                        ?? item.orderDetails?.payments?.orderPaymentType;
                    order.Status = new IdNamePair(status.id, status.name);
                    order.notes = item.orderDetails.clientNoteToOrder ?? "";
                    order.total = Convert.ToDecimal(item.orderDetails.payments.orderCurrency.orderProductsCost + item.orderDetails.payments.orderCurrency.orderDeliveryCost + item.orderDetails.payments.orderCurrency.orderPayformCost + item.orderDetails.payments.orderCurrency.orderInsuranceCost);
                    order.currency = item.orderDetails.payments.orderCurrency.currencyId;
                    order.CustomerPayment = new BrokerTypes.Customer();
                    // The payment customer's id prefers the external client code and falls back to
                    // the numeric clientId when that code is null or empty.
                    order.CustomerPayment.id = item.clientResult.clientAccount.clientCodeExternal;
                    if (string.IsNullOrEmpty(order.CustomerPayment.id))
                    {
                        order.CustomerPayment.id = item.clientResult.clientAccount.clientId.ToString();
                    }
                    // The payer address fills the payment customer first. A firm name wins, and
                    // the person's name is used only when the firm is blank: an empty firm with
                    // first name A and last name B gives "A B", and both names blank give "".
                    if (item.clientResult.payerAddress != null)
                    {
                        order.CustomerPayment.first_name = item.clientResult.payerAddress.payerAddressFirstName ?? string.Empty;
                        order.CustomerPayment.last_name = item.clientResult.payerAddress.payerAddressLastName ?? string.Empty;
                        order.CustomerPayment.name = item.clientResult.payerAddress.payerAddressFirm ?? string.Empty;
                        if (string.IsNullOrWhiteSpace(order.CustomerPayment.name))
                        {
                            order.CustomerPayment.name = (order.CustomerPayment.first_name + " " + order.CustomerPayment.last_name).Trim();
                        }
                        order.CustomerPayment.symbol = item.clientResult.clientAccount.clientEmail;
                        order.CustomerPayment.email = item.clientResult.clientAccount.clientEmail;
                        // Joins the payer phone and both billing phones with ", " after dropping
                        // blanks and exact duplicates: "111", null, "111" yields "111", while
                        // "111", "222" yields "111, 222".
                        order.CustomerPayment.phone = string.Join(", ", new string[]
                        {
                            item.clientResult.payerAddress?.payerAddressPhone,
                            item.clientResult.clientBillingAddress?.clientPhone1, item.clientResult.clientBillingAddress?.clientPhone2
                        }.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());
                        order.CustomerPayment.postcode = item.clientResult.payerAddress.payerAddressZipCode ?? string.Empty;
                        order.CustomerPayment.city = item.clientResult.payerAddress.payerAddressCity ?? string.Empty;
                        order.CustomerPayment.address = item.clientResult.payerAddress.payerAddressStreet ?? string.Empty;
                        // Only a null country falls back to PL; an empty string is kept as it is.
                        order.CustomerPayment.country_iso_code = item.clientResult.payerAddress.payerAddressCountryId ?? "PL";
                        order.CustomerPayment.vat_id = item.clientResult.payerAddress.payerAddressNip ?? string.Empty;
                    }
                    // The billing address takes over when there is no payer address, or when the
                    // payer-based customer reports itself empty through IsEmpty. A new Customer is
                    // built, so all payer data is dropped.
                    if (item.clientResult.payerAddress == null || order.CustomerPayment.IsEmpty())
                    {
                        order.CustomerPayment = new BrokerTypes.Customer();
                        order.CustomerPayment.id = item.clientResult.clientAccount.clientCodeExternal;
                        if (string.IsNullOrEmpty(order.CustomerPayment.id))
                        {
                            order.CustomerPayment.id = item.clientResult.clientAccount.clientId.ToString();
                        }
                        order.CustomerPayment.first_name = item.clientResult.clientBillingAddress.clientFirstName ?? string.Empty;
                        order.CustomerPayment.last_name = item.clientResult.clientBillingAddress.clientLastName ?? string.Empty;
                        order.CustomerPayment.name = item.clientResult.clientBillingAddress.clientFirm ?? string.Empty;
                        if (string.IsNullOrWhiteSpace(order.CustomerPayment.name))
                        {
                            order.CustomerPayment.name = (order.CustomerPayment.first_name + " " + order.CustomerPayment.last_name).Trim();
                        }
                        order.CustomerPayment.symbol = item.clientResult.clientAccount.clientEmail;
                        order.CustomerPayment.email = item.clientResult.clientAccount.clientEmail;
                        // Only the two billing phones are joined here, because there is no payer
                        // address in this branch.
                        order.CustomerPayment.phone = string.Join(", ", new string[]
                        {
                            item.clientResult.clientBillingAddress?.clientPhone1,
                            item.clientResult.clientBillingAddress?.clientPhone2
                        }.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());
                        order.CustomerPayment.postcode = item.clientResult.clientBillingAddress.clientZipCode ?? string.Empty;
                        order.CustomerPayment.city = item.clientResult.clientBillingAddress.clientCity ?? string.Empty;
                        order.CustomerPayment.address = item.clientResult.clientBillingAddress.clientStreet ?? string.Empty;
                        order.CustomerPayment.country_iso_code = item.clientResult.clientBillingAddress.clientCountryId ?? "PL";
                        order.CustomerPayment.vat_id = item.clientResult.clientBillingAddress.clientNip ?? string.Empty;
                    }
                    order.CustomerShipping = new BrokerTypes.Customer();
                    // The shipping customer's id is always the numeric clientId, never the
                    // external code the payment customer may use.
                    order.CustomerShipping.id = item.clientResult.clientAccount.clientId.ToString();
                    order.CustomerShipping.first_name = item.clientResult.clientDeliveryAddress.clientDeliveryAddressFirstName ?? string.Empty;
                    order.CustomerShipping.last_name = item.clientResult.clientDeliveryAddress.clientDeliveryAddressLastName ?? string.Empty;
                    order.CustomerShipping.name = item.clientResult.clientDeliveryAddress.clientDeliveryAddressFirm ?? string.Empty;
                    if (string.IsNullOrWhiteSpace(order.CustomerShipping.name))
                    {
                        order.CustomerShipping.name = (order.CustomerShipping.first_name + " " + order.CustomerShipping.last_name).Trim();
                    }
                    order.CustomerShipping.symbol = item.clientResult.clientAccount.clientEmail;
                    order.CustomerShipping.email = item.clientResult.clientAccount.clientEmail;
                    order.CustomerShipping.phone = string.Join(", ", new string[]
                    {
                        item.clientResult.clientDeliveryAddress.clientDeliveryAddressPhone1,
                        item.clientResult.clientDeliveryAddress.clientDeliveryAddressPhone2
                    }.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct());
                    // Phones are borrowed in this order: shipping takes the payment phone if its
                    // own is blank, then payment takes the shipping phone. If only one was blank,
                    // both end up equal; if both were blank, both stay blank.
                    if (string.IsNullOrWhiteSpace(order.CustomerShipping.phone))
                    {
                        order.CustomerShipping.phone = order.CustomerPayment.phone;
                    }
                    if (string.IsNullOrWhiteSpace(order.CustomerPayment.phone))
                    {
                        order.CustomerPayment.phone = order.CustomerShipping.phone;
                    }
                    order.CustomerShipping.postcode = item.clientResult.clientDeliveryAddress.clientDeliveryAddressZipCode ?? string.Empty;
                    order.CustomerShipping.city = item.clientResult.clientDeliveryAddress.clientDeliveryAddressCity ?? string.Empty;
                    order.CustomerShipping.address = item.clientResult.clientDeliveryAddress.clientDeliveryAddressStreet ?? string.Empty;
                    order.CustomerShipping.country_iso_code = item.clientResult.clientDeliveryAddress.clientDeliveryAddressCountryId ?? "PL";
                    // The shipping side never gets a tax number; vat_id comes only from the
                    // payment customer.
                    order.CustomerShipping.vat_id = string.Empty;
                    // A missing pickup point becomes an empty string rather than null.
                    order.pickup_point = item.clientResult.clientPickupPointAddress?.pickupPointId ?? "";
                    // An invoice counts as requested for every value except exactly n, including
                    // null.
                    order.want_invoice = item.orderDetails.clientRequestInvoice != "n";
                    // Produkty
                    foreach (var p in item.orderDetails.productsResults)
                    {
                        var position = new BrokerTypes.OrderPosition();
                        position.type = BrokerTypes.OrderPosition.PositionType.PRODUCT;
                        position.remote_id = p.productId;
                        position.symbol = string.IsNullOrWhiteSpace(p.productSizeCodeExternal) ? p.productCode : p.productSizeCodeExternal; //Kod z ERP jak nie pusty lub kod produktu
                        position.name = p.productName;
                        // Version name and serial number are joined with a space and trimmed, so a
                        // missing part leaves no stray space, and both missing give "".
                        position.notes = (p.versionName + " " + p.productSerialNumber).Trim();
                        // Quantity and prices are converted to decimal from the client's values;
                        // net, VAT rate and gross are copied as given, with no recalculation
                        // between them.
                        position.quantity = Convert.ToDecimal(p.productQuantity);
                        position.Price = new BrokerTypes.Price();
                        position.Price.price_net = Convert.ToDecimal(p.productOrderPriceNet);
                        position.Price.vat_rate = Convert.ToDecimal(p.productVat);
                        position.Price.price_gross = Convert.ToDecimal(p.productOrderPrice);
                        order.Positions.Add(position);
                    }
                    // Koszt dostawy
                    if (item.orderDetails.payments.orderCurrency.orderDeliveryCost >= 0)
                    {
                        var position = new BrokerTypes.OrderPosition();
                        position.type = BrokerTypes.OrderPosition.PositionType.SHIPPING;
                        // Uses the courier name when there is one, else the Polish word for
                        // delivery.
                        position.name = item.orderDetails?.dispatch?.courierName ?? "Dostawa";
                        position.Price = new BrokerTypes.Price();
                        position.Price.price_gross = Convert.ToDecimal(item.orderDetails.payments.orderCurrency.orderDeliveryCost);
                        // The VAT rate is read from the base-currency block and defaults to 0 when
                        // absent. FromGrossToNet(2) is called only after gross and rate are set.
                        position.Price.vat_rate = Convert.ToDecimal(item.orderDetails.payments?.orderBaseCurrency?.orderDeliveryVat ?? 0);
                        position.Price.FromGrossToNet(2);
                        // Quantity 1 makes the position price equal the whole delivery cost.
                        position.quantity = 1;
                        order.Positions.Add(position);
                    }
                    // Koszt Prowizja + Ubezpieczenie
                    if (item.orderDetails.payments.orderCurrency.orderPayformCost + item.orderDetails.payments.orderCurrency.orderInsuranceCost > 0)
                    {
                        var position = new BrokerTypes.OrderPosition();
                        position.type = BrokerTypes.OrderPosition.PositionType.FEE;
                        position.Price = new BrokerTypes.Price();
                        position.Price.price_gross = Convert.ToDecimal(item.orderDetails.payments.orderCurrency.orderPayformCost + item.orderDetails.payments.orderCurrency.orderInsuranceCost);
                        position.Price.vat_rate = Convert.ToDecimal(item.orderDetails.payments?.orderBaseCurrency?.orderDeliveryVat ?? 0);
                        position.Price.FromGrossToNet(2);
                        position.quantity = 1;
                        order.Positions.Add(position);
                    }
                    // Prefers the detailed order source name, then the auction service name, and
                    // stays null if both are missing.
                    order.order_source = item.orderDetails?.orderSourceResults?.orderSourceDetails?.orderSourceName
                        ?? item.orderDetails?.orderSourceResults?.auctionsServiceName;
                    result.Orders.Add(order);
                }
                catch (Exception ex)
                {
                    // Unlike the list command, this error names the serial number, which is the id
                    // the caller sees on the order.
                    throw new Exception(string.Format("Błąd parsowania zamówienia #{0}: {1}", item.orderSerialNumber, ex.Message), ex);
                }
            }
            return result;
        }

        public override BrokerTypes.GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var result = new BrokerTypes.GetOrderStatusesCommandResult();
            // Returns the shop's statuses as the client delivers them, without filtering.
            var statuses = this.client.GetOrderStatuses();
            result.Statuses.AddRange(statuses);
            return result;
        }

        public override BrokerTypes.GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            var result = new BrokerTypes.GetPaymentMethodsCommandResult();
            // Payment methods are gathered from orders: all status ids are used to fetch up to
            // 1000 orders, and each order's payment name is collected.
            var statuses = this.client.GetOrderStatuses();
            var orders = this.client.GetOrderList(statuses.Select(s => s.id), 1000);
            foreach (var item in orders)
            {
                // Unlike GetOrdersCommand, only the first prepaid is considered, with no
                // preference by payment status, before falling back to orderPaymentType.
                var payment = item.orderDetails?.prepaids?.FirstOrDefault()?.payformName?.ToString() ?? item.orderDetails?.payments?.orderPaymentType;
                if (!string.IsNullOrWhiteSpace(payment))
                {
                    // The method name serves as both id and name; Contains relies on IdNamePair's
                    // equality to keep repeats out.
                    var pair = new IdNamePair(payment, payment);
                    if (!result.Payments.Contains(pair))
                    {
                        result.Payments.Add(pair);
                    }
                }
            }
            return result;
        }

        public override BrokerTypes.GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults SetCustomersDiscountCommand(List<BrokerTypes.CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults SetCustomersStatusCommand(List<BrokerTypes.SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults SetOrdersAsImportedCommand(List<BrokerTypes.OrderImportFlag> OrderImportFlags)
        {
            // Each flag gets its own result, which starts as a success. A failing UpdateOrder
            // marks only that item as failed, with the exception message, and finally adds the
            // result either way, so the output has one entry per flag in input order.
            var results = new BrokerTypes.CommandResults();
            foreach (var flag in OrderImportFlags)
            {
                var result = new BrokerTypes.CommandResult();
                result.id = flag.order_id;
                result.success = true;
                try
                {
                    // Passes no status and the flag's notes1; SetOrderStatusCommand calls the same
                    // method with the status, false and null instead.
                    client.UpdateOrder(flag.order_id, null, true, flag.notes1);
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }
                finally
                {
                    results.Results.Add(result);
                }
            }
            return results;
        }

        public override BrokerTypes.CommandResults SetOrderStatusCommand(List<BrokerTypes.OrderStatusFlag> OrderStatusFlags)
        {
            var results = new BrokerTypes.CommandResults();
            // The status list is read once so each result message can name the target status.
            var statuses = client.GetOrderStatuses();
            foreach (var flag in OrderStatusFlags)
            {
                var result = new BrokerTypes.CommandResult();
                result.id = flag.order_id;
                result.success = true;
                try
                {
                    // The message is set to the status name, or "--" when the id is not in the
                    // list, before the update runs. An unknown id is still sent, and if
                    // UpdateOrder throws, the exception text replaces the message.
                    result.message = statuses.Where(o => o.id == flag.status).FirstOrDefault()?.name ?? "--";
                    client.UpdateOrder(flag.order_id, flag.status, false, null);
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }
                finally
                {
                    results.Results.Add(result);
                }
            }
            return results;
        }

        public override BrokerTypes.TestCommandResult TestCommand()
        {
            // StoreVersion comes from a live call, so a connection failure surfaces here as an
            // exception. ApiVersion is the version of this assembly, not the shop's.
            var storeVersion = client.Test();
            return new BrokerTypes.TestCommandResult() { StoreName = "IAI", ApiVersion = System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Version.ToString(), StoreVersion = storeVersion };
        }

        public override BrokerTypes.CommandResults UpdateFinalVariantDataCommand()
        {
            // Nie ma updejtu wariantów produktu w IAI
            return new BrokerTypes.CommandResults();
        }

        public override BrokerTypes.CommandResults UpdateProductsCommand(List<BrokerTypes.Product> Products, object ExtendedProperties, List<BrokerTypes.IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Starts empty and both update phases merge into it, so a call with no relevant flags
            // still resolves ids but returns no results.
            var result = new BrokerTypes.CommandResults();
            // Product ids are resolved once, before any update, and passed only to the quantity
            // paths below.
            var ids = this.client.GetProductsIds(Products);

            // Field updates and quantity updates are separate client calls. A product can get a
            // result from each, and MergeResults keeps one result per id.
            if (update_name || update_desc || update_price || update_categories || update_weight || update_status || update_attributes || update_short_desc || update_ean || update_manufacturer)
            {
                var results = this.client.UpdateProducts(Products, ExtendedProperties, IndividualPrices, update_name, update_desc, update_price, update_categories, update_weight, update_status, update_attributes, update_short_desc, update_ean, update_manufacturer);
                if (results != null)
                {
                    MergeResults(result.Results, results);
                }
            }

            if (update_quantity)
            {
                IEnumerable<BrokerTypes.CommandResult> results = null;
                // The context's stock mode chooses between sending quantities through documents
                // and setting them directly; any mode other than ByDocuments takes the direct
                // path.
                if (this.context.stock_update_mode == IAIHTTP.Context.StockUpdateModes.ByDocuments)
                {
                    results = this.client.UpdateQuantitiesByDocuments(Products, ids);
                }
                else
                {
                    results = this.client.UpdateQuantities(Products, ids);
                }
                if (results != null)
                {
                    MergeResults(result.Results, results);
                }
            }
            return result;
        }

        /// <summary>
        /// Merges by id: an unseen id is appended, and for a known id a failure replaces the stored
        /// result while a success never overwrites it. E.g. stored {5: ok} merged with {5: failed,
        /// 7: ok} gives {5: failed, 7: ok}, so a product is reported failed if either phase failed.
        /// </summary>
        private void MergeResults(List<BrokerTypes.CommandResult> results, IEnumerable<BrokerTypes.CommandResult> new_results)
        {
            foreach (var new_result in new_results)
            {
                var current_result = results.Where(r => r.id == new_result.id).FirstOrDefault();
                if (current_result == null)
                {
                    results.Add(new_result);
                }
                else
                {
                    if (!new_result.success)
                    {
                        // Replaced in place, so the result keeps its original position in the
                        // list.
                        results[results.IndexOf(current_result)] = new_result;
                    }
                }
            }
        }

        public override BrokerTypes.CommandResults UpgradeBrokerCommand(List<BrokerTypes.UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResults UploadInvoicesCommand(List<BrokerTypes.OrderInvoice> OrderInvoices)
        {
            // Invoice upload, including building the per-invoice results, is left entirely to the
            // client.
            return client.UploadInvoices(OrderInvoices);
        }

        public override BrokerTypes.CommandResults AssignProductSymbolCommand(List<BrokerTypes.ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override Scope GetScope()
        {
            // These six capability flags, combined with |, are the only ones this platform
            // reports.
            return
                Scope.Orders |
                Scope.Products |
                Scope.OrderInvoice |
                Scope.ProductQuantity |
                Scope.ProductTitle |
                Scope.ProductWeight;
        }

        public override BrokerTypes.CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override System.Collections.Generic.Dictionary<string, string> GetSkuFields()
        {
            // Keys identify the SKU source fields; values are their Polish display labels, for the
            // product index and the external system code.
            return new System.Collections.Generic.Dictionary<string, string>()
            {
                { "SKU", "Indeks" },
                { "SizeCodeExternal", "Kod zewnętrznego systemu" }
            };
        }

        public override BrokerTypes.GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedException(not_implemented_reason);
        }

        public override BrokerTypes.GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            // Shipping methods come from the courier names on up to 1000 orders across all
            // statuses. List.Contains compares strings ordinally and with case, so names that
            // differ only in case are both kept.
            var list = new List<string>();
            var statuses = this.client.GetOrderStatuses();
            var orders = this.client.GetOrderList(statuses.Select(s => s.id), 1000);
            foreach (var item in orders)
            {
                var method = item.orderDetails?.dispatch?.courierName;
                if (!string.IsNullOrWhiteSpace(method))
                {
                    if (!list.Contains(method))
                    {
                        list.Add(method);
                    }
                }
            }
            return new BrokerTypes.GetShippingMethodsCommandResult()
            {
                ShippingMethods = new List<IdNamePair>(list.Select(m => new IdNamePair(m, m)))
            };
        }

        public override IEnumerable<BrokerTypes.AdvancedConfigItem> GetAdvancedConfigItems()
        {
            // Two advanced settings, both of IdNamePair type: an order source filter and a stock
            // update mode, whose listed values include ByDocuments, the mode UpdateProductsCommand
            // checks.
            return new BrokerTypes.AdvancedConfigItem[]
            {
                new BrokerTypes.AdvancedConfigItem("IAI_OrderSourceFilter","IAI - Filtr źródła zamówienia (np. allegro, ebay)",BrokerTypes.AdvancedConfigItem.ValueType.IdNamePair),
                new BrokerTypes.AdvancedConfigItem("IAI_StockUpdateMode","IAI - Tryb aktualizacji stanów magazynowych (ByDocuments, ByQuantity)",BrokerTypes.AdvancedConfigItem.ValueType.IdNamePair)
            };
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            // This override and those after it throw NotImplementedException with the default
            // message, not not_implemented_reason.
            throw new NotImplementedException();
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedException();
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            throw new NotImplementedException();
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedException();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedException();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            // The only tag offered is the pickup point, the same value GetOrdersCommand stores in
            // pickup_point.
            return new IdNamePair[] { new IdNamePair("{pickup_point}", "Punkt odbioru") };
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }
}

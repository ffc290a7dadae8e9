/*
 * Connects the broker's generic commands to a Shoper store through a REST client, built either
 * from a stored platform record or from a settings page. Reads turn shop orders, statuses, payment
 * and shipping methods, and stock rows into broker types. Writes queue product, stock and
 * attribute changes as bulk commands and send them in batches of 25; bulk errors are mapped back
 * to each product's result through the command's local_id. Attributes, the default attribute
 * group, the language, categories and payment methods are fetched once per instance and then kept
 * in fields. A paid order is reported under its status id negated, and UpdateProductsCommand fills
 * a static per-shop list of repriced variants that UpdateFinalVariantDataCommand later drains.
 */
using Broker.BrokerTypes;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Remoting.Contexts;

using ShoperREST;
using ShoperREST.Shoper;
using Context = ShoperREST.Context;
using Order = Broker.BrokerTypes.Order;
using OrderPosition = Broker.BrokerTypes.OrderPosition;
using Customer = Broker.BrokerTypes.Customer;

namespace Broker.Platforms
{
    /// <summary>
    /// Each instance owns one context and one REST client built from it; every command goes through
    /// that client, and Dispose releases it.
    /// </summary>
    class Shoper : BrokerProxy
    {
        /// <summary>
        /// Exception used for broker operations this platform does not support. Its message says
        /// the function is not available for the platform, and it names the method when one is
        /// given.
        /// </summary>
        public class NotImplementedShoper : NotImplementedException
        {
            public NotImplementedShoper() : base("Nie zaimplementowano dla platformy Shoper. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z dostawca-integracji.example") { }
            public NotImplementedShoper(string method) : base($"Metoda '{method}' nie zaimplementowana dla platformy Shoper. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z dostawca-integracji.example") { }
        }

        /// <summary>
        /// The client for every shop request. It also exposes the cached lookups used below:
        /// OrderStatuses, Currencies, ShippingMethods and the additional field ids.
        /// </summary>
        private ShoperREST.Shoper.ShoperRESTClient restClient;
        /// <summary>
        /// Settings for this shop, such as the default language, attribute mode, product id field,
        /// endpoint URL and feature switches. Many branches below depend on these values.
        /// </summary>
        private ShoperREST.Context context;

        /// <summary>
        /// Payment methods cached on first use. GetOrdersCommand uses them to turn each order's
        /// payment_id into a name, while GetPaymentMethodsCommand always fetches a fresh list.
        /// </summary>
        IEnumerable<ShoperREST.Shoper.Types.Payments.List> _payment_methods = null;
        private IEnumerable<ShoperREST.Shoper.Types.Payments.List> payment_methods {
            get {
                if(_payment_methods == null)
                {
                    _payment_methods = restClient.GetPaymentMethods();
                }              
                return _payment_methods;
            }
        }

        /// <summary>
        /// Builds the context from the stored platform record and then the client from that
        /// context. The client needs the context, so the context must be created first.
        /// </summary>
        public Shoper(StorePlatform storePlatform)
            : base(storePlatform)
        {
            context = new ShoperREST.Context(storePlatform, true);
            restClient = new ShoperREST.Shoper.ShoperRESTClient(context);
            // ServicePointManager is process-wide, so this sets TLS 1.2 for every
            // HttpWebRequest-based connection in the process, not only for this shop.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the page is a ShoperREST ConnectionSettings,
        /// which is the type GetConfigPage returns. The context then comes from the page's own
        /// settings.
        /// </summary>
        public Shoper(ConfigPage configPage)
            : base(configPage)
        {
            var config = (ShoperREST.Config.ConnectionSettings)configPage;
            context = config.GetBrokerContext();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            restClient = new ShoperREST.Shoper.ShoperRESTClient(context);
        }

        /// <summary>
        /// Each instance keeps its own shop's attributes, group, language and categories, loaded
        /// once on first use.
        /// </summary>
        List<ShoperREST.Shoper.Types.Attributes.List> _attributes = null;
        /// <summary>
        /// Kept as a List, not just an enumerable, so that MapProductAttributeByName can append
        /// newly created attributes. Later products in the same run then find those attributes
        /// without another request.
        /// </summary>
        private IEnumerable<ShoperREST.Shoper.Types.Attributes.List> attributes
        {
            get
            {
                if(_attributes == null)
                {
                    _attributes = new List<ShoperREST.Shoper.Types.Attributes.List>(restClient.GetAttributes());
                }

                return _attributes;
            }
        }

        /// <summary>
        /// 0 means not loaded yet. The getter calls GetDefaultAttributeGroupId on first use, and
        /// again on any later use while the stored id is still 0.
        /// </summary>
        int _default_attribute_group_id = 0;
        int default_attribute_group_id
        {
            get
            {
                if (_default_attribute_group_id == 0)
                {
                    _default_attribute_group_id = GetDefaultAttributeGroupId();
                }
                return _default_attribute_group_id;
            }
        }

        /// <summary>
        /// 0 means not resolved yet. The first read asks the shop for its languages, and
        /// GetDefaulLangId throws when the configured locale is not among them.
        /// </summary>
        int _default_lang_id = 0;
        int default_lang_id
        {
            get
            {
                if (_default_lang_id == 0)
                {
                    _default_lang_id = GetDefaulLangId();
                }
                return _default_lang_id;
            }
        }


        /// <summary>
        /// All category ids are loaded through GetCategoriesCommand. They are used only when
        /// GetDefaultAttributeGroupId must create a new group, which is then attached to every
        /// category.
        /// </summary>
        IEnumerable<Category> _categories = null;
        private IEnumerable<Category> categories {
            get {
                if (_categories == null)
                {
                    _categories = GetCategoriesCommand(0).Categories;
                }
                return _categories;
            }
        }      

        /// <summary>
        /// Resolves the attribute group that new attributes go into. A positive id from the
        /// settings wins outright; otherwise the group is looked up by name and language, and
        /// created when missing.
        /// </summary>
        int GetDefaultAttributeGroupId()
        {
            if (context.default_attribute_group_id > 0)
            {
                return context.default_attribute_group_id;
            }

            var attribute_groups = restClient.GetAttributeGroups();
            // The group name is compared case-insensitively, and only groups in the default
            // language count. For example, with the name "Cechy" and language id 1, a group
            // "cechy" with lang_id 2 does not match.
            var attribute_group = attribute_groups.Where(g => string.Compare(g.name, context.default_attribute_group_name, true) == 0 && g.lang_id == default_lang_id).FirstOrDefault();
            if (attribute_group == null)
            {
                // The new group is active, has filters on and is attached to every category id.
                // The id the shop returns is stored both in the object and in the cache field.
                attribute_group = new ShoperREST.Shoper.Types.AttributeGroups.List();
                attribute_group.name = context.default_attribute_group_name;
                attribute_group.lang_id = default_lang_id;
                attribute_group.active = 1;
                attribute_group.filters = 1;
                attribute_group.categories = categories.Select(c => c.id).ToArray();
                attribute_group.attribute_group_id = restClient.CreateAttributeGroup(attribute_group);
                _default_attribute_group_id = attribute_group.attribute_group_id;
            }

            return attribute_group.attribute_group_id;
        }

        /// <summary>
        /// Finds the language whose locale equals the configured default_lang, ignoring case. For
        /// example, a setting of "pl_pl" matches the locale "pl_PL".
        /// </summary>
        int GetDefaulLangId()
        {
            var languages = restClient.GetLanguages();
            var language = languages.Where(l => string.Compare(l.locale, context.default_lang, true) == 0).FirstOrDefault();
            if(language == null)
            {
                // An unknown locale stops any operation that needs the language id, such as
                // resolving the attribute group.
                throw new Exception($"Nieprawidłowy kod języka '{context.default_lang}'");
            }

            return language.lang_id;
        }

        /// <summary>
        /// The settings flag decides whether imported-order markers are kept in the shop (External,
        /// written by SetOrdersAsImportedCommand) or on the ERP side (Internal).
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return context.order_marker_storage_internal ? OrderMarkerStorage.Internal : OrderMarkerStorage.External;
        }

        /// <summary>
        /// Customer creation is not supported for this platform.
        /// </summary>
        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedShoper();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates one shop product per input product. Each product gets a result that starts as
        /// failed; it is marked successful only when its bulk create command succeeds and any image
        /// upload after it also succeeds.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            CommandResults results = new CommandResults();

            List<BulkCommand> url_commands = new List<BulkCommand>();
            foreach(Product product in Products)
            {
                var result = new CommandResult();

                // local_id.Value throws when the id is missing. That happens before the try, so it
                // ends the whole call rather than failing a single product.
                result.id = product.local_id.Value;
                result.success = false;

                try
                {
                    Dictionary<string, object> product_attributes = null;
                    // Attributes are sent only when the product has some. Otherwise
                    // product_attributes stays null and CreateProduct gets no attribute map.
                    if(product.attributes?.Any() == true)
                    {
                        product_attributes = new Dictionary<string, object>();

                        foreach (var attribute in product.attributes)
                        {
                            var attribute_value = attribute.name;
                            var shop_attribute = MapProductAttributeByName(attribute.id, attribute_value);

                            // A blank value is skipped after the attribute has been looked up or
                            // created, so the attribute can exist in the shop without a value for
                            // this product.
                            if (string.IsNullOrWhiteSpace(attribute_value)) continue;

                            // In AVAL mode the value must be one of the attribute's options, so
                            // MapProductAttributeValue adds it when missing and returns the stored
                            // spelling. In TEXT mode the raw text is sent.
                            if(context.attributes_mode == Context.AttributesMode.AVAL)
                            {
                                attribute_value = MapProductAttributeValue(attribute.name, shop_attribute);
                            }

                            product_attributes[shop_attribute.attribute_id.ToString()] = attribute_value;
                        }

                        // Every attribute of the default group that this product does not set is
                        // sent as null, so its value is cleared. For example, if the group has
                        // attributes 5, 6 and 7 and the product sets only 5, then 6 and 7 are sent
                        // as null.
                        var missed_attributes = attributes.Where(a => a.attribute_group_id == default_attribute_group_id && !product_attributes.Keys.Contains(a.attribute_id.ToString()));
                        foreach(var missed_attribute in missed_attributes)
                        {
                            product_attributes[missed_attribute.attribute_id.ToString()] = null;
                        }
                    }

                    // CreateProduct returns a bulk command instead of calling the shop. local_id
                    // links the command's bulk result back to this product's CommandResult.
                    var cmd = restClient.CreateProduct(product, product_attributes);
                    cmd.local_id = result.id;
                    url_commands.Add(cmd);
                }
                catch (Exception ex)
                {
                    // The error message becomes the product's result. No command is queued for it,
                    // so the bulk phase never touches this result.
                    result.message = ex.Message;
                    continue; //Next in foreach
                }
                finally
                {
                    // The finally block runs even after the continue in the catch, so every
                    // product gets exactly one result, whether it failed or was queued.
                    results.Results.Add(result);
                }
            }

            if(url_commands.Any())
            {
                int url_batch_size = 25;
                // Number of batches, rounded up. For example, 60 commands give ceil(60 / 25) = 3
                // batches of 25, 25 and 10.
                int url_batch_count = (int)Math.Ceiling((decimal)url_commands.Count / url_batch_size);
                for(var i=0;i<url_batch_count;i++)
                {
                    var url_batch = url_commands.Skip(i * url_batch_size).Take(url_batch_size);
                    var bulk_result = restClient.ExecuteBulk(url_batch);
                    // Every bulk item is checked, not only the failed ones, because a successful
                    // create must also record the new product id and upload the images.
                    foreach(var item in bulk_result.items)
                    {
                        var bulk_command = url_commands.Where(cmd => cmd.id == item.id).FirstOrDefault();
                        if (bulk_command == null) continue;
                        // Commands whose local_id is not positive are not linked to a result, so
                        // they are skipped.
                        if (bulk_command.local_id <= 0) continue;

                        var command_result = results.Results.Where(r => r.id == bulk_command.local_id).FirstOrDefault();
                        if (command_result == null) continue;

                        command_result.success = !item.HasError;
                        if (item.HasError)
                        {
                            // A failed create records the response body as the message, or a fixed
                            // unknown-error text when the body is null.
                            command_result.message = item.body?.ToString() ?? "Nieznany błąd";
                        }
                        else
                        {
                            try {
                                var get_product = Products.Where(p => p.local_id == command_result.id).FirstOrDefault();

                                // For a successful create, the response body is the new shop
                                // product id. The images are uploaded against that id, and the id
                                // becomes the result message.
                                int product_id = Convert.ToInt32(item.body);
                                if (get_product.images != null && get_product.images.Any())
                                {
                                    restClient.UploadProductImages(get_product, product_id);
                                }
                                command_result.message = $"{product_id}";

                            } catch(Exception ex) {
                                // A failure while converting the id or uploading images turns an
                                // otherwise successful create back into a failed result.
                                command_result.success = false;
                                command_result.message = ex.Message;
                            }
                        }
                    }
                }
            }

            return results;
        }

        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            throw new NotImplementedException();
        }

        public override void Dispose()
        {
            // Only the REST client is released; the cached lists stay on the instance.
            if(restClient != null)
            {
                restClient.Dispose();
            }
        }

        /// <summary>
        /// Returns the shop's categories as a flat list with parent ids taken from the tree items;
        /// store_id does not change the result. Also feeds the categories cache.
        /// </summary>
        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            GetCategoriesCommandResult result = new GetCategoriesCommandResult();

            IEnumerable<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> flatten_categories = restClient.GetCategories();

            result.Categories = new List<Category>(flatten_categories
                .Select(c => new Category()
                {
                    id = c.id,
                    name = c.name,
                    parent_id = c.parent_id,
                })
            );

            return result;
        }

        public override ConfigPage GetConfigPage()
        {
            // The page is bound to this platform record; the ConfigPage constructor of this class
            // accepts the same type back.
            ShoperREST.Config.ConnectionSettings page = new ShoperREST.Config.ConnectionSettings();
            page.storePlatform = storePlatform;
            return page;
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists orders in the requested statuses. A negative status, such as "-3", asks for orders
        /// in status 3 that are paid; a positive one takes the status whatever the payment.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            GetOrderListCommandResult result = new GetOrderListCommandResult();

            // Each non-empty status string is parsed to an int, and a string that does not parse
            // becomes 0. The query is lazy and is run again on each use below.
            IEnumerable<int> sts = order_statuses?.Where(os => !string.IsNullOrEmpty(os))?.Select(os =>
            {
                int.TryParse(os, out int s);
                return s;
            });

            if(sts == null)
            {
                sts = new int[] { };
            }

            IEnumerable<int> statuses = sts;
            // The shop is queried with the absolute, distinct, non-zero ids. For example, ["2",
            // "-3", "x"] gives statuses [2, -3, 0] and status_ids [2, 3].
            IEnumerable<int> status_ids = statuses.Where(os => os != 0).Select(os => Math.Abs(os)).Distinct();

        
            // With no usable status the shop is not queried and the result has no orders.
            if (status_ids.Any())
            {
                IEnumerable<ShoperREST.Shoper.Types.Orders.List> orders = restClient.GetOrderList(status_ids, limit);
                foreach (var order in orders)
                {
                    try
                    {
                        var tmp_status = restClient.OrderStatuses.Where(s => s.id == order.status_id.ToString()).FirstOrDefault();
                        // An order whose status was asked for only in its negated (paid) form is
                        // kept only when it is paid. In the example above, an unpaid order in
                        // status 3 is skipped, while an order in status 2 is always kept.
                        if (statuses.Contains(order.status_id * -1) && !statuses.Contains(order.status_id))
                        {
                            if (!order.is_paid) continue;
                        }

                        var tmp_currency = restClient.Currencies.Where(c => c.id == order.currency_id.ToString()).FirstOrDefault();

                        // The status and currency must be known to the client's lookups. Otherwise
                        // the order fails, and the catch below rethrows, which ends the whole
                        // listing.
                        if (tmp_status == null)
                        {
                            throw new Exception($"Nieprawidłowy status zamówienia '{order.status_id}'");
                        }

                        if (tmp_currency == null)
                        {
                            throw new Exception($"Nieprawidłowa waluta zamówienia '{order.currency_id}'");
                        }

                        OrderListItem item = new OrderListItem();
                        item.id = order.order_id;
                        item.date = order.date;
                        // The customer is shown as billing first name, last name and the email in
                        // parentheses.
                        item.customer_name = order.billing_address.firstname + " " + order.billing_address.lastname + " (" + order.email + ")";
                        item.imported = false;
                        item._date = order.date.ToString();
                        item.notes = order.notes;
                        item.total = order.sum;

                        item.currency = tmp_currency.name;
                        // For a foreign currency the shop sum is divided by the order's rate, and
                        // both total and total_currency hold that value. For example, a sum of
                        // 430.00 with rate 4.30 gives 100.00.
                        if(order.currency_rate != 0M && item.IsCurrency())
                        {
                            item.total_currency = Math.Round(order.sum / order.currency_rate, 2);
                            item.total = item.total_currency.Value;
                        }

                        item.Status = new IdNamePair(tmp_status.id, tmp_status.name);
                        // A paid order reports its status id negated, with the paid suffix on the
                        // name. This matches the pairs from GetOrderStatusesCommand and the
                        // absolute value taken in SetOrderStatusCommand.
                        if (order.is_paid)
                        {
                            item.Status = new IdNamePair((Convert.ToInt32(tmp_status.id) * -1).ToString(), tmp_status.name + " (opłacone)");
                        }

                        if (order.additional_fields != null)
                        {
                            // The document field is read only when the client knows its id.
                            // SetOrdersAsImportedCommand writes the same field.
                            if (restClient.AdditionalFieldId_Dokument != null)
                            {
                                var fld_dokument = order.additional_fields.Where(af => af.field_id == restClient.AdditionalFieldId_Dokument).FirstOrDefault();

                                if (fld_dokument != null)
                                {
                                    item.document = fld_dokument.value;
                                }
                            }

                            if (restClient.AdditionalFieldId_Imported != null)
                            {
                                var fld_imported = order.additional_fields.Where(af => af.field_id == restClient.AdditionalFieldId_Imported).FirstOrDefault();

                                if (fld_imported != null)
                                {
                                    // Any non-blank value in the imported field marks the order as
                                    // imported; SetOrdersAsImportedCommand writes "1" there.
                                    item.imported = !string.IsNullOrWhiteSpace(fld_imported.field_value);
                                }
                            }
                        }

                        result.Orders.Add(item);
                    }
                    catch (Exception ex)
                    {
                        // One order that fails to convert aborts the whole call. The new message
                        // names the order and keeps the original exception as the inner one.
                        throw new Exception($"Błąd parsowania zamówienia #{order.order_id}: {ex.Message}", ex);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the full orders by id and converts each one into a broker Order. This covers
        /// billing and delivery customers, payment method, invoice flag, product lines, a shipping
        /// line and, when needed, a line for the remaining difference.
        /// </summary>
        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            GetOrdersCommandResult result = new GetOrdersCommandResult();

            IEnumerable<ShoperREST.Shoper.Types.Orders.List> orders = restClient.GetOrdersById(order_ids, false);

            foreach (var order in orders)
            {
                // Sum of the line gross totals, in the order currency. It is compared with the
                // order sum to find an uncovered amount.
                decimal positions_sum = 0;

                try
                {
                    var tmp_status = restClient.OrderStatuses.Where(s => s.id == order.status_id.ToString()).FirstOrDefault();
                    var tmp_currency = restClient.Currencies.Where(c => c.id == order.currency_id.ToString()).FirstOrDefault();

                    if (tmp_status == null)
                    {
                        throw new Exception($"Nieprawidłowy status zamówienia '{order.status_id}'");
                    }

                    if (tmp_currency == null)
                    {
                        throw new Exception($"Nieprawidłowa waluta zamówienia '{order.currency_id}'");
                    }

                    Order _order = new Order();
                    _order.id = order.order_id;
                    _order.date = order.date;
                    _order.currency = tmp_currency.name;

                    _order.Status = new IdNamePair(tmp_status.id, tmp_status.name);
                    if (order.is_paid)
                    {
                        _order.Status = new IdNamePair((Convert.ToInt32(tmp_status.id) * -1).ToString(), tmp_status.name + " (opłacone)");
                    }

                    _order.notes = order.notes ?? string.Empty;
                    _order.shop_notes = order.notes_priv ?? string.Empty;
                    _order.total = order.sum;
                    // The whole total counts as paid for a paid order, and 0 otherwise; partial
                    // payments are not shown.
                    _order.payment_amount = order.is_paid ? _order.total : 0M;
                    // total keeps the shop sum while total_currency holds the sum divided by the
                    // rate. A zero rate gives 0 here.
                    _order.total_currency = order.currency_rate != 0M ? Math.Round(order.sum / order.currency_rate, 2) : 0M;

                    _order.CustomerPayment = new Customer();
                    // The customer id is the shop user id when present, otherwise the email,
                    // otherwise an empty string. The shipping customer reuses the same id.
                    _order.CustomerPayment.id = order.user_id?.ToString() ?? order.email ?? string.Empty;
                    _order.CustomerPayment.first_name = order.billing_address.firstname ?? string.Empty;
                    _order.CustomerPayment.last_name = order.billing_address.lastname ?? string.Empty;
                    // A billing company name wins; otherwise the name is first name plus last
                    // name.
                    _order.CustomerPayment.name = string.IsNullOrEmpty(order.billing_address.company) ? order.billing_address.firstname + " " + order.billing_address.lastname : order.billing_address.company;
                    _order.CustomerPayment.symbol = order.email ?? string.Empty;
                    _order.CustomerPayment.email = order.email ?? string.Empty;
                    _order.CustomerPayment.phone = order.billing_address.phone ?? string.Empty;
                    _order.CustomerPayment.postcode = order.billing_address.postcode ?? string.Empty;
                    _order.CustomerPayment.city = order.billing_address.city ?? string.Empty;
                    // The two street lines are joined with a space, double spaces collapse, and
                    // the ends are trimmed. A null street2 therefore leaves just street1.
                    _order.CustomerPayment.address = (order.billing_address.street1 + " " + order.billing_address.street2).Replace("  ", " ").Trim();
                    _order.CustomerPayment.country_iso_code = order.billing_address.country_code ?? string.Empty;
                    _order.CustomerPayment.vat_id = order.billing_address.tax_identification_number ?? string.Empty;

                    _order.CustomerShipping = new Customer();
                    _order.CustomerShipping.id = _order.CustomerPayment.id;
                    _order.CustomerShipping.first_name = order.delivery_address.firstname ?? string.Empty;
                    _order.CustomerShipping.last_name = order.delivery_address.lastname ?? string.Empty;
                    _order.CustomerShipping.name = string.IsNullOrEmpty(order.delivery_address.company) ? order.delivery_address.firstname + " " + order.delivery_address.lastname : order.delivery_address.company;
                    _order.CustomerShipping.symbol = order.email ?? string.Empty;
                    _order.CustomerShipping.email = order.email ?? string.Empty;
                    _order.CustomerShipping.phone = order.delivery_address.phone ?? string.Empty;
                    _order.CustomerShipping.postcode = order.delivery_address.postcode ?? string.Empty;
                    _order.CustomerShipping.city = order.delivery_address.city ?? string.Empty;
                    _order.CustomerShipping.address = (order.delivery_address.street1 + " " + order.delivery_address.street2).Replace("  ", " ").Trim();
                    _order.CustomerShipping.country_iso_code = order.delivery_address.country_code ?? string.Empty;
                    _order.CustomerShipping.vat_id = order.delivery_address.tax_identification_number ?? string.Empty;

                    // The payment method is matched in the cached list and named as in
                    // GetPaymentMethodsCommand, so an order's value equals one of the ids offered
                    // there.
                    var payment_method = payment_methods.Where(pm => pm.payment_id == order.payment_id).FirstOrDefault();
                    _order.payment_method = CreatePaymentMethodName(payment_method.name, payment_method.payment_id.ToString());

                    _order.pickup_point = order.pickup_point ?? "";

                    // When auction payments are enabled and the order carries an auction payment
                    // method, it replaces the shop method. It gets the same hashed id as in
                    // GetPaymentMethodsCommand.
                    if(context.enable_allegro_payments)
                    {
                        if (!string.IsNullOrEmpty(order.auction?.payment_method))
                        {
                            _order.payment_method = CreateAllegroPaymentMethodID(order.auction.payment_method);
                        }
                    }

                    // By default an invoice is wanted when the billing data has both a VAT id and
                    // a name.
                    _order.want_invoice = !string.IsNullOrWhiteSpace(_order.CustomerPayment.vat_id) && !string.IsNullOrWhiteSpace(_order.CustomerPayment.name);
                    // When a want-invoice field is configured, it must exist in the shop, or the
                    // order fails. If the order carries that field, its value "1" decides the flag
                    // and any other value clears it.
                    if (!string.IsNullOrWhiteSpace(context.want_invoice_field))
                    {
                        var af_id = restClient.AdditionalFieldId_WantInvoice;
                        if (!af_id.HasValue)
                        {
                            throw new Exception("Nie znaleziono pola dodatkowego zamówienia określającego typ dokumentu sprzedaży o nazwie '" + context.want_invoice_field + "'");
                        }

                        var fld_af = order.additional_fields?.Where(f => f.field_id == af_id).FirstOrDefault();

                        if (fld_af != null)
                        {
                            _order.want_invoice = fld_af.field_value == "1";
                        }
                    }

                    foreach (var p in order.positions)
                    {
                        OrderPosition position = new OrderPosition();
                        position.type = OrderPosition.PositionType.Product;
                        position.remote_id = p.product_id;

                        // Lines can only be identified by SKU. Any other product id setting makes
                        // every order with lines fail.
                        if (context.productIdField != Context.ProductIdField.SKU)
                        {
                            throw new Shoper.NotImplementedShoper("ShoperREST.Context.ProductIdField.EAN");
                        }
                        position.symbol = p.code;

                        position.name = p.name;
                        position.notes = p.option ?? "";
                        // Text options are appended after the option text with "; " separators.
                        // The ends are then trimmed of ';' and ' ', so an empty option and [Color:
                        // red] give "Color: red".
                        if(p.text_options?.Any() == true)
                        {
                            position.notes += "; ";
                            position.notes += string.Join("; ", p.text_options.Select((to) => to.name + ": " + to.value));
                            position.notes = position.notes.Trim(new char[] { ';', ' ' });
                        }
                        
                        
                        position.quantity = p.quantity;
                        position.Price = new Price();
                        position.Price.price_gross = p.price;
                        // For a foreign currency the unit price is converted first, for example
                        // 43.00 / 4.30 = 10.00, and only then is the discount applied.
                        if (_order.IsCurrency() && order.currency_rate != 0M)
                        {
                            position.Price.price_gross = Math.Round(position.Price.price_gross / order.currency_rate, 2);
                        }

                        if (p.discount_perc != 0)
                        {
                            // The percent discount is taken off the gross unit price and rounded.
                            // For example, 100.00 with 10% becomes 90.00.
                            position.Price.price_gross -= position.Price.price_gross * (p.discount_perc / 100.0M);
                            position.Price.price_gross = Math.Round(position.Price.price_gross, 2);
                        }
                        position.Price.vat_rate = p.tax_value;

                        // Net is gross divided by 1 + rate / 100, rounded to 2 places. For
                        // example, 90.00 at 23% gives 73.17.
                        position.Price.price_net = Math.Round(position.Price.price_gross / ((position.Price.vat_rate / 100M) + 1M), 2);

                        _order.Positions.Add(position);
                        positions_sum += position.Price.price_gross * position.quantity;
                    }

                    OrderPosition shipping = new OrderPosition();
                    shipping.type = OrderPosition.PositionType.Shipping;
                    // The shipping line takes the method name from the client's cached shipping
                    // methods, or "Transport" when the id is unknown. Missing cost and tax count
                    // as 0.
                    shipping.name = restClient.ShippingMethods.Where(s => s.id == order.shipping_id.ToString()).FirstOrDefault()?.name ?? "Transport";
                    shipping.Price = new Price();
                    shipping.Price.price_gross = order.shipping_cost.GetValueOrDefault();
                    shipping.Price.vat_rate = order.shipping_tax_value.GetValueOrDefault();

                    if (_order.IsCurrency() && order.currency_rate != 0M)
                    {
                        shipping.Price.price_gross = Math.Round(shipping.Price.price_gross / order.currency_rate, 2);
                    }

                    // The shipping net uses the same gross-to-net rule as the product lines, and
                    // the shipping line has quantity 1.
                    shipping.Price.price_net = Math.Round(shipping.Price.price_gross / ((shipping.Price.vat_rate / 100M) + 1M), 2);
                    shipping.quantity = 1M;

                    if (order.shipping_additional_fields?.machine != null)
                    {
                        shipping.notes = order.shipping_additional_fields.machine;
                    }

                    _order.Positions.Add(shipping);

                    positions_sum += shipping.Price.price_gross;

                    // The uncovered amount is the order sum, in the order currency, minus the
                    // lines. For example, a sum of 200.00 against lines of 150.00 and shipping of
                    // 20.00 leaves 30.00.
                    decimal difference = order.sum - positions_sum;
                    if (_order.IsCurrency() && order.currency_rate != 0M)
                    {
                        difference = Math.Round(order.sum / order.currency_rate, 2) - positions_sum;
                    }
                    

                    // Only a surplus above 0.01 adds a cost line at a fixed 23% VAT, so 30.00
                    // gross becomes 24.39 net. When the lines add up to more than the sum, nothing
                    // is added.
                    if (difference > 0.01M)
                    {
                        OrderPosition additional = new OrderPosition();
                        additional.type = OrderPosition.PositionType.Cost;
                        additional.name = "Koszt dodatkowy";
                        additional.Price = new Price();
                        additional.Price.price_gross = difference;
                        additional.Price.vat_rate = 23;

                        additional.Price.price_net = Math.Round(additional.Price.price_gross / ((additional.Price.vat_rate / 100M) + 1M), 2);
                        additional.quantity = 1M;

                        _order.Positions.Add(additional);
                    }

                    ((Dictionary<string, object>)_order.ExtendedProperties)["delivery_date"] = order.delivery_date;

                    result.Orders.Add(_order);
                }
                catch (Exception ex)
                {
                    // As in the listing, one order that fails to convert aborts the whole call,
                    // and the message names the order.
                    throw new Exception($"Błąd parsowania zamówienia #{order.order_id}: {ex.Message}", ex);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the id used for a payment method in both the method list and orders. For example,
        /// "Card - online" with id 5 gives "Card online (#5)", and an empty name gives "#5".
        /// </summary>
        string CreatePaymentMethodName(string name, string payment_id)
        {
            if(string.IsNullOrEmpty(name))
            {
                return "#" + payment_id;
            }
            return name.Replace(" - ", " ") + " (#" + payment_id + ")";
        }

        /// <summary>
        /// Each shop status is added twice: once under its id, and once under the negated id with
        /// the paid suffix, which is the form paid orders use. Names come from the default-language
        /// translation.
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            GetOrderStatusesCommandResult result = new GetOrderStatusesCommandResult();

            IEnumerable<ShoperREST.Shoper.Types.Statuses.List> statuses = restClient.GetOrderStatuses();

            foreach (var status in statuses)
            {
                result.Statuses.Add(new IdNamePair()
                {
                    id = status.status_id.ToString(),
                    name = status.GetTranslation(context.default_lang)?.name,
                });

                result.Statuses.Add(new IdNamePair()
                {
                    id = (status.status_id * -1).ToString(),
                    name = status.GetTranslation(context.default_lang)?.name + " (opłacone)",
                });
            }

            return result;
        }

        /// <summary>
        /// Lists the shop's payment methods, skipping any without a title in the default language.
        /// Each id is built by CreatePaymentMethodName, so it matches the payment_method of
        /// converted orders.
        /// </summary>
        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            GetPaymentMethodsCommandResult result = new GetPaymentMethodsCommandResult();

            IEnumerable<ShoperREST.Shoper.Types.Payments.List> payments = restClient.GetPaymentMethods();

            foreach(var payment in payments)
            {
                if(string.IsNullOrEmpty(payment.GetTranslation(context.default_lang)?.title))
                {
                    continue;
                }
                var id = CreatePaymentMethodName(payment.name, payment.payment_id.ToString());
                var name = payment.GetTranslation(context.default_lang).title;

                result.Payments.Add(new IdNamePair()
                {
                    id = id,
                    name = name
                });

            }

            // Auction payment methods have no list of their own. They are collected from the
            // orders GetOrderList returns with no status filter and a limit of 1000,
            // de-duplicated, and given hashed ids.
            if(context.enable_allegro_payments)
            {
                IEnumerable<ShoperREST.Shoper.Types.Orders.List> orders = restClient.GetOrderList(null, 1000);

                List<string> allegro_payments = new List<string>();

                foreach (var order in orders)
                {
                    if (!string.IsNullOrEmpty(order.auction?.payment_method))
                    {
                        allegro_payments.Add(order.auction?.payment_method);
                    }
                }

                result.Payments.AddRange(allegro_payments.Distinct().Select(p => new IdNamePair(CreateAllegroPaymentMethodID(p), "Allegro: " + p)));
            }

            return result;
        }

        /// <summary>
        /// Turns an auction payment name into an id: its string hash code written in hex.
        /// GetOrdersCommand and GetPaymentMethodsCommand both call this, so the same name maps to
        /// the same id within a run.
        /// </summary>
        static string CreateAllegroPaymentMethodID(string payment_name)
        {
            return $"{payment_name.GetHashCode():X}";
        }

        /// <summary>
        /// Loads products by stock id. Product and variant ids are merged and de-duplicated, their
        /// stock rows are fetched, and the main products of those rows are loaded for the shared
        /// data.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            GetProductsCommandResult result = new GetProductsCommandResult();

            List<long> internal_ids = new List<long>();
            internal_ids.AddRange(product_ids);
            internal_ids.AddRange(variant_ids);
            internal_ids = internal_ids.Distinct().ToList();

            // With no ids the result is returned empty, without calling the shop.
            if (!internal_ids.Any()) return result;


            IEnumerable<ShoperREST.Shoper.Types.ProductStocks.List> stocks = restClient.GetStocksById(internal_ids);
            IEnumerable<int> main_product_ids = stocks.Select(s => s.product_id).Distinct();
            IEnumerable<ShoperREST.Shoper.Types.Products.List> products = restClient.GetProductsById(main_product_ids);

            IEnumerable<ShoperREST.Shoper.Types.TaxRates.List> tax_rates = restClient.GetTaxRates();

            foreach (var stock in stocks)
            {
                try {

                    // Single throws when the main product is missing or appears more than once.
                    // The catch then records the error for that stock id and the loop goes on.
                    var product = products.Where(p => p.product_id == stock.product_id).Single();

                    Product _product = new Product();
                    _product.id = product.stock.stock_id;
                    _product.name = product.GetTranslation(context.default_lang)?.name ?? "";
                    _product.symbol = product.stock.code;

                    if (include_descriptions)
                    {
                        _product.short_description = product.GetTranslation(context.default_lang)?.short_description ?? "";
                        _product.description = product.GetTranslation(context.default_lang)?.description ?? "";
                    }

                    _product.ean = stock.ean ?? product.ean;
                    // A product counts as enabled only when both its stock row and the main
                    // product's stock row are active.
                    _product.enabled = stock.active == 1 && product.stock.active == 1;
                    _product.categories = product.categories.ToList();
                    _product.quantity = stock.stock;
                    _product.weight = product.stock.weight;

                    _product.Price = new Price();
                    _product.Price.price_gross = product.stock.price;
                    // The VAT rate comes from the shop tax rate matching the product's tax_id, or
                    // 0 when none matches.
                    _product.Price.vat_rate = tax_rates.Where(t => t.tax_id == product.tax_id).FirstOrDefault()?.value ?? 0M;
                    _product.Price.FromGrossToNet(2);

                    // A product with options is reported per variant: the id becomes the variant's
                    // stock id, parent_id the main stock id, model the main code and symbol the
                    // variant code.
                    if (product.options != null && product.options.Any())
                    {
                        _product.id = stock.stock_id;
                        _product.parent_id = product.stock.stock_id;
                        _product.model = _product.symbol;
                        _product.symbol = stock.code;

                        // price_type decides the variant's gross price from the main price M and
                        // the stock price S: 0 means M, 1 means S, 2 means M + S and 3 means M -
                        // S. For example, with M 100 and S 15, type 2 gives 115 and type 3 gives
                        // 85; any other type keeps M.
                        if(stock.price_type == 0)
                        {
                            _product.Price.price_gross = product.stock.price;
                        }
                        else if (stock.price_type == 1)
                        {
                            _product.Price.price_gross = stock.price;
                        }
                        else if (stock.price_type == 2)
                        {
                            _product.Price.price_gross = product.stock.price + stock.price;
                        }
                        else if (stock.price_type == 3)
                        {
                            _product.Price.price_gross = product.stock.price - stock.price;
                        }
                        // FromGrossToNet is called again on the final variant gross price.
                        _product.Price.FromGrossToNet(2);
                    }

                    if (include_images)
                    {
                        // Each image is downloaded in full, which costs one request per image on
                        // top of the image list request.
                        IEnumerable<ShoperREST.Shoper.Types.ProductImages.ProductList.List> images = restClient.GetProductImages(stock.product_id);

                        _product.images = new List<byte[]>();
                        foreach (var image in images)
                        {
                            byte[] bytes = restClient.GetImage(image);
                            _product.images.Add(bytes);
                        }
                    }

                    result.Products.Add(_product);
                }
                catch (Exception ex)
                {
                    result.Errors.Add(new LineError()
                    {
                        id = stock.stock_id,
                        error = ex.Message,
                    });
                }
            }

            return result;
        }

        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var result = GetProductsByStockListCommand(store_id, skip_variable_main_products);
            return result;
        }

        /// <summary>
        /// Lists every stock row the shop returns, joined to its main product. Rows without a main
        /// product, or without an identifier in the configured mode, are left out.
        /// </summary>
        public GetProductsListCommandResult GetProductsByStockListCommand(int store_id, bool skip_variable_main_products)
        {
            // Stock rows with package equal to this value are reported as packs.
            int pack = 1;
            GetProductsListCommandResult result = new GetProductsListCommandResult();

            IEnumerable<ShoperREST.Shoper.Types.ProductStocks.List> stocks = restClient.GetStockList();
            IEnumerable<int> main_product_ids = stocks.Select(s => s.product_id).Distinct();
            IEnumerable<ShoperREST.Shoper.Types.Products.List> products = restClient.GetProductsById(main_product_ids);

            foreach (var stock in stocks)
            {
                var product = products.Where(p => p.product_id == stock.product_id).FirstOrDefault();
                if (product == null) continue;

                // In SKU mode a row needs a code on either the stock or the product; in any other
                // mode it needs an EAN on either one.
                if (context.productIdField == Context.ProductIdField.SKU)
                {
                    if (string.IsNullOrWhiteSpace(stock.code) && string.IsNullOrWhiteSpace(product.code))
                    {
                        continue;
                    }
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(stock.ean) && string.IsNullOrWhiteSpace(product.ean))
                    {
                        continue;
                    }
                }

                ProductListItem item = new ProductListItem()
                {
                    id = stock.stock_id,
                };

                item.name = product.GetTranslation(context.default_lang)?.name;
                // The symbol is the stock code, falling back to the product code when the stock
                // code is null. In EAN mode it is replaced by the stock EAN, falling back to the
                // product EAN.
                item.symbol = stock.code ?? product.code;
                item.is_variant = stock.extended == 1;
                // A row is checked only when both the stock row and the main product's stock row
                // are active.
                item.is_checked = stock.active == 1 && product.stock.active == 1;
                item.is_pack = (stock.package == pack);

                if (context.productIdField == Context.ProductIdField.EAN)
                {
                    item.symbol = stock.ean ?? product.ean;
                }

                // Variants (extended == 1) carry the main product's code or EAN as model,
                // depending on the mode, and the main product id as parent_id.
                if (item.is_variant == true)
                {
                    item.model = context.productIdField == Context.ProductIdField.SKU ? product.code : product.ean;
                    item.parent_id = product.product_id;
                }

                // Rows whose final symbol is null or empty are not listed.
                if (!string.IsNullOrEmpty(item.symbol))
                {
                    result.ProductListItem.Add(item);
                }
            }

            return result;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedShoper();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedShoper();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedShoper();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedShoper();
        }

        /// <summary>
        /// Marks each order as imported in the shop. The order's current status is sent back
        /// unchanged, with its additional fields rewritten so that the document and imported fields
        /// carry the new values.
        /// </summary>
        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            CommandResults results = new CommandResults();

            foreach (OrderImportFlag import in OrderImportFlags)
            {
                CommandResult result = new CommandResult();
                result.success = true;
                result.id = import.order_id;

                try
                {
                    // First throws when the shop returns no order for the id. The catch then
                    // records that order as failed.
                    ShoperREST.Shoper.Types.Orders.List order = restClient.GetOrdersById(new long[] { import.order_id }, false).First();

                    var shop_order = new ShoperREST.Shoper.Types.Orders.Patch_Order();
                    shop_order.status_id = order.status_id;

                    Dictionary<string, string> patched_additional_fields = new Dictionary<string, string>();
                    var order_additional_fields = order.additional_fields?.ToList();
                    if (order_additional_fields == null)
                    {
                        order_additional_fields = new List<ShoperREST.Shoper.Types.Orders.Additional_Fields>();
                    }
                    // The existing document and imported fields are dropped, and every other
                    // additional field is copied with its value. This way the patch repeats the
                    // order's other fields as they are.
                    order_additional_fields = order_additional_fields.Where(af => af.field_id != restClient.AdditionalFieldId_Dokument && af.field_id != restClient.AdditionalFieldId_Imported).ToList();

                    order_additional_fields.ForEach(af =>
                    {
                        patched_additional_fields[af.field_id.ToString()] = af.value;
                    });

                    // The document field gets the notes1 text, or an empty string, and the
                    // imported field gets "1". GetOrderListCommand reads the latter back as
                    // imported.
                    patched_additional_fields[restClient.AdditionalFieldId_Dokument.ToString()] = import.notes1 ?? "";
                    patched_additional_fields[restClient.AdditionalFieldId_Imported.ToString()] = "1";

                    shop_order.additional_fields = patched_additional_fields;

                    restClient.UpdateOrder(import.order_id, shop_order);
                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }

                results.Results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Sets each order's status. A negated paid-status id such as "-3" is sent as 3, because
        /// the paid form exists only on the broker side. A value that does not parse fails that
        /// order only.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            CommandResults results = new CommandResults();

            foreach (OrderStatusFlag status_flag in OrderStatusFlags)
            {
                CommandResult result = new CommandResult();
                result.success = true;
                result.id = status_flag.order_id;

                try
                {
                    var shop_order = new ShoperREST.Shoper.Types.Orders.Patch_Order();
                    shop_order.status_id = Math.Abs(Convert.ToInt32(status_flag.status));

                    restClient.UpdateOrder(status_flag.order_id, shop_order);

                }
                catch (Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }

                results.Results.Add(result);
            }

            return results;
        }

        public override TestCommandResult TestCommand()
        {
            // Returns an empty result without calling the shop.
            return new TestCommandResult();
        }

        /// <summary>
        /// Static lists, one per shop address, of variants whose price changed, filled by
        /// UpdateProductsCommand and emptied by UpdateFinalVariantDataCommand, so the two must run
        /// in that order. Every use locks the lists.
        /// </summary>
        static Dictionary<string, List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping>> updated_variable_products_by_shop = new Dictionary<string, List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping>>();
        /// <summary>
        /// The pending list for this shop, keyed by endpoint URL; a null URL uses "" as the key.
        /// The getter creates the list on first use, so it must run inside the lock like every
        /// other access.
        /// </summary>
        List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping> updated_variable_products
        {
            get
            {
                if (!updated_variable_products_by_shop.ContainsKey(context.endpointUrl ?? ""))
                    updated_variable_products_by_shop[context.endpointUrl ?? ""] = new List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping>();
                return updated_variable_products_by_shop[context.endpointUrl ?? ""];
            }
            set { updated_variable_products_by_shop[context.endpointUrl ?? ""] = value; }
        }
        /// <summary>
        /// Sets each repriced variant product's main stock price to the lowest positive own price
        /// among its variants. It does this only when recalculate_variant_prices is on, and it runs
        /// after UpdateProductsCommand has filled the pending list.
        /// </summary>
        public override CommandResults UpdateFinalVariantDataCommand()
        {
            CommandResults results = new CommandResults();
            List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping> pending;
            // The list is swapped for an empty one under the lock. Variants that
            // UpdateProductsCommand adds after this go to the next run, and the taken ones are
            // dropped even when recalculation is off.
            lock (updated_variable_products_by_shop)
            {
                pending = updated_variable_products;
                updated_variable_products = new List<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping>();
            }

            if (context.recalculate_variant_prices && pending.Any())
            {
                List<BulkCommand> commands = new List<BulkCommand>();

                var product_ids = pending.Select(p => p.product_id).Distinct();
                var products = restClient.GetProductsById(product_ids);
                // Variant stock rows are fetched through the ids in each main product's options,
                // ignoring ids that are not positive.
                var variants = restClient.GetStocksById(products.SelectMany(p => p.options).Where(o => o > 0).Distinct());
                foreach(var product in products)
                {
                    var product_variants = variants.Where(s => s.product_id == product.product_id);

                    decimal min_price = 0;
                    try
                    {
                        // Only own prices (price_type 1) count; the other types are the main price or
                        // a difference to it. Min on an empty sequence throws
                        // InvalidOperationException, which leaves min_price at 0 and skips the product.
                        min_price = product_variants.Where(s => s.price_type == 1).Select(s => s.price).Where(p => p > 0M).Min();
                    }
                    catch(InvalidOperationException)
                    {
                        // Min operator failed
                    }

                    // Only a positive minimum updates the main stock row. For example, variants
                    // with own prices 120 and 95 plus a type-2 row of 30 give a main price of 95.
                    if(min_price > 0)
                    {
                        commands.Add(restClient.UpdateStockPrice(product.stock.stock_id.Value, min_price));
                    }
                }

                if (commands.Any())
                {
                    // The updates go out in batches of 25, so 30 commands make 2 batches of 25 and
                    // 5.
                    int bulk_size = 25;
                    var batches = (int)Math.Ceiling((decimal)commands.Count / bulk_size);
                    for (int i = 0; i < batches; i++)
                    {
                        var bulk = commands.Skip(i * bulk_size).Take(bulk_size);
                        var results_bulk = restClient.ExecuteBulk(bulk);

                        if (results_bulk.errors)
                        {
                            foreach (var error in results_bulk.items.Where(item => item.HasError))
                            {
                                var command = commands.Where(cmd => cmd.id == error.id).FirstOrDefault();
                                if (command == null) continue;
                                if (command.local_id <= 0) continue;

                                var command_result = results.Results.Where(r => r.id == command.local_id).FirstOrDefault();
                                if (command_result == null) continue;

                                command_result.message = error.body?.ToString() ?? "";
                                command_result.success = false;
                            }
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Updates existing shop products matched by symbol. Each product can produce product,
        /// stock and special-price bulk commands, and quantities are summed into one command per
        /// main product; everything is then sent in batches of 25.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            CommandResults results = new CommandResults();

            // URL and manufacturer updates always throw, before anything is read or sent.
            if (update_url) throw new NotImplementedShoper("Aktualizacja adresów URL");
            if (update_manufacturer) throw new NotImplementedShoper("Aktualizacja producenta");

            if (!Products.Any())
            {
                return results;
            }

            // At least one supported field must be selected, otherwise the call throws.
            if (!update_price && !update_quantity && !update_ean && !update_name && !update_desc && !update_short_desc && !update_weight && !update_images && !update_categories && !update_attributes && !update_status)
            {
                throw new Exception("Brak danych do zaktualizowania");
            }

            Dictionary<int, decimal> quantity_updates = new Dictionary<int, decimal>();

            IEnumerable<string> not_exists_skus;
            // Symbols are mapped to shop stock and product ids. Symbols the shop does not know
            // come back in not_exists_skus, and each of them gets a failed result at the end.
            IEnumerable<ShoperREST.Shoper.ShoperRESTClient.StockProductCodeMapping> mappings = restClient.GetStocksByCodes(Products.Select(p => p.symbol), out not_exists_skus);

            List<ShoperREST.Shoper.BulkCommand> bulkCommands = new List<ShoperREST.Shoper.BulkCommand>();

            foreach (var mapping_item in mappings)
            {
                // Symbols are compared case-insensitively, and the first matching input product is
                // used when several share a symbol.
                var product = Products.Where(p => string.Compare(p.symbol, mapping_item.symbol, true) == 0).FirstOrDefault();
                Dictionary<string, object> product_attributes = null;
                if (product == null) continue;

                var result = new CommandResult();
                result.id = product.local_id.Value;
                result.success = true;
                // A matched product starts as successful, with "product_id / stock_id" as its
                // message. A bulk error later in the call can still turn it into a failure.
                result.message = $"{mapping_item.product_id} / {mapping_item.stock_id}";

                // Quantities are summed per main product across its variants. For example, two
                // variants of product 7 with quantities 3 and 4 give 7, which is sent later as one
                // main-product quantity command.
                if (update_quantity)
                {
                    if (!quantity_updates.ContainsKey(mapping_item.product_id))
                    {
                        quantity_updates.Add(mapping_item.product_id, 0M);
                    }
                    quantity_updates[mapping_item.product_id] += product.quantity.GetValueOrDefault();
                }

                // With a quantity update and an expiry-date attribute configured, that attribute
                // is set for every product whose main product still exists in the shop.
                if (update_quantity)
                {
                    if (!string.IsNullOrEmpty(context.expiry_date_attribute))
                    {
                        ShoperREST.Shoper.Types.Products.List existing_product = restClient.GetProductsById(new int[] { mapping_item.product_id }).FirstOrDefault();
                        if (existing_product != null)
                        {
                            var attribute = attributes.Where(a => string.Compare(a.name, context.expiry_date_attribute, true) == 0).FirstOrDefault();
                            if (attribute == null)
                            {
                                // The configured expiry attribute must already exist among the
                                // shop attributes; it is not created here.
                                throw new Exception("Nie istnieje atrybut o nazwie '" + context.expiry_date_attribute + "'");
                            }
                            product_attributes = new Dictionary<string, object>();

                            DateTime? expire_date = null;
                            if (!string.IsNullOrEmpty(product.ExtendedProperties_Json))
                            {
                                Newtonsoft.Json.Linq.JObject jo = Newtonsoft.Json.Linq.JObject.Parse(product.ExtendedProperties_Json);

                                if (jo.ContainsKey("Supplies"))
                                {
                                    Supplies supplies = jo["Supplies"].ToObject<Supplies>();
                                    // The expiry date is the earliest one among supplies that
                                    // still have stock and have not expired yet. It is written as
                                    // yyyy-MM-dd, or as "" when none qualifies.
                                    expire_date = supplies.supplies.Where(s => s.quantity > 0M && s.expiration_date >= DateTime.Now)
                                                    .OrderBy(s => s.expiration_date)
                                                    .FirstOrDefault()?.expiration_date;
                                }
                            }

                            product_attributes[attribute.attribute_id.ToString()] = expire_date?.ToString("yyyy-MM-dd") ?? "";
                        }
                    }
                }

                if (update_attributes)
                {
                    // The product's attributes are added to the map built for the expiry date, so
                    // both are sent when both flags are set.
                    product_attributes = product_attributes ?? new Dictionary<string, object>();
                    // Same mapping as in CreateProductsCommand: each attribute is found or created
                    // in the default group, and in AVAL mode its value is added as an option when
                    // missing.
                    foreach (var attribute in product.attributes ?? new List<IdNamePair>())
                    {
                        var attribute_value = attribute.name;
                        var shop_attribute = MapProductAttributeByName(attribute.id, attribute_value);

                        if (string.IsNullOrWhiteSpace(attribute_value)) continue;

                        if (context.attributes_mode == Context.AttributesMode.AVAL)
                        {
                            attribute_value = MapProductAttributeValue(attribute.name, shop_attribute);
                        }

                        product_attributes[shop_attribute.attribute_id.ToString()] = attribute_value;
                    }

                    // Attributes of the default group that the product does not set are sent as
                    // null, which clears them in the shop.
                    var missed_attributes = attributes.Where(a => a.attribute_group_id == default_attribute_group_id && !product_attributes.Keys.Contains(a.attribute_id.ToString()));
                    foreach (var missed_attribute in missed_attributes)
                    {
                        product_attributes[missed_attribute.attribute_id.ToString()] = null;
                    }
                }

                try {
                    // The client returns null when there is nothing to change for the main
                    // product. Only non-null commands are queued, each tagged with this product's
                    // local_id.
                    var product_result = restClient.UpdateProduct(mapping_item.product_id, product, update_name, update_desc, update_short_desc, update_images, update_price, update_categories, product_attributes);
                    if(product_result != null)
                    {
                        product_result.local_id = result.id;
                        bulkCommands.Add(product_result);
                    }

                    // The same holds for the stock row: quantity, price, weight, EAN and status go
                    // through this command when their flags are set.
                    var stock_result = restClient.UpdateStock(mapping_item.stock_id, product, update_quantity, update_price, update_weight, update_ean, update_status);
                    if(stock_result != null)
                    {
                        stock_result.local_id = result.id;
                        bulkCommands.Add(stock_result);
                    }

                    // A repriced variant is queued for UpdateFinalVariantDataCommand, which can
                    // then set its main product's price.
                    if(update_price && mapping_item.is_variant)
                    {
                        lock (updated_variable_products_by_shop) updated_variable_products.Add(mapping_item);
                    }

                    // Unless promo prices are protected, a price update also clears the product's
                    // special prices. Those commands carry the same local_id, so their errors
                    // count against this product.
                    if(update_price && context.immune_promo_price == false)
                    {
                        var promo_commands = restClient.ClearProductSpecialPrice(mapping_item.product_id);
                        foreach(var cmd in promo_commands)
                        {
                            cmd.local_id = result.id;
                        }
                        bulkCommands.AddRange(promo_commands);
                    }
                }
                catch(Exception ex)
                {
                    result.success = false;
                    result.message = ex.Message;
                }
                finally
                {
                    // Every matched product gets one result, whether its commands were queued or
                    // an error was recorded.
                    results.Results.Add(result);
                }
            }

            // Quantities are only collected when update_quantity is set, so with update_status
            // alone the dictionary is empty and no main-product command is added.
            if(update_quantity | update_status)
            {
                foreach (var qty_item in quantity_updates) {
                    var cmd = restClient.UpdateMainProductQuantity(qty_item.Key, qty_item.Value);
                    bulkCommands.Add(cmd);
                }
            }


            if(bulkCommands.Any())
            {
                int bulk_size = 25;
                // Batches of 25 rounded up, for example 60 commands give 3 batches.
                var batches = (int)Math.Ceiling((decimal)bulkCommands.Count / bulk_size);
                for(int i=0; i<batches; i++)
                {
                    var bulk = bulkCommands.Skip(i * bulk_size).Take(bulk_size);
                    var results_bulk = restClient.ExecuteBulk(bulk);

                    if(results_bulk.errors)
                    {
                        // Only failed items are mapped back. Several commands share one local_id,
                        // so any failure marks the product as failed, and the last error's body
                        // becomes its message.
                        foreach (var error in results_bulk.items.Where(item => item.HasError)) {
                            var command = bulkCommands.Where(cmd => cmd.id == error.id).FirstOrDefault();
                            if (command == null) continue;
                            // Commands whose local_id is not positive are not linked to a result,
                            // so they are skipped.
                            if (command.local_id <= 0) continue;

                            var command_result = results.Results.Where(r => r.id == command.local_id).FirstOrDefault();
                            if (command_result == null) continue;

                            command_result.message = error.body?.ToString() ?? "";
                            command_result.success = false;
                        }
                    }
                }
            }

            // Each unknown symbol gives a failed result for the first input product with that
            // symbol, ignoring case.
            foreach (var code in not_exists_skus)
            {
                var product = Products.Where(p => string.Compare(p.symbol, code, true) == 0).FirstOrDefault();
                if (product == null) continue;

                var result = new CommandResult();
                result.id = product.local_id.Value;
                result.message = $"W sklepie nie istnieje produkt o symbolu '{code}'";
                result.success = false;
                results.Results.Add(result);
            }

            return results;
        }

        /// <summary>
        /// Makes sure an AVAL attribute has an option equal to the value, ignoring case, and
        /// returns the stored option text. For example, an existing option "Red" is returned for
        /// the value "red".
        /// </summary>
        private string MapProductAttributeValue(string value, ShoperREST.Shoper.Types.Attributes.List shop_attribute)
        {
            if(string.IsNullOrWhiteSpace(value))
            {
                throw new Exception("Pusta nazwa wartości atrybutu");
            }

            // Values longer than 255 characters are rejected before the shop is called.
            if(value.Length > 255)
            {
                throw new Exception("Zbyt długa nazwa wartości atrybutu '" + value + "' (max. 255 znaków).");
            }

            var shop_attriute_option = shop_attribute.options?.Where(o => string.Compare(o.value, value, true) == 0)?.FirstOrDefault();
            if (shop_attriute_option == null)
            {
                ShoperREST.Shoper.Types.Attributes.Option insert_option;

                // The shop gets the attribute's full option list with the new value appended, so
                // the existing options are sent again along with it.
                var options = shop_attribute.options?.Select(o => o.value) ?? new string[] { };
                List<string> tmp = new List<string>(options);
                tmp.Add(value);

                restClient.PatchAttributeOptions(shop_attribute.attribute_id, tmp);

                insert_option = new ShoperREST.Shoper.Types.Attributes.Option()
                {
                    value = value,
                };

                // The new option is added to the cached attribute, so later products with the same
                // value match it without another request.
                shop_attribute.options.Add(insert_option);

                shop_attriute_option = insert_option;
            }

            return shop_attriute_option.value;
        }

        /// <summary>
        /// Finds an attribute by name, ignoring case, in the default group and of the type that
        /// matches the attribute mode. When none exists it creates one in the shop and adds it to
        /// the cache.
        /// </summary>
        private ShoperREST.Shoper.Types.Attributes.List MapProductAttributeByName(string name, string value = null)
        {
            if(string.IsNullOrWhiteSpace(name))
            {
                throw new Exception("Pusta nazwa atrybutu");
            }

            // Names longer than 200 characters are rejected before any lookup.
            if (name.Length > 200)
            {
                throw new Exception("Zbyt długa nazwa atrybutu '" + name + "' (max. 200 znaków).");
            }

            // TEXT mode uses type 0 and any other mode uses type 2. An attribute with the same
            // name but the other type is not matched, so a new one is created.
            int attribute_type = context.attributes_mode == Context.AttributesMode.TEXT ? 0 : 2; // 0 - text, 2 - available values

            var shop_attribute = attributes.Where(a => string.Compare(a.name, name, true) == 0 && a.attribute_group_id == default_attribute_group_id && a.type == attribute_type).FirstOrDefault();
            if (shop_attribute == null)
            {
                shop_attribute = new ShoperREST.Shoper.Types.Attributes.List_Insert();
                shop_attribute.attribute_group_id = default_attribute_group_id;
                shop_attribute.name = name;
                shop_attribute.type = attribute_type;
                shop_attribute.active = 1;

                // In AVAL mode the new attribute is created with the current value as its first
                // option.
                if(context.attributes_mode == Context.AttributesMode.AVAL)
                {
                    ((ShoperREST.Shoper.Types.Attributes.List_Insert)shop_attribute).options = new string[] { value };
                }

                shop_attribute.attribute_id = restClient.CreateAttribute(shop_attribute);

                // The attributes getter has already filled _attributes during the lookup above, so
                // the new attribute is appended to the cache.
                _attributes.Add(shop_attribute);
            }

            return shop_attribute;
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedShoper();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedShoper();
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedException();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The set of features the broker may use with this platform.
        /// </summary>
        public override Scope GetScope()
        {
            return Scope.Products | Scope.Orders | Scope.OrderStatus | Scope.Stores | Scope.Storage | Scope.PurchaseOrders | Scope.ShippingMethods | Scope.PaymentMethods | Scope.UpdateProducts | Scope.EAN;
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedShoper();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedShoper();
        }

        /// <summary>
        /// SKU is the only symbol field offered for this platform.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            return new Dictionary<string, string>()
            {
                { "SKU", "SKU" },
            };
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedShoper();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedShoper();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedShoper();
        }

        /// <summary>
        /// Shipping methods are derived from the orders GetOrderList returns with no status filter
        /// and a limit of 1000. Each method name from the client's list, or "Transport" when the id
        /// is unknown, appears once, and each name is used as both id and name.
        /// </summary>
        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            IEnumerable<ShoperREST.Shoper.Types.Orders.List> orders = restClient.GetOrderList(null, 1000);

            List<string> methods = new List<string>();

            foreach (var order in orders)
            {
                var transport_name = restClient.ShippingMethods.Where(s => s.id == order.shipping_id.ToString()).FirstOrDefault()?.name ?? "Transport";
                if (!string.IsNullOrWhiteSpace(transport_name))
                {
                    if (!methods.Contains(transport_name))
                    {
                        methods.Add(transport_name);
                    }
                }
                
            }

            return new GetShippingMethodsCommandResult() { ShippingMethods = new List<IdNamePair>(methods.Select(m => new IdNamePair(m, m))) };
        }

        /// <summary>
        /// The advanced settings this platform reads, each with its key, a description for the user
        /// and a value type.
        /// </summary>
        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[]
            {
                new AdvancedConfigItem("ShoperOrderMarkerStorage", "Shoper - sposób przechowywania informacji o zaimportowanych zamówieniach. External (domyślnie) - po stronie sklepu. Internal - po stronie ERP", AdvancedConfigItem.ValueType.LIST),
                new AdvancedConfigItem("ShoperPriceWholesale", "Shoper - cennik hurtowy", AdvancedConfigItem.ValueType.LIST),
                new AdvancedConfigItem("ShoperPriceSpecial", "Shoper - cennik specjalny", AdvancedConfigItem.ValueType.LIST),
                new AdvancedConfigItem("ShoperImmunePromoPrice", "Shoper - nie usuwaj cen promocyjnych", AdvancedConfigItem.ValueType.BOOL),
                new AdvancedConfigItem("ShoperExpiryDateAttribute", "Shoper - nazwa atrybutu dla daty ważności", AdvancedConfigItem.ValueType.LIST),
                new AdvancedConfigItem("ShoperDefaultLang", "Shoper - domyślny język sklepu", AdvancedConfigItem.ValueType.LIST),
                new AdvancedConfigItem("ShoperPageCodesSize", "Shoper - rozmiar strony dla wyszukiwania kodów produktów", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("ShoperDefaultAttributeGroupId", "Shoper - domyślny identyfikator grupy atrybutów", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("ShoperRequestRate", "Shoper - limit ilości zapytań (req/min)", AdvancedConfigItem.ValueType.INTEGER),
                new AdvancedConfigItem("ShoperWantInvoiceField", "Shoper - nazwa pola dodatkowego form. zamówieniowego określającego czy klient chce fakturę", AdvancedConfigItem.ValueType.LIST),
            };
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stock id is mapped to its main product id, which the admin edit path needs; First
        /// throws when the shop returns no stock row.
        /// </summary>
        public override string GetProductUrl(long stock_id, bool is_variant)
        {
            var stocks = restClient.GetStocksById(new long[] { stock_id });

            // A trailing slash on the endpoint URL is removed before the path is appended, so the
            // joined URL never has a double slash.
            return context.endpointUrl.TrimEnd('/') + String.Format("/admin/products/edit/id/{0}", stocks.First().product_id);
        }

        public override string GetOrderUrl(long order_id, string sub_id)
        {
            // The order id goes straight into the admin view path, and sub_id does not affect the
            // URL.
            return context.endpointUrl.TrimEnd('/') + String.Format("/admin/orders/view/id/{0}", order_id);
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
            throw new NotImplementedException();
        }

        public override long UploadOrder(Order order)
        {
            throw new NotImplementedException();
        }
    }
}

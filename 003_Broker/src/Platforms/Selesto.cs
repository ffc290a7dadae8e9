/*
 * Adapts the broker's generic BrokerProxy commands to the Selesto store by translating between
 * broker types and the SelestoClient API. Both constructors build a Context and a SelestoClient
 * over it, and every later call goes through that client. The context also supplies the product
 * code field and the shop URL used for symbols, image links and order URLs. Product creation and
 * update pass products to a batching helper, then turn the client's array of successful indexes
 * into one CommandResult per product. Reads of products, orders and returns map store objects into
 * broker types, turning failures into error entries or failed results where the code catches them,
 * while many commands just throw NotImplementedSelesto.
 */
using Broker.BrokerTypes;
using Selesto;
using Selesto.Client;
using Selesto.Client.Context.WebApi.Interfaces;
using Selesto.Client.Types;
using Selesto.Enum;
using Selesto.Helpers;
using Selesto.ReturnStatus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Attribute = Selesto.Client.Types.Attribute;
using Broker.BrokerHelpers;

namespace Broker.Platforms
{
    /// <summary>
    /// Broker proxy for the Selesto platform; each instance owns one SelestoClient and must be
    /// disposed so that client is disposed too.
    /// </summary>
    public class Selesto : BrokerProxy
    {
        /// <summary>
        /// Message stored on a CommandResult when the store API leaves a product out of its
        /// successful indexes and the product is not known to be missing from the store.
        /// </summary>
        private const string StoreApiAddOrUpdateProductFailMessage = "Api sklepu nie przetworzyło poprawnie produktu";
        /// <summary>
        /// Format template whose single placeholder takes the product symbol; used only in update
        /// mode when the store reports the product does not exist.
        /// </summary>
        private const string ErrorMessageProductNotExistInStoreTemplate = "Nie znaleziono towaru o kodzie {0}";

        /// <summary>
        /// Connection context shared with the client; the proxy also reads product_id_field and
        /// shop_url from it directly when mapping products and building URLs.
        /// </summary>
        Context context;
        /// <summary>
        /// Store client built over the context; all remote calls go through it and Dispose releases
        /// it.
        /// </summary>
        SelestoClient client;

        /// <summary>
        /// Builds the proxy from a StorePlatform with a context made by Context(true) rather than
        /// from saved connection settings.
        /// </summary>
        public Selesto(StorePlatform storePlatform) : base(storePlatform)
        {
            this.storePlatform = storePlatform;
            context = new Context(true);
            client = new SelestoClient(context);
            // Sets a static format shared by all broker code, so creating any Selesto proxy makes
            // order numbers use the order sub id format; both constructors set the same value.
            Broker.BrokerTypes.OrderNumberFormatted.format = OrderNumberFormatted.Format.order_sub_id;
        }

        /// <summary>
        /// Builds the proxy from a configuration page; the page must be the Selesto
        /// ConnectionSettings type, or the cast throws InvalidCastException.
        /// </summary>
        public Selesto(ConfigPage configPage) : base(configPage)
        {
            // The connection settings produce the context, so the client created next uses the
            // configured store rather than a default one.
            var sttngs = (global::Selesto.Config.ConnectionSettings)configPage;
            context = sttngs.GetBrokerContext();
            client = new SelestoClient(context);

            Broker.BrokerTypes.OrderNumberFormatted.format = OrderNumberFormatted.Format.order_sub_id;
        }

        public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Creates products in the store in chunks; ExtendedProperties, IndividualPrices and
        /// store_id are not passed to the client, and results accumulate in one shared
        /// CommandResults.
        /// </summary>
        public override CommandResults CreateProductsCommand(List<Product> products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
        {
            CommandResults commandResults = new CommandResults();

            // download current products to allow product existence validation
            var productList = client.GetProductList();

            // The helper receives the full list, the shared results and a callback that handles
            // one sub-list, with 25 as the chunk size argument; the callback appends results for
            // its own sub-list only.
            BatchCommandListProcessHelper.ListBatchCommandProcess(products, commandResults, (CommandResults resultsCommands, List<Product> productsToProcess) =>
            {
                // The returned indexes are positions inside productsToProcess, not in the full
                // products list, which is why the result mapping below looks products up in the
                // same sub-list.
                int[] successProcessed = client.CreateProducts(productsToProcess);
                AddOrUpdateProductResult(resultsCommands, productsToProcess, successProcessed);
            }, 25);


            return commandResults;
        }

        /// <summary>
        /// Turns the client's success indexes into one result per product in the chunk. For
        /// example, with a chunk [A, B, C] and successProcessedIndexes {0, 2}, A and C succeed with
        /// an empty message and B fails. In update mode each failed product costs an extra store
        /// call to choose between the not-found message and the generic failure message.
        /// </summary>
        private void AddOrUpdateProductResult(CommandResults resultsCommands, List<Product> productsToProcess, int[] successProcessedIndexes, bool isUpdateMode = false)
        {
            foreach (var product in productsToProcess)
            {
                // Success is decided by the product's position in the chunk; IndexOf returns the
                // first matching position in the list.
                var isSuccessProcessed = successProcessedIndexes.Contains(productsToProcess.IndexOf(product));

                var errorMessage = string.Empty;
                if (!isSuccessProcessed)
                {
                    // Only updates check existence, because a product missing from the store is an
                    // expected reason an update fails, while creation failures always get the
                    // generic message.
                    if (isUpdateMode && !client.CheckIfProductExistInStore(product.symbol))
                    {
                        errorMessage = string.Format(ErrorMessageProductNotExistInStoreTemplate, product.symbol);
                    }
                    else
                    {
                        errorMessage = StoreApiAddOrUpdateProductFailMessage;
                    }
                }

                // The result id comes from local_id converted to int, so a local_id that
                // Convert.ToInt32 cannot convert throws and stops processing the chunk.
                resultsCommands.Results.Add(new CommandResult()
                {
                    id = Convert.ToInt32(product.local_id),
                    success = isSuccessProcessed,
                    message = errorMessage
                });
            }
        }


        /// <summary>
        /// Variant products are passed whole to the client, which builds the CommandResults itself;
        /// store_id is not used.
        /// </summary>
        public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
        {
            return client.CreateVariableProducts(products);
        }

        /// <summary>
        /// Releases the client; the proxy must not be used afterwards.
        /// </summary>
        public override void Dispose()
        {
            client.Dispose();
        }

        public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
        {
            throw new NotImplementedSelesto();
        }

        public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
        {
            throw new NotImplementedSelesto();
        }

        public override ConfigPage GetConfigPage()
        {
            return new global::Selesto.Config.ConnectionSettings();
        }

        public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override GetCustomersCommandResult GetCustomersCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
        {
            throw new NotImplementedSelesto();
        }

        public override GetLanguagesCommandResult GetLanguagesCommand()
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Returns the client's order list for the given statuses and limit; store_ids are not
        /// passed on.
        /// </summary>
        public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
        {
            return client.GetOrderList(order_statuses, limit);
        }

        /// <summary>
        /// Tells the broker that order markers are kept in store settings.
        /// </summary>
        public override OrderMarkerStorage GetOrderMarkerStorage()
        {
            return OrderMarkerStorage.StoreSettings;
        }

        public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Copies the client's order statuses into a new list so the result does not share the
        /// collection the client returned.
        /// </summary>
        public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
        {
            var result = new GetOrderStatusesCommandResult();
            result.Statuses = new List<IdNamePair>(client.GetOrderStatuses());
            return result;
        }

        public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Fetches products by product id and by variant id in two passes into one result; each id
        /// is handled in its own try, so one failure adds a LineError and the rest continue.
        /// </summary>
        public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
        {
            var result = new GetProductsCommandResult();

            foreach (var id in product_ids)
            {
                try
                {
                    var storeProduct = client.GetProductByProduct__Id(id);
                    // Single throws when a product has more than one variant, so fetching by
                    // product id works only for products with at most one variant; others end up
                    // in Errors. With no variants list the variant is null and the conversion
                    // rejects it for an empty symbol.
                    var storeProductVariant = storeProduct.variants?.Single();

                    var product = ConvertStoreProductToProduct(storeProduct, storeProductVariant, include_descriptions, include_images);
                    result.Products.Add(product);
                }
                catch (Exception exception)
                {
                    // Error entries from both loops share one list, so an id here may be a product
                    // id or a variant id.
                    result.Errors.Add(new LineError()
                    {
                        id = id,
                        error = exception.Message,
                        inner_exception = exception
                    });
                }
            }

            foreach (var variant_id in variant_ids)
            {
                try
                {
                    var storeProduct = client.GetProductByVariant__Id(variant_id);
                    // Picks the variant whose __id is the requested one; Single throws if there is
                    // none or more than one, and the error is recorded under the variant id.
                    var storeProductVariant = storeProduct.variants.Where(v => v.__id == variant_id).Single();

                    var product = ConvertStoreProductToProduct(storeProduct, storeProductVariant, include_descriptions, include_images);
                    result.Products.Add(product);
                }
                catch (Exception exception)
                {
                    result.Errors.Add(new LineError()
                    {
                        id = variant_id,
                        error = exception.Message,
                        inner_exception = exception
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Maps a store product plus one of its variants to a broker Product. The symbol comes from
        /// the variant code in context.product_id_field; a product with several variants becomes a
        /// variant item with the variant's own id, price and the parent code as model, while a
        /// single-variant product uses its main price. Variant attributes take precedence over
        /// product attributes, and images and description are filled only when asked for.
        /// </summary>
        private Product ConvertStoreProductToProduct(StoreProduct storeProduct, global::Selesto.Client.Types.Variant storeProductVariant, bool include_descriptions, bool include_images)
        {
            var product = new Product()
            {
                id = storeProduct.__id,
                name = storeProduct.name.pl,
                symbol = storeProductVariant?.GetCode(context.product_id_field)
            };
            
            // A null variant yields a null symbol and throws here, so every later use of
            // storeProductVariant in this method has a non-null variant.
            if(string.IsNullOrWhiteSpace(product.symbol))
            {
                throw new Exception("Pusty symbol wariantu głównego produktu");
            }

            // A non-empty variant name is appended in parentheses, e.g. name "Shirt" and variant
            // name "Red" give "Shirt (Red)".
            var storeProductVariantName = storeProductVariant.GetName();
            if(!string.IsNullOrWhiteSpace(storeProductVariantName))
            {
                product.name += " (" + storeProductVariantName + ")";
            }

            // product has multiple variants
            if (storeProduct.variants.Count() > 1)
            {
                // For multi-variant products the broker id is the variant id and the store product
                // id moves to parent_id, so one store product yields several broker products.
                product.id = storeProductVariant.__id;
                product.is_variant = true;
                product.parent_id = storeProduct.__id;
                product.model = storeProduct.GetCode(context.product_id_field);
                if (string.IsNullOrEmpty(product.model))
                {
                    throw new Exception("Pusty symbol głównego produktu");
                }

                // The variant price key is the part of idHash after the first '|'; for idHash
                // "a|b|c" the key is "b". An idHash without '|' throws IndexOutOfRangeException,
                // and a key missing from VariantPrices throws KeyNotFoundException.
                var variantHash = storeProductVariant.idHash.Split('|')[1];
                // A null entry in VariantPrices is tolerated below: the gross price falls back to
                // 0 and the VAT rate to Context.default_vat_rate.
                var priceStore = storeProduct.price.VariantPrices[variantHash];
                product.Price = new BrokerTypes.Price()
                {
                    price_gross = priceStore?.pl?.brutto ?? 0,
                    vat_rate = priceStore?.pl?.vat ?? Context.default_vat_rate
                };
                product.Price.FromGrossToNet(2); // price_net set on 2 decimal precision
                product.url = client.CreateProductUrl(storeProduct.url.pl);
            }
            else // product has not variants
            {
                product.Price = new BrokerTypes.Price()
                {
                    price_gross = storeProduct.price.MainProductPrice?.pl?.brutto ?? 0,
                    vat_rate = storeProduct.price.MainProductPrice?.pl?.vat ?? Context.default_vat_rate
                };
                product.Price.FromGrossToNet(2); // price_net set on 2 decimal precision
                product.url = client.CreateProductUrl(storeProduct.url.pl);
            }

            // Only one attribute source is used: when the variant has attributes the product-level
            // ones are ignored; with neither, attributes stay unset.
            if (storeProductVariant.attributes?.Any() == true)
            {
                product.attributes = new List<IdNamePair>();

                foreach (var variantAttribute in storeProductVariant.attributes)
                {
                    product.attributes.Add(new IdNamePair()
                    {
                        id = variantAttribute.name.pl,
                        name = variantAttribute.value.pl
                    });
                }
            }
            else if (storeProduct.attributes?.Any() == true)
            {
                product.attributes = new List<IdNamePair>();

                foreach (var productAttribute in storeProduct.attributes)
                {
                    product.attributes.Add(new IdNamePair()
                    {
                        id = productAttribute.name.pl,
                        name = productAttribute.value.pl
                    });
                }
            }
            // When images are requested the list is always created, so a product without images
            // returns an empty list rather than null.
            if (include_images)
            {
                product.image_urls = new List<string>();
                if (storeProduct.images?.Any() == true)
                {
                    // Blank image paths are dropped and the rest are joined to the shop URL with
                    // exactly one slash; shop_url "base/" and image "/img/a.jpg" give
                    // "base/img/a.jpg".
                    product.image_urls.AddRange(storeProduct.images.Where(img => !string.IsNullOrWhiteSpace(img)).Select(x => context.shop_url.TrimEnd('/') + "/" + x.TrimStart('/')));
                }
            }
            // A missing description becomes an empty string when descriptions are requested.
            if (include_descriptions)
            {
                product.description = storeProduct.description?.pl ?? "";
            }


            return product;
        }

        /// <summary>
        /// Lists every variant of every store product as a separate item;
        /// skip_variable_main_products and store_id are not used.
        /// </summary>
        public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
        {
            var result = new GetProductsListCommandResult();

            var storeProducts = client.GetProductList();
            foreach (KeyValuePair<string, StoreProduct> keyValuePair in storeProducts)
            {
                // Names are built per variant, so a product with three variants gives three items
                // sharing the product name plus their own variant suffix.
                foreach (var variant in keyValuePair.Value.variants)
                {
                    var resultProductListItem = new ProductListItem();
                    resultProductListItem.name = keyValuePair.Value.name.pl;

                    var variantName = variant.GetName();
                    if (!string.IsNullOrWhiteSpace(variantName))
                    {
                        resultProductListItem.name += " (" + variantName + ")";
                    }

                    resultProductListItem.id = keyValuePair.Value.__id;
                    resultProductListItem.symbol = variant.GetCode(context.product_id_field);
                    // Variants without a code in the configured product id field are left out of
                    // the list entirely rather than reported as errors.
                    if(string.IsNullOrWhiteSpace(resultProductListItem.symbol))
                    {
                        continue;
                    }

                    //Is variable product
                    if (keyValuePair.Value.variants.Count() > 1)
                    {
                        // As in ConvertStoreProductToProduct, a multi-variant product exposes the
                        // variant id as the item id and the parent code as model; a single-variant
                        // product keeps the store product id.
                        resultProductListItem.id = variant.__id;
                        resultProductListItem.model = keyValuePair.Value.GetCode(context.product_id_field);
                        resultProductListItem.is_variant = true;
                    }

                    result.ProductListItem.Add(resultProductListItem);
                }
            }

            return result;
        }

        public override Scope GetScope()
        {
            return (Scope)615435;
        }

        public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
        {
            var checkoutShippings = client.GetShippingMethods();
            var result = new GetShippingMethodsCommandResult()
            {
                ShippingMethods = checkoutShippings.ToList()
            };
            return result;
        }

        /// <summary>
        /// Offers each ProductIdFields enum name as a SKU field, keyed and labelled by the same
        /// name.
        /// </summary>
        public override Dictionary<string, string> GetSkuFields()
        {
            var dict = Enum.GetNames(typeof(ProductIdFields)).ToDictionary(f => f, f => f);

            return dict;
        }

        public override GetStoresCommandResult GetStoresCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override GetStoresCommandResult GetWarehousesCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Sets the status of each order; statuses are loaded once before the loop, and each flag
        /// gets its own result that starts as success and turns into a failure if anything throws.
        /// </summary>
        public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
        {
            var result = new CommandResults();

            var statuses = client.GetOrderStatuses();
            foreach (var flag in OrderStatusFlags)
            {
                var itemResult = new CommandResult();
                itemResult.success = true;
                itemResult.id = flag.order_id;
                try
                {
                    // Looks the requested status up by id among the loaded statuses; an unknown id
                    // fails only this flag.
                    var status = statuses.Where(s => s.id == flag.status).FirstOrDefault();
                    if (status == null)
                    {
                        throw new Exception("Nieprawidłowy status zamówienia o ID '" + flag.status + "'");
                    }
                    itemResult.message = status.name;
                    // The store call uses the order's sub_id, while the result is reported under
                    // order_id; on success the message holds the status name.
                    client.SetOrderStatus(flag.sub_id, status.id);
                }
                catch (Exception exception)
                {
                    itemResult.success = false;
                    // Failed results carry the exception message followed by its stack trace on a
                    // new line.
                    itemResult.message = exception.Message + "\r\n" + exception.StackTrace;
                }
                result.Results.Add(itemResult);
            }

            return result;
        }

        public override TestCommandResult TestCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults UpdateFinalVariantDataCommand()
        {
            return new CommandResults(); // nie wspoeirany przypadek
        }

        /// <summary>
        /// Updates existing products in chunks of the same size as creation. Unsupported update
        /// flags throw before anything is sent, and the supported flags are passed through to the
        /// client.
        /// </summary>
        public override CommandResults UpdateProductsCommand(List<Product> products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
        {
            // Runs before any remote call, so a request that asks for an unsupported field fails
            // as a whole and changes nothing in the store.
            ValidateUnsupportedUpdateProductMode(
                update_images,
                update_categories,
                update_weight,
                update_url,
                update_status,
                update_short_desc,
                update_ean);

            CommandResults commandResults = new CommandResults();

            // With none of the supported update flags set, or with an empty list, the method
            // returns empty results without contacting the store.
            if ((update_name || update_desc || update_quantity || update_attributes || update_manufacturer || update_price) == false || products.Count == 0)
            {
                return commandResults;
            }

            // download current products to allow product existence validation
            var productList = client.GetProductList();

            BatchCommandListProcessHelper.ListBatchCommandProcess(products, commandResults, (CommandResults resultsCommands, List<Product> productsToProcess) =>
            {
                int[] successProcessed = client.UpdateProducts(productsToProcess, update_name, update_desc, update_quantity, update_price, update_attributes, update_manufacturer);
                // Update mode makes failed products be checked for existence so the result says
                // whether the product was not found.
                AddOrUpdateProductResult(resultsCommands, productsToProcess, successProcessed, true);
            }, 25);

            return commandResults;
        }

        /// <summary>
        /// Throws NotImplementedSelesto naming the first requested field the store does not
        /// support, checked in the order written here, so only one field is reported even if
        /// several are set.
        /// </summary>
        private static void ValidateUnsupportedUpdateProductMode(bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_short_desc, bool update_ean)
        {
            if (update_images)
            {
                throw new NotImplementedSelesto("Zdjęcia");
            }
            if (update_categories)
            {
                throw new NotImplementedSelesto("Kategorie");
            }
            if (update_weight)
            {
                throw new NotImplementedSelesto("Wagi");
            }
            if (update_status)
            {
                throw new NotImplementedSelesto("Status");
            }
            if (update_short_desc)
            {
                throw new NotImplementedSelesto("Opis krótki");
            }
            if (update_ean)
            {
                throw new NotImplementedSelesto("Ean");
            }

            if (update_url)
            {
                throw new NotImplementedSelesto("Url");
            }
        }

        public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
        {
            throw new NotImplementedSelesto();
        }

        public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
        {
            throw new NotImplementedSelesto();
        }

        public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
        {
            return new AdvancedConfigItem[0];
        }

        public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
        {
            return client.GetOrdersBySubIds(sub_ids);
        }

        public override string GetProductUrl(long product_id, bool is_variant)
        {
            throw new NotImplementedSelesto();
        }

        /// <summary>
        /// Builds the admin order link from the shop URL and the sub id; order_id is not used.
        /// </summary>
        public override string GetOrderUrl(long order_id, string sub_id)
        {
            return context.shop_url.TrimEnd('/') + "/admin/orders/" + sub_id;
        }

        public override GetStoresCommandResult GetPriceGroups()
        {
            throw new NotImplementedSelesto();
        }

        public override JsonResult GetContextSettingsCommand()
        {
            throw new NotImplementedSelesto();
        }

        public override IEnumerable<IdNamePair> GetAvailableTags()
        {
            return new IdNamePair[0];
        }

        /// <summary>
        /// Creates the order in the store and returns a numeric id computed from the store's sub id
        /// by Order.ComputeSubIdHashCode, not an id assigned by the store.
        /// </summary>
        public override long UploadOrder(Order order)
        {
            var subId = client.CreateOrder(order);
            return Order.ComputeSubIdHashCode(subId, null);
        }

        /// <summary>
        /// Gets the order return URL.
        /// </summary>
        /// <param name="orderReturnId">The order return identifier.</param>
        /// <returns>The Url for the order return.</returns>
        public override string GetReturnOrderUrl(RemoteOrSubId orderReturnId, DateTime? orderReturnDateTime = null)
        {
            // The link is the store admin URL for "returns" followed by the return's sub id; the
            // date argument is not used.
            return context.MakeStoreAdminURL("returns") + "/" + orderReturnId.sub_id;
        }


        public override GetOrderStatusesCommandResult GetOrderReturnStatusesCommand()
        {
            var result = new GetOrderStatusesCommandResult();

            //All statuses that can be assigne to brokerApi order return
            result.Statuses = new List<IdNamePair>(client.GetOrderReturnStatuses());

            return result;
        }
        /// <summary>
        /// Fetches order returns for the given statuses up to limit, optionally starting from a
        /// given return's sub id; store_ids and offset are not passed on.
        /// </summary>
        public override GetOrderReturnListCommandResult GetOrderReturnListCommand(List<int> store_ids, List<string> order_statuses, int limit, RemoteOrSubId startFetchingOrderReturnsFromId = null, int? offset = null)
        {
            // The client reports through listExceedLimit whether more returns exist than the limit
            // allowed, which is copied onto the result after conversion.
            var orders = client.GetOrderReturnList(
                order_statuses.ToArray(),
                limit,
                out bool listExceedLimit, 
                startFetchingOrderReturnsFromId?.sub_id
            );
            var result = ConvertOrderReturnListToCommandResult(orders);
            result.BrokerHasMoreOrderReturnsElementsThanLimit = listExceedLimit;
            return result;
        }
        /// <summary>
        /// Converts store returns into broker list items in input order. Statuses are loaded once;
        /// unlike SetOrderStatusCommand, any failure here is rethrown with the return number, so
        /// one bad return aborts the whole list.
        /// </summary>
        private GetOrderReturnListCommandResult ConvertOrderReturnListToCommandResult(global::Selesto.Client.Types.StoreOrderReturn.OrderReturn[] orderReturns)
        {
            var result = new GetOrderReturnListCommandResult();

            var statuses = client.GetOrderReturnStatuses();
            foreach (var orderReturn in orderReturns)
            {
                try
                {
                    var status = statuses.Where(s => s.id == orderReturn.Status).FirstOrDefault();
                    if (status == null)
                    {
                        throw new Exception("Nieprawidłowy status zwrotu zamówienia '" + orderReturn.Status + "'");
                    }

                    var customerName = "-";//ma nie być nic

                    // The same value is used for total and total_currency, since the return is
                    // treated as being in a single fixed currency.
                    var total = orderReturn.value;

                    var orderReturnItem = new OrderReturnListItem()
                    {
                        order_id = new RemoteOrSubId(orderReturn.order.no),
                        date = orderReturn.createdAt.FromUnixTimestamp().ToLocalTime(),
                        customer_name = customerName,
                        document = "",
                        total = total,
                        total_currency = total,
                        currency = "PLN",//na tym etapie nie ma możliwości sprawdzenia waluty dla zwrotu dlatego zakładam że zawsze będzie PLN
                        Status = status,
                        return_id = new RemoteOrSubId(orderReturn.no)
                    };
                    //Kolejność elementów istotna.
                    result.OrderReturns.Add(orderReturnItem);
                }
                catch (Exception exception)
                {
                    // Wraps the failure with the return number, message and stack trace, keeping
                    // the original as the inner exception.
                    throw new Exception("Błąd parsowania zwrotu zamówienia #" + orderReturn.no + ": " + exception.Message + " " + exception.StackTrace, exception);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the return's positions by matching each returned item to a line of the original
        /// order, then adds the whole order's positions converted for the ERP. A return item with
        /// no matching order line throws and stops the command.
        /// </summary>
        public override GetOrderReturnPositionDetailsCommandResult GetOrderReturnPositionDetailsCommand(RemoteOrSubId orderReturnId)
        {
            List<OrderReturnPosition> positions = new List<OrderReturnPosition>();
            var orderReturn = client.GetOrderReturn(orderReturnId.sub_id);


            // A return whose order no longer exists stops the command with an exception naming the
            // order id.
            var order = client.GetOrderById(orderReturn.order._id) ?? throw new Exception($"Zamówienie o ID {orderReturn.order._id}, które jest przypisane do zwrotu, zostało usunięte.");
            foreach (var returnItemPosition in orderReturn.products)
            {
                // An order line matches when its id and gross price equal those of the return item
                // and its quantity is at least the return count. The first matching line is used.
                var productFormOrderForReturn = order.products.Where(x => x.id == returnItemPosition.id && x.price.currencyBrutto == returnItemPosition.value && x.quantity >= returnItemPosition.returnCount).FirstOrDefault();
                if (productFormOrderForReturn == null)
                    throw new Exception($"Zamówienie ({orderReturn.order._id}) nie zawiera produktu zwrotu o ID: {returnItemPosition.id}, " +
                        $"cenie brutto: {returnItemPosition.value} i ilości: {returnItemPosition.returnCount}");

                // The gross price comes from the return item and the VAT rate from the matched
                // order line; the net price is then derived at two decimals.
                var price = new Price
                {
                    price_gross = returnItemPosition.value,
                    vat_rate = productFormOrderForReturn.price.vat,
                };
                price.FromGrossToNet(2);
                // The symbol is read from the order line using the same configured product id
                // field as product listing, so return positions and products share one code
                // scheme.
                var position = new OrderReturnPosition
                {
                    Symbol = productFormOrderForReturn.GetCode(context.product_id_field),
                    Quantity = returnItemPosition.returnCount,
                    Price = price,
                };
                positions.Add(position);
            }

            // The second out value of the order position conversion is discarded; only its
            // positions are returned.
            return new Broker.BrokerTypes.GetOrderReturnPositionDetailsCommandResult()
            {
                OrderReturnPositions = positions.ToArray(),
                OrderPositonData = client.ConvertStoreOrderPositionsToErpOrderPositions(order, out _).ToArray(),
            };
        }
    }
}

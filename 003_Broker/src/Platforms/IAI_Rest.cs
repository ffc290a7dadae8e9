/*
 * Adapts the broker's platform-neutral commands to an IAI_RestClient. Supported overrides forward
 * to the client, directly or after light filtering, and the rest throw NotImplementedException.
 * Both constructors first set the process-wide ServicePointManager protocol, then build a Context
 * and a client bound to it; every later call shares these two fields. Payment and shipping methods
 * have no direct lookup here, so they are gathered from recent orders in all order statuses.
 * Product updates first check which products exist in the shop, update only those, optionally
 * update stock in one of two modes, and merge the per-product results.
 */
using Broker.BrokerTypes;
using IAIHTTP;
using IAIHTTP.Config;
using IAI_Rest;
using IAI_Rest.REST.Types;
using IAI_Rest.REST.Types.Orders.GetList.Response;
using IAI_Rest.Types;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Broker.Platforms
{
	class IAI_Rest
		: Broker.BrokerProxy
	{
		/// <summary>
		/// Both constructors combine this with Tls12. If setting the combined value throws
		/// NotSupportedException, they fall back to Tls12 alone.
		/// </summary>
		private const System.Net.SecurityProtocolType Tls13 = (System.Net.SecurityProtocolType)12288;

		/// <summary>
		/// Set once in each constructor and used by every delegating method below.
		/// </summary>
		global::IAI_Rest.IAI_RestClient client = null;
		/// <summary>
		/// Besides building the client, the context supplies the payment and shipping fetch limits
		/// and the stock update mode.
		/// </summary>
		global::IAI_Rest.Context context = null;

		/// <summary>
		/// Shared message for most unsupported members. The order-return and event members at the
		/// end throw without it.
		/// </summary>
		static string not_implemented_reason { get { return "Ta metoda nie ma zastosowania dla platformy IAI_Rest"; } }

		/// <summary>
		/// Builds a REST context from the useRestContext flag alone, without reading connection
		/// settings from a config page.
		/// </summary>
		public IAI_Rest(StorePlatform storePlatform)
			: base(storePlatform)
		{
			// SecurityProtocol is static, so the value chosen here applies to the whole process,
			// not just this broker instance.
			try
			{
				System.Net.ServicePointManager.SecurityProtocol = Tls13 | System.Net.SecurityProtocolType.Tls12;
			}
			catch (NotSupportedException)
			{
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			}
			this.context = new global::IAI_Rest.Context(useRestContext: true);
			this.client = new global::IAI_Rest.IAI_RestClient(this.context);
		}
		/// <summary>
		/// The page is expected to be the ConnectionSettings object that GetConfigPage creates. Its
		/// GetRestBrokerContext supplies the context, so connection details come from the saved
		/// settings.
		/// </summary>
		public IAI_Rest(Broker.BrokerTypes.ConfigPage configPage) : base(configPage)
		{
			try
			{
				System.Net.ServicePointManager.SecurityProtocol = Tls13 | System.Net.SecurityProtocolType.Tls12;
			}
			catch (NotSupportedException)
			{
				System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			}
			var settings = (IAIHTTP.Config.ConnectionSettings)configPage;
			this.context = settings.GetRestBrokerContext();
			this.client = new global::IAI_Rest.IAI_RestClient(this.context);
		}

		public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// ExtendedProperties, IndividualPrices and store_id are ignored; only the product list
		/// reaches the client.
		/// </summary>
		public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
		{
			return client.CreateProducts(Products);
		}

		public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// Nothing is released; the client and context fields are left as they are.
		/// </summary>
		public override void Dispose()
		{
			
		}

		/// <summary>
		/// Lists the advanced setting keys with Polish captions and value types. The invoice-flag
		/// and EAN-source captions embed enum member names formatted with F, so the caption shows
		/// the accepted values.
		/// </summary>
		public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
		{
			return new AdvancedConfigItem[]
			{
				new AdvancedConfigItem("IAI_GetPaymentMethodsLimit", "Limit pobierania metod płatności", AdvancedConfigItem.ValueType.Integer),
				new AdvancedConfigItem("IAI_GetShippingMethodsLimit", "Limit pobierania metod dostawy", AdvancedConfigItem.ValueType.Integer),
				new AdvancedConfigItem("IAI_DefaultShopMask", "Domyślna maska sklepu", AdvancedConfigItem.ValueType.Integer),
				new AdvancedConfigItem("IAI_OrderSourceFilter", "IAI - Filtr źródła zamówienia (np. allegro, ebay)", AdvancedConfigItem.ValueType.String),
				new AdvancedConfigItem("IAI_StockUpdateMode", "IAI - Tryb aktualizacji stanów magazynowych (ByDocuments, ByQuantity)", AdvancedConfigItem.ValueType.String),
				new AdvancedConfigItem("IAI_WantInvoiceFlag", $"IAI - kryterium faktura/paragon. {IAIHTTP2.IAI.ContextIAI.WantInvoiceFlags.NoFilter:F} lub {IAIHTTP2.IAI.ContextIAI.WantInvoiceFlags.FilterBySettingCheckbox:F}", AdvancedConfigItem.ValueType.String),
				new AdvancedConfigItem("IAI_EanSource", $"IAI - źródło pola EAN przy imporcie towarów z IAI. {IAIHTTP2.IAI.ContextIAI.EanSource.Code:F} lub {IAIHTTP2.IAI.ContextIAI.EanSource.CodeExternal:F}", AdvancedConfigItem.ValueType.String),
				new AdvancedConfigItem("IAI_IgnoreOrderApiFlag", $"IAI - ignoruj znacznik zaimportowania w API", AdvancedConfigItem.ValueType.Boolean),
				new AdvancedConfigItem("IAI_ShopIdFilter", $"IAI - filtr ID sklepów dla pobierania listy zamówień. Wartości oddzielone średnikami.", AdvancedConfigItem.ValueType.String)
			};
		}

		public override IEnumerable<IdNamePair> GetAvailableTags()
		{
			return new[]
			{
				new IdNamePair("{pickup_point}", "Punkt odbioru"),
				new IdNamePair("{ExtendedProperties[\"clientLogin\"]}", "Login kupującego (Allegro)"),
				new IdNamePair("{ExtendedProperties[\"storeName\"]}", "Nazwa sklepu")
			};
		}

		public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// Returns a new settings page tied to the current store platform. The ConfigPage
		/// constructor casts the page back to this type.
		/// </summary>
		public override ConfigPage GetConfigPage()
		{
			var connSettings = new IAIHTTP.Config.ConnectionSettings();
			connSettings.storePlatform = storePlatform;
			return connSettings;
		}

		public override JsonResult GetContextSettingsCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override GetCustomersCommandResult GetCustomersCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override GetLanguagesCommandResult GetLanguagesCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// store_ids is not used. A null or empty status list returns an empty result without
		/// calling the shop, so nothing is fetched rather than everything.
		/// </summary>
		public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
		{
			if (order_statuses == null || order_statuses.Any() == false)
			{
				return new GetOrderListCommandResult();
			}

			return client.GetOrderList(order_statuses:order_statuses, limit:limit);
		}

		public override OrderMarkerStorage GetOrderMarkerStorage()
		{
			return OrderMarkerStorage.DoNotUse;
		}

		public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// vat_id_field is ignored; only the order IDs are passed to the client.
		/// </summary>
		public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
		{
			return client.GetOrders(order_ids: order_ids);
		}

		public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
		{
			return client.GetOrderStatuses();
		}

		public override string GetOrderUrl(long order_id, string sub_id)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// Derives payment methods from existing orders: it reads orders in every status the shop
		/// reports, up to get_payment_methods_limit. The method's text serves as both ID and name.
		/// </summary>
		public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
		{
			var result = new GetPaymentMethodsCommandResult();
			var statuses = this.client.GetOrderStatuses();
			var orders = this.client.GetOrders(order_statuses: statuses.Statuses.Select(s => s.id), limit: this.context.get_payment_methods_limit);

			foreach (var order in orders)
			{
				// The first prepaid entry's payform name wins. If there are no prepaids, or the
				// first one has no name, the order's payment type is used. Example: a first
				// prepaid named 'Card' gives 'Card'; with no prepaids, orderPaymentType is used.
				var orderPaymentMethodName = order.orderDetails?.prepaids?.FirstOrDefault()?.payformName?.ToString() ?? order.orderDetails?.payments?.orderPaymentType;

				if (!string.IsNullOrWhiteSpace(orderPaymentMethodName))
				{
					var payment = new IdNamePair(orderPaymentMethodName, orderPaymentMethodName);
					// Blank names are skipped, and the Contains check keeps a pair already in
					// Payments from being added again.
					if (!result.Payments.Contains(payment))
					{
						result.Payments.Add(payment);
					}
				}
			}

			return result;
		}

		public override GetStoresCommandResult GetPriceGroups()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// Variant IDs are merged into the product IDs and duplicates removed. For example,
		/// products [1,2] and variants [2,5] give [1,2,5]. store_id is not used, and a null list
		/// makes Concat throw.
		/// </summary>
		public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
		{
			List<long> total_product_ids = product_ids.Concat(variant_ids).Distinct().ToList();
			return client.GetProducts(product_ids: total_product_ids, include_descriptions: include_descriptions, include_images: include_images);
		}

		/// <summary>
		/// Both arguments are ignored; the client returns its full product list.
		/// </summary>
		public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
		{
			return client.GetProductsList();
		}

		public override string GetProductUrl(long product_id, bool is_variant)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override Scope GetScope()
		{
			return Scope.AllSupported;
		}

		/// <summary>
		/// Works like GetPaymentMethodsCommand but collects courier names from dispatch data,
		/// limited by get_shipping_methods_limit. Names are compared as plain case-sensitive
		/// strings, so 'Post' and 'post' both stay.
		/// </summary>
		public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
		{
			var found_shipping_methods = new List<string>();
			var statuses = this.client.GetOrderStatuses();
			var orders = this.client.GetOrders(order_statuses: statuses.Statuses.Select(s => s.id), limit: this.context.get_shipping_methods_limit);

			foreach (var order in orders)
			{
				var shippingName = order.orderDetails?.dispatch?.courierName;

				if (!string.IsNullOrWhiteSpace(shippingName))
				{
					if (!found_shipping_methods.Contains(shippingName))
					{
						found_shipping_methods.Add(shippingName);
					}
				}
			}
			// Each courier name becomes both ID and name, in the order it was first seen.
			var result = new GetShippingMethodsCommandResult()
			{
				ShippingMethods = new List<IdNamePair>(found_shipping_methods.Select(m => new IdNamePair(m, m)))
			};
			return result;
		}

		/// <summary>
		/// Maps the SKU source keys this platform accepts to their Polish labels.
		/// </summary>
		public override Dictionary<string, string> GetSkuFields()
		{
			return new Dictionary<string, string>
			{
				{ "SKU", "Indeks" },
                { "SizeCodeExternal", "Kod zewnętrznego systemu" }
            };
		}

		/// <summary>
		/// The client's store pairs are copied into a new list on the result.
		/// </summary>
		public override GetStoresCommandResult GetStoresCommand()
		{
			var result = new GetStoresCommandResult();
			var stores = this.client.GetStores();

			result.Stores = new List<IdNamePair>(stores);

			return result;
		}

		public override GetStoresCommandResult GetWarehousesCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// Status changes go straight to the client, which builds the per-order results.
		/// </summary>
		public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
		{
			return client.SetOrderStatus(OrderStatusFlags);
		}

		public override TestCommandResult TestCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults UpdateFinalVariantDataCommand()
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		/// <summary>
		/// ExtendedProperties, IndividualPrices and store_ids are not used. Only the product list
		/// and the update flags reach the client.
		/// </summary>
		public override CommandResults UpdateProductsCommand(
			List<Product> Products,
			object ExtendedProperties,
			List<IndividualPrice> IndividualPrices,
			bool update_name, bool update_desc, bool update_price, bool update_quantity,
			bool update_images, bool update_categories, bool update_weight, bool update_url,
			bool update_status, bool update_attributes, bool update_short_desc,
			bool update_ean, bool update_manufacturer, List<int> store_ids)
		{
			// Asks the client which products exist in the shop; those without a match come back in
			// notFoundProducts.
			var brokerProductIds = this.client.GetProductsIds(Products, out List<Product> notFoundProducts);
			// An inner join of local_id against product_id keeps only the products the shop knows.
			// local_id.Value throws if a product has no local ID.
			var filteredProducts = Products.Cast<Product>().Join(brokerProductIds, p => p.local_id.Value, fp => fp.product_id, (p,fp) =>p);
			var result = client.UpdateProducts(Products: filteredProducts, update_name: update_name, update_desc: update_desc, update_price: update_price, update_quantity: update_quantity,
				update_images: update_images, update_categories: update_categories, update_weight: update_weight, update_url: update_url,
				update_status: update_status, update_attributes: update_attributes, update_short_desc: update_short_desc, 
				update_ean: update_ean, update_manufacturer: update_manufacturer);

			// Quantities are sent in a second call after the main update, so one product can
			// receive two results. MergeResults folds them into one.
			if (update_quantity)
			{
				IEnumerable<CommandResult> qtyResult = null;
				if (this.context.stock_update_mode == global::IAI_Rest.Context.StockUpdateModes.ByDocuments)
				{
					// The ByDocuments mode also receives the existence map from the earlier
					// lookup; any other mode updates quantity fields directly.
					qtyResult = client.UpdateQuantitiesByDocuments(Products: filteredProducts, productsExistenceMap: brokerProductIds);
				}
				else
				{
					// klasyczne przez aktualizację quantity
					qtyResult = client.UpdateQuantities(Products:filteredProducts);
				}
				if (qtyResult != null)
				{
					MergeResults(result.Results, qtyResult);
				}

			}

			// Products missing from the shop were never sent to the client. They are reported as
			// failures keyed by local_id, with a Polish message naming the symbol.
			foreach (var notFoundProduct in notFoundProducts)
			{
				result.Results.Add(new CommandResult()
				{
					id = notFoundProduct.local_id.Value,
					success = false,
					message = $"W sklepie nie istnieje produkt o symbolu '{notFoundProduct.symbol}'"
				});
			}

			return result;
		}

		/// <summary>
		/// Merges by id: a result with a new id is appended. For an id already present, a failing
		/// new result replaces the old one, while a successful one leaves it as is. Example:
		/// existing {7, ok} plus new {7, failed} gives {7, failed}; new {7, ok} keeps the first.
		/// Later entries in new_results are checked against the already-updated list.
		/// </summary>
		private void MergeResults(List<CommandResult> results, IEnumerable<CommandResult> new_results)
		{
			foreach(var new_result in new_results)
			{
				CommandResult result = results.Where(r=>r.id == new_result.id).FirstOrDefault();
				if (result == null)
				{
					results.Add(new_result);
				}
				else
				{
					if (new_result.success == false)
						results[results.FindIndex(r => r.id == new_result.id)] = new_result;
				}
			}
		}

		public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}

		public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
		{
			// Invoices are passed unchanged to the client, which builds the per-invoice results.
			return client.UploadInvoices(OrderInvoices);
		}

		public override long UploadOrder(Order order)
		{
			throw new NotImplementedException(message: not_implemented_reason);
		}


		/// <summary>
		/// From here on, unsupported members throw NotImplementedException without the shared
		/// message.
		/// </summary>
		public override GetOrderReturnListCommandResult GetOrderReturnListCommand(List<int> store_ids, List<string> order_statuses, int limit, RemoteOrSubId startFetchingOrderReturnsFromId = null, int? offset = null)
		{
			throw new NotImplementedException();
		}

		public override GetOrderStatusesCommandResult GetOrderReturnStatusesCommand()
		{
			throw new NotImplementedException();
		}

		public override CommandResults SetOrderReturnFieldsCommand(Dictionary<RemoteOrSubId, string> returnIdVsCorrectionDocumentName)
		{
			throw new NotImplementedException();
		}

		public override string GetReturnOrderUrl(RemoteOrSubId orderReturnId, DateTime? orderReturnDateTime = null)
		{
			throw new NotImplementedException();
		}


		public override GetOrderReturnExtraFieldsCommandResult GetOrderReturnExtraFieldsCommand()
		{
			throw new NotImplementedException();
		}

		public override GetOrderReturnPositionDetailsCommandResult GetOrderReturnPositionDetailsCommand(RemoteOrSubId orderReturnId)
		{
			throw new NotImplementedException();
		}

		public override IEnumerable<OrderEvent> GetOrderEvents(long? event_id_from, DateTime? date_from = null, OrderEvent.EventType? eventTypes = null, long? order_id = null, string order_sub_id = null)
		{
			throw new NotImplementedException();
		}

		public override CommandResults AddErpOrderReturnPdfToShopCommand(RemoteOrSubId orderReturnId, RemoteOrSubId orderId, byte[] pdfFileData, string documentName)
		{
			throw new NotImplementedException();
		}

		public override CommandResults SetOrderReturnStatusCommand(RemoteOrSubId[] orderReturnsIds, long newStateId)
		{
			throw new NotImplementedException();
		}
	}
}

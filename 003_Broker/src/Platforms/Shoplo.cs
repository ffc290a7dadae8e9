/*
 * Adapts the broker's platform-neutral commands to the Shoplo REST client: each supported override
 * turns broker types such as Product, Order and Customer into client requests, or maps client
 * responses back into broker result objects, and unsupported commands throw NotImplementedShoplo.
 * Both constructors force TLS 1.2 and build the context and REST client that the commands share;
 * Dispose releases that client. Commands that take lists of products or orders catch each item's
 * failure inside the loop and record it in that item's result or error entry. Money crosses the
 * boundary in minor units: prices are multiplied by 100 on the way out and divided by 100 on the
 * way in. Order status names come from a lazily filled cache used by order listing, order reading
 * and status setting.
 */
using Broker.BrokerTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Broker.Platforms {
	class Shoplo : BrokerProxy {
		/// <summary>
		/// REST client built by both constructors from the context below and released in Dispose.
		/// </summary>
		ShoploClient.ShoploRESTClient.ShoploRESTClient client;
		ShoploClient.Context context;

		/// <summary>
		/// Backing field for order_statuses_cache; null means the status list has not been fetched
		/// yet.
		/// </summary>
		IEnumerable<IdNamePair> _order_statuses_cache = null;

		IEnumerable<IdNamePair> order_statuses_cache {
			get {
				// GetOrderStatusesList is called only on the first access in this instance. The
				// Select is not materialized, so each later enumeration rebuilds the IdNamePair
				// objects from the stored source.
				if (_order_statuses_cache == null) _order_statuses_cache = this.client.GetOrderStatusesList().Select(s => new IdNamePair(s.id.ToString(), s.name));
				return _order_statuses_cache;
			}
		}

		#region Wyjątki związane z brakiem implementacji

		/// <summary>
		/// Wyjątek zgłaszany w przypadku, gdy wywoływana jest metoda bez implementacji.
		/// </summary>
		public class NotImplementedShoplo : NotImplementedException {
			/// <summary>
			/// Parameterless form with a generic message, used by overrides such as
			/// GetStoresCommand that pass no method name.
			/// </summary>
			public NotImplementedShoplo() : base("Nie zaimplementowano dla platformy Shoplo. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z Fabrikam Software") { }
			/// <summary>
			/// Puts the method or feature name into the message, for example "Metoda
			/// 'GetLanguagesCommand' ...".
			/// </summary>
			public NotImplementedShoplo(string method) : base("Metoda '" + method + "' nie zaimplementowana dla platformy Shoplo. Jeśli jesteś zainteresowany tą funkcjonalnością, skontaktuj się z Fabrikam Software") { }

		}

		#endregion

		/// <summary>
		/// Konstruktor do programu głównego.
		/// </summary>
		/// <param name="storePlatform">Obiekt, z którego zostaną pobrane nazwa, opis i ustawienia połączenia.</param>
		public Shoplo(StorePlatform storePlatform) : base(storePlatform) {
			// ServicePointManager is process-wide, so this sets TLS 1.2 for every later connection
			// in the application, not only for this client.
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			this.context = new ShoploClient.Context(storePlatform, true);
			this.client = new ShoploClient.ShoploRESTClient.ShoploRESTClient(this.context);
		}

		/// <summary>
		/// Konstruktor do tworzenia i dostępu do ustawień.
		/// </summary>
		/// <param name="configPage">Strona ustawień, do której zostaną dodane kontrolki dotyczące ustawień.</param>
		public Shoplo(ConfigPage configPage) : base(configPage) {
			System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
			// The cast throws InvalidCastException when the page is not a ConnectionSettings, so
			// this constructor only accepts pages built by GetConfigPage.
			ShoploClient.Config.ConnectionSettings cs = (ShoploClient.Config.ConnectionSettings)configPage;
			// Unlike the other constructor, the context comes from the settings page rather than
			// directly from a StorePlatform.
			this.context = cs.GetBrokerContext();
			this.client = new ShoploClient.ShoploRESTClient.ShoploRESTClient(this.context);
		}

		public override OrderMarkerStorage GetOrderMarkerStorage() {
			return OrderMarkerStorage.Memo; ;
		}

		public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite) {
			throw new NotImplementedShoplo("CreateCustomersCommand");
		}

		public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks) {
			throw new NotImplementedShoplo("CreateProductPacksCommand");
		}
				 
		/// <summary>
		/// Creates one single-variant product per input Product and adds one CommandResult per
		/// product, in input order.
		/// </summary>
		public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id) {
			CommandResults results = new CommandResults();

			foreach (Product p in Products) {
				CommandResult result = new CommandResult();
				// local_id must be set: Value on a null id throws here, outside the try, and that
				// ends the whole command instead of one item.
				result.id = p.local_id.Value;
				result.success = true;
				long variant_id = 0;
				long product_id = 0;
				try {

					#region Sprawdzenie czy istnieje symbol (nie może istnieć)
					// The SKU is the only key used to detect duplicates, so an empty one is
					// rejected before any call.
					if (String.IsNullOrEmpty(p.symbol)) throw new Exception("Pusty symbol produktu");
					try {
						variant_id = 0;
						// A positive variant or product id means the SKU is already taken; those
						// plain Exceptions reach the outer catch and mark the item failed.
						product_id = this.client.GetProductIdBySKU(p.symbol, out variant_id);
						if (variant_id > 0) throw new Exception("Istnieje już wariant o symbolu '" + p.symbol + "'");
						if (product_id > 0) throw new Exception("Istnieje już produkt o symbolu '" + p.symbol + "'");
					}
					catch (KeyNotFoundException) { }
					catch (ArgumentException) { }

					#endregion

					ShoploClient.ShoploRESTClient.Types.CreateProductRequest cpr = new ShoploClient.ShoploRESTClient.Types.CreateProductRequest();
					cpr.product.title = p.name;
					cpr.product.name = p.name;
					cpr.product.description = p.description;
					cpr.product.short_description = p.short_description;
					cpr.product.weight = p.weight;
					cpr.product.quantity = p.quantity;
					// Gross price in minor units, truncated toward zero by the int cast: 12.345
					// gives 1234.5, which becomes 1234. price_regular gets the same value.
					cpr.product.price = (decimal?)(Int32)(p.Price.price_gross * 100);
					cpr.product.price_regular = (decimal?)(Int32)(p.Price.price_gross * 100);
					// VAT rate as a whole-number string; 23.0 becomes "23".
					cpr.product.tax = String.Format("{0}", (int)p.Price.vat_rate);
					cpr.product.tax_type = "other";
					cpr.product.vendor = p.manufacturer;
					cpr.product.require_shipping = "1";

					ShoploClient.ShoploRESTClient.Types.GetVariantByIdResult.Variant v = new ShoploClient.ShoploRESTClient.Types.GetVariantByIdResult.Variant();
					v.sku = p.symbol;
					v.price = (decimal?)(Int32)(p.Price.price_gross * 100);
					v.price_regular = (decimal?)(Int32)(p.Price.price_gross * 100);
					v.weight = p.weight;
					v.quantity = p.quantity;
					v.barcode = p.ean;
					v.tax = String.Format("{0}", (int)p.Price.vat_rate);

					// Attributes fill variant property slots 1, 2, 3 ... in list order, using
					// attr.id as the property name and attr.name as its value.
					if (p.attributes != null) {
						int i = 1;
						foreach (var attr in p.attributes) {
							v.SetPropetyNameByNumber(i, attr.id);
							v.SetPropetyValueByNumber(i, attr.name);
							i++;
						}
					}

					// The product is sent with exactly one variant carrying the SKU, price and
					// stock.
					cpr.product.variants = new ShoploClient.ShoploRESTClient.Types.GetVariantByIdResult.Variant[] { v };

					variant_id = 0;
					product_id = this.client.CreateProduct(cpr, out variant_id);

					// On success the message holds the new ids, for example "1021 [5530]".
					result.message = String.Format("{0} [{1}]", product_id, variant_id);
				}
				catch (Exception ex) {
					result.success = false;
					// The stack trace is appended to the failure message returned to the caller.
					result.message = ex.Message + "\r\n" + ex.StackTrace;
				}
				finally {
					// Runs on success and on failure, so every product that gets past local_id
					// produces exactly one result.
					results.Results.Add(result);
				}
			}

			return results;
		}

		public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id) {
			throw new NotImplementedShoplo("CreateVariableProductsCommand");
		}

		public override void Dispose() {
			if (this.client != null) this.client.Dispose();
		}

		public override GetCategoriesCommandResult GetCategoriesCommand(int store_id) {
			GetCategoriesCommandResult result = new GetCategoriesCommandResult();
			// Categories come back sorted by their pos value, with parent mapped to parent_id.
			result.Categories = this.client.GetCategories().OrderBy(c => c.pos).Select(c => new Category {
				id = c.id, parent_id = c.parent, name = c.name
			}).ToList();
			return result;
		}

		public override ConfigPage GetConfigPage() {
			// Returns a fresh settings page bound to this instance's storePlatform, the kind the
			// ConfigPage constructor expects.
			ShoploClient.Config.ConnectionSettings result = new ShoploClient.Config.ConnectionSettings();
			result.storePlatform = this.storePlatform;
			return result;
		}

		public override GetLanguagesCommandResult GetLanguagesCommand() {
			throw new NotImplementedShoplo("GetLanguagesCommand");
		}

		/// <summary>
		/// Lists orders with the given statuses, up to limit, as summary items.
		/// </summary>
		public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit) {
			GetOrderListCommandResult result = new GetOrderListCommandResult();

			# region Zapytanie
			// Status ids may arrive quoted or padded, so spaces and single quotes are trimmed: "
			// '3' " becomes 3. Empty entries are dropped, and a non-numeric entry makes
			// Convert.ToInt32 throw FormatException, which this method does not catch.
			IEnumerable<int> os_ids = order_statuses.Where(s => !String.IsNullOrEmpty(s)).Select(s => Convert.ToInt32(s.Trim(new char[] { ' ', '\'' })));
			var orders = this.client.GetOrdersList(os_ids, limit);
			#endregion

			foreach (var order in orders) {
				OrderListItem item = new OrderListItem();
				string doc = String.Empty;
				item.currency = order.currency_code;
				item.customer_name = order.customer.full_name;
				item.date = Convert.ToDateTime(order.created_at);
				item.document = String.Empty;
				item.id = order.id;

				// An order counts as imported when its notes contain the client's
				// order_notes_prefix; null notes give false.
				item.imported = order.notes?.Contains(ShoploClient.ShoploRESTClient.ShoploRESTClient.order_notes_prefix) ?? false;
				// Splits the notes with "/" as separator and returns the document part through
				// doc, which is copied to item.document below.
				item.notes = ShoploClient.ShoploRESTClient.ShoploRESTClient.ParseOrderListItemNotes(order.notes, "/", out doc);
				// An unknown status id falls back to a "-" pair instead of failing the listing.
				item.Status = order_statuses_cache.Where(s => s.id == order.order_status.ToString()).FirstOrDefault() ?? new IdNamePair("-", "-");
				item.sub_id = order.order_number;
				// price_after_discount is in minor units, so 12000 shows as 120.
				item.total = (decimal)(order.price_after_discount / 100);
				item.document = doc;

				result.Orders.Add(item);
			}

			return result;
		}

		/// <summary>
		/// Zwraca słownik opisujący pola dostępne dla symbolu produktu i odpowiadająca im nazwa widoczna dla użytkownika.
		/// </summary>
		public override Dictionary<string, string> GetSkuFields() {
			Dictionary<string, string> result = new Dictionary<string, string>();
			// SKU is the only field offered for the product symbol.
			result["SKU"] = "SKU";
			return result;
		}

		/// <summary>
		/// Reads full orders one id at a time; each failure, including a missing order, goes to
		/// Errors with its id while the rest are still read.
		/// </summary>
		public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field) {
			GetOrdersCommandResult results = new GetOrdersCommandResult();
			foreach (long id in order_ids) {
				try {
					var so = this.client.GetOrderById(id)?.order;

					if (so == null) throw new KeyNotFoundException(String.Format("Brak zamówienia o ID '{0}'", id));
					ShoploClient.ShoploRESTClient.Types.GetOrderByIdResult.Address addr;

					Order result = new Order();
					result.currency = so.currency_code;
					result.date = Convert.ToDateTime(so.created_at);
					result.id = so.id;
					// Full orders split the notes with a line break, not the "/" used by the order
					// list.
					result.notes = ShoploClient.ShoploRESTClient.ShoploRESTClient.ParseOrderListItemNotes(so.notes, "\r\n");
					result.payment_method = so.payment;
					// Single throws when the status id is missing from the cache or appears twice,
					// so such an order ends up in Errors, unlike the list view's "-" fallback.
					result.Status = order_statuses_cache.Where(s => s.id == so.order_status.ToString()).Single();
					result.sub_id = so.order_number;
					result.total = so.price_after_discount / 100;
					// Discount is the difference between price before and after discount, in minor
					// units divided by 100.
					result.total_discount = (so.price - so.price_after_discount) / 100;
					// Any non-null billing address requests an invoice, even one that IsEmpty
					// reports as empty.
					result.want_invoice = so.billing_address != null;
					result.tracking_number = so.fulfillments?.tracking_number;

					#region Płatnik
					result.CustomerPayment = new Customer();
					addr = so.billing_address;
					if (addr == null || addr.IsEmpty()) addr = so.shipping_address; //użycie shipping, gdy brak billing
					// Address lines are joined with a space and trimmed, so an empty address2
					// leaves no trailing space.
					result.CustomerPayment.address = (addr.address1 + " " + addr.address2).Trim();
					result.CustomerPayment.city = addr.city;
					result.CustomerPayment.country_iso_code = addr.country_code?.ToUpper();
					result.CustomerPayment.email = so.customer.email;
					result.CustomerPayment.first_name = so.customer.name;
					result.CustomerPayment.id = so.customer.id;
					result.CustomerPayment.last_name = so.customer.last_name;
					result.CustomerPayment.name = addr.name;
					result.CustomerPayment.phone = so.customer.phone;
					result.CustomerPayment.postcode = addr.zip_code;
					// Both payer and recipient use the customer's e-mail as symbol and take names,
					// phone and e-mail from the customer rather than from the address.
					result.CustomerPayment.symbol = result.CustomerPayment.email;
					result.CustomerPayment.vat_id = addr.tax_id;

					#endregion

					#region Odbiorca
					result.CustomerShipping = new Customer();
					addr = so.shipping_address;
					result.CustomerShipping.address = (addr.address1 + " " + addr.address2).Trim();
					result.CustomerShipping.city = addr.city;
					result.CustomerShipping.country_iso_code = addr.country_code?.ToUpper();
					result.CustomerShipping.email = so.customer.email;
					result.CustomerShipping.first_name = so.customer.name;
					result.CustomerShipping.id = so.customer.id;
					result.CustomerShipping.last_name = so.customer.last_name;
					result.CustomerShipping.name = addr.name;
					result.CustomerShipping.phone = so.customer.phone;
					result.CustomerShipping.postcode = addr.zip_code;
					result.CustomerShipping.symbol = result.CustomerShipping.email;
					result.CustomerShipping.vat_id = addr.tax_id;

					#endregion

					result.Positions = new List<OrderPosition>();

					// Running total in minor units of item lines plus delivery, compared with
					// so.price after the loop.
					decimal sum = 0;

					foreach (var op in so.order_items) {
						OrderPosition np = new OrderPosition();
						np.name = op.name;
						np.notes = op.GetPropertiesFormatted();
						np.quantity = op.quantity;
						// Links the line to the variant when the order item has one, otherwise to
						// the product.
						np.remote_id = op.variant_id ?? op.product_id;
						np.remote_line_id = op.id;
						np.symbol = op.sku;
						np.type = OrderPosition.PositionType.PRODUCT;
						np.Price = new Price();
						np.Price.price_gross = (decimal)op.price / 100;
						np.Price.vat_rate = (decimal)(op.tax ?? 0);
						// Net unit price is gross minus item tax: price 12300 with price_tax 2300
						// gives 100.00.
						np.Price.price_net = ((decimal)op.price - (decimal)(op.price_tax ?? 0)) / 100;
						result.Positions.Add(np);
						sum += op.price * op.quantity;
					}

					// The body runs exactly once, so every order gets a shipping line; a null
					// delivery_price becomes a zero-price line.
					do {
						OrderPosition np = new OrderPosition();
						np.type = OrderPosition.PositionType.SHIPPING;
						np.name = so.delivery_name;
						np.notes = so.delivery_name;
						np.Price = new Price();

						//dostawa jest podawana jako cena brutto
						//ustawiam ją więc jako cenę brutto z założonym VAT 23% i przekształcam na poprawną cenę netto

						np.Price.price_gross = (decimal)(so.delivery_price ?? 0) / 100;
						np.Price.vat_rate = 23M;
						np.Price.FromGrossToNet(2);
						np.quantity = 1;
						result.Positions.Add(np);
						sum += so.delivery_price ?? 0;
					} while (false);

					// Any part of the pre-discount order price not covered by items and delivery
					// becomes an extra cost line. Example: two items at 5000 plus delivery 1500
					// give sum 11500; with price 12000, a 5.00 gross line at 23% is added.
					if (sum < so.price) {
						OrderPosition np = new OrderPosition();
						np.type = OrderPosition.PositionType.OTHER;
						np.name = "Koszt dodatkowy";
						np.Price = new Price();
						np.Price.price_gross = ((decimal)so.price - sum) / 100;
						np.Price.vat_rate = 23M;
						np.Price.FromGrossToNet(2);
						np.quantity = 1;
						result.Positions.Add(np);
					}

					results.Orders.Add(result);
				}
				catch (Exception ex) {
					// inner_exception keeps the full exception alongside the message for the
					// caller.
					results.Errors.Add(new LineError { id = id, error = ex.Message, inner_exception = ex });
				}
			}
			return results;
		}

		public override GetOrderStatusesCommandResult GetOrderStatusesCommand() {
			GetOrderStatusesCommandResult result = new GetOrderStatusesCommandResult();
			// Fetches the list directly instead of using order_statuses_cache, so it returns the
			// platform's current statuses.
			var datas = client.GetOrderStatusesList();
			result.Statuses = datas.Select(s => new IdNamePair(s.id.ToString(), s.name)).ToList();
			return result;
		}

		public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand() {
			GetPaymentMethodsCommandResult result = new GetPaymentMethodsCommandResult();
			var datas = client.GetPaymentMethodsList();
			result.Payments = datas.Select(s => new IdNamePair(s.id.ToString(), s.name)).ToList();
			return result;
		}

		/// <summary>
		/// Returns one Product per requested variant of each requested product; variants whose id
		/// is not in variant_ids are skipped, so an empty variant_ids returns no products.
		/// </summary>
		public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id) {
			GetProductsCommandResult results = new GetProductsCommandResult();
			foreach (long product_id in product_ids) {
				try {
					var product = client.GetProductById(product_id);
					if (product == null) throw new KeyNotFoundException(String.Format("Brak produktu o ID = '{0}'", product_id));

					var variants = from p in product.variants where variant_ids.Contains(p.id) select p;

					foreach (var variant in variants) {
						Product result = new Product();


						result.categories = product.categories?.Select(c => c.id).ToList() ?? new List<int>();
						if (include_images) {
							if (product.images_jobject != null) {
								result.image_urls = new List<string>();
								// Each image entry of the JSON object is converted to an Image,
								// and only entries with a src are kept.
								foreach (var imgkv in product.images_jobject) {
									var img = imgkv.Value.ToObject<ShoploClient.ShoploRESTClient.Types.GetProductByIdResult.Image>();
									if (img?.src != null) result.image_urls.Add(img.src);
								}
							}
							// The variant thumbnail is placed first, and duplicate URLs are
							// removed after it.
							if (!String.IsNullOrEmpty(variant.thumbnail)) result.image_urls.Insert(0, variant.thumbnail);
							result.image_urls = result.image_urls.Distinct().ToList();
							result.images = new List<byte[]>();

							// Each URL is downloaded synchronously; a failed download throws into
							// the outer catch, which records the product id in Errors while
							// variants already added stay in Products.
							foreach (string img_url in result.image_urls) {
								using (System.Net.WebClient wc = new System.Net.WebClient()) {
									result.images.Add(wc.DownloadData(img_url));
								}
							}
							// URLs are cleared once downloaded, so only the image bytes are
							// returned.
							result.image_urls.Clear();
						}
						// A product with more than one variant is reported as variants sharing a
						// model "[product id]".
						result.is_variant = product.variants.Count() > 1;
						result.is_pack = false;
						result.manufacturer = product.vendor;
						if (result.is_variant == true) result.model = CreateProductModel(product.id);
						result.id = variant.id;
						result.name = product.name;
						result.parent_id = result.id;
						result.model = result.is_variant == true ? CreateProductModel(product.id) : null; //produkt główny ma MODEL PUSTY. Dzieci (warianty) mają model równy ID produktu głównego (hub/station).	
						result.symbol = variant.sku;
						// parent_id ends up as the variant's own product_id.
						result.parent_id = variant.product_id;
						result.weight = variant.weight;
						// The variant price is gross in minor units, paired with the product-level
						// tax rate, and the net is derived after it.
						result.Price = new Price() {
							price_gross = (decimal)variant.price / 100,
							vat_rate = product.tax ?? 0
						};
						result.Price.FromGrossToNet(2);

						result.ean = variant.barcode;
						result.url = product.url;


						if (include_descriptions) {
							result.description = product.description;
							result.short_description = product.short_description;
						}

						result.attributes = new List<IdNamePair>();
						if (product.variant_properties != null) {
							// Each variant property becomes a pair of property name and the
							// variant's value at that property's pos; pairs with an empty id or
							// name are left out.
							foreach (var property in product.variant_properties) {
								IdNamePair pair = new IdNamePair();
								pair.id = property.name;
								pair.name = variant.GetPropetyNameByNumber(property.pos);
								if (!String.IsNullOrEmpty(pair.id) && !String.IsNullOrEmpty(pair.name)) result.attributes.Add(pair);
							}
						}
						results.Products.Add(result);
					}
				}
				catch (Exception ex) {
					// An exception stops the remaining variants of this product only; the next
					// product id is still processed.
					results.Errors.Add(new LineError { id = product_id, error = ex.Message, inner_exception = ex });
				}
			}
			return results;
		}

		/// <summary>
		/// Flattens all products into one list item per variant.
		/// </summary>
		public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products) {
			GetProductsListCommandResult results = new GetProductsListCommandResult();
			var products = client.GetProductsList();
			foreach (var product in products) {
				foreach (var variant in product.variants) {
					ProductListItem result = new ProductListItem();
					result.id = variant.id;
					result.name = product.name;
					result.symbol = variant.sku;
					result.parent_id = product.id;
					// variant_ids lists every variant of the product, including those skipped
					// below for a blank SKU.
					result.variant_ids = product.variants.Select(v => (long)v.id).ToList();
					// Variants with a blank SKU are not listed.
					if (String.IsNullOrWhiteSpace(result.symbol)) continue;
					if (product.variants.Count() > 1) {
						result.is_variant = true;
						result.model = CreateProductModel(product.id);
					} else {
						result.is_variant = false;
					}
					results.ProductListItem.Add(result);
				}
			}
			return results;
		}

		static string CreateProductModel(int product_id) {
			// Model string used to group variants of one product: product 57 gives "[57]".
			return String.Format("[{0}]", product_id);
		}

		static int ParseProductModel(string model) {
			int result = 0;
			if (model.StartsWith("[")) {
				if (model.IndexOf(']') > 2) {
					string s_id = model.Substring(1, model.IndexOf(']'));
				}
			}
			return result;
		}

		public override GetStoresCommandResult GetStoresCommand() {
			throw new NotImplementedShoplo();
		}

		public override GetStoresCommandResult GetWarehousesCommand() {
			throw new NotImplementedShoplo();
		}

		public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts) {
			throw new NotImplementedShoplo();
		}

		public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses) {
			throw new NotImplementedShoplo();
		}

		/// <summary>
		/// Marks each order through the client with notes1 and reports success or the exception
		/// message per order.
		/// </summary>
		public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags) {
			CommandResults results = new CommandResults();
			foreach (OrderImportFlag flag in OrderImportFlags) {
				CommandResult result = new CommandResult();
				result.id = flag.order_id;
				result.success = true;
				try {
					this.client.MarkOrderAsImported(flag.order_id, flag.notes1);
				}
				catch (Exception ex) {
					result.success = false;
					result.message = ex.Message;
				}
				finally {
					results.Results.Add(result);
				}
			}
			return results;
		}

		/// <summary>
		/// Sets each order's status by passing the status id to MarkOrderAsImported with no notes.
		/// </summary>
		public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags) {
			CommandResults results = new CommandResults();
			foreach (OrderStatusFlag flag in OrderStatusFlags) {
				CommandResult result = new CommandResult();
				result.id = flag.order_id;
				result.success = true;
				try {
					// A non-numeric status makes Convert.ToInt32 throw, and only that order is
					// reported as failed.
					this.client.MarkOrderAsImported(flag.order_id, null, Convert.ToInt32(flag.status));
					// On success the message is the status name from the cache, or "--" when the
					// id is not cached.
					result.message = order_statuses_cache.Where(so => so.id == flag.status).FirstOrDefault()?.name ?? "--";
				}
				catch (Exception ex) {
					result.success = false;
					result.message = ex.Message;
				}
				finally {
					results.Results.Add(result);
				}
			}
			return results;
		}

		public override TestCommandResult TestCommand() {
			// Returns an empty result without contacting the platform.
			return new TestCommandResult();
		}

		public override CommandResults UpdateFinalVariantDataCommand() {
			CommandResults results = new CommandResults();
			return results;
		}

		public override CommandResults UpdateProductsCommand(
			List<Product> Products, object ExtendedProperties,
			List<IndividualPrice> IndividualPrices,
			bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images,
			bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc,
			bool update_ean, bool update_manufacturer, List<int> store_ids) {
			CommandResults results = new CommandResults();

			// Unsupported update flags throw before any product is handled, so the whole call
			// fails with no per-product results.
			if (update_images) throw new NotImplementedShoplo("Aktualizacja zdjęć");
			if (update_categories) throw new NotImplementedShoplo("Aktualizacja kategorii");
			if (update_url) throw new NotImplementedShoplo("Aktualizacja adresów URL");
			if (update_attributes) throw new NotImplementedShoplo("Aktualizacja atrybutów");
			if (update_manufacturer) throw new NotImplementedShoplo("Aktualizacja producenta");

			foreach (Product p in Products) {
				CommandResult result = new CommandResult();
				result.id = p.local_id.Value;
				result.success = true;
				result.message = "OK";

				try {
					//Szukam produkt, lub wariant po symbolu
					int product_id = 0;
					long variant_id = 0;

					int product_updates = 0;
					int variant_updates = 0;

					if (String.IsNullOrEmpty(p.symbol)) throw new Exception("Pusty symbol produktu");
					// Unlike CreateProductsCommand, lookup exceptions are not swallowed here; an
					// unknown SKU marks only this product as failed.
					product_id = this.client.GetProductIdBySKU(p.symbol, out variant_id);

					// Name and descriptions belong to the product; price, stock, weight,
					// visibility and barcode belong to the variant, and each dictionary is sent in
					// its own call.
					Dictionary<string, object> productdata = new Dictionary<string, object>();
					Dictionary<string, object> variantdata = new Dictionary<string, object>();

					if (update_name) {
						productdata["name"] = p.name;
						productdata["title"] = p.name;
					}

					if (update_desc) {
						productdata["description"] = p.description;
					}

					if (update_short_desc) {
						productdata["short_description"] = p.short_description;
					}

					if (update_price) {
						// Gross price in minor units, rounded with decimal Math.Round's default
						// to-even midpoint rule: 12.345 gives 1234.5, then "1234". price_regular
						// is sent empty.
						variantdata["price"] = Math.Round(p.Price.price_gross * 100, 0).ToString();
						variantdata["price_regular"] = "";
						variantdata["tax"] = Math.Round(p.Price.vat_rate, 0).ToString();
					}

					if (update_quantity) {
						variantdata["quantity"] = p.quantity;
					}

					if (update_weight) {
						variantdata["weight"] = p.weight.GetValueOrDefault();
					}

					if (update_status) {
						// Enabled maps to visibility 1, disabled to 0.
						variantdata["visibility"] = p.enabled ? 1 : 0;
					}

					if (update_ean) {
						variantdata["barcode"] = p.ean;
					}

					// A dictionary is sent only when at least one field was requested, so nothing
					// is sent for a product when every requested flag is off.
					if (productdata.Any()) {
						product_updates = this.client.UpdateProduct(product_id, productdata);
					}
					if (variantdata.Any()) {
						variant_updates = this.client.UpdateVariant(product_id, variant_id, variantdata);
					}

					// Appends the update counts: product 1 and variant 1 give "OK (1 [1])",
					// variant only gives "OK ([1])", product only gives "OK (1)".
					if (product_updates > 0 || variant_updates > 0) {
						result.message += " (";
						if (product_updates > 0) {
							result.message += product_updates.ToString();
							if (variant_updates > 0) result.message += " ";
						}
						if (variant_updates > 0) {
							result.message += String.Format("[{0}]", variant_updates);
						}
						result.message += ")";
					}
				}
				catch (Exception ex) {
					result.success = false;
					result.message = ex.Message;
				}
				finally {
					results.Results.Add(result);
				}
			}
			return results;
		}

		public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files) {
			throw new NotImplementedShoplo("UpgradeBrokerCommand");
		}

		public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices) {
			throw new NotImplementedShoplo("UploadInvoicesCommand");
		}

		public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments) {
			throw new NotImplementedShoplo("AssignProductSymbolCommand");
		}

		public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider) {
			throw new NotImplementedShoplo("SetOrderShippingNumber");
		}

		public override Scope GetScope() {
			// Scope flags reported to the broker for this platform.
			return Scope.Customers | Scope.Orders | Scope.Products | Scope.Stocks | Scope.Warehouses;
		}

		public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit) {
			throw new NotImplementedShoplo("GetCancelledOrdersCommand");
		}

		public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number) {
			throw new NotImplementedShoplo("SetOrderInvoiceNumber");
		}

		public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand() {
			throw new NotImplementedShoplo("GetCustomerGroupsCommand");
		}

		public override GetCustomersCommandResult GetCustomersCommand() {
			throw new NotImplementedShoplo("GetCustomersCommand");
		}

		public override GetEnvitonmentStatusResult GetEnvitonmentStatus() {
			throw new NotImplementedShoplo("GetEnvitonmentStatus");
		}

		/// <summary>
		/// Builds the shipping method list from delivery names seen in up to 1000 orders fetched
		/// with a null status filter.
		/// </summary>
		public override GetShippingMethodsCommandResult GetShippingMethodsCommand() {
			List<string> list = new List<string>();
			var orders = this.client.GetOrdersList(null, 1000);

			foreach (var order in orders) {
				string option = order.delivery_name;
				if (String.IsNullOrWhiteSpace(option)) continue;
				// Keeps each non-blank name once, in first-seen order, and uses it as both id and
				// name.
				if (!list.Contains(option)) list.Add(option);
			}

			GetShippingMethodsCommandResult result = new GetShippingMethodsCommandResult() {
				ShippingMethods = new List<IdNamePair>(list.Select(m => new IdNamePair(m, m)))
			};

			return result;
		}

		public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field) {
			throw new NotImplementedShoplo("GetOrdersBySubIdsCommand");
		}

		public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems() {
			throw new NotImplementedShoplo("GetAdvancedConfigItems");
		}

		public override string GetProductUrl(long product_id, bool is_variant) {
			throw new NotImplementedShoplo("GetProductUrl");
		}

		public override string GetOrderUrl(long order_id, string sub_id) {
			throw new NotImplementedShoplo("GetOrderUrl");
		}

		public override GetStoresCommandResult GetPriceGroups() {
			throw new NotImplementedShoplo("GetPriceGroups");
		}

		public override JsonResult GetContextSettingsCommand() {
			throw new NotImplementedShoplo("GetContextSettingsCommand");
		}

		public override IEnumerable<IdNamePair> GetAvailableTags() {
			throw new NotImplementedShoplo("GetAvailableTags");
		}

		public override long UploadOrder(Order order) {
			throw new NotImplementedShoplo("UploadOrder");
		}
	}
}

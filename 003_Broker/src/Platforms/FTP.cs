/*
 * Maps documents read over FTP into broker orders and passes product lists to an FTP client. Both
 * constructors build a Context and then an FTPClient from it; that client serves every working
 * command and is disposed with the proxy. GetOrdersCommand converts each fetched document field by
 * field into an Order, building payment and shipping customers and priced positions. Before doing
 * so it switches the current and default thread culture to a '.' decimal separator. Payment
 * methods come from a fixed list, and most other commands throw NotImplementedException.
 */
using Broker.BrokerHelpers;
using Broker.BrokerTypes;
using FTPClient;
using FTPClient.Config;
using FTPClient.FTP;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace Broker.Platforms
{
	class FTP : BrokerProxy
	{
		/// <summary>
		/// Created in each constructor from context; Dispose releases it.
		/// </summary>
		FTPClient.FTP.FTPClient client;
		FTPClient.Context context;

		/// <summary>
		/// Message for the NotImplementedException thrown by most unsupported commands; some
		/// overrides throw without it.
		/// </summary>
		static readonly string not_implemented_reason = "Ta funkcja obecnie nie jest dostępna dla platformy 'FTP'. Jeśli jesteś zainteresowany, skontaktuj się z Lantalio.pl";

		/// <summary>
		/// Unlike the eBay proxy, the received storePlatform is passed to the Context.
		/// </summary>
		public FTP(StorePlatform storePlatform) : base(storePlatform)
		{
			// create context
			context = new FTPClient.Context(storePlatform, true);

			// connect as api client
			client = new FTPClient.FTP.FTPClient(context);
		}
		public FTP(ConfigPage configPage) : base(configPage)
		{
			// get context
			var cs = (FTPClient.Config.ConnectionSettings)configPage;
			context = cs.GetBrokerContext();

			// connect as api client
			client = new FTPClient.FTP.FTPClient(context);
		}

		public override BrokerTypes.OrderMarkerStorage GetOrderMarkerStorage()
		{
			// Client marker storage, where the eBay proxy returns Null.
			return BrokerTypes.OrderMarkerStorage.Client;
		}
		public override CommandResults CreateCustomersCommand(List<Customer> Customers, bool send_password_via_email, string meta_field_nip, bool overwrite)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResults CreateProductPacksCommand(List<ProductPack> productPacks)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		/// <summary>
		/// The whole list goes to the client in one call. If that call throws, the exception
		/// propagates and no per-product results are built.
		/// </summary>
		public override CommandResults CreateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, int? store_id)
		{
			var result = new CommandResults();
			client.CreateProducts(Products);
			// Counter captured by the lambda. ToList runs the projection at once and in list
			// order, so messages hold zero-based positions: three products give "0", "1", "2", all
			// marked successful.
			int i = 0;
			result.Results = Products.Select(p => new CommandResult()
			{
				id = p.local_id ?? p.id.Value,
				success = true,
				message = (i++).ToString()
			}).ToList();
			return result;
		}

		public override CommandResults CreateVariableProductsCommand(List<VariableProduct> products, int? store_id)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override void Dispose()
		{
			// The null check lets Dispose run even if a constructor failed before the client was
			// assigned.
			if (client != null) client.Dispose();
		}

		public override GetCategoriesCommandResult GetCategoriesCommand(int store_id)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override ConfigPage GetConfigPage()
		{
			ConnectionSettings settings = new ConnectionSettings();
			settings.storePlatform = this.storePlatform;
			return settings;
		}

		public override GetLanguagesCommandResult GetLanguagesCommand()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only limit reaches the client; the store and status filters play no part in the result.
		/// </summary>
		public override GetOrderListCommandResult GetOrderListCommand(List<int> store_ids, List<string> order_statuses, int limit)
		{
			var result = new GetOrderListCommandResult();
			result.Orders = client.GetOrderList(limit);
			return result;
		}

		public override GetOrdersCommandResult GetOrdersCommand(List<long> order_ids, string vat_id_field)
		{
			var result = new GetOrdersCommandResult();
			// Works on a clone, because a thread's current culture object may be read-only. The
			// new separator and date pattern apply only when the current separator is not '.', for
			// example under a culture that uses ','.
			CultureInfo customCulture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
			if (customCulture.NumberFormat.NumberDecimalSeparator != ".")
			{
				customCulture.NumberFormat.NumberDecimalSeparator = ".";
				customCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
				Thread.CurrentThread.CurrentCulture = customCulture;
				// This also sets the default culture for threads created later, and the change
				// stays in effect after the method returns.
				CultureInfo.DefaultThreadCurrentCulture = customCulture;
			}
			foreach (var order_id in order_ids)
			{
				try
				{
					// Each order is converted inside its own try, so one bad document becomes an
					// Errors entry while the rest still convert.
					var doc = client.GetOrder(order_id);
					var order = new BrokerTypes.Order();
					order.id = order_id;
					// sub_id holds the document's FILE value; id stays the number the caller asked
					// for.
					order.sub_id = doc.FILE;
					order.date = doc.NAGLOWEK.DATA_DOKUMENTU;
					order.Status = new IdNamePair();
					// Status is left as an empty pair; total and payment method are copied
					// straight from the header.
					order.total = doc.NAGLOWEK.KWOTY.RAZEM_BRUTTO;
					order.payment_method = doc.NAGLOWEK.PLATNOSC;
					order.CustomerPayment = new BrokerTypes.Customer();
					order.CustomerPayment.symbol = doc.NAGLOWEK.ODBIORCA.KOD;
					// ADRES is dereferenced here without a null check, so a document whose
					// ODBIORCA has no ADRES throws and ends up in Errors.
					order.CustomerPayment.email = doc.NAGLOWEK.ODBIORCA.ADRES.EMAIL;
					order.CustomerPayment.phone = doc.NAGLOWEK.ODBIORCA.ADRES.TELEFON;
					if (string.IsNullOrWhiteSpace(order.CustomerPayment.symbol))
					{
						if (!string.IsNullOrWhiteSpace(order.CustomerPayment.email)) order.CustomerPayment.symbol = order.CustomerPayment.email;
						else order.CustomerPayment.symbol = doc.NAGLOWEK.ODBIORCA.NAZWA;
					}
					order.CustomerPayment.vat_id = doc.NAGLOWEK.ODBIORCA.NIP;
					order.CustomerPayment.name = doc.NAGLOWEK.ODBIORCA.NAZWA;
					order.CustomerPayment.first_name = "";
					order.CustomerPayment.last_name = "";
					// Joins street, house and unit with spaces, then collapses double spaces and
					// trims. Example: ULICA "Long", DOM null, LOKAL "5" give "Long  5" and then
					// "Long 5". A missing ADRES gives an empty string here.
					order.CustomerPayment.address = (doc.NAGLOWEK.ODBIORCA.ADRES?.ULICA + " " + doc.NAGLOWEK.ODBIORCA.ADRES?.DOM + " " + doc.NAGLOWEK.ODBIORCA.ADRES?.LOKAL).Replace("  ", " ").Trim();
					order.CustomerPayment.city = doc.NAGLOWEK.ODBIORCA.ADRES.MIASTO;
					order.CustomerPayment.postcode = doc.NAGLOWEK.ODBIORCA.ADRES.KOD_POCZTOWY;
					// The ISO code is looked up only for a non-empty KRAJ; otherwise
					// country_iso_code is left unset.
					if (!string.IsNullOrEmpty(doc.NAGLOWEK.ODBIORCA.ADRES.KRAJ))
						order.CustomerPayment.country_iso_code = BrokerHelpers.CountryNamesTranslations.GetIsoCode(doc.NAGLOWEK.ODBIORCA.ADRES.KRAJ);
					// The shipping customer takes its name and address from ADRESAT, but its
					// symbol, email and phone from ODBIORCA. Its symbol is the raw KOD, without
					// the payment customer's fallback.
					order.CustomerShipping = new BrokerTypes.Customer();
					order.CustomerShipping.symbol = doc.NAGLOWEK.ODBIORCA.KOD;
					order.CustomerShipping.name = doc.NAGLOWEK.ADRESAT.NAZWA;
					order.CustomerShipping.first_name = "";
					order.CustomerShipping.last_name = "";
					order.CustomerShipping.address = (doc.NAGLOWEK.ADRESAT.ADRES?.ULICA + " " + doc.NAGLOWEK.ADRESAT.ADRES?.DOM + " " + doc.NAGLOWEK.ADRESAT.ADRES?.LOKAL).Replace("  ", " ").Trim();
					order.CustomerShipping.city = doc.NAGLOWEK.ADRESAT.ADRES.MIASTO;
					order.CustomerShipping.postcode = doc.NAGLOWEK.ADRESAT.ADRES.KOD_POCZTOWY;
					order.CustomerShipping.email = doc.NAGLOWEK.ODBIORCA.ADRES.EMAIL;
					order.CustomerShipping.phone = doc.NAGLOWEK.ODBIORCA.ADRES.TELEFON;
					if (!string.IsNullOrEmpty(doc.NAGLOWEK.ADRESAT.ADRES.KRAJ))
						order.CustomerShipping.country_iso_code = BrokerHelpers.CountryNamesTranslations.GetIsoCode(doc.NAGLOWEK.ADRESAT.ADRES.KRAJ);
					order.Positions = new List<BrokerTypes.OrderPosition>();
					// Each POZYCJE entry becomes one position, in document order.
					foreach (var pos in doc.POZYCJE)
					{
						var o_pos = new BrokerTypes.OrderPosition();
						o_pos.symbol = pos.KOD;
						o_pos.name = pos.NAZWA;
						// ILOSC is converted to decimal with an explicit cast.
						o_pos.quantity = (decimal)pos.ILOSC;
						o_pos.Price = new Price();
						// Price uses CENA_NETTO_PO_RABACIE and OriginalPrice uses CENA_NETTO. Both
						// share STAWKA and call FromNetToGross(2).
						o_pos.Price.price_net = pos.CENA_NETTO_PO_RABACIE;
						o_pos.Price.vat_rate = pos.STAWKA;
						o_pos.Price.FromNetToGross(2);
						o_pos.OriginalPrice = new Price();
						o_pos.OriginalPrice.price_net = pos.CENA_NETTO;
						o_pos.OriginalPrice.vat_rate = pos.STAWKA;
						o_pos.OriginalPrice.FromNetToGross(2);
						order.Positions.Add(o_pos);
					}

					order.notes = doc.OPIS_ZAWARTOSCI;

					result.Orders.Add(order);
				}
				catch (Exception e)
				{
					// Unlike the eBay proxy, the error keeps no exception object; instead the
					// stack trace is appended after a CRLF.
					result.Errors.Add(new BrokerTypes.LineError { id = order_id, error = e.Message + "\r\n" + e.StackTrace });
				}

			}
			return result;
		}

		public override GetOrderStatusesCommandResult GetOrderStatusesCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetPaymentMethodsCommandResult GetPaymentMethodsCommand()
		{
			var result = new GetPaymentMethodsCommandResult();
			// Fixed list not read from the client, with each pair's id equal to its name.
			result.Payments = new List<IdNamePair>(new IdNamePair[]
				{
					new IdNamePair("Pobranie Kurier","Pobranie Kurier"),
					new IdNamePair("Gotówka","Gotówka"),
					new IdNamePair("Płatność Allegro","Płatność Allegro"),
					new IdNamePair("Przedpłata","Przedpłata"),
					new IdNamePair("Karta Kredytowa","Karta Kredytowa"),
					new IdNamePair("Przelew","Przelew"),
					new IdNamePair("PayByNet","PayByNet"),
					new IdNamePair("Przelewy24","Przelewy24")
				});
			return result;
		}

		public override GetProductsCommandResult GetProductsCommand(List<long> product_ids, List<long> variant_ids, bool include_descriptions, bool include_images, int store_id)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetProductsListCommandResult GetProductsListCommand(int store_id, bool skip_variable_main_products)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetStoresCommandResult GetStoresCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetStoresCommandResult GetWarehousesCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResults SetCustomersDiscountCommand(List<CustomerDiscount> CustomerDiscounts)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResults SetCustomersStatusCommand(List<SetCustomerStatusItem> Statuses)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResults SetOrdersAsImportedCommand(List<OrderImportFlag> OrderImportFlags)
		{
			var result = new CommandResults();
			result.Results = new List<CommandResult>();
			foreach (var flag in OrderImportFlags)
			{
				var tmp = new CommandResult { id = flag.order_id, message = "", success = true };
				try
				{
				}
				catch (Exception e)
				{
					tmp.success = false;
					tmp.message = e.Message;
				}
				result.Results.Add(tmp);
			}
			return result;
		}

		public override CommandResults SetOrderStatusCommand(List<OrderStatusFlag> OrderStatusFlags)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override TestCommandResult TestCommand()
		{
			// Success means Test returned without throwing; any exception from Test propagates to
			// the caller.
			client.Test();
			return new TestCommandResult();
		}

		public override CommandResults UpdateFinalVariantDataCommand()
		{
			// Does no work and returns an empty result set instead of throwing.
			return new CommandResults();
		}

		public override CommandResults UpdateProductsCommand(List<Product> Products, object ExtendedProperties, List<IndividualPrice> IndividualPrices, bool update_name, bool update_desc, bool update_price, bool update_quantity, bool update_images, bool update_categories, bool update_weight, bool update_url, bool update_status, bool update_attributes, bool update_short_desc, bool update_ean, bool update_manufacturer, List<int> store_ids)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResults UpgradeBrokerCommand(List<UpgradeBrokerCommandItem> Files)
		{
			throw new NotImplementedException();
		}

		public override CommandResults UploadInvoicesCommand(List<OrderInvoice> OrderInvoices)
		{
			throw new NotImplementedException(not_implemented_reason);
		}


		public override CommandResults AssignProductSymbolCommand(List<ProductSymbolAssignment> assignments)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override CommandResult SetOrderShippingNumber(long order_id, string sub_id, string shipping_number, string provider)
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override BrokerTypes.Scope GetScope()
		{
			// Local scope, where the eBay proxy reports Web.
			return BrokerTypes.Scope.Local;
		}

		public override CommandResults GetCancelledOrdersCommand(List<string> order_statuses, int limit)
		{
			throw new NotImplementedException(not_implemented_reason);
		}
		public override CommandResult SetOrderInvoiceNumber(long order_id, string invoice_number)
		{
			throw new NotImplementedException(not_implemented_reason);
		}
		public override Dictionary<string, string> GetSkuFields()
		{
			// A single SKU entry whose key and value are the same string.
			return new Dictionary<string, string> { { "SKU", "SKU" } };
		}

		public override GetCustomerGroupsCommandResult GetCustomerGroupsCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetCustomersCommandResult GetCustomersCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetEnvitonmentStatusResult GetEnvitonmentStatus()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override GetShippingMethodsCommandResult GetShippingMethodsCommand()
		{
			throw new NotImplementedException(not_implemented_reason);
		}

		public override IEnumerable<AdvancedConfigItem> GetAdvancedConfigItems()
		{
			throw new NotImplementedException();
		}

		public override GetOrdersCommandResult GetOrdersBySubIdsCommand(List<string> sub_ids, string vat_id_field)
		{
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
			throw new NotImplementedException();
        }

		public override long UploadOrder(Order order)
        {
			throw new NotImplementedException();
        }
    }
}

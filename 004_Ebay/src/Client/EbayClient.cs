/*
 * Pulls seller orders from eBay through the eBay .NET SDK and converts them into the broker's
 * OrderListItem and Order types, and also marks orders paid or shipped. The constructor picks
 * currency, country and site from the context's localization, then builds a token-based ApiContext
 * that the order, item and user calls use. GetOrderList and GetOrderBySubId give each eBay order
 * an integer id from the hash of its eBay order ID and store the pair in a static dictionary, and
 * GetOrderById and CompleteOrder can only resolve ids found there. A separate app-credential
 * context serves the sign-in and token flow, and GetSessionId must run first because it creates
 * that context.
 */
using Broker.BrokerTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using eBay.Service.Call;
using eBay.Service.Core.Soap;
using eBay.Service.Core.Sdk;
using eBay.Service.Util;

namespace Ebay.Client
{
	/// <summary>
	/// One instance serves one seller context, but the id mapping is static, so it is shared by
	/// every instance in the process.
	/// </summary>
	public class EbayClient : IDisposable
	{
		private Context context;
		/// <summary>
		/// Keyed by the integer id given to callers (the hash of the eBay order ID), valued by the
		/// eBay order ID; created lazily by the helpers below.
		/// </summary>
		public static Dictionary<long, string> OrderIdsMapping;

		/// <summary>
		/// Context holding the seller's token; used by every order, item and user call.
		/// </summary>
		private ApiContext apiContext = null;
		/// <summary>
		/// Context holding the application credentials; stays null until GetSessionId runs
		/// GetGenericApiContext.
		/// </summary>
		private ApiContext genericApiContext = null;
		string endpoint;
		string EPSServer;

		/// <summary>
		/// Not read by any code shown here; PageSize drives paging.
		/// </summary>
		private const int maxItemsPerPage = 150;
		private static string endpointProduction = "https://api.ebay.com/wsapi";
		private static string EPSServerProduction = "https://api.ebay.com/ws/api.dll";
		private static string SignInUrlProduction = "https://signin.ebay.com/ws/eBayISAPI.dll?SignIn";
		/// <summary>
		/// Used both as the page size cap and as the limit on page numbers in GetOrderList.
		/// </summary>
		private const int PageSize = 100;

		#region AppData

		//production
		EbayAppDetails appProduction = new EbayAppDetails
		{
			RuName = "YOUR_RUNAME",
			Cert = "YOUR_CERT_ID",
			AppId = "YOUR_APP_ID",
			DevId = "YOUR_DEV_ID"
		};

		#endregion

		#region Server params

		/// <summary>
		/// wartość waluty na podstawie kontekstu
		/// </summary>
		private CurrencyCodeType currency = CurrencyCodeType.PLN;

		/// <summary>
		/// wartość państwa na podstawie kontekstu
		/// </summary>
		private CountryCodeType country = CountryCodeType.PL;

		/// <summary>
		/// wartość serwisu przez który łączymy się z ebay
		/// </summary>
		private SiteCodeType siteCode = SiteCodeType.Poland;

		/// <summary>
		/// Developer, application and certificate IDs plus the redirect name, read by
		/// GetGenericApiContext for the sign-in flow.
		/// </summary>
		public class EbayAppDetails
		{
			public string DevId { get; set; }
			public string AppId { get; set; }
			public string Cert { get; set; }
			public string RuName { get; set; }
		}

		#endregion

		public EbayClient(Context context, bool createContext = true)
		{
			this.context = context;
			this.endpoint = endpointProduction;
			// An empty or null ServerUrl in the context falls back to the production API address.
			this.EPSServer = string.IsNullOrEmpty(context.ServerUrl) ? EPSServerProduction : context.ServerUrl;

			// PL repeats the field defaults, and a localization matching none of these branches
			// also keeps the Polish settings.
			if (context.Localization == Context.ServiceLocalization.PL)
			{
				currency = CurrencyCodeType.PLN;
				country = CountryCodeType.PL;
				siteCode = SiteCodeType.Poland;
			}

			if (context.Localization == Context.ServiceLocalization.DE)
			{
				currency = CurrencyCodeType.EUR;
				country = CountryCodeType.DE;
				siteCode = SiteCodeType.Germany;
			}
			if (context.Localization == Context.ServiceLocalization.US)
			{
				currency = CurrencyCodeType.USD;
				country = CountryCodeType.US;
				siteCode = SiteCodeType.US;
			}
			if (context.Localization == Context.ServiceLocalization.UK)
			{
				currency = CurrencyCodeType.GBP;
				country = CountryCodeType.GB;
				siteCode = SiteCodeType.UK;
			}
			if (context.Localization == Context.ServiceLocalization.IT)
			{
				currency = CurrencyCodeType.EUR;
				country = CountryCodeType.IT;
				siteCode = SiteCodeType.Italy;
			}

			// This runs after the localization branches because GetApiContext copies siteCode,
			// endpoint and EPSServer into the context. Passing false leaves apiContext null, so
			// the order calls cannot be used on that instance.
			if (createContext)
			{
				GetApiContext(context.UserName, context.Password, context.AppKey);
			}
		}

		/// <summary>
		/// mapowanie ID zamówienia - para ID - id z baselinker, sub_id - id z eBay
		/// </summary>
		/// <param name="sub_order_id"></param>
		/// <param name="order_id"></param>
		private void MapOrderID(string sub_order_id, Int64 order_id)
		{
			// Creates the dictionary lazily; the same check is repeated in both GetOrderID
			// overloads.
			if (OrderIdsMapping == null)
			{
				OrderIdsMapping = new Dictionary<long, string>();
			}

			// Uses the indexer, so mapping an id a second time overwrites the entry instead of
			// throwing.
			OrderIdsMapping[order_id] = sub_order_id;
		}

		/// <summary>
		/// konwersja z id zewnętrznego na wewnętrzne
		/// </summary>
		/// <param name="order_id"></param>
		/// <returns></returns>
		private string GetOrderID(Int64 order_id)
		{
			if (OrderIdsMapping == null)
			{
				OrderIdsMapping = new Dictionary<long, string>();
			}

			// An id never produced by GetOrderList or GetOrderBySubId in this process throws here.
			if (OrderIdsMapping.ContainsKey(order_id))
			{
				return OrderIdsMapping[order_id];
			}
			else
			{
				throw new Exception(string.Format("Brak zmapowanego ID zamówienia '{0}'", order_id));
			}
		}

		/// <summary>
		/// konwersja z wartości zewnętrznej na wewnętrzną
		/// </summary>
		/// <param name="order_id"></param>
		/// <returns></returns>
		private long GetOrderID(string order_id)
		{
			if (OrderIdsMapping == null)
			{
				OrderIdsMapping = new Dictionary<long, string>();
			}

			if (OrderIdsMapping.ContainsValue(order_id))
			{
				// Both mapping callers derive the key from the value's hash, so each value sits
				// under one key and Single finds exactly one entry.
				return OrderIdsMapping.Where(d => d.Value == order_id).Single().Key;
			}
			else
			{
				throw new Exception("Brak zmapowanego ID zamówienia '" + order_id + "'");
			}
		}


		private void GetApiContext(string login, string haslo, string key)
		{
			apiContext = new ApiContext();
			apiContext.SoapApiServerUrl = endpoint;
			apiContext.EPSServerUrl = EPSServer;
			var credential = new ApiCredential();
			// Sets both an account login and password and the token; the SDK call classes below
			// read these credentials from apiContext.
			credential.eBayAccount = new eBayAccount(login, haslo);
			credential.eBayToken = key;
			apiContext.ApiCredential = credential;
			apiContext.Site = siteCode;
		}

		public IEnumerable<OrderListItem> GetOrderList(string order_status, int limit)
		{
			var Orders = new List<OrderType>();
			var list = new List<OrderListItem>();
			// A limit of 0 means up to 1000 orders.
			if (limit == 0)
			{
				limit = 1000;
			}
			// The window runs from midnight OrdersDaysOffset days ago to 23:59:59 today; an offset
			// of 7 covers the last seven days plus the whole of today.
			DateTime to = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
			DateTime from = DateTime.Now.Date.AddDays(context.OrdersDaysOffset * -1);
			// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
			// not an OrderStatusCodeType member.
			OrderStatusCodeType status = (OrderStatusCodeType)Enum.Parse(typeof(OrderStatusCodeType), order_status);

			int pageNumber = 1;
			var call = new GetOrdersCall(apiContext);
			call.DetailLevelList.Add(DetailLevelCodeType.ReturnHeaders);
			call.Pagination = new PaginationType();
			// The page size is the smaller of limit and 100. A limit of 30 asks for pages of 30,
			// and 1000 asks for pages of 100.
			call.Pagination.EntriesPerPage = limit < PageSize ? limit : PageSize;
			call.Pagination.EntriesPerPageSpecified = true;
			call.OrderStatus = status;
			call.SortingOrder = SortOrderCodeType.Descending;
			// Requests pages until one comes back empty, up to page 99. The trim to limit happens
			// after all pages are merged.
			while (pageNumber < PageSize)
			{
				call.Pagination.PageNumber = pageNumber;
				var paginatedOrders = call.GetOrders(from, to, TradingRoleCodeType.Seller, status);
				Orders.AddRange(paginatedOrders.Cast<OrderType>());
				if (paginatedOrders.Count < 1)
					break;
				pageNumber++;
			}

			foreach (OrderType order in Orders.OrderByDescending(o => o.CreatedTime))
			{
				OrderListItem item = new OrderListItem();
				item.currency = order.Total.currencyID.ToString().ToUpper();
				item.customer_name = GetCustomerName(order); 
				item.date = order.CreatedTime;
				// The integer id is the hash of the eBay order ID, and the pair is recorded right
				// after so the id can later be turned back into the eBay order ID.
				item.id = order.OrderID.GetHashCode();
				item.sub_id = order.OrderID;
				MapOrderID(item.sub_id, item.id);
				item.total = Convert.ToDecimal(order.Total.Value);
				item.Status = new IdNamePair(order.OrderStatus.ToString("F"), order.OrderStatus.ToString("F"));
				list.Add(item);
			}
			//ograniczenie wyniku
			list = list.OrderByDescending(o => o.date).Take(limit).ToList();
			return list;
		}

		public void CompleteOrder(OrderStatusFlag flag)
		{
			// The order must have been listed or fetched by sub id earlier in this process, or the
			// lookup throws.
			string orderID = GetOrderID(flag.order_id);
			OrderStatusCodeType flag_status = (OrderStatusCodeType)Enum.Parse(typeof(OrderStatusCodeType), flag.status);

			// Only InProcess and Shipped are accepted. InProcess sets Paid only, while Shipped
			// sets both Shipped and Paid.
			if (!((flag_status == OrderStatusCodeType.Shipped) || (flag_status == OrderStatusCodeType.InProcess)))
				throw new Exception("Obsługiwane są wyłącznie statusy InProcess (płatność otrzymana) i Shipped (zamówienie wysłane)");

			ShipmentType shipmentType = null;
			var apiCall = new CompleteSaleCall(apiContext);
			apiCall.OrderID = orderID;
			if (flag_status == OrderStatusCodeType.InProcess) apiCall.Paid = true;
			if (flag_status == OrderStatusCodeType.Shipped)
			{
				apiCall.Shipped = true;
				apiCall.Paid = true;
			}
			// The SDK call receives the flags set above and no shipment or tracking details.
			apiCall.CompleteSale(null, null, null, apiCall.Shipped, apiCall.Paid, ListingTypeCodeType.Unknown, shipmentType, orderID, null);

		}

		public Order GetOrderById(long order_id)
		{
			List<Order> list = new List<Order>();
			var call = new GetOrdersCall(apiContext);

			// Mapped ids are string hash codes, so they fit in an int. A larger value makes
			// Convert.ToInt32 throw OverflowException before the lookup.
			string sub_id = GetOrderID((Int32)Convert.ToInt32(order_id));

			call.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
			call.OrderIDList = new StringCollection();
			call.OrderIDList.Add(sub_id); //numer zamówienia of the zamówienie to retrieve
			OrderTypeCollection orders = call.GetOrders(call.OrderIDList); //pobranie informacji o zamówieniu z ebay
			if (orders.Count < 1)
				throw new Exception(string.Format("Nie udało się pobrać zamówienia '{0}'", order_id));

			// Compared case-insensitively to make sure the API returned the order that was asked
			// for.
			if (!orders[0].OrderID.Equals(sub_id, StringComparison.CurrentCultureIgnoreCase)) //sprawdzenie czy identyfikatory zamówienia na pewno się zgadzają
				throw new Exception("Błąd API: próbowano pobrać zamówienie '" + sub_id + "', otrzymano '" + orders[0].OrderID + "'");
			return CollectOrder(orders[0], Convert.ToInt32(order_id));

		}

		public Order GetOrderBySubId(string sub_id)
		{
			List<Order> list = new List<Order>();
			var call = new GetOrdersCall(apiContext);

			call.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
			call.OrderIDList = new StringCollection();
			call.OrderIDList.Add(sub_id); //numer zamówienia of the zamówienie to retrieve
			OrderTypeCollection orders = call.GetOrders(call.OrderIDList); //pobranie informacji o zamówieniu z ebay
			if (orders.Count < 1)
				throw new Exception("Nie udało się pobrać zamówienia '" + sub_id + "'");

			if (!orders[0].OrderID.Equals(sub_id, StringComparison.CurrentCultureIgnoreCase)) //sprawdzenie czy identyfikatory zamówienia na pewno się zgadzają
				throw new Exception("Błąd API: próbowano pobrać zamówienie '" + sub_id + "', otrzymano '" + orders[0].OrderID + "'");
			// Registers the hash id so GetOrderById and CompleteOrder can later reach this order
			// by its integer id.
			MapOrderID(sub_id, sub_id.GetHashCode());
			return CollectOrder(orders[0], sub_id.GetHashCode());
		}

		private Order CollectOrder(OrderType item, int order_id)
		{
			decimal grossTotalOfProductsAndShippingCosts = 0; 

			Order order = new Order();
			List<IdNamePair> TrackingNumbers = new List<IdNamePair>();

			order.id = order_id;
			order.sub_id = item.OrderID;

			order.date = item.CreatedTime;
			// The paid time replaces the creation time whenever eBay reports one.
			if (item.PaidTimeSpecified) order.date = item.PaidTime;

			order.payment_method = item.CheckoutStatus.PaymentMethod.ToString();
			order.total = Convert.ToDecimal(item.Total.Value);

			// With SkipTaxes, every transaction's tax amount is taken off the total, with a
			// missing amount counting as zero. This happens before the packaging comparison below.
			if (context.SkipTaxes)
			{
				foreach (TransactionType trans in item.TransactionArray)
				{
					order.total -= Convert.ToDecimal(trans?.Taxes?.TotalTaxAmount?.Value);
				}
			}

			order.currency = item.Total.currencyID.ToString();
			order.Status = new IdNamePair(item.OrderStatus.ToString("F"), item.OrderStatus.ToString("F"));
			order.tracking_number = string.Empty;

			order.CustomerPayment = new Customer();
			order.CustomerShipping = new Customer();

			order.CustomerPayment.id = item.BuyerUserID;
			order.CustomerPayment.symbol = item.BuyerUserID;
			// Splits on spaces: "A B C" gives first name "A" and last name "B C"; a single word
			// leaves the last name empty.
			var names = item.ShippingAddress.Name.Split(' ');
			order.CustomerPayment.first_name = names[0];
			order.CustomerPayment.last_name = names.Length < 2 ? "" : string.Join(" ", names.Skip(1));
			//pobranie adresu
			order.CustomerPayment.address = string.Join(" ", new[] { item.ShippingAddress.Street ?? "", item.ShippingAddress.Street1 ?? "", item.ShippingAddress.Street2 ?? "" }).Trim();

			// The double-space replace and Trim tidy the result when there is no company name;
			// replace runs once, so longer gaps can remain.
			order.CustomerPayment.name = string.Format("{0} {1} {2}", item.ShippingAddress.CompanyName ?? "", order.CustomerPayment.first_name, order.CustomerPayment.last_name).Replace("  ", " ").Trim();

			order.CustomerPayment.city = item.ShippingAddress.CityName;
			order.CustomerPayment.postcode = item.ShippingAddress.PostalCode;
			order.CustomerPayment.country_iso_code = GetOrderIsoCode(item);
			order.CustomerPayment.phone = item.ShippingAddress.Phone;
			// Shipping and payment share one Customer object, so the email set in the loop below
			// appears on both.
			order.CustomerShipping = order.CustomerPayment;

			//pobranie pozycji zamówienia
			foreach (TransactionType trans in item.TransactionArray)
			{
				// Runs before the unpaid check, so the buyer email of the last transaction with a
				// valid address is kept, even if that transaction is skipped.
				if (IsValidEmail(trans.Buyer.Email))
				{
					order.CustomerPayment.email = trans.Buyer.Email;
				}

				if (trans.BuyerPaidStatusSpecified)
				{
					// Transactions marked NoPaymentFailure are skipped, so they add no position,
					// no tracking numbers and nothing to the gross sum.
					if(trans.BuyerPaidStatus == PaidStatusCodeType.NoPaymentFailure)
					{
						continue;
					}
				}

				//informacje o przesyłce
				if (trans?.ShippingDetails?.ShipmentTrackingDetails != null)
				{
					foreach (ShipmentTrackingDetailsType detail in trans.ShippingDetails.ShipmentTrackingDetails)
					{
						if (!string.IsNullOrEmpty(detail.ShipmentTrackingNumber))
						{
							// Tracking numbers are deduplicated by number across all transactions.
							if (!TrackingNumbers.Where(np => np.name == detail.ShipmentTrackingNumber).Any())
							{
								TrackingNumbers.Add(new IdNamePair(detail.ShippingCarrierUsed, detail.ShipmentTrackingNumber));
							}
						}
					}
				}

				//pobranie pozycji zamówienia
				OrderPosition pos = new OrderPosition();
				// The symbol comes from the variation SKU, then the item SKU, and only then from
				// an extra GetItem call.
				List<string> symbols = GetProductSymbols(trans.Item.ItemID, trans.TransactionID, trans.Item.SKU, trans?.Variation?.SKU);
				pos.symbol = GetItemSymbol(symbols, trans.OrderLineItemID);
				pos.name = trans.Item.Title;
				pos.quantity = trans.QuantityPurchased;
				pos.type = OrderPosition.PositionType.Product;
				pos.notes = trans.Item.SubTitle;
				pos.Price = new Price();
				pos.Price.price_gross = Convert.ToDecimal(trans.TransactionPrice.Value);
				pos.Price.vat_rate = 0;
				// With vat_rate 0, the net price is worked out from the gross at 2 decimal places
				// by FromGrossToNet.
				pos.Price.FromGrossToNet(2);
				order.Positions.Add(pos);

				grossTotalOfProductsAndShippingCosts += pos.Price.price_gross * pos.quantity;
			}

			if (TrackingNumbers.Any())
			{
				// Only the carrier of the first number is kept, giving for example "CarrierA|111,
				// 222" for two numbers.
				order.tracking_number = TrackingNumbers.First().id + "|" +
						string.Join(", ", TrackingNumbers.Select(n => n.name));
			}

			if (item.ShippingServiceSelected != null && item.ShippingServiceSelected.ShippingServiceCost != null)
			{
				OrderPosition position = new OrderPosition();
				position.name = "Transport";
				position.quantity = 1;
				position.type = OrderPosition.PositionType.Shipping;
				position.notes = item.ShippingServiceSelected.ShippingService ?? "";
				position.Price = new Price();
				// The shipping price is the base cost plus the additional cost when that is
				// present. A base of 10.00 and an additional 2.50 make 12.50.
				position.Price.price_gross = Convert.ToDecimal(item.ShippingServiceSelected.ShippingServiceCost.Value + (item.ShippingServiceSelected.ShippingServiceAdditionalCost == null ? 0 : item.ShippingServiceSelected.ShippingServiceAdditionalCost.Value));
				position.Price.vat_rate = 0;
				position.Price.FromGrossToNet(2);
				order.Positions.Add(position);

				grossTotalOfProductsAndShippingCosts += position.Price.price_gross * position.quantity;
			}

			//pozycja pomocnicza jako doliczenie pakowania jeżeli istnieje różnica całkowitej kwoty i suma pozycji (wartości brutto)
			decimal packagingDifference = Math.Round(order.total, 2) - Math.Round(grossTotalOfProductsAndShippingCosts, 2);

			// Any gap above one cent between the rounded total and the position sum becomes a
			// packaging position. A total of 120.00 with products of 100.00 and shipping of 15.00
			// adds 5.00. Negative gaps add nothing.
			if (packagingDifference > 0.01M)
			{
				OrderPosition packagingPosition = new OrderPosition();
				packagingPosition.name = "Pakowanie";
				packagingPosition.quantity = 1;
				packagingPosition.type = OrderPosition.PositionType.Packaging;
				packagingPosition.notes = item.ShippingServiceSelected?.ShippingService ?? "";
				packagingPosition.Price = new Price();
				packagingPosition.Price.price_gross = packagingDifference;
				packagingPosition.Price.vat_rate = 0;
				packagingPosition.Price.FromGrossToNet(2);
				order.Positions.Add(packagingPosition);

				grossTotalOfProductsAndShippingCosts += packagingPosition.Price.price_gross * packagingPosition.quantity;
			}

			return order;
		}

		private static string GetOrderIsoCode(OrderType item)
		{
			string code = item.ShippingAddress.Country.ToString().ToUpper();
			// The GB country code is reported as UK.
			if (code == "GB")
				code = "UK";

			return code;
		}

		/// <summary>
		/// czy adres e-mail jest poprawny
		/// </summary>
		/// <param name="email"></param>
		/// <returns></returns>
		private static bool IsValidEmail(string email)
		{
			try
			{
				var addr = new System.Net.Mail.MailAddress(email);
				return addr.Address == email;
			}
			catch
			{
				return false;
			}
		}

		private string GetCustomerName(OrderType item)
		{
			// When the shipping name is missing or empty, the first transaction's buyer first and
			// last names are used, trimmed.
			string customer_name = item.ShippingAddress?.Name ?? "";
			if (string.IsNullOrEmpty(customer_name))
			{
				if (item.TransactionArray.Count > 0)
				{
					customer_name = (item.TransactionArray[0].Buyer?.UserFirstName + " " + item.TransactionArray[0].Buyer?.UserLastName).Trim();
				}
			}

			return customer_name;
		}

		public List<string> GetProductSymbols(string itemID, string transactionID, string sku, string variation_symbol)
		{
			var symbols = new List<string>();

			if (!string.IsNullOrEmpty(variation_symbol))
			{
				symbols.Add(variation_symbol);
				return symbols;
			}

			if (!string.IsNullOrEmpty(sku))
			{
				symbols.Add(sku);
				return symbols;
			}

			var call = new GetItemCall(apiContext);
			call.DetailLevelList.Add(DetailLevelCodeType.ReturnAll);
			ItemType item = call.GetItem(itemID);

			// With no product details, the list gets a single empty string, which GetItemSymbol
			// later skips.
			if (item.ProductListingDetails == null)
			{
				symbols.Add("");
			}

			// Identifiers are added in the order EAN, UPC, MPN, ISBN, and this order sets priority
			// in GetItemSymbol.
			if (!string.IsNullOrEmpty(item.ProductListingDetails?.EAN)) symbols.Add(item.ProductListingDetails.EAN);
			if (!string.IsNullOrEmpty(item.ProductListingDetails?.UPC)) symbols.Add(item.ProductListingDetails.UPC);
			if (item.ProductListingDetails?.BrandMPN != null && !string.IsNullOrEmpty(item.ProductListingDetails?.BrandMPN.MPN)) symbols.Add(item.ProductListingDetails.BrandMPN.MPN);
			if (!string.IsNullOrEmpty(item.ProductListingDetails?.ISBN)) symbols.Add(item.ProductListingDetails.ISBN);

			return symbols;
		}

		private string GetItemSymbol(IEnumerable<string> symbols, string orderLineItemID)
		{
			// Returns the first symbol that is not null, not empty and not "does not apply" in any
			// letter case; it returns null when none is left.
			string result = symbols.Where(s => s != null && s != string.Empty && s.ToLower() != "does not apply").FirstOrDefault();
			return result;
		}

		/// <summary>
		/// do innych celów - sprawdzenie połączenia
		/// </summary>
		/// <returns></returns>
		public string Test()
		{
			var result = new List<string>();

			//prawdziwe testy
			var call1 = new GetUserCall(apiContext);
			// Connection check: needs a working apiContext and returns the user's full name and
			// user ID on separate CRLF-separated lines.
			UserType user = call1.GetUser();
			result.Add(user.UserFirstName + " " + user.UserLastName);
			result.Add(user.UserID);
			return string.Join("\r\n", result);
		}

		/// <summary>
		/// wyświetlenie okna logowania eBay
		/// </summary>
		/// <param name="SessionID"></param>
		public void LaunchSignInPage(string SessionID)
		{
			// Needs genericApiContext, so GetSessionId must have been called on this instance
			// first.
			SdkUtility.LaunchSignInPage(genericApiContext, SessionID);
		}

		/// <summary>
		/// url do okna logowania
		/// </summary>
		/// <param name="SessionID"></param>
		/// <returns></returns>
		public string GetSignInURL(string SessionID)
		{
			// Builds the sign-in address by appending the URL-encoded redirect name and session ID
			// to the base sign-in URL.
			string url = genericApiContext.SignInUrl + "&RuName=" + System.Web.HttpUtility.UrlEncode(genericApiContext.RuName) + "&SessID=" + System.Web.HttpUtility.UrlEncode(SessionID);
			return url;
		}

		/// <summary>
		/// pobiera token na podstawie SessionId przesłanego do autoryzacji
		/// </summary>
		/// <param name="SessionID"></param>
		/// <returns></returns>
		public string GetUserToken(string SessionID)
		{
			var apiCall = new FetchTokenCall(genericApiContext);
			// Exchanges the session ID for the user's token once the user has signed in on the
			// page for that session.
			string token = apiCall.FetchToken(SessionID);
			return token;
		}

		public string GetSessionId()
		{
			// Rebuilds the application context on each call; the sign-in URL and token methods
			// then reuse it.
			GetGenericApiContext();
			var call = new GetSessionIDCall(genericApiContext);
			return call.GetSessionID(genericApiContext.RuleName);
		}

		public List<IdNamePair> GetOrderStatuses()
		{
			string[] names = Enum.GetNames(typeof(OrderStatusCodeType)).ToArray();
			// Each enum name serves as both id and display name; the payment method list below is
			// built the same way.
			return names.Select(s => new IdNamePair(s, s)).ToList();
		}

		public List<IdNamePair> GetPaymentMethods()
		{
			string[] names = Enum.GetNames(typeof(BuyerPaymentMethodCodeType)).ToArray();
			return names.Select(s => new IdNamePair(s, s)).ToList();
		}

		#region generyczny kontekst api

		/// <summary>
		/// zwraca obiekt ApiContext
		/// </summary>
		/// <returns></returns>
		private ApiContext GetGenericApiContext()
		{
			genericApiContext = new ApiContext();
			genericApiContext.Version = "779";

			genericApiContext.SoapApiServerUrl = endpointProduction;
			genericApiContext.EPSServerUrl = EPSServer;
			genericApiContext.SignInUrl = SignInUrlProduction;

			// App-level credentials only, with no user token, as the session and token calls run
			// before any user token exists.
			genericApiContext.ApiCredential = new ApiCredential()
			{
				ApiAccount = new ApiAccount()
				{
					Developer = appProduction.DevId,
					Application = appProduction.AppId,
					Certificate = appProduction.Cert
				}
			};

			genericApiContext.RuleName = appProduction.RuName;
			genericApiContext.Site = siteCode;
			// RuName is copied from RuleName, and the sign-in URL and session calls read both of
			// them.
			genericApiContext.RuName = genericApiContext.RuleName;
			return genericApiContext;
		}

		#endregion



		/// <summary>
		/// Holds nothing that needs releasing, so the method does nothing.
		/// </summary>
		public void Dispose()
		{
		}
	}
}

/*
 * Newtonsoft.Json fills these plain classes from an orders/get response. Each ResultType splits
 * into orderDetails, which holds status, notes, payments, prepaids, dispatch, product lines and
 * source, and clientResult, which holds the account and four address blocks. None of the classes
 * has logic or property initializers, so any block the JSON omits or sends as null stays null. A
 * reader walking from ResultType down to a product or an address must therefore check each level.
 * Dates, statuses and the invoice request stay raw strings, and apiFlag is the only enum, matched
 * by its text value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

// Records of the orders/get gate: one Results[] entry per order, with the fields the Broker reads.
namespace IAIHTTP.com.iai.orders.get
{
    public class ResultType
    {
        /// <summary>
        /// Kept as text, while orderSerialNumber is an int; each binds to the JSON key of its own
        /// name.
        /// </summary>
        public string orderId { get; set; }
        public int orderSerialNumber { get; set; }
        public orderDetailsType orderDetails { get; set; }
        public clientResultType clientResult { get; set; }
    }

    /// <summary>
    /// Registration flag set by an outside program; the gate sends its text value. Item2 is
    /// "registered": the order has been taken over (imported).
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum apiFlagType
    {
        /// <summary>
        /// Members get the values 0 to 5 in this order, so an order whose JSON has no apiFlag key
        /// keeps none, the enum default.
        /// </summary>
        [EnumMember(Value = "none")] none,
        [EnumMember(Value = "registered")] Item2,
        [EnumMember(Value = "realized")] realized,
        [EnumMember(Value = "registered_pos")] registered_pos,
        [EnumMember(Value = "realized_pos")] realized_pos,
        /// <summary>
        /// StringEnumConverter rejects a text value not listed in these six EnumMember attributes
        /// with a JsonSerializationException instead of falling back to none.
        /// </summary>
        [EnumMember(Value = "registration_fault")] registration_fault
    }

    public class orderDetailsType
    {
        public string orderStatus { get; set; }
        /// <summary>
        /// No date parsing happens here; the text arrives exactly as the gate formats it.
        /// </summary>
        public string orderAddDate { get; set; }
        public apiFlagType apiFlag { get; set; }
        public string clientNoteToOrder { get; set; }
        public string orderNote { get; set; }
        /// <summary>
        /// A string rather than a bool, so whatever marker the gate sends reaches the caller
        /// unchanged.
        /// </summary>
        public string clientRequestInvoice { get; set; }
        public paymentsType payments { get; set; }
        /// <summary>
        /// Arrays are null, not empty, when the JSON leaves them out.
        /// </summary>
        public prepaidType[] prepaids { get; set; }
        public dispatchType dispatch { get; set; }
        public productResultType[] productsResults { get; set; }
        public orderSourceResultsType orderSourceResults { get; set; }
    }

    public class paymentsType
    {
        public string orderPaymentType { get; set; }
        public orderCurrencyType orderCurrency { get; set; }
        /// <summary>
        /// The base-currency block carries only the delivery VAT; the cost breakdown is in
        /// orderCurrency.
        /// </summary>
        public orderBaseCurrencyType orderBaseCurrency { get; set; }
    }

    public class orderCurrencyType
    {
        public string currencyId { get; set; }
        /// <summary>
        /// Costs are double, so amounts arrive as binary floating point and no rounding to cents
        /// happens here.
        /// </summary>
        public double orderProductsCost { get; set; }
        public double orderDeliveryCost { get; set; }
        public double orderPayformCost { get; set; }
        public double orderInsuranceCost { get; set; }
    }

    public class orderBaseCurrencyType
    {
        public double orderDeliveryVat { get; set; }
    }

    public class prepaidType
    {
        public string paymentStatus { get; set; }
        public string payformName { get; set; }
    }

    public class dispatchType
    {
        public string courierName { get; set; }
    }

    public class productResultType
    {
        public int productId { get; set; }
        public string productSizeCodeExternal { get; set; }
        public string productCode { get; set; }
        public string productName { get; set; }
        public string versionName { get; set; }
        public string productSerialNumber { get; set; }
        /// <summary>
        /// A double, so fractional quantities such as 1.5 are kept as sent.
        /// </summary>
        public double productQuantity { get; set; }
        /// <summary>
        /// Net price, VAT and gross price arrive as three separate values, and nothing here checks
        /// that they agree.
        /// </summary>
        public double productOrderPriceNet { get; set; }
        public double productVat { get; set; }
        public double productOrderPrice { get; set; }
    }

    public class orderSourceResultsType
    {
        public string auctionsServiceName { get; set; }
        public orderSourceDetailsType orderSourceDetails { get; set; }
    }

    public class orderSourceDetailsType
    {
        public string orderSourceName { get; set; }
    }

    public class clientResultType
    {
        public clientAccountType clientAccount { get; set; }
        public clientBillingAddressType clientBillingAddress { get; set; }
        public payerAddressType payerAddress { get; set; }
        public clientDeliveryAddressType clientDeliveryAddress { get; set; }
        public clientPickupPointAddressType clientPickupPointAddress { get; set; }
    }

    public class clientAccountType
    {
        public int clientId { get; set; }
        public string clientEmail { get; set; }
        public string clientCodeExternal { get; set; }
    }

    public class clientBillingAddressType
    {
        public string clientFirstName { get; set; }
        public string clientLastName { get; set; }
        public string clientFirm { get; set; }
        /// <summary>
        /// Tax numbers and postal codes are strings, so leading zeros and separators are kept.
        /// </summary>
        public string clientNip { get; set; }
        public string clientStreet { get; set; }
        public string clientZipCode { get; set; }
        public string clientCity { get; set; }
        public string clientCountryId { get; set; }
        public string clientPhone1 { get; set; }
        public string clientPhone2 { get; set; }
    }

    public class payerAddressType
    {
        public string payerAddressFirstName { get; set; }
        public string payerAddressLastName { get; set; }
        public string payerAddressFirm { get; set; }
        public string payerAddressNip { get; set; }
        public string payerAddressStreet { get; set; }
        public string payerAddressZipCode { get; set; }
        public string payerAddressCity { get; set; }
        public string payerAddressCountryId { get; set; }
        public string payerAddressPhone { get; set; }
    }

    public class clientDeliveryAddressType
    {
        public string clientDeliveryAddressFirstName { get; set; }
        public string clientDeliveryAddressLastName { get; set; }
        public string clientDeliveryAddressFirm { get; set; }
        public string clientDeliveryAddressStreet { get; set; }
        public string clientDeliveryAddressZipCode { get; set; }
        public string clientDeliveryAddressCity { get; set; }
        public string clientDeliveryAddressCountryId { get; set; }
        public string clientDeliveryAddressPhone1 { get; set; }
        public string clientDeliveryAddressPhone2 { get; set; }
    }

    public class clientPickupPointAddressType
    {
        /// <summary>
        /// The pickup point block carries only its identifier.
        /// </summary>
        public string pickupPointId { get; set; }
    }
}

// Stand-in for the eBay SDK for .NET (eBay.Service.Core.Soap): the Trading API types the
// client reads, shaped so that XmlSerializer reads them from the API's XML replies.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public class StringCollection : List<string> { }
    public class OrderTypeCollection : List<OrderType> { }
    public class TransactionTypeCollection : List<TransactionType> { }
    public class ShipmentTrackingDetailsTypeCollection : List<ShipmentTrackingDetailsType> { }
    public class DetailLevelCodeTypeCollection : List<DetailLevelCodeType> { }

    public class OrderType
    {
        public string OrderID;
        public DateTime CreatedTime;
        public DateTime PaidTime;
        [XmlIgnore] public bool PaidTimeSpecified;
        public AmountType Total;
        public OrderStatusCodeType OrderStatus;
        public CheckoutStatusType CheckoutStatus;
        public string BuyerUserID;
        public AddressType ShippingAddress;
        public ShippingServiceOptionsType ShippingServiceSelected;
        [XmlArrayItem("Transaction")] public TransactionTypeCollection TransactionArray;
    }

    public class AmountType
    {
        [XmlAttribute] public CurrencyCodeType currencyID;
        [XmlText] public double Value;
    }

    public class CheckoutStatusType
    {
        public BuyerPaymentMethodCodeType PaymentMethod;
    }

    public class AddressType
    {
        public string Name;
        public string Street;
        public string Street1;
        public string Street2;
        public string CompanyName;
        public string CityName;
        public string PostalCode;
        public CountryCodeType Country;
        public string Phone;
    }

    public class TransactionType
    {
        public UserType Buyer;
        public PaidStatusCodeType BuyerPaidStatus;
        [XmlIgnore] public bool BuyerPaidStatusSpecified;
        public ShippingDetailsType ShippingDetails;
        public ItemType Item;
        public string TransactionID;
        public VariationType Variation;
        public string OrderLineItemID;
        public int QuantityPurchased;
        public AmountType TransactionPrice;
        public TaxesType Taxes;
    }

    public class UserType
    {
        public string Email;
        public string UserFirstName;
        public string UserLastName;
        public string UserID;
    }

    public class ShippingDetailsType
    {
        [XmlElement("ShipmentTrackingDetails")] public ShipmentTrackingDetailsTypeCollection ShipmentTrackingDetails;
    }

    public class ShipmentTrackingDetailsType
    {
        public string ShipmentTrackingNumber;
        public string ShippingCarrierUsed;
    }

    public class ItemType
    {
        public string ItemID;
        public string SKU;
        public string Title;
        public string SubTitle;
        public ProductListingDetailsType ProductListingDetails;
    }

    public class ProductListingDetailsType
    {
        public string EAN;
        public string UPC;
        public string ISBN;
        public BrandMPNType BrandMPN;
    }

    public class BrandMPNType
    {
        public string MPN;
    }

    public class VariationType
    {
        public string SKU;
    }

    public class TaxesType
    {
        public AmountType TotalTaxAmount;
    }

    public class ShippingServiceOptionsType
    {
        public string ShippingService;
        public AmountType ShippingServiceCost;
        public AmountType ShippingServiceAdditionalCost;
    }

    public class PaginationType
    {
        public int EntriesPerPage;
        public bool EntriesPerPageSpecified;
        public int PageNumber;
    }

    /// <summary>Not sent by the calls here; CompleteSale takes it only to pass null.</summary>
    public class ShipmentType { }

    /// <summary>Not sent by the calls here; CompleteSale takes it only to pass null.</summary>
    public class FeedbackInfoType { }

    /// <summary>
    /// Only these currencies exist in this stub, so XmlSerializer throws on a reply with any other
    /// code, such as CAD, which the SDK's full CurrencyCodeType accepts.
    /// </summary>
    public enum CurrencyCodeType { PLN, EUR, USD, GBP, CustomCode }

    /// <summary>
    /// Only these countries exist in this stub, so an address in any other country makes
    /// XmlSerializer throw, while the SDK's CountryCodeType lists every country eBay uses.
    /// </summary>
    public enum CountryCodeType { PL, DE, US, GB, IT, CustomCode }

    /// <summary>Values are the eBay site ids sent in X-EBAY-API-SITEID.</summary>
    public enum SiteCodeType { US = 0, UK = 3, Germany = 77, Italy = 101, Poland = 212 }

    public enum DetailLevelCodeType { ReturnAll, ReturnHeaders }

    public enum OrderStatusCodeType { Active, Inactive, Completed, Cancelled, Shipped, Default, Authenticated, InProcess, Invalid, CustomCode, All, CancelPending }

    public enum SortOrderCodeType { Ascending, Descending }

    public enum TradingRoleCodeType { Buyer, Seller }

    public enum ListingTypeCodeType { Unknown, Chinese, FixedPriceItem, StoresFixedPrice, AdType, LeadGeneration }

    /// <summary>
    /// NoPaymentFailure is not among eBay's paid-status values (it is a PaymentStatusCodeType
    /// value); the client tests for it, and eBay never sends it as a buyer's paid status.
    /// </summary>
    public enum PaidStatusCodeType
    {
        NotPaid, BuyerHasNotCompletedCheckout, PaymentPendingWithPayPal, PaidWithPayPal, PaidWithEscrow,
        PaymentPendingWithEscrow, PaidCOD, MarkedAsPaid, EscrowPaymentCancelled, PaymentPending, Refunded,
        WaitingForCODPayment, Paid, CustomCode, NoPaymentFailure
    }

    public enum BuyerPaymentMethodCodeType
    {
        None, MOCC, AmEx, PaymentSeeDescription, CCAccepted, PersonalCheck, COD, VisaMC, Other, PayPal,
        Discover, CashOnPickup, MoneyXferAccepted, MoneyXferAcceptedInCheckout, OtherOnlinePayments, Escrow,
        PrePayDelivery, CODPrePayDelivery, PostalTransfer, CustomCode, LoanCheck, CashInPerson, ELV,
        IntegratedMerchantCreditCard, Moneybookers, Paymate, ProPay, PayOnPickup, Diners, StandardPayment,
        DirectDebit, CreditCard, PayUponInvoice, PayPalCredit
    }
}

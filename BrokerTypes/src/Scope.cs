/*
 * Flags for what a connector can do, each ability on its own bit from bit 0 to bit 35. The enum is
 * backed by a long so that bits past 31 fit. Each alias reuses the value of the flag it follows,
 * so testing an alias tests the same bit. Values combine with | and are tested with & or HasFlag.
 */
using System;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// What a platform connector can do. Names that different connectors use for one ability
    /// share its flag.
    /// </summary>
    [Flags]
    public enum Scope : long
    {
        /// <summary>
        /// Each alias has the value of the first name in its group, so ToString of a value shared
        /// by several names may print any of them, not necessarily the one written.
        /// </summary>
        Orders = 1L << 0,
        ORDERS = Orders,
        ScopeOrders = Orders,
        OrderList = Orders,
        OrderGet = Orders,
        OrderSource = Orders,

        Products = 1L << 1,
        PRODUCTS = Products,
        ScopeProducts = Products,
        ProductsData = Products,
        ProductList = Products,
        ProductGet = Products,
        ProductSyncSource = Products,

        OrderStatus = 1L << 2,
        OrderStatuses = OrderStatus,
        OrdersStatus = OrderStatus,
        Statuses = OrderStatus,
        OrderStatusSource = OrderStatus,

        OrderStatusUpdate = 1L << 3,
        OrderSet = OrderStatusUpdate,
        OrderStatusModification = OrderStatusUpdate,

        PaymentMethods = 1L << 4,
        Payments = PaymentMethods,

        ShippingMethods = 1L << 5,
        Shippings = ShippingMethods,

        ProductQuantities = 1L << 6,
        ProductQuantity = ProductQuantities,
        Stocks = ProductQuantities,
        ScopeStock = ProductQuantities,
        UPDATE_PRODUCTS_QUANTITY = ProductQuantities,
        Produkty_Dostępność = ProductQuantities,

        ProductPrices = 1L << 7,
        PRODUCTS_PRICE = ProductPrices,
        UPDATE_PRODUCTS_PRICE = ProductPrices,
        Produkty_Cena = ProductPrices,

        Images = 1L << 8,
        ProductImage = Images,
        ProductToImage = Images,
        Produkty_Zdjęcia = Images,

        ProductTitle = 1L << 9,
        Produkty_Nazwa = ProductTitle,

        Categories = 1L << 10,
        ProductCategories = Categories,
        CategoryGet = Categories,

        Stores = 1L << 11,
        ScopeMultistores = Stores,
        ProductsStore = Stores,

        Warehouses = 1L << 12,
        Storage = Warehouses,

        ProductUpdate = 1L << 13,
        UpdateProducts = ProductUpdate,
        ProductSet = ProductUpdate,
        StaticProductsDestination = ProductUpdate,

        OrderInvoice = 1L << 14,
        UploadInvoices = OrderInvoice,
        InvoiceDestination = OrderInvoice,

        /// <summary>
        /// From here on each ability has one name and its own bit.
        /// </summary>
        Customers = 1L << 15,
        CustomersDiscounts = 1L << 16,
        OrdersHistory = 1L << 17,
        ProductsDescription = 1L << 18,
        ProductsAttributes = 1L << 19,
        ProductAttributesData = 1L << 20,
        ProductVariants = 1L << 21,
        ProductAttachements = 1L << 22,
        ProductOptions = 1L << 23,
        ProductWeight = 1L << 24,
        ProductCreate = 1L << 25,
        PRODUCTS_SYMBOL = 1L << 26,
        EAN = 1L << 27,
        PurchaseOrders = 1L << 28,
        RealizeOrders = 1L << 29,
        OrderMarkerControl = 1L << 30,
        /// <summary>
        /// The 1L operand keeps each shift in long: on an int, 1 &lt;&lt; 31 would give a negative
        /// number and 1 &lt;&lt; 32 would wrap back to 1.
        /// </summary>
        OrderReturn = 1L << 31,
        OrderSendingNumbers = 1L << 32,
        PackagingLabels = 1L << 33,
        Local = 1L << 34,
        Web = 1L << 35,

        /// <summary>Editing of the product data a shop usually allows.</summary>
        StandardEditable = Products | ProductUpdate | ProductQuantities | ProductPrices | ProductTitle,
        /// <summary>
        /// (1L &lt;&lt; 36) - 1 sets bits 0 to 35, covering every flag above; a flag added at bit
        /// 36 also needs this shift raised, or AllSupported leaves it out.
        /// </summary>
        AllSupported = (1L << 36) - 1,
    }
}

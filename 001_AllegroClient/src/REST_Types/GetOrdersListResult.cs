using System.Collections.Generic;

namespace AllegroClient.REST_Types
{
    /// <summary>
    /// GET /order/checkout-forms: one page of checkout forms.
    /// </summary>
    public class GetOrdersListResult
    {
        public List<GetOrderDetailsResult> checkoutForms { get; set; } = new List<GetOrderDetailsResult>();
        public int totalCount { get; set; }
    }
}

/*
 * Carries an offer update's acceptance, operation URL, offer and local product IDs, and retry
 * time.
 */
using System;

namespace AllegroClient
{
    public class OfferUpdateResult
    {
        public bool accepted { get; set; }
        public string operation_url { get; set; }
        public long offer_id { get; set; }
        public long local_product_id { get; set; }
        public DateTime retry_after { get; set; }
    }
}

/*
 * Shape of one page of the seller's offers and of a single offer, as read by Json.NET. totalCount
 * is what GetSaleOffers compares with the collected count to stop paging. Offer.IsActive reads the
 * publication status.
 */
using System.Collections.Generic;

namespace AllegroClient.REST_Types
{
    /// <summary>
    /// GET /sale/offers (one page of the seller's offers) and, through Offer, GET /sale/offers/{id}.
    /// </summary>
    public class GetSaleOffersResult
    {
        /// <summary>
        /// Starts empty, so a page without offers gives an empty list.
        /// </summary>
        public List<Offer> offers { get; set; } = new List<Offer>();
        public int totalCount { get; set; }

        public class Offer
        {
            public long? id { get; set; }
            public string name { get; set; }
            /// <summary>
            /// The JSON property "ean" is read into gtin.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("ean")]
            public string gtin { get; set; }
            public External external { get; set; }
            public List<Parameter> parameters { get; set; } = new List<Parameter>();
            public SellingMode sellingMode { get; set; }
            public Tax tax { get; set; }
            public Image primaryImage { get; set; }
            public List<Image> images { get; set; }
            public Publication publication { get; set; }

            public bool IsActive()
            {
                // True only for exactly "ACTIVE"; a missing publication gives false.
                return publication?.status == "ACTIVE";
            }
        }

        public class External
        {
            public string id { get; set; }
        }

        public class Parameter
        {
            public long id { get; set; }
            public List<string> values { get; set; }
        }

        public class SellingMode
        {
            public Amount price { get; set; }
            public Amount minimalPrice { get; set; }
            public Amount startingPrice { get; set; }
        }

        public class Amount
        {
            public decimal amount { get; set; }
            public string currency { get; set; }
        }

        public class Tax
        {
            public decimal? percentage { get; set; }
        }

        public class Image
        {
            public string url { get; set; }
        }

        public class Publication
        {
            public string status { get; set; }
        }
    }
}

// Stands in for the Allegro REST API (the Allegro connector, client 001_AllegroClient, setting AllegroApiUrl): the OAuth
// refresh and the offer and checkout-form calls that the client makes. Its data folder holds tokens.json (the
// applications: client_id, client_secret and their current access_token and refresh_token), offers.json (offers in the
// shape of GET /sale/offers/{id}) and checkout-forms.json (forms as GET /order/checkout-forms/{id} gives them), all
// kept in memory. A refresh checks the application's key (Basic) and its refresh token and issues a new pair, the access
// token a JWT with its expiry (exp); every other call needs a current access token (Bearer). An offer change is applied
// at once and answered 202 with an operation that then answers 303 to the offer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Allegro : IStubService
    {
        static readonly string[] FulfillmentStatuses = { "NEW", "PROCESSING", "READY_FOR_SHIPMENT", "READY_FOR_PICKUP", "SENT", "PICKED_UP", "CANCELLED", "SUSPENDED", "RETURNED" };
        readonly Collections data;

        public Allegro(string dir)
        {
            data = new Collections(dir);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            var bearer = context.Request.Headers["Authorization"] ?? "";
            lock (data)
            {
                if (path == "auth/oauth/token")
                    Token(context);
                else if (!bearer.StartsWith("Bearer ") || data.Get("tokens", bearer.Substring(7), "access_token") == null)
                    Collections.Json(context, new { error = "invalid_token", error_description = "Invalid access token" }, 401);
                else
                    Answer(context, context.Request.HttpMethod + " " + path, path.Split('/'));
            }
        }

        void Answer(HttpListenerContext context, string call, string[] p)
        {
            var query = context.Request.QueryString;
            JObject found = null;
            if (call == "GET sale/offers")
            {
                // Only the external.id filter is applied; any other offer-list filters that
                // Allegro accepts are ignored here and every offer is listed.
                var ids = query.GetValues("external.id");
                var offers = data["offers"].Where(o => ids == null || ids.Contains((string)o["external"]?["id"], StringComparer.OrdinalIgnoreCase));
                Page(context, "offers", offers.ToList(), 1000);
            }
            else if (call == "POST sale/product-offers")
                Accepted(context, data.Insert("offers", OfferShape(JObject.Parse(Collections.Body(context)))));
            else if (p[0] == "sale" && (found = data.Get("offers", p[2])) == null)
                Error(context, 404, "NOT_FOUND", "Oferta " + p[2] + " nie istnieje");
            else if (call.StartsWith("GET sale/offers/"))
                Collections.Json(context, found);
            else if (call.StartsWith("PATCH sale/product-offers/"))
                Accepted(context, data.Update("offers", p[2], OfferShape(JObject.Parse(Collections.Body(context)))));
            else if (call.StartsWith("GET sale/product-offers/") && p.Length == 5)
            {
                context.Response.StatusCode = 303;
                context.Response.Headers["Location"] = Root(context) + "sale/product-offers/" + p[2];
            }
            else if (call.StartsWith("GET sale/product-offers/"))
            {
                var offer = (JObject)found.DeepClone();
                offer["validation"] = new JObject { ["errors"] = JArray.FromObject(Validate(offer)) };
                Collections.Json(context, offer);
            }
            else if (call == "GET order/checkout-forms")
            {
                var statuses = query.GetValues("fulfillment.status");
                // Only status and fulfillment.status narrow the list; any other checkout-form
                // filters that Allegro accepts are ignored here.
                var forms = data.List("checkout-forms", new Dictionary<string, string> { { "status", query["status"] } })
                    .Where(f => statuses == null || statuses.Contains((string)f["fulfillment"]?["status"]));
                Page(context, "checkoutForms", forms.ToList(), 100);
            }
            else if ((found = data.Get("checkout-forms", p[2])) == null)
                Error(context, 404, "NOT_FOUND", "Zamówienie " + p[2] + " nie istnieje");
            else if (p.Length == 3)
                Collections.Json(context, found);
            else if (p[3] == "fulfillment")
            {
                var status = (string)JObject.Parse(Collections.Body(context))["status"];
                if (!FulfillmentStatuses.Contains(status))
                    Error(context, 422, "VALIDATION_ERROR", "Nieznany status realizacji: " + status);
                else
                {
                    data.Update("checkout-forms", p[2], new JObject { ["fulfillment"] = new JObject { ["status"] = status } });
                    context.Response.StatusCode = 204;
                }
            }
            else if (p.Length == 4)
                AddInvoice(context, found);
            else
                UploadInvoice(context, (found["invoices"] ?? new JArray()).FirstOrDefault(i => (string)i["id"] == p[4]));
        }

        // POST /auth/oauth/token?grant_type=refresh_token&refresh_token=...: a new pair for the application's refresh token.
        void Token(HttpListenerContext context)
        {
            var basic = (context.Request.Headers["Authorization"] ?? "").Split(' ').Last();
            var key = Encoding.UTF8.GetString(Convert.FromBase64String(basic)).Split(new[] { ':' }, 2);
            var app = data.List("tokens", new Dictionary<string, string> { { "client_id", key[0] }, { "client_secret", key.Last() } }).FirstOrDefault();
            var refresh = context.Request.QueryString["refresh_token"];
            if (app == null)
                Collections.Json(context, new { error = "unauthorized", error_description = "Bad credentials" }, 401);
            else if (context.Request.QueryString["grant_type"] != "refresh_token" || refresh != (string)app["refresh_token"])
                Collections.Json(context, new { error = "invalid_grant", error_description = "Invalid refresh token: " + refresh }, 400);
            else
            {
                var exp = DateTimeOffset.UtcNow.AddHours(12).ToUnixTimeSeconds();
                var unsigned = Base64Url(new JObject { ["alg"] = "HS256", ["typ"] = "JWT" }) + "." + Base64Url(new JObject { ["client_id"] = key[0], ["exp"] = exp, ["jti"] = Guid.NewGuid() });
                using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key.Last())))
                    app["access_token"] = unsigned + "." + Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(unsigned)));
                app["refresh_token"] = Guid.NewGuid().ToString("N");
                Collections.Json(context, new { access_token = app["access_token"], token_type = "bearer", refresh_token = app["refresh_token"], expires_in = 43199 });
            }
        }

        static string Base64Url(object value)
        {
            var bytes = value as byte[] ?? Encoding.UTF8.GetBytes(((JObject)value).ToString(Formatting.None));
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        // One page of items (limit up to max, offset), with the count of all.
        static void Page(HttpListenerContext context, string name, List<JObject> items, int max)
        {
            int limit, offset;
            limit = int.TryParse(context.Request.QueryString["limit"], out limit) ? Math.Min(limit, max) : 20;
            int.TryParse(context.Request.QueryString["offset"], out offset);
            var page = items.Skip(offset).Take(limit).ToList();
            Collections.Json(context, new JObject { [name] = new JArray(page), ["count"] = page.Count, ["totalCount"] = items.Count });
        }

        // The offer's fields as the product-offer calls send them, in the shape GET /sale/offers/{id} answers: the tax rate
        // as tax.percentage, image addresses as {url} with the first as the primary image, a catalogue GTIN as ean.
        static JObject OfferShape(JObject sent)
        {
            var rate = sent.SelectToken("taxSettings.rates[0].rate");
            if (rate != null)
                sent["tax"] = new JObject { ["percentage"] = rate };
            var images = sent["images"] as JArray;
            if (images != null)
            {
                sent["images"] = new JArray(images.Select(i => new JObject { ["url"] = i }));
                sent["primaryImage"] = images.FirstOrDefault() == null ? null : sent["images"][0];
            }
            var gtin = sent.SelectToken("productSet[0].product.id");
            if (gtin != null)
                sent["ean"] = gtin;
            sent.Remove("taxSettings");
            sent.Remove("productSet");
            return sent;
        }

        // Accepted for processing: the operation at Location answers 303 to the offer once it is done.
        static void Accepted(HttpListenerContext context, JObject offer)
        {
            context.Response.Headers["Location"] = Root(context) + "sale/product-offers/" + offer["id"] + "/operations/" + Guid.NewGuid();
            context.Response.Headers["Retry-After"] = "1";
            Collections.Json(context, offer, 202);
        }

        /// <summary>
        /// This stub checks only two rules, a title of 1 to 75 characters and a price above zero,
        /// while Allegro's own offer validation covers much more of the offer, such as its category
        /// and parameters.
        /// </summary>
        static IEnumerable<object> Validate(JObject offer)
        {
            var name = (string)offer["name"] ?? "";
            if (name.Trim() == "" || name.Length > 75)
                yield return new { code = "INVALID_NAME", userMessage = "Tytuł oferty musi mieć od 1 do 75 znaków" };
            if (((decimal?)offer.SelectToken("sellingMode.price.amount") ?? 0) <= 0)
                yield return new { code = "INVALID_PRICE", userMessage = "Cena musi być większa od zera" };
        }

        // POST .../{id}/invoices: a form whose buyer asked for no invoice can't carry one.
        void AddInvoice(HttpListenerContext context, JObject form)
        {
            var sent = JObject.Parse(Collections.Body(context));
            if ((bool?)form.SelectToken("invoice.required") != true)
                Error(context, 400, "ORDER-WITHOUT-INVOICE", "Kupujący nie zażądał faktury");
            else if (string.IsNullOrEmpty((string)sent["invoiceNumber"]))
                Error(context, 422, "VALIDATION_ERROR", "Brak numeru faktury");
            else
            {
                var invoice = new JObject { ["id"] = Guid.NewGuid().ToString(), ["invoiceNumber"] = sent["invoiceNumber"], ["file"] = sent["file"] };
                if (form["invoices"] == null)
                    form["invoices"] = new JArray();
                ((JArray)form["invoices"]).Add(invoice);
                Collections.Json(context, new { id = invoice["id"] }, 201);
            }
        }

        // PUT .../{id}/invoices/{invoiceId}/file: the PDF lands on the form's invoice.
        static void UploadInvoice(HttpListenerContext context, JToken invoice)
        {
            var pdf = new MemoryStream();
            context.Request.InputStream.CopyTo(pdf);
            var text = Encoding.ASCII.GetString(pdf.ToArray());
            if (invoice == null)
                Error(context, 404, "NOT_FOUND", "Faktura nie istnieje");
            else if (!text.StartsWith("%PDF"))
                Error(context, 422, "INVALID_FILE", "Plik nie jest dokumentem PDF");
            else
            {
                invoice["file"]["size"] = pdf.Length;
                invoice["file"]["uploaded"] = true;
                context.Response.StatusCode = 200;
            }
        }

        static void Error(HttpListenerContext context, int status, string code, string message)
        {
            Collections.Json(context, new { errors = new[] { new { code, message, userMessage = message } } }, status);
        }

        // The service's own address, e.g. http://127.0.0.1:8080/allegro/
        static string Root(HttpListenerContext context)
        {
            var url = context.Request.Url.GetLeftPart(UriPartial.Path);
            return url.Substring(0, url.IndexOf("/allegro/") + "/allegro/".Length);
        }
    }
}

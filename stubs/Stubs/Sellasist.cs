// Stands in for the Sellasist shop REST API that SellasistClient calls at {Sellasist_ShopUrl}/api/v1/ (served here as
// /sellasist/api/v1/). Every call must carry the key of apikey.txt in the apiKey header (else 401 {"error": ...}).
// Collections (JSON arrays in its data folder): orders, statuses, products (with their variants and images inside),
// categories, storages, suppliers, additional_price_fields, additional_fields (the order fields: {id, name}).
// Orders: list by status_id and date_from/date_to with offset/limit, get, create, update (status by id, comment), an
// additional field's value; documents {order_id, number, file} added to a known order (kept as documents); products: list
// with offset/limit, get, create, update, images; variants: list, update.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Sellasist : IStubService
    {
        readonly Collections data;
        readonly string apiKey;

        public Sellasist(string dir)
        {
            data = new Collections(dir);
            var keyFile = Path.Combine(dir, "apikey.txt");
            apiKey = File.Exists(keyFile) ? File.ReadAllText(keyFile).Trim() : null;
        }

        public void Serve(HttpListenerContext context, string path)
        {
            if (apiKey == null || context.Request.Headers["apiKey"] != apiKey)
            {
                Collections.Json(context, new { error = "Invalid API key" }, 401);
                return;
            }
            var request = context.Request;
            var parts = path.StartsWith("api/v1/") ? path.Substring(7).Split('/') : new string[0];
            var body = request.HttpMethod == "GET" ? null : JToken.Parse(Collections.Body(context));
            object answer;
            lock (data)
                answer = parts.Length == 0 ? null : Answer(request.HttpMethod, parts, request.QueryString, body);
            if (answer == null)
                Collections.Json(context, new { error = "Not found: " + request.HttpMethod + " " + path }, 404);
            else
                Collections.Json(context, answer);
        }

        object Answer(string method, string[] parts, NameValueCollection query, JToken body)
        {
            int skip = query["offset"] == null ? 0 : int.Parse(query["offset"]), take = query["limit"] == null ? 0 : int.Parse(query["limit"]);
            var name = parts[0];
            var id = parts.Length > 1 ? parts[1] : null;
            switch (method + " " + name + (parts.Length > 2 ? "/" + parts[2] : id != null ? "/{id}" : ""))
            {
                case "GET orders":
                    DateTime? from = query["date_from"] == null ? (DateTime?)null : DateTime.Parse(query["date_from"]);
                    DateTime? to = query["date_to"] == null ? (DateTime?)null : DateTime.Parse(query["date_to"]);
                    var orders = data.List("orders", new Dictionary<string, string> { { "status.id", query["status_id"] } })
                        .Where(o => (from == null || (DateTime)o["date"] >= from) && (to == null || (DateTime)o["date"] <= to)).Skip(skip);
                    return new JArray(take > 0 ? orders.Take(take) : orders);
                case "GET statuses":
                case "GET categories":
                case "GET storages":
                case "GET suppliers":
                case "GET additional_price_fields":
                case "GET products":
                    return new JArray(data.List(name, null, skip, take));
                case "GET variants":
                    var variants = data["products"].SelectMany(p => (p["variants"] ?? new JArray()).Select(v => new JObject((JObject)v) { ["product_id"] = p["id"] })).Skip(skip);
                    return new JArray(take > 0 ? variants.Take(take) : variants);
                case "GET orders/{id}":
                case "GET products/{id}":
                    return data.Get(name, id);
                case "GET products/images":
                    return data.Get(name, id)?["images"] ?? new JArray();
                case "POST orders":
                    // a new order is dated now and gets the shop's first status
                    body["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    body["status"] = data["statuses"].FirstOrDefault()?.DeepClone();
                    return new JObject { ["id"] = data.Insert(name, (JObject)body)["id"] };
                case "POST documents":
                    return data.Get("orders", body["order_id"]) == null ? null : new JObject { ["id"] = data.Insert(name, (JObject)body)["id"] };
                case "POST products":
                    return new JObject { ["id"] = data.Insert(name, (JObject)body)["id"] };
                case "PUT orders/{id}":
                    return WithStatus((JObject)body) ? data.Update(name, id, (JObject)body) : null;
                case "PUT products/{id}":
                    return data.Update(name, id, (JObject)body);
                case "POST products/images":
                case "PUT products/images":
                    var product = data.Get(name, id);
                    if (product == null)
                        return null;
                    var images = body.Select(i => (string)i["url"] ?? "data:image;base64," + (string)i["data"])
                        .Select(url => new JObject { ["original"] = url, ["thumb_url"] = url });
                    product["images"] = new JArray((method == "POST" ? (product["images"] ?? new JArray()).Concat(images) : images).ToList());
                    return product["images"];
                case "PUT variants/{id}":
                    var parent = data.Get("products", body["product_id"]);
                    var variant = (JObject)parent?["variants"]?.FirstOrDefault(v => (string)v["id"] == id);
                    if (variant == null)
                        return null;
                    ((JObject)body).Remove("product_id");
                    variant.Merge(body);
                    return variant;
                case "PUT orders/additional_fields":
                    var order = data.Get(name, id);
                    var field = data.Get("additional_fields", parts[3]);
                    if (order == null || field == null)
                        return null;
                    var values = (JArray)(order["additional_fields"] ?? (order["additional_fields"] = new JArray()));
                    values.Where(v => (string)v["field_id"] == parts[3]).ToList().ForEach(v => v.Remove());
                    values.Add(new JObject { ["field_id"] = field["id"], ["field_name"] = field["name"], ["field_value"] = body["field_value"] });
                    return order;
            }
            return null;
        }

        // Replaces the status id an order's fields carry with the status {id, name}; false for an unknown id.
        bool WithStatus(JObject fields)
        {
            if (fields["status"] == null || fields["status"].Type == JTokenType.Null)
                return true;
            var status = data.Get("statuses", fields["status"]);
            if (status != null)
                fields["status"] = status.DeepClone();
            return status != null;
        }
    }
}

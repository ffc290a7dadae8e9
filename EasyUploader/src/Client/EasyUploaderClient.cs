/*
 * Maps the EasyUploader MySQL tables onto the broker types: orders with their positions, lookup
 * lists, categories, products and product images. Query and Execute each open a connection for one
 * statement and dispose it at once, so no transaction spans two statements, for example an update
 * and the SaveImages that follows it. The batch methods run each item through ForEach, which turns
 * an exception into a failed CommandResult and goes on with the next item. GetOrders and
 * GetProducts collect failures as LineErrors. Prices are stored gross with a VAT percent, and net
 * prices are derived with Price.FromGrossToNet to 2 decimals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Broker.BrokerTypes;
using MySqlConnector;

namespace EasyUploader.Client
{
    /// <summary>
    /// Reads and writes the EasyUploader database (schema: easyuploader.sql). Product symbol is
    /// the KOD column, the barcode the EAN column. Every value goes in as a parameter.
    /// </summary>
    public class EasyUploaderClient
    {
        /// <summary>
        /// Supplies ConnectionString and the default account ids; it is read on every call.
        /// </summary>
        Context context;

        public EasyUploaderClient(Context context)
        {
            this.context = context;
        }

        #region SQL
        /// <summary>
        /// A null value is bound as DBNull.Value, so the column receives SQL NULL.
        /// </summary>
        MySqlCommand Command(MySqlConnection connection, string sql, Dictionary<string, object> parameters)
        {
            var command = new MySqlCommand(sql, connection);
            if (parameters != null)
                foreach (var p in parameters)
                    command.Parameters.AddWithValue(p.Key, p.Value ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Every row is mapped into the list before the reader and the connection close, so map may
        /// read only the current row and must not keep the reader.
        /// </summary>
        List<T> Query<T>(string sql, Func<MySqlDataReader, T> map, Dictionary<string, object> parameters = null)
        {
            using (var connection = new MySqlConnection(context.ConnectionString))
            {
                connection.Open();
                using (var reader = Command(connection, sql, parameters).ExecuteReader())
                {
                    var result = new List<T>();
                    while (reader.Read())
                        result.Add(map(reader));
                    return result;
                }
            }
        }

        long Execute(string sql, Dictionary<string, object> parameters)
        {
            using (var connection = new MySqlConnection(context.ConnectionString))
            {
                connection.Open();
                var command = Command(connection, sql, parameters);
                var rows = command.ExecuteNonQuery();
                // After an INSERT into a table with an auto-increment key this is the new id
                // (CreateProducts relies on it); otherwise it is the affected-row count, which
                // MustChange checks.
                return command.LastInsertedId > 0 ? command.LastInsertedId : rows;
            }
        }

        /// <summary>
        /// "@name0,@name1,..." for an IN list, with the values added to parameters.
        /// </summary>
        static string InList<T>(string name, IEnumerable<T> values, Dictionary<string, object> parameters)
        {
            // Example: name "id" with values 5 and 9 adds @id0 = 5 and @id1 = 9 and returns
            // "@id0,@id1". ToList fills parameters before the join. An empty values list would
            // give IN (), which is invalid SQL, so callers pass DefaultIfEmpty(0).
            var names = values.Select((v, i) => { parameters["@" + name + i] = v; return "@" + name + i; }).ToList();
            return string.Join(",", names);
        }

        static string Text(MySqlDataReader r, string column)
        {
            // DBNull becomes null; any other value becomes its string form.
            return r[column] == DBNull.Value ? null : Convert.ToString(r[column]);
        }

        static decimal? Number(MySqlDataReader r, string column)
        {
            return r[column] == DBNull.Value ? (decimal?)null : Convert.ToDecimal(r[column]);
        }

        /// <summary>
        /// The id only labels the result. success starts true and turns false if action throws, so
        /// one failing item does not stop the rest. An empty items list gives an empty result.
        /// </summary>
        static CommandResults ForEach<T>(IEnumerable<T> items, Func<T, long> id, Func<T, string> action)
        {
            var result = new CommandResults();
            foreach (var item in items)
            {
                var r = new CommandResult { id = id(item), success = true };
                try
                {
                    r.message = action(item);
                }
                catch (Exception e)
                {
                    r.success = false;
                    r.message = e.Message;
                }
                result.Results.Add(r);
            }
            return result;
        }

        /// <summary>
        /// A statement that affected no row becomes an exception, which ForEach records as that
        /// item's failure.
        /// </summary>
        static void MustChange(long rows, long id)
        {
            if (rows == 0)
                throw new Exception($"Nie znaleziono rekordu o ID {id}");
        }

        List<IdNamePair> Dictionary(string table)
        {
            // table is joined into the SQL text, not bound; it is called only with the fixed table
            // names in this class. Ids are read as text, so IdNamePair holds them as strings.
            return Query("SELECT id, name FROM " + table + " ORDER BY name", r => new IdNamePair(Text(r, "id"), Text(r, "name")));
        }
        #endregion

        #region Orders
        /// <summary>
        /// Adds the sum of quantity × gross price over the positions to the shipping cost, and
        /// IFNULL makes an order without positions cost just its shipping. Example: shipping 15
        /// with positions 2 × 10 and 1 × 5 gives 40.
        /// </summary>
        const string order_total = "(o.shipping_cost + IFNULL((SELECT SUM(p.quantity * p.price_gross) FROM order_positions p WHERE p.order_id = o.id), 0))";

        /// <summary>
        /// Orders of the given accounts (all EU_Accounts when storeIds is empty) and statuses
        /// (all when empty), newest first, at most limit (all when limit is 0); imported orders
        /// are listed with their flag set.
        /// </summary>
        public GetOrderListCommandResult GetOrderList(List<int> storeIds, List<string> statuses, int limit)
        {
            var parameters = new Dictionary<string, object>();
            // With no store ids given, the context's accounts are used; if both are empty,
            // DefaultIfEmpty(0) keeps the IN list valid and the query matches only account_id 0.
            var accounts = storeIds != null && storeIds.Any() ? storeIds : context.accounts;
            var sql = "SELECT o.id, o.number, o.created, o.currency, o.imported, o.buyer_name, o.buyer_company, o.status_id, s.name AS status_name, "
                + order_total + " AS total FROM orders o LEFT JOIN order_statuses s ON s.id = o.status_id"
                + " WHERE o.account_id IN (" + InList("account", accounts.DefaultIfEmpty(0), parameters) + ")";
            // Statuses are compared with status_id, so they are status ids written as strings.
            if (statuses != null && statuses.Any())
                sql += " AND o.status_id IN (" + InList("status", statuses, parameters) + ")";
            // id breaks ties between equal creation times, so the row order, and what LIMIT cuts
            // off, stays stable.
            sql += " ORDER BY o.created DESC, o.id DESC";
            if (limit > 0)
            {
                sql += " LIMIT @limit";
                parameters["@limit"] = limit;
            }
            var result = new GetOrderListCommandResult();
            // The customer name is the buyer's company when set, else the buyer's name.
            result.Orders.AddRange(Query(sql, r => new OrderListItem
            {
                id = Convert.ToInt64(r["id"]),
                sub_id = Text(r, "number"),
                date = Convert.ToDateTime(r["created"]),
                currency = Text(r, "currency"),
                total = Number(r, "total") ?? 0,
                customer_name = Text(r, "buyer_company") ?? Text(r, "buyer_name"),
                Status = new IdNamePair(Text(r, "status_id"), Text(r, "status_name")),
                imported = Convert.ToBoolean(r["imported"])
            }, parameters));
            return result;
        }

        public GetOrdersCommandResult GetOrders(List<long> orderIds)
        {
            var result = new GetOrdersCommandResult();
            // Each order is loaded on its own; a missing order or a failing query becomes a
            // LineError for that id, and the loop goes on.
            foreach (var id in orderIds)
            {
                try
                {
                    var parameters = new Dictionary<string, object> { { "@id", id } };
                    // FirstOrDefault gives null when no row matches, and the ?? turns that into
                    // the not-found error.
                    var row = Query("SELECT o.*, s.name AS status_name, pm.name AS payment_name, sm.name AS shipping_name FROM orders o"
                        + " LEFT JOIN order_statuses s ON s.id = o.status_id"
                        + " LEFT JOIN payment_methods pm ON pm.id = o.payment_method_id"
                        + " LEFT JOIN shipping_methods sm ON sm.id = o.shipping_method_id WHERE o.id = @id",
                        r => new { order = MapOrder(r), shipping_cost = Number(r, "shipping_cost") ?? 0, shipping_name = Text(r, "shipping_name") }, parameters).FirstOrDefault()
                        ?? throw new Exception($"Nie znaleziono zamówienia o ID {id}");
                    var order = row.order;
                    // The same @id parameter serves this query. quantity, price_gross and vat_rate
                    // are read with .Value, so a NULL in any of them throws and the whole order
                    // goes to Errors.
                    order.Positions.AddRange(Query("SELECT * FROM order_positions WHERE order_id = @id ORDER BY id", r => Position(
                        OrderPosition.PositionType.Product, Text(r, "symbol"), Text(r, "name"), Number(r, "quantity").Value, Number(r, "price_gross").Value, Number(r, "vat_rate").Value,
                        r["product_id"] == DBNull.Value ? (long?)null : Convert.ToInt64(r["product_id"])), parameters));
                    // The shipping position takes the highest VAT rate of the products.
                    if (row.shipping_cost != 0)
                        order.Positions.Add(Position(OrderPosition.PositionType.Shipping, null, row.shipping_name ?? "Wysyłka", 1, row.shipping_cost,
                            order.Positions.Select(p => p.Price.vat_rate).DefaultIfEmpty(23).Max(), null));
                    // The total is worked out again from the positions, shipping included, and so
                    // agrees with order_total in the list: positions 2 × 10 and 1 × 5 plus
                    // shipping 15 give 40. With no product positions, the shipping line's VAT
                    // falls back to 23.
                    order.total = order.Positions.Sum(p => p.quantity * p.Price.price_gross);
                    result.Orders.Add(order);
                }
                catch (Exception e)
                {
                    result.Errors.Add(new LineError { id = id, error = e.Message, inner_exception = e });
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the gross price and derives the net price to 2 decimals: gross 100 at VAT 8 gives
        /// 100 / 1.08 = 92.59.
        /// </summary>
        static OrderPosition Position(OrderPosition.PositionType type, string symbol, string name, decimal quantity, decimal price_gross, decimal vat_rate, long? remote_id)
        {
            var position = new OrderPosition
            {
                type = type,
                symbol = symbol,
                name = name,
                quantity = quantity,
                remote_id = remote_id,
                Price = new Price { price_gross = price_gross, vat_rate = vat_rate }
            };
            position.Price.FromGrossToNet(2);
            return position;
        }

        /// <summary>
        /// Reads one row of the joined order query; when the join finds no payment name, the raw
        /// payment_method_id is used. The payment customer's id is the login, and its symbol falls
        /// back from login to email. The shipping customer reuses the buyer's email and phone.
        /// GetOrders fills the positions and the total.
        /// </summary>
        static Order MapOrder(MySqlDataReader r)
        {
            return new Order
            {
                id = Convert.ToInt64(r["id"]),
                sub_id = Text(r, "number"),
                date = Convert.ToDateTime(r["created"]),
                currency = Text(r, "currency"),
                notes = Text(r, "notes"),
                want_invoice = Convert.ToBoolean(r["want_invoice"]),
                payment_method = Text(r, "payment_name") ?? Text(r, "payment_method_id"),
                Status = new IdNamePair(Text(r, "status_id"), Text(r, "status_name")),
                CustomerPayment = new Customer
                {
                    id = Text(r, "buyer_login"),
                    symbol = Text(r, "buyer_login") ?? Text(r, "buyer_email"),
                    name = Text(r, "buyer_company") ?? Text(r, "buyer_name"),
                    vat_id = Text(r, "buyer_vat_id"),
                    email = Text(r, "buyer_email"),
                    phone = Text(r, "buyer_phone"),
                    address = Text(r, "buyer_address"),
                    city = Text(r, "buyer_city"),
                    postcode = Text(r, "buyer_postcode"),
                    country_iso_code = Text(r, "buyer_country"),
                },
                CustomerShipping = new Customer
                {
                    name = Text(r, "delivery_name"),
                    email = Text(r, "buyer_email"),
                    phone = Text(r, "buyer_phone"),
                    address = Text(r, "delivery_address"),
                    city = Text(r, "delivery_city"),
                    postcode = Text(r, "delivery_postcode"),
                    country_iso_code = Text(r, "delivery_country"),
                },
            };
        }

        /// <summary>
        /// Sets the imported flag that GetOrderList reports; an unknown id gives a failed result
        /// with the not-found message.
        /// </summary>
        public CommandResults SetOrdersAsImported(List<OrderImportFlag> flags)
        {
            return ForEach(flags, f => f.order_id, f =>
            {
                MustChange(Execute("UPDATE orders SET imported = 1 WHERE id = @id", new Dictionary<string, object> { { "@id", f.order_id } }), f.order_id);
                return "";
            });
        }

        /// <summary>
        /// The status string is bound unchanged into status_id.
        /// </summary>
        public CommandResults SetOrderStatus(List<OrderStatusFlag> flags)
        {
            return ForEach(flags, f => f.order_id, f =>
            {
                MustChange(Execute("UPDATE orders SET status_id = @status WHERE id = @id", new Dictionary<string, object> { { "@id", f.order_id }, { "@status", f.status } }), f.order_id);
                return "";
            });
        }

        /// <summary>
        /// All three lookup lists come from Dictionary, sorted by name.
        /// </summary>
        public GetOrderStatusesCommandResult GetOrderStatuses()
        {
            return new GetOrderStatusesCommandResult { Statuses = Dictionary("order_statuses") };
        }

        public GetPaymentMethodsCommandResult GetPaymentMethods()
        {
            return new GetPaymentMethodsCommandResult { Payments = Dictionary("payment_methods") };
        }

        public GetShippingMethodsCommandResult GetShippingMethods()
        {
            return new GetShippingMethodsCommandResult { ShippingMethods = Dictionary("shipping_methods") };
        }
        #endregion

        #region Products
        public GetCategoriesCommandResult GetCategories()
        {
            var result = new GetCategoriesCommandResult();
            result.Categories.AddRange(Query("SELECT id, parent_id, name FROM categories ORDER BY id",
                r => new Category { id = Convert.ToInt32(r["id"]), parent_id = Convert.ToInt32(r["parent_id"]), name = Text(r, "name") }));
            return result;
        }

        /// <summary>
        /// Fills only id, symbol (the KOD column) and name; the parent, variant, pack and checked
        /// fields keep their defaults.
        /// </summary>
        public GetProductsListCommandResult GetProductsList()
        {
            var result = new GetProductsListCommandResult();
            result.ProductListItem.AddRange(Query("SELECT id, KOD, name FROM products ORDER BY id",
                r => new ProductListItem { id = Convert.ToInt64(r["id"]), symbol = Text(r, "KOD"), name = Text(r, "name") }));
            return result;
        }

        public GetProductsCommandResult GetProducts(List<long> productIds, bool includeDescriptions, bool includeImages)
        {
            var result = new GetProductsCommandResult();
            var parameters = new Dictionary<string, object>();
            // One query reads all requested products, and DefaultIfEmpty(0) keeps the IN list
            // valid when productIds is empty. Rows are keyed by id for the image and output steps.
            var products = Query("SELECT * FROM products WHERE id IN (" + InList("id", productIds.DefaultIfEmpty(0), parameters) + ")", r =>
            {
                // enabled is always true, and categories holds only the category_id column, or
                // nothing when it is NULL.
                var product = new Product
                {
                    id = Convert.ToInt64(r["id"]),
                    symbol = Text(r, "KOD"),
                    ean = Text(r, "EAN"),
                    name = Text(r, "name"),
                    description = includeDescriptions ? Text(r, "description") : null,
                    quantity = Number(r, "quantity"),
                    weight = Number(r, "weight"),
                    enabled = true,
                    categories = r["category_id"] == DBNull.Value ? new List<int>() : new List<int> { Convert.ToInt32(r["category_id"]) },
                    Price = new Price { price_gross = Number(r, "price_gross").Value, vat_rate = Number(r, "vat_rate").Value }
                };
                product.Price.FromGrossToNet(2);
                return product;
            }, parameters).ToDictionary(p => p.id.Value);
            // Images come from a second query, run only when they are asked for and at least one
            // product was found. They are appended in position order, so image_urls stays null for
            // a product without images.
            if (includeImages && products.Any())
            {
                parameters = new Dictionary<string, object>();
                foreach (var image in Query("SELECT product_id, url FROM product_images WHERE product_id IN (" + InList("id", products.Keys, parameters) + ") ORDER BY product_id, position",
                    r => new { product_id = Convert.ToInt64(r["product_id"]), url = Text(r, "url") }, parameters))
                {
                    var product = products[image.product_id];
                    (product.image_urls = product.image_urls ?? new List<string>()).Add(image.url);
                }
            }
            // Output follows the order of productIds: an id without a row becomes a LineError, and
            // a duplicated id adds the same product object twice.
            foreach (var id in productIds)
            {
                if (products.TryGetValue(id, out var product))
                    result.Products.Add(product);
                else
                    result.Errors.Add(new LineError { id = id, error = $"Nie znaleziono produktu o ID {id}" });
            }
            return result;
        }

        static Dictionary<string, object> ProductValues(Product p)
        {
            // Column values shared by insert and update, keyed by column name. A missing price
            // gives gross 0 at VAT 23, a missing quantity gives 0, and only the first category is
            // stored.
            return new Dictionary<string, object>
            {
                { "name", p.name },
                { "description", p.description },
                { "price_gross", p.Price?.price_gross ?? 0 },
                { "vat_rate", p.Price?.vat_rate ?? 23 },
                { "quantity", p.quantity ?? 0 },
                { "weight", p.weight },
                { "category_id", p.categories?.FirstOrDefault() },
                { "EAN", p.ean },
            };
        }

        void SaveImages(long id, Product p)
        {
            // Replaces all of a product's images: it deletes them, then inserts image_urls at
            // positions 0, 1, 2 and so on. A null or empty list leaves none. Each statement has
            // its own connection, so a failure partway leaves only part of the list.
            Execute("DELETE FROM product_images WHERE product_id = @id", new Dictionary<string, object> { { "@id", id } });
            var urls = p.image_urls ?? new List<string>();
            for (int i = 0; i < urls.Count; i++)
                Execute("INSERT INTO product_images (product_id, position, url) VALUES (@id, @position, @url)",
                    new Dictionary<string, object> { { "@id", id }, { "@position", i }, { "@url", urls[i] } });
        }

        /// <summary>
        /// Inserts each product; the message of its result is the new product id.
        /// </summary>
        public CommandResults CreateProducts(List<Product> products, object extendedProperties)
        {
            // local_id, or 0 when absent, labels each result so the caller can match the new id to
            // its own product.
            return ForEach(products, p => p.local_id ?? 0, p =>
            {
                var values = ProductValues(p);
                // KOD is set only on insert; an existing product gets a new symbol through
                // AssignProductSymbol.
                values["KOD"] = p.symbol;
                // Column names are the fixed keys of ProductValues, and each value is bound as @
                // plus its column name.
                var id = Execute("INSERT INTO products (" + string.Join(", ", values.Keys) + ") VALUES (" + string.Join(", ", values.Keys.Select(k => "@" + k)) + ")",
                    values.ToDictionary(v => "@" + v.Key, v => v.Value));
                SaveImages(id, p);
                return id.ToString();
            });
        }

        /// <summary>
        /// Updates only the columns whose flag is set; the product is found by its id.
        /// </summary>
        public CommandResults UpdateProducts(List<Product> products, object extendedProperties, bool name, bool desc, bool price, bool quantity, bool images, bool categories, bool weight, bool ean)
        {
            // Maps each column to its flag, and price covers both price_gross and vat_rate. Every
            // key of ProductValues must appear here, or flags[v.Key] throws.
            var flags = new Dictionary<string, bool>
            {
                { "name", name }, { "description", desc }, { "price_gross", price }, { "vat_rate", price },
                { "quantity", quantity }, { "weight", weight }, { "category_id", categories }, { "EAN", ean },
            };
            // The result is labelled with local_id when set, else with p.id; the row to change is
            // always found by p.id.
            return ForEach(products, p => p.local_id ?? p.id.Value, p =>
            {
                var id = p.id.Value;
                var values = ProductValues(p).Where(v => flags[v.Key]).ToDictionary(v => "@" + v.Key, v => v.Value);
                if (values.Any())
                {
                    // Keys carry the @ prefix, so Substring(1) gives the column: @name becomes
                    // "name = @name".
                    var sql = "UPDATE products SET " + string.Join(", ", values.Keys.Select(k => k.Substring(1) + " = " + k)) + " WHERE id = @id";
                    values["@id"] = id;
                    MustChange(Execute(sql, values), id);
                }
                else if (images)
                    MustChange(Query("SELECT id FROM products WHERE id = @id", r => id, new Dictionary<string, object> { { "@id", id } }).Count, id);
                // With every flag false, no statement runs and the item still counts as a success.
                if (images)
                    SaveImages(id, p);
                return "";
            });
        }

        /// <summary>
        /// Writes the assigned symbol into the KOD column of each product.
        /// </summary>
        public CommandResults AssignProductSymbol(List<ProductSymbolAssignment> assignments)
        {
            // Each assignment is its own UPDATE, so an unknown product id fails only that item.
            return ForEach(assignments, a => a.product_id, a =>
            {
                MustChange(Execute("UPDATE products SET KOD = @symbol WHERE id = @id", new Dictionary<string, object> { { "@id", a.product_id }, { "@symbol", a.symbol } }), a.product_id);
                return "";
            });
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Broker.BrokerTypes;
using FluentFTP;

namespace FTPClient.FTP
{
    /// <summary>
    /// Reads order files from OrdersDirectory and writes product files to ProductsDirectory on
    /// the FTP server. Files are CSV in UTF-8 with ';' between values and '"' around values that
    /// hold ';', '"' or line breaks; the first line names the columns. An order file holds one
    /// order with a row per position (the header columns are read from the first row); numbers
    /// and dates are parsed with the current culture.
    /// </summary>
    public class FTPClient : IDisposable
    {
        public const string OrdersDirectory = "/zamowienia";
        public const string ProductsDirectory = "/produkty";
        const string positions_section = "POZYCJE.";

        FtpClient ftp;

        public FTPClient(Context context)
        {
            ftp = new FtpClient(context.host, context.user, context.password, context.port);
        }

        FtpClient Connected
        {
            get
            {
                if (!ftp.IsConnected)
                    ftp.Connect();
                return ftp;
            }
        }

        public void Dispose()
        {
            ftp.Dispose();
        }

        public void Test()
        {
            Connected.GetListing("/");
        }

        /// <summary>
        /// Order id of a file: a hash of its name that stays the same across runs.
        /// </summary>
        public static long FileId(string name)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToInt64(md5.ComputeHash(Encoding.UTF8.GetBytes(name)), 0) & long.MaxValue;
        }

        IEnumerable<FtpListItem> OrderFiles()
        {
            return Connected.GetListing(OrdersDirectory)
                .Where(f => f.Type == FtpObjectType.File && f.Name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The newest files first, at most limit of them (all when limit is 0); the date is the
        /// file's modification time and sub_id its name.
        /// </summary>
        public List<OrderListItem> GetOrderList(int limit)
        {
            var files = OrderFiles().OrderByDescending(f => f.Modified);
            return (limit > 0 ? files.Take(limit) : files)
                .Select(f => new OrderListItem { id = FileId(f.Name), sub_id = f.Name, date = f.Modified, Status = new IdNamePair() })
                .ToList();
        }

        public Dokument GetOrder(long orderId)
        {
            var file = OrderFiles().FirstOrDefault(f => FileId(f.Name) == orderId)
                ?? throw new Exception($"Nie znaleziono pliku zamówienia o ID {orderId}");
            if (!Connected.DownloadBytes(out byte[] bytes, file.FullName))
                throw new Exception($"Nie udało się pobrać pliku '{file.FullName}'");
            var rows = ReadCsv(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
            var doc = new Dokument { FILE = file.Name };
            for (int r = 1; r < rows.Count; r++)
            {
                var position = new Pozycja();
                for (int c = 0; c < rows[0].Count && c < rows[r].Count; c++)
                {
                    var column = rows[0][c];
                    if (column.StartsWith(positions_section))
                        Set(position, column.Substring(positions_section.Length), rows[r][c]);
                    else if (r == 1)
                        Set(doc, column, rows[r][c]);
                }
                doc.POZYCJE.Add(position);
            }
            return doc;
        }

        /// <summary>
        /// Sets the field named by a dotted path, creating the sections on the way; unknown
        /// columns and empty values are skipped.
        /// </summary>
        static void Set(object target, string path, string value)
        {
            var names = path.Split('.');
            for (int i = 0; i < names.Length && target != null; i++)
            {
                var field = target.GetType().GetField(names[i]);
                if (field == null)
                    return;
                if (i == names.Length - 1)
                {
                    if (value != "")
                        field.SetValue(target, Convert.ChangeType(value, field.FieldType, CultureInfo.CurrentCulture));
                    return;
                }
                var section = field.GetValue(target) ?? Activator.CreateInstance(field.FieldType);
                field.SetValue(target, section);
                target = section;
            }
        }

        static List<List<string>> ReadCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var value = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch != '"') value.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"') value.Append(text[++i]);
                    else quoted = false;
                }
                else if (ch == '"') quoted = true;
                else if (ch == ';') { row.Add(value.ToString()); value.Clear(); }
                else if (ch == '\n')
                {
                    row.Add(value.ToString().TrimEnd('\r')); value.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else value.Append(ch);
            }
            if (value.Length > 0 || row.Count > 0)
            {
                row.Add(value.ToString().TrimEnd('\r'));
                rows.Add(row);
            }
            return rows;
        }

        static string CsvValue(object value)
        {
            var text = Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            return text.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Writes all products into one new file produkty_yyyyMMdd_HHmmss_fff.csv, numbers with
        /// '.' as the decimal separator.
        /// </summary>
        public void CreateProducts(List<Product> products)
        {
            var csv = new StringBuilder("ID;SYMBOL;NAZWA;EAN;ILOSC;CENA_NETTO;CENA_BRUTTO;STAWKA\r\n");
            foreach (var p in products)
                csv.Append(string.Join(";", new object[] { p.local_id ?? p.id, p.symbol, p.name, p.ean, p.quantity, p.Price?.price_net, p.Price?.price_gross, p.Price?.vat_rate }.Select(CsvValue)) + "\r\n");
            var path = $"{ProductsDirectory}/produkty_{DateTime.Now:yyyyMMdd_HHmmss_fff}.csv";
            var status = Connected.UploadBytes(Encoding.UTF8.GetBytes(csv.ToString()), path, FtpRemoteExists.Overwrite, true);
            if (status == FtpStatus.Failed)
                throw new Exception($"Nie udało się zapisać pliku '{path}'");
        }
    }
}

/*
 * Tests the CSV-over-FTP broker against a real pyftpdlib server run by Debian's python3 on a free
 * local port. The server serves a temp root whose zamowienia folder holds one order per CSV file.
 * The constructor writes the files with fixed modification times, starts the server and waits
 * until it accepts connections. Connector writes the shared settings file and builds a proxy.
 * Tests cover listing and reading orders, per-file errors, product export to a new file and the
 * login check. Dispose stops the server before deleting the root.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Broker.Tests.FTP
{
    [Collection("Settings")]
    public class FtpTests : IDisposable
    {
        /// <summary>
        /// These are the column names the order files use. A position line leaves the NAGLOWEK
        /// columns empty and fills only the POZYCJE ones.
        /// </summary>
        const string Header = "NAGLOWEK.DATA_DOKUMENTU;NAGLOWEK.KWOTY.RAZEM_BRUTTO;NAGLOWEK.PLATNOSC;NAGLOWEK.ODBIORCA.KOD;NAGLOWEK.ODBIORCA.NAZWA;" +
            "NAGLOWEK.ODBIORCA.NIP;NAGLOWEK.ODBIORCA.ADRES.EMAIL;NAGLOWEK.ODBIORCA.ADRES.ULICA;NAGLOWEK.ODBIORCA.ADRES.DOM;NAGLOWEK.ODBIORCA.ADRES.MIASTO;" +
            "NAGLOWEK.ODBIORCA.ADRES.KRAJ;NAGLOWEK.ADRESAT.NAZWA;NAGLOWEK.ADRESAT.ADRES.ULICA;NAGLOWEK.ADRESAT.ADRES.MIASTO;OPIS_ZAWARTOSCI;" +
            "POZYCJE.KOD;POZYCJE.NAZWA;POZYCJE.ILOSC;POZYCJE.CENA_NETTO;POZYCJE.CENA_NETTO_PO_RABACIE;POZYCJE.STAWKA\n";
        readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly SettingsFile settings = new SettingsFile();
        readonly Process server;
        readonly int port;

        // Debian's FTP server (python3-pyftpdlib) on a free port, serving a folder with two order files, the older one
        // with two positions.
        public FtpTests()
        {
            // The older file has two position lines; the second has empty header columns, so both
            // belong to one order.
            WriteOrder("ZAM_001.csv", new DateTime(2026, 12, 1, 10, 0, 0), Header +
                "2026-12-01;135.30;Przelew;K001;\"Firma \"\"Lipa\"\"\";5250000000;biuro@lipa.pl;Lipowa;5;Warszawa;Polska;Magazyn Lipa;Polna 7;Łódź;Pilne;KUB-300;Kubek;2;50.00;45.00;23\n" +
                ";;;;;;;;;;;;;;;TAL-27;Talerz;1;20.00;20.00;8\n");
            WriteOrder("ZAM_002.csv", new DateTime(2026, 12, 2, 10, 0, 0), Header +
                "2026-12-02;24.60;Pobranie Kurier;;Ewa Nowak;;ewa@example.pl;Długa;2;Kraków;PL;Ewa Nowak;Długa 2;Kraków;;WID;Widelec;4;5.00;5.00;23\n");
            // Binding port 0 lets the OS pick a free port, which is then released for the server
            // to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Debian's python3, the one its python3-pyftpdlib is installed for
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {port} -d \"{root}\" -u broker -P haslo -w")
            { UseShellExecute = false, RedirectStandardError = true });
            // Standard error is redirected and drained with an empty handler, so the server never
            // blocks on a full pipe.
            server.ErrorDataReceived += (s, e) => { };
            server.BeginErrorReadLine();
            // Polls every 100 ms until a connection succeeds. The when filter stops catching after
            // 100 failed attempts, so a server that never starts fails the constructor after about
            // ten seconds.
            for (var i = 0; ; i++, Thread.Sleep(100))
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) when (i < 100) { }
        }

        void WriteOrder(string name, DateTime modified, string csv)
        {
            var file = Path.Combine(root, "zamowienia", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, csv);
            // The listing order and the listed date come from this modification time, not from the
            // CSV.
            File.SetLastWriteTimeUtc(file, modified);
        }

        BrokerProxy Connector(string password = "haslo")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["FtpHost"] = "127.0.0.1", ["FtpPort"] = port.ToString(), ["FtpUser"] = "broker", ["FtpPassword"] = password }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.PlikCsv);
        }

        public void Dispose()
        {
            // The server is stopped and awaited first, so it no longer holds the folder when the
            // folder is deleted.
            server.Kill();
            server.WaitForExit();
            settings.Dispose();
            Directory.Delete(root, true);
        }

        [Fact]
        public void ImportsOneOrderPerFileNewestFirst()
        {
            var ftp = Connector();
            // Files are listed newest first, with the file name as sub id and the file time as
            // date; a cap of 1 keeps only the newest.
            var listed = ftp.GetOrderListCommand(new List<int>(), new List<string>(), 10).Orders;
            var orders = ftp.GetOrdersCommand(listed.Select(o => o.id).ToList(), null).Orders;
            var marked = ftp.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = listed[1].id } });

            Assert.Equal(new[] { "ZAM_002.csv", "ZAM_001.csv" }, listed.Select(o => o.sub_id));
            Assert.Equal(new DateTime(2026, 12, 2, 10, 0, 0), listed[0].date);
            Assert.Equal("ZAM_002.csv", Assert.Single(ftp.GetOrderListCommand(new List<int>(), new List<string>(), 1).Orders).sub_id);
            var order = orders[1];
            // The order date comes from the CSV's date column, with no time of day.
            Assert.Equal(new DateTime(2026, 12, 1), order.date);
            Assert.Equal(135.30m, order.total);
            // Street and house number are joined into one address, the doubled quotes in the name
            // are unescaped, and the country name becomes its ISO code.
            Assert.Equal(new[] { "K001", "Firma \"Lipa\"", "5250000000", "Lipowa 5", "PL" },
                new[] { order.CustomerPayment.symbol, order.CustomerPayment.name, order.CustomerPayment.vat_id, order.CustomerPayment.address, order.CustomerPayment.country_iso_code });
            Assert.Equal(new[] { "Magazyn Lipa", "Polna 7", "Łódź" }, new[] { order.CustomerShipping.name, order.CustomerShipping.address, order.CustomerShipping.city });
            // The net price is the one after discount, and gross is net plus the line's rate:
            // 45.00 × 1.23 = 55.35 and 20.00 × 1.08 = 21.60. The pre-discount 50.00 is kept as the
            // original price.
            Assert.Equal(new[] { 45.00m, 20.00m }, order.Positions.Select(p => p.Price.price_net));
            Assert.Equal(new[] { 55.35m, 21.60m }, order.Positions.Select(p => p.Price.price_gross));
            Assert.Equal(50.00m, order.Positions[0].OriginalPrice.price_net);
            Assert.Equal("Pilne", order.notes);
            // The second file has no customer code, so the customer's email becomes the symbol.
            Assert.Equal("ewa@example.pl", orders[0].CustomerPayment.symbol);
            Assert.True(marked.Results.Single().success);
            // Marking a file as imported succeeds but leaves it in the listing, so both files
            // still come back.
            Assert.Equal(2, ftp.GetOrderListCommand(new List<int>(), new List<string>(), 10).Orders.Count);
        }

        [Fact]
        public void FileWithoutTheRecipientOrWithABadNumberIsALineError()
        {
            WriteOrder("ZAM_003.csv", DateTime.UtcNow, "NAGLOWEK.DATA_DOKUMENTU;NAGLOWEK.KWOTY.RAZEM_BRUTTO;NAGLOWEK.ODBIORCA.NAZWA;NAGLOWEK.ODBIORCA.ADRES.MIASTO\n2026-12-03;12.50;Jan;Gdańsk\n");
            WriteOrder("ZAM_004.csv", DateTime.UtcNow, "NAGLOWEK.DATA_DOKUMENTU;NAGLOWEK.KWOTY.RAZEM_BRUTTO\n2026-12-04;12.50 zł\n");
            var ftp = Connector();
            // FileId turns a file name into the id the read takes, so files can be read without
            // listing them first.
            var ids = new[] { "ZAM_003.csv", "ZAM_004.csv", "ZAM_002.csv" }.Select(FTPClient.FTP.FTPClient.FileId).ToList();

            var result = ftp.GetOrdersCommand(ids, null);

            Assert.Equal("ZAM_002.csv", result.Orders.Single().sub_id);
            // Bad files become errors under their own ids, in request order, while the good file
            // is still read.
            Assert.Equal(ids.Take(2), result.Errors.Select(e => e.id));
            // The third file lacks the recipient columns, so its error carries a null reference
            // message. The fourth gives "12.50 zł" as the amount, which fails number parsing.
            Assert.StartsWith("Object reference not set", result.Errors[0].error);
            Assert.StartsWith("Input string was not in a correct format", result.Errors[1].error);
        }

        [Fact]
        public void ProductsGoToANewFileWithTheReadmesColumns()
        {
            var products = new List<Product> {
                new Product { local_id = 11, symbol = "MIS-1", name = "Miska; duża", ean = "5901234123457", quantity = 5, Price = new Price { price_net = 16.25m, price_gross = 19.99m, vat_rate = 23 } },
                new Product { local_id = 12, symbol = "KUB-300", name = "Kubek", quantity = 2.5m, Price = new Price { price_net = 20, price_gross = 24.60m, vat_rate = 23 } } };

            // Each product gets one result, and the messages run "0" then "1" in input order.
            var results = Connector().CreateProductsCommand(products, null, null, null).Results;

            Assert.Equal(new[] { "0", "1" }, results.Select(r => r.message));
            // The products are written to one new file in the produkty folder, named with a
            // timestamp down to milliseconds.
            var file = Assert.Single(Directory.GetFiles(Path.Combine(root, "produkty")));
            Assert.Matches(@"produkty_\d{8}_\d{6}_\d{3}\.csv$", file);
            // A name containing a semicolon is quoted and a missing EAN leaves an empty field.
            // Decimals keep their own scale, so 20 stays 20 and 24.60 keeps its trailing zero.
            Assert.Equal(new[] { "ID;SYMBOL;NAZWA;EAN;ILOSC;CENA_NETTO;CENA_BRUTTO;STAWKA", "11;MIS-1;\"Miska; duża\";5901234123457;5;16.25;19.99;23", "12;KUB-300;Kubek;;2.5;20;24.60;23" },
                File.ReadAllLines(file));
        }

        [Fact]
        public void TestLogsInAndAWrongPasswordEndsInTheServersAnswer()
        {
            Assert.NotNull(Connector().TestCommand());
            var ex = Assert.ThrowsAny<Exception>(() => Connector("zle").TestCommand());
            // 530 is the FTP reply for a failed login, and it reaches the exception message.
            Assert.Contains("530", ex.Message);
        }
    }
}

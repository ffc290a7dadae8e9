using System;
using System.Collections.Generic;

namespace FTPClient.FTP
{
    /// <summary>
    /// One order file. Its CSV columns are the field paths below (e.g. NAGLOWEK.ODBIORCA.ADRES.MIASTO,
    /// POZYCJE.KOD); a section exists only when the file has at least one of its columns.
    /// </summary>
    public class Dokument
    {
        public string FILE;
        public Naglowek NAGLOWEK;
        public List<Pozycja> POZYCJE = new List<Pozycja>();
        public string OPIS_ZAWARTOSCI;
    }

    public class Naglowek
    {
        public DateTime DATA_DOKUMENTU;
        public Kwoty KWOTY;
        public string PLATNOSC;
        public Kontrahent ODBIORCA;
        public Kontrahent ADRESAT;
    }

    public class Kwoty
    {
        public decimal RAZEM_BRUTTO;
    }

    public class Kontrahent
    {
        public string KOD;
        public string NAZWA;
        public string NIP;
        public Adres ADRES;
    }

    public class Adres
    {
        public string EMAIL;
        public string TELEFON;
        public string ULICA;
        public string DOM;
        public string LOKAL;
        public string MIASTO;
        public string KOD_POCZTOWY;
        public string KRAJ;
    }

    public class Pozycja
    {
        public string KOD;
        public string NAZWA;
        public double ILOSC;
        public decimal CENA_NETTO;
        public decimal CENA_NETTO_PO_RABACIE;
        public decimal STAWKA;
    }
}

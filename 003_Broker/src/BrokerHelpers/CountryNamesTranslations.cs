/*
 * Translates between two-letter country codes and the Polish country names held in one shared
 * static table, and reports each country's EU flag. GetTranslation, GetIsoCode and IsEU all run
 * the same case-insensitive linear search of countryData, matching the input against either the
 * code or the name, so each of them accepts either form. They differ only in which field of the
 * found CountryData they return. Unknown input raises ArgumentException instead of returning null.
 * The nested CountryData type defines equality, ordering and hashing by its code alone.
 */
using System;
using System.Linq;

namespace Broker.BrokerHelpers
{
	/// <summary>
	/// Holds only static members and the nested CountryData type, so callers use it without
	/// creating an instance.
	/// </summary>
	public class CountryNamesTranslations
	{
		/// <summary>
		/// Returns the stored name for a code: "de" is uppercased to "DE", matches the Niemcy entry
		/// and yields "Niemcy". Because the search also compares names, passing "niemcy" returns
		/// the same result.
		/// </summary>
		public static string GetTranslation(string iso_code)
		{
			// Uppercasing both the argument and each entry's fields makes the match
			// case-insensitive; a null argument throws NullReferenceException here before any
			// lookup. The uppercased form is also what appears in the exception message.
			iso_code = iso_code.ToUpper();
			// Scans the array in order and takes the first entry whose code or name matches, so
			// cost grows with the table size and, if two entries could match, the earlier one
			// wins.
			var country = countryData.Where(c => c.iso_code.ToUpper() == iso_code || c.name.ToUpper() == iso_code).FirstOrDefault();
			// No match means the input is neither a known code nor a known name; the method throws
			// rather than returning null, so callers wanting a soft check must catch
			// ArgumentException.
			if(country == null)
			{
				throw new ArgumentException($"Nierozpoznany kod kraju: {iso_code}");
			}
			// Returns the name exactly as stored, with its own casing and Polish letters, however
			// the caller spelled the input.
			return country.name;
		}

		/// <summary>
		/// Inverse of GetTranslation: "włochy" or "WŁOCHY" finds the Włochy entry and returns "IT".
		/// A code is accepted too, so "it" also returns "IT", the value as stored rather than the
		/// caller's input.
		/// </summary>
		public static string GetIsoCode(string name)
		{
			name = name.ToUpper();
			var country = countryData.Where(c => c.iso_code.ToUpper() == name || c.name.ToUpper() == name).FirstOrDefault();
			if (country == null)
			{
				throw new ArgumentException($"Nierozpoznany kraj: {name}");
			}
			return country.iso_code;
		}

		/// <summary>
		/// Reads the EU flag of the matched entry: "AT" gives true, "CH" gives false. Like the
		/// other lookups it accepts a name as well and throws ArgumentException for unknown input,
		/// so it never reports false for an unrecognised country.
		/// </summary>
		public static bool IsEU(string iso_code)
		{
			iso_code = iso_code.ToUpper();
			var country = countryData.Where(c => c.iso_code.ToUpper() == iso_code || c.name.ToUpper() == iso_code).FirstOrDefault();
			if (country == null)
			{
				throw new ArgumentException($"Nierozpoznany kod kraju: {iso_code}");
			}
			return country.is_eu;
		}

		/// <summary>
		/// Shared lookup table, listed in code order; since lookups take the first match, this
		/// order decides ties. The array and the properties of its entries are public and writable,
		/// so any change made through this field is seen by every later call to the three lookup
		/// methods. The EU flag is stored per entry, not derived, so adding a country means
		/// supplying name, code and flag here.
		/// </summary>
		public static CountryData[] countryData = new CountryData[] {
				new CountryData("Andora", "AD", false),
				new CountryData("Zjednoczone Emiraty Arabskie", "AE", false),
				new CountryData("Afganistan", "AF", false),
				new CountryData("Antigua i Barbuda", "AG", false),
				new CountryData("Anguilla", "AI", false),
				new CountryData("Albania", "AL", false),
				new CountryData("Armenia", "AM", false),
				new CountryData("Angola", "AO", false),
				new CountryData("Antarktyka", "AQ", false),
				new CountryData("Argentyna", "AR", false),
				new CountryData("Samoa Amerykańskie", "AS", false),
				new CountryData("Austria", "AT", true),
				new CountryData("Australia", "AU", false),
				new CountryData("Aruba", "AW", false),
				new CountryData("Wyspy Alandzkie", "AX", false),
				new CountryData("Azerbejdżan", "AZ", false),
				new CountryData("Bośnia i Hercegowina", "BA", false),
				new CountryData("Barbados", "BB", false),
				new CountryData("Bangladesz", "BD", false),
				new CountryData("Belgia", "BE", true),
				new CountryData("Burkina Faso", "BF", false),
				new CountryData("Bułgaria", "BG", true),
				new CountryData("Bahrajn", "BH", false),
				new CountryData("Burundi", "BI", false),
				new CountryData("Benin", "BJ", false),
				new CountryData("Saint-Barthélemy", "BL", false),
				new CountryData("Bermudy", "BM", false),
				new CountryData("Brunei", "BN", false),
				new CountryData("Boliwia", "BO", false),
				new CountryData("Bonaire, Sint Eustatius i Saba", "BQ", false),
				new CountryData("Brazylia", "BR", false),
				new CountryData("Bahamy", "BS", false),
				new CountryData("Bhutan", "BT", false),
				new CountryData("Wyspa Bouveta", "BV", false),
				new CountryData("Botswana", "BW", false),
				new CountryData("Białoruś", "BY", false),
				new CountryData("Belize", "BZ", false),
				new CountryData("Kanada", "CA", false),
				new CountryData("Wyspy Kokosowe", "CC", false),
				new CountryData("Demokratyczna Republika Konga", "CD", false),
				new CountryData("Republika Środkowoafrykańska", "CF", false),
				new CountryData("Kongo", "CG", false),
				new CountryData("Szwajcaria", "CH", false),
				new CountryData("Wybrzeże Kości Słoniowej", "CI", false),
				new CountryData("Wyspy Cooka", "CK", false),
				new CountryData("Chile", "CL", false),
				new CountryData("Kamerun", "CM", false),
				new CountryData("Chiny", "CN", false),
				new CountryData("Kolumbia", "CO", false),
				new CountryData("Kostaryka", "CR", false),
				new CountryData("Kuba", "CU", false),
				new CountryData("Republika Zielonego Przylądka", "CV", false),
				new CountryData("Curaçao", "CW", false),
				new CountryData("Wyspa Bożego Narodzenia", "CX", false),
				new CountryData("Cypr", "CY", true),
				new CountryData("Czechy", "CZ", true),
				new CountryData("Niemcy", "DE", true),
				new CountryData("Dżibuti", "DJ", false),
				new CountryData("Dania", "DK", true),
				new CountryData("Dominika", "DM", false),
				new CountryData("Dominikana", "DO", false),
				new CountryData("Algieria", "DZ", false),
				new CountryData("Ekwador", "EC", false),
				new CountryData("Estonia", "EE", true),
				new CountryData("Egipt", "EG", false),
				new CountryData("Sahara Zachodnia", "EH", false),
				new CountryData("Erytrea", "ER", false),
				new CountryData("Hiszpania", "ES", true),
				new CountryData("Etiopia", "ET", false),
				new CountryData("Finlandia", "FI", true),
				new CountryData("Fidżi", "FJ", false),
				new CountryData("Falklandy", "FK", false),
				new CountryData("Mikronezja", "FM", false),
				new CountryData("Wyspy Owcze", "FO", false),
				new CountryData("Francja", "FR", true),
				new CountryData("Gabon", "GA", false),
				new CountryData("Wielka Brytania", "GB", false),
				new CountryData("Grenada", "GD", false),
				new CountryData("Gruzja", "GE", false),
				new CountryData("Gujana Francuska", "GF", false),
				new CountryData("Guernsey", "GG", false),
				new CountryData("Ghana", "GH", false),
				new CountryData("Gibraltar", "GI", false),
				new CountryData("Grenlandia", "GL", false),
				new CountryData("Gambia", "GM", false),
				new CountryData("Gwinea", "GN", false),
				new CountryData("Gwadelupa", "GP", false),
				new CountryData("Gwinea Równikowa", "GQ", false),
				new CountryData("Grecja", "GR", true),
				new CountryData("Georgia Południowa i Sandwich Południowy", "GS", false),
				new CountryData("Gwatemala", "GT", false),
				new CountryData("Guam", "GU", false),
				new CountryData("Gwinea Bissau", "GW", false),
				new CountryData("Gujana", "GY", false),
				new CountryData("Hongkong", "HK", false),
				new CountryData("Wyspy Heard i McDonalda", "HM", false),
				new CountryData("Honduras", "HN", false),
				new CountryData("Chorwacja", "HR", true),
				new CountryData("Haiti", "HT", false),
				new CountryData("Węgry", "HU", true),
				new CountryData("Indonezja", "ID", false),
				new CountryData("Irlandia", "IE", true),
				new CountryData("Izrael", "IL", false),
				new CountryData("Wyspa Man", "IM", false),
				new CountryData("Indie", "IN", false),
				new CountryData("Brytyjskie Terytorium Oceanu Indyjskiego", "IO", false),
				new CountryData("Irak", "IQ", false),
				new CountryData("Iran", "IR", false),
				new CountryData("Islandia", "IS", false),
				new CountryData("Włochy", "IT", true),
				new CountryData("Jersey", "JE", false),
				new CountryData("Jamajka", "JM", false),
				new CountryData("Jordania", "JO", false),
				new CountryData("Japonia", "JP", false),
				new CountryData("Kenia", "KE", false),
				new CountryData("Kirgistan", "KG", false),
				new CountryData("Kambodża", "KH", false),
				new CountryData("Kiribati", "KI", false),
				new CountryData("Komory", "KM", false),
				new CountryData("Saint Kitts i Nevis", "KN", false),
				new CountryData("Korea Północna", "KP", false),
				new CountryData("Korea Południowa", "KR", false),
				new CountryData("Kuwejt", "KW", false),
				new CountryData("Kajmany", "KY", false),
				new CountryData("Kazachstan", "KZ", false),
				new CountryData("Laos", "LA", false),
				new CountryData("Liban", "LB", false),
				new CountryData("Saint Lucia", "LC", false),
				new CountryData("Liechtenstein", "LI", false),
				new CountryData("Sri Lanka", "LK", false),
				new CountryData("Liberia", "LR", false),
				new CountryData("Lesotho", "LS", false),
				new CountryData("Litwa", "LT", true),
				new CountryData("Luksemburg", "LU", true),
				new CountryData("Łotwa", "LV", true),
				new CountryData("Libia", "LY", false),
				new CountryData("Maroko", "MA", false),
				new CountryData("Monako", "MC", false),
				new CountryData("Mołdawia", "MD", false),
				new CountryData("Czarnogóra", "ME", false),
				new CountryData("Saint-Martin", "MF", false),
				new CountryData("Madagaskar", "MG", false),
				new CountryData("Wyspy Marshalla", "MH", false),
				new CountryData("Macedonia", "MK", false),
				new CountryData("Mali", "ML", false),
				new CountryData("Mjanma", "MM", false),
				new CountryData("Mongolia", "MN", false),
				new CountryData("Makau", "MO", false),
				new CountryData("Mariany Północne", "MP", false),
				new CountryData("Martynika", "MQ", false),
				new CountryData("Mauretania", "MR", false),
				new CountryData("Montserrat", "MS", false),
				new CountryData("Malta", "MT", true),
				new CountryData("Mauritius", "MU", false),
				new CountryData("Malediwy", "MV", false),
				new CountryData("Malawi", "MW", false),
				new CountryData("Meksyk", "MX", false),
				new CountryData("Malezja", "MY", false),
				new CountryData("Mozambik", "MZ", false),
				new CountryData("Namibia", "NA", false),
				new CountryData("Nowa Kaledonia", "NC", false),
				new CountryData("Niger", "NE", false),
				new CountryData("Norfolk", "NF", false),
				new CountryData("Nigeria", "NG", false),
				new CountryData("Nikaragua", "NI", false),
				new CountryData("Holandia", "NL", true),
				new CountryData("Norwegia", "NO", false),
				new CountryData("Nepal", "NP", false),
				new CountryData("Nauru", "NR", false),
				new CountryData("Niue", "NU", false),
				new CountryData("Nowa Zelandia", "NZ", false),
				new CountryData("Oman", "OM", false),
				new CountryData("Panama", "PA", false),
				new CountryData("Peru", "PE", false),
				new CountryData("Polinezja Francuska", "PF", false),
				new CountryData("Papua-Nowa Gwinea", "PG", false),
				new CountryData("Filipiny", "PH", false),
				new CountryData("Pakistan", "PK", false),
				new CountryData("Polska", "PL", false),
				new CountryData("Saint-Pierre i Miquelon", "PM", false),
				new CountryData("Pitcairn", "PN", false),
				new CountryData("Portoryko", "PR", false),
				new CountryData("Palestyna", "PS", false),
				new CountryData("Portugalia", "PT", true),
				new CountryData("Palau", "PW", false),
				new CountryData("Paragwaj", "PY", false),
				new CountryData("Katar", "QA", false),
				new CountryData("Reunion", "RE", false),
				new CountryData("Rumunia", "RO", true),
				new CountryData("Serbia", "RS", false),
				new CountryData("rosja", "RU", false),
				new CountryData("Rwanda", "RW", false),
				new CountryData("Arabia Saudyjska", "SA", false),
				new CountryData("Wyspy Salomona", "SB", false),
				new CountryData("Seszele", "SC", false),
				new CountryData("Sudan", "SD", false),
				new CountryData("Szwecja", "SE", true),
				new CountryData("Singapur", "SG", false),
				new CountryData("Wyspa Świętej Heleny, Wyspa Wniebowstąpienia i Tristan da Cunha", "SH", false),
				new CountryData("Słowenia", "SI", true),
				new CountryData("Svalbard i Jan Mayen", "SJ", false),
				new CountryData("Słowacja", "SK", true),
				new CountryData("Sierra Leone", "SL", false),
				new CountryData("San Marino", "SM", false),
				new CountryData("Senegal", "SN", false),
				new CountryData("Somalia", "SO", false),
				new CountryData("Surinam", "SR", false),
				new CountryData("Sudan Południowy", "SS", false),
				new CountryData("Wyspy Świętego Tomasza i Książęca", "ST", false),
				new CountryData("Salwador", "SV", false),
				new CountryData("Sint Maarten", "SX", false),
				new CountryData("Syria", "SY", false),
				new CountryData("Suazi", "SZ", false),
				new CountryData("Turks i Caicos", "TC", false),
				new CountryData("Czad", "TD", false),
				new CountryData("Francuskie Terytoria Południowe i Antarktyczne", "TF", false),
				new CountryData("Togo", "TG", false),
				new CountryData("Tajlandia", "TH", false),
				new CountryData("Tadżykistan", "TJ", false),
				new CountryData("Tokelau", "TK", false),
				new CountryData("Timor Wschodni", "TL", false),
				new CountryData("Turkmenistan", "TM", false),
				new CountryData("Tunezja", "TN", false),
				new CountryData("Tonga", "TO", false),
				new CountryData("Turcja", "TR", false),
				new CountryData("Trynidad i Tobago", "TT", false),
				new CountryData("Tuvalu", "TV", false),
				new CountryData("Tajwan", "TW", false),
				new CountryData("Tanzania", "TZ", false),
				new CountryData("Ukraina", "UA", false),
				new CountryData("Uganda", "UG", false),
				new CountryData("Dalekie Wyspy Mniejsze Stanów Zjednoczonych", "UM", false),
				new CountryData("Stany Zjednoczone", "US", false),
				new CountryData("Urugwaj", "UY", false),
				new CountryData("Uzbekistan", "UZ", false),
				new CountryData("Watykan", "VA", false),
				new CountryData("Saint Vincent i Grenadyny", "VC", false),
				new CountryData("Wenezuela", "VE", false),
				new CountryData("Brytyjskie Wyspy Dziewicze", "VG", false),
				new CountryData("Wyspy Dziewicze Stanów Zjednoczonych", "VI", false),
				new CountryData("Wietnam", "VN", false),
				new CountryData("Vanuatu", "VU", false),
				new CountryData("Wallis i Futuna", "WF", false),
				new CountryData("Samoa", "WS", false),
				new CountryData("Jemen", "YE", false),
				new CountryData("Majotta", "YT", false),
				new CountryData("Południowa Afryka", "ZA", false),
				new CountryData("Zambia", "ZM", false),
				new CountryData("Zimbabwe", "ZW", false)
		};

		/// <summary>
		/// One table row: a name, a two-letter code and an EU flag. Identity is the code alone:
		/// Equals, CompareTo and GetHashCode all use iso_code, so two entries with the same code
		/// but different names count as equal and hash alike.
		/// </summary>
		public class CountryData : IEquatable<CountryData>, IComparable<CountryData>
		{
			public string name { get; set; }
			/// <summary>
			/// Stored uppercase in the table; GetIsoCode returns this value unchanged.
			/// </summary>
			public string iso_code { get; set; }
			public bool is_eu { get; set; }

			/// <summary>
			/// Stores the values as given with no case normalisation, which is why the lookup
			/// methods uppercase both sides before comparing.
			/// </summary>
			public CountryData(string name, string iso_code, bool is_eu)
			{
				this.name = name;
				this.iso_code = iso_code;
				this.is_eu = is_eu;
			}

			/// <summary>
			/// Compares codes with ordinal, case-sensitive string equality, so "de" and "DE" differ
			/// here even though the lookup methods treat them alike. A null other yields true only
			/// when this entry's code is also null.
			/// </summary>
			public bool Equals(CountryData other)
			{
				return (iso_code == other?.iso_code);
			}

			/// <summary>
			/// Orders by code with string.CompareTo, which is culture-sensitive; sorting the table
			/// by this order puts "AD" before "AE". A null other throws NullReferenceException when
			/// its code is read.
			/// </summary>
			public int CompareTo(CountryData other)
			{
				return (iso_code.CompareTo(other.iso_code));
			}

			/// <summary>
			/// Hashes the code so that entries equal under Equals get equal hashes; when the code
			/// is null it falls back to the default object hash.
			/// </summary>
			public override int GetHashCode()
			{
				return iso_code?.GetHashCode() ?? base.GetHashCode();
			}
		}
	}
}

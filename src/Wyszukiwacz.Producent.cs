/*
 * Applies one producer-related column value from an Excel row to a product in the nexo database,
 * choosing the action by the column name. Producent-SymbolPodmiotu finds the producer entity and
 * attaches it; every other Producent-* column edits that attached producer record, so it must be
 * processed first for the same product, or that column only adds the "define the producer first"
 * error. Problems go into wynikOperacji.Bledy as lines ending in "\n". Unrecognised column names
 * and empty cell values are ignored.
 */
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Moria.Waluty;
using System;
using System.Linq;

namespace Nexo_Import_Towarow_XLS
{
	public static partial class Wyszukiwacz
	{
		/// <summary>
		/// Wyszukuje producenta w nexo
		/// </summary>
		/// <param name="parametr">Nazwa parametru z Excela</param>
		/// <param name="wartosc">Wartość parametru w komórce Excela</param>
		/// <param name="asor">Obiekt asortymentu w którym ma być ustawione dane producenta</param>
		/// <param name="wynikOperacji">Obiekt z informacji o potencjalnych błędach zaimportowania</param>
		public static void PrzeszukajProducent(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
		{
			// No default branch exists, so any parameter name not listed below leaves the product
			// untouched and reports nothing.
			switch (parametr)
			{
				case "Producent-SymbolPodmiotu":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						// Strips spaces and dashes so a formatted tax number such as
						// "123-456-78-90" becomes "1234567890" before comparing with NIP.
						string wartoscBezKresek = wartosc.Replace(" ", "").Replace("-", "");
						// Matches either the full signature, compared case-insensitively against
						// the raw cell text, or the NIP, compared against the cleaned text;
						// FirstOrDefault takes the first match when several entities qualify.
						Podmiot podmiot = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == wartosc.ToLower() || p.NIP == wartoscBezKresek).FirstOrDefault();
						if (podmiot != null)
						{
							asor.Producent.Ustaw(podmiot);
						}
						else
						{
							// A missing entity is only reported; later Producent-* columns for
							// this product will then fail their producer check.
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-SymbolPodmiotu: Nie znaleziono takiego producenta w bazie nexo (" + wartosc + ").\n";
						}
					}
					break;
				case "Producent-SymbolUKontrahenta":
					// Skipped entirely when the lookup key setting is SymbolProducenta, even if
					// the cell has a value.
					if (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolProducenta && string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							// The same producer-null guard recurs in each branch below: throwing
							// inside try routes the message through the shared catch, which
							// prefixes it with the column name.
							if (asor.Dane.Producent() == null)
							{
								throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
							}
							asor.Dane.Producent().Symbol = wartosc;
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-SymbolUKontrahenta: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-NazwaUKontrahenta":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							if (asor.Dane.Producent() == null)
							{
								throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
							}
							asor.Dane.Producent().Nazwa = wartosc;
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-NazwaUKontrahenta: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-Ocena":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							if (asor.Dane.Producent() == null)
							{
								throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
							}
							// The cell is trimmed and lower-cased before comparison with each
							// delivery-quality name, so " Dobra " matches "dobra".
							JakoscDostawy jakosc = jakosciDostaw.Dane.Wszystkie().Where(x => x.Nazwa.ToLower() == wartosc.Trim().ToLower()).FirstOrDefault();
							if (jakosc != null)
							{
								asor.Dane.Producent().JakoscDostawy = jakosc;
							}
							else
							{
								throw new Exception($"nie znaleziono jakości dostawy o nazwie [{wartosc}]. Należy dodać ją do nexo.");
							}
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-Ocena: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-TerminRealizacji":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						// When CzyWartoscDoResetowania accepts the value, the delivery time is set
						// to null instead of being parsed.
						if (CzyWartoscDoResetowania(wartosc))
						{
							try
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								asor.Dane.Producent().SredniCzasDostawy = null;
							}
							catch (Exception ex)
							{
								wynikOperacji.Bledy += "Błąd czyszczeniu pola Producent-TerminRealizacji: " + ex.Message + "\n";
							}
							// Leaves the switch after clearing, so the reset value is never passed
							// to int.TryParse.
							break;
						}

						int dni;
						// Only whole numbers are accepted, e.g. "14" sets 14 days, while "3.5" or
						// "abc" produces the read error below.
						if (int.TryParse(wartosc, out dni))
						{
							try
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								asor.Dane.Producent().SredniCzasDostawy = dni;
							}
							catch (Exception ex)
							{
								wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-TerminRealizacji: " + ex.Message + "\n";
							}
						}
						else
						{
							wynikOperacji.Bledy += "Błąd przy odczycie Producent-TerminRealizacji.\n";
						}
					}
					break;
				case "Producent-Uwagi":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							if (asor.Dane.Producent() == null)
							{
								throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
							}
							asor.Dane.Producent().Uwagi = wartosc;
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-Uwagi: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-CenaDeklarowanaNetto":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						// The cell is passed through CzyscCene first and its result is what
						// decimal.TryParse reads, using the current culture's number format.
						wartosc = CzyscCene(wartosc);
						decimal cena;
						if (decimal.TryParse(wartosc, out cena))
						{
							try
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								// Price and the gross flag are written together; because the net
								// and gross columns share CenaDeklarowana, whichever of them is
								// processed last decides both the amount and CenaBrutto.
								asor.Dane.Producent().CenaDeklarowana = cena;
								asor.Dane.Producent().CenaBrutto = false;
							}
							catch (Exception ex)
							{
								wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-CenaDeklarowanaNetto: " + ex.Message + "\n";
							}
						}
						else
						{
							wynikOperacji.Bledy += "Błąd przy odczycie Producent-CenaDeklarowanaNetto - wartość musi być liczbowa.\n";
						}
					}
					break;
				case "Producent-CenaDeklarowanaBrutto":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						wartosc = CzyscCene(wartosc);
						decimal cena;
						if (decimal.TryParse(wartosc, out cena))
						{
							try
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								asor.Dane.Producent().CenaDeklarowana = cena;
								asor.Dane.Producent().CenaBrutto = true;
							}
							catch (Exception ex)
							{
								wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-CenaDeklarowanaBrutto: " + ex.Message + "\n";
							}
						}
						else
						{
							wynikOperacji.Bledy += "Błąd przy odczycie Producent-CenaDeklarowanaBrutto - wartość musi być liczbowa.\n";
						}
					}
					break;
				case "Producent-CenaDeklarowanaWaluta":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							// The currency is looked up before the producer check, so an unknown
							// symbol is reported even when no producer is set.
							Waluta waluta = walutyManager.Dane.Wszystkie().Where(w => w.Symbol.ToLower() == wartosc.ToLower()).FirstOrDefault();

							if (waluta != null)
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								asor.Dane.Producent().WalutaCenyDeklarowanej = waluta;
							}
							else
							{
								throw new Exception("Nie znaleziono w nexo waluty o symbolu " + wartosc);
							}
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania waluty ceny deklarowanej: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-RodzajRabatu":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						try
						{
							if (asor.Dane.Producent() == null)
							{
								throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
							}
							// Codes are compared case-sensitively with no trimming, so "kc" or "KC
							// " fall through to the error.
							if (wartosc == "KC")
							{
								asor.Dane.Producent().RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KUpust;
							}
							else if (wartosc == "PC")
							{
								asor.Dane.Producent().RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
							}
							else if (wartosc == "KW")
							{
								asor.Dane.Producent().RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KWartosciowy;
							}
							else if (wartosc == "PW")
							{
								asor.Dane.Producent().RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy;
							}
							else
							{
								throw new Exception("Nie podano dostępnego rodzaju rabatu (KC/PC/KW/PW)");
							}
						}
						catch (Exception ex)
						{
							wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-RodzajRabatu: " + ex.Message + "\n";
						}
					}
					break;
				case "Producent-Rabat":
					if (string.IsNullOrEmpty(wartosc) == false)
					{
						// The discount cell goes through the same CzyscCene and decimal parsing as
						// the prices.
						wartosc = CzyscCene(wartosc);
						decimal rabat;
						if (decimal.TryParse(wartosc, out rabat))
						{
							try
							{
								if (asor.Dane.Producent() == null)
								{
									throw new Exception("Najpierw zdefiniuj producenta używając Producent-SymbolPodmiotu");
								}
								// With no discount type yet, the type defaults to
								// percent-of-price; so Producent-RodzajRabatu should precede
								// Producent-Rabat if another type is wanted.
								if (asor.Dane.Producent().RodzajDeklarowanegoRabatu == null)
								{
									asor.Dane.Producent().RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust; // procent ceny
								}
								// Percentage conversion applies only to the two percentage kinds;
								// for KUpust and KWartosciowy the number is stored as given, e.g.
								// 15 stays 15.
								if (asor.Dane.Producent().RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust || asor.Dane.Producent().RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy) // procent ceny albo procent wartości
								{
									// Values above 1 are treated as percent, e.g. 15 becomes 0.15;
									// values up to 1 are kept, so 1 stays 1 and 0.5 stays 0.5.
									if (rabat > 1) // podano rabat liczony w procentach (1-100) -- przelicz na ułamek (0-1)
									{
										rabat = rabat / 100;
									}
								}
								asor.Dane.Producent().RabatDeklarowany = rabat;
							}
							catch (Exception ex)
							{
								wynikOperacji.Bledy += "Błąd podczas ustawiania Producent-Rabat: " + ex.Message + "\n";
							}
						}
						else
						{
							wynikOperacji.Bledy += "Błąd przy odczycie Producent-Rabat - wartość musi być liczbowa.\n";
						}
					}
					break;
			}
		}
	}
}

/*
 * Copies spreadsheet cell values into a product's own fields in the Subiekt database. Each method
 * gets one column name (`parametr`) and one cell text (`wartosc`) and acts only when the column
 * name has its prefix and the cell is not empty. `PrzeszukajPolaStd` writes text straight into the
 * eight standard own fields. `PrzeszukajPolaAdv` finds an advanced field definition by name, turns
 * the text into that field's type or dictionary key, and sets it through an accessor. It appends
 * any failure to `wynikOperacji.Bledy` instead of throwing.
 */
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Sfera;
using System;
using System.Linq;
using System.Windows;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Zawiera narzędzia wyszukujące odpowiednie wartości parametrów w bazie Subiekta
    /// </summary>
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Each branch matches the column name by prefix, so any header that begins with "Pole
        /// Własne 1" sets field 1. An empty or null cell leaves the field unchanged. The text
        /// "null", in any case and with surrounding spaces, clears the field. Any other text is
        /// stored as given, untrimmed.
        /// </summary>
        public static void PrzeszukajPolaStd(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
			#region Standardowe pola własne
			if (parametr.StartsWith("Pole Własne 1") && !string.IsNullOrEmpty(wartosc))
			{
				// The trimmed, lower-cased copy is used only for this comparison. For example, "
				// NULL " becomes null, while " abc " is stored with its spaces.
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne1 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 2") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne2 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 3") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne3 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 4") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne4 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 5") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne5 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 6") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne6 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 7") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne7 = wartosc;
			}

			if (parametr.StartsWith("Pole Własne 8") && !string.IsNullOrEmpty(wartosc))
			{
				if (wartosc.ToLower().Trim() == "null")
				{
					wartosc = null;
				}
				asor.Dane.PolaWlasne.PoleWlasne8 = wartosc;
			}
			#endregion
		}

		/// <summary>
		/// Obsługuje zaawansowane pola własne (parametry zaczynające się od "Pole Adv - ").
		/// Błędy dopisywane są do wyniku operacji.
		/// </summary>
		/// <param name="parametr"></param>
		/// <param name="wartosc"></param>
		/// <param name="asor"></param>
		public static void PrzeszukajPolaAdv(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
			// Empty cells are skipped, so an advanced field can only be cleared by the explicit
			// text "null", as in the standard fields.
			if (parametr.StartsWith("Pole Adv - ") && !string.IsNullOrEmpty(wartosc))
			{
				try
				{
					// Every occurrence of the prefix is removed, not just the leading one. For
					// example, "Pole Adv - Kolor" gives "Kolor", which must equal a definition's
					// `Nazwa` exactly, including case.
					string nazwaPola = parametr.Replace("Pole Adv - ", "");

					if (wartosc.ToLower().Trim() == "null")
					{
						wartosc = null;
					}

					// The first definition with that exact name wins. If no definition matches,
					// control goes to the throw at the end, and the error is recorded for this
					// column.
					IZaawansowanePoleWlasne pole = WyszukiwaczUstawienia.PolaAdv.FirstOrDefault(x => x.Nazwa == nazwaPola);
					if (pole != null)
					{
						// One accessor is created for each call, over the product's data. All the
						// set calls below go through it.
						IPolaWlasneAdv2Accessor accessor = sfera.UtworzPolaWlasneAdv2Accessor(asor.Dane, true);
						#region pole jest typem słownikowym
						if (pole.JestReferencjaDoSlownika)
						{
							// Errors in this dictionary block are rethrown with a prefix, and the
							// outer catch then adds its own. A missing entry is reported as "Błąd
							// przy ustawianiu Pole Adv - X: Błąd podczas ustawiania pola
							// zaawansowanego: Nie znaleziono…".
							try
							{
								ISlownikoweZrodloDanych definicjaSlownika = pole.PobierzDefinicjeSlownika();
								if (pole.RodzajSlownika == RodzajSlownikowegoZrodlaDanych.SlownikWlasny)
								{
									if (wartosc == null)
									{
										accessor.UstawWartoscTypuSlownikWlasny(nazwaPola, null);
									}
									else
									{
										// Dictionary entries are compared with the cell text
										// case-insensitively, and the first match supplies the key
										// that is stored. The cell text is not trimmed here, so
										// surrounding spaces prevent a match.
										ElementSlownikowegoZrodlaDanych<int> element = accessor.PobierzWartosciTypuSlownikWlasny(nazwaPola, true).FirstOrDefault(x => x.Wartosc.ToLower() == wartosc.ToLower());
										if (element != null)
										{
											accessor.UstawWartoscTypuSlownikWlasny(nazwaPola, element.Klucz);
										}
										else
										{
											throw new Exception($"Nie znaleziono w słowniku pola własnego wartości \"{wartosc}\". Dodaj najpierw wartość do słownika własnego.");
										}
									}
								}
								else if (pole.RodzajSlownika == RodzajSlownikowegoZrodlaDanych.SlownikSqlSkalarny && definicjaSlownika.TypKlucza != typeof(Guid))
								{
									if (wartosc == null)
									{
										// Clearing uses the int-keyed setter without checking the
										// key type. Only setting a value checks that the key is an
										// int.
										accessor.UstawWartoscTypuSlownikWlasnySqlByInt(nazwaPola, null);
									}
									else if (definicjaSlownika.TypKlucza == typeof(int))
									{
										ElementSlownikowegoZrodlaDanych<int> element = accessor.PobierzWartosciTypuSlownikWlasnySqlByInt(nazwaPola, true).FirstOrDefault(x => x.Wartosc.ToLower() == wartosc.ToLower());
										if (element != null)
										{
											accessor.UstawWartoscTypuSlownikWlasnySqlByInt(nazwaPola, element.Klucz);
										}
										else
										{
											throw new Exception($"Nie znaleziono w słowniku pola własnego wartości \"{wartosc}\". Dodaj najpierw wartość do słownika własnego.");
										}
									}
									else
									{
										// A key type other than int or Guid is rejected, and the
										// message is the type's full name.
										throw new NotSupportedException(definicjaSlownika.TypKlucza.FullName);
									}
								}
								else
								{
									// This Guid-keyed check runs before the system-dictionary
									// check. Any dictionary that is not an own dictionary and
									// whose key is a Guid, a scalar SQL one included, is handled
									// here.
									if (definicjaSlownika.TypKlucza == typeof(Guid))
									{
										if (wartosc == null)
										{
											accessor.UstawWartoscTypuSlownikWlasnySqlByGuid(nazwaPola, null);
										}
										else
										{
											ElementSlownikowegoZrodlaDanych<Guid> element = accessor.PobierzWartosciTypuSlownikWlasnySqlByGuid(nazwaPola, true).FirstOrDefault(x => x.Wartosc.ToLower() == wartosc.ToLower());
											if (element != null)
											{
												accessor.UstawWartoscTypuSlownikWlasnySqlByGuid(nazwaPola, element.Klucz);
											}
											else
											{
												throw new Exception($"Nie znaleziono w słowniku pola własnego wartości \"{wartosc}\". Dodaj najpierw wartość do słownika własnego.");
											}
										}
									}
									else if (pole.RodzajSlownika == RodzajSlownikowegoZrodlaDanych.SystemowySlownikzSubiekta)
									{
										// System dictionaries are split by entity type.
										// Currencies, warehouses and bank accounts are supported.
										// Any other entity type throws `NotSupportedException`
										// with the type name.
										if (definicjaSlownika.TypEncji == typeof(Waluta))
										{
											if (wartosc == null)
											{
												accessor.UstawWartoscTypuSlownikSystemowyWalut(nazwaPola, null);
											}
											else
											{
												// A currency matches when its symbol or its name
												// equals the cell text, ignoring case. For example,
												// "eur" matches a currency with symbol "EUR".
												Waluta waluta = accessor.PobierzWartosciTypuSlownikSystemowyWalut(nazwaPola).FirstOrDefault(x => x.Symbol.ToLower() == wartosc.ToLower() || x.Nazwa.ToLower() == wartosc.ToLower());
												if (waluta != null)
												{
													accessor.UstawWartoscTypuSlownikSystemowyWalut(nazwaPola, waluta.Id);
												}
												else
												{
													throw new Exception($"Nie znaleziono w słowniku waluty \"{wartosc}\". Dodaj najpierw wartość do słownika walut.");
												}
											}
										}
										else if (definicjaSlownika.TypEncji == typeof(Magazyn))
										{
											if (wartosc == null)
											{
												accessor.UstawWartoscTypuSlownikSystemowyMagazynow(nazwaPola, null);
											}
											else
											{
												// Warehouses are matched in the same way as
												// currencies, by symbol or by name, ignoring case.
												Magazyn mag = accessor.PobierzWartosciTypuSlownikSystemowyMagazynow(nazwaPola).FirstOrDefault(x => x.Symbol.ToLower() == wartosc.ToLower() || x.Nazwa.ToLower() == wartosc.ToLower());
												if (mag != null)
												{
													accessor.UstawWartoscTypuSlownikSystemowyMagazynow(nazwaPola, mag.Id);
												}
												else
												{
													throw new Exception($"Nie znaleziono w słowniku waluty \"{wartosc}\". Dodaj najpierw wartość do słownika walut.");
												}
											}
										}
										else if (definicjaSlownika.TypEncji == typeof(RachunekBankowy))
										{
											if (wartosc == null)
											{
												accessor.UstawWartoscTypuSlownikSystemowyRachunkowBankowych(nazwaPola, null);
											}
											else
											{
												// Account numbers are compared after lower-casing
												// and removing hyphens and spaces on both sides. For
												// example, "12 3456-78" matches a stored
												// "12-345678". A match on the account name, ignoring
												// case, is also accepted.
												RachunekBankowy rach = accessor.PobierzWartosciTypuSlownikSystemowyRachunkowBankowych(nazwaPola).FirstOrDefault(x => x.Numer.ToLower().Replace("-", "").Replace(" ", "") == wartosc.ToLower().Replace("-", "").Replace(" ", "") || x.Nazwa.ToLower() == wartosc.ToLower());
												if (rach != null)
												{
													accessor.UstawWartoscTypuSlownikSystemowyRachunkowBankowych(nazwaPola, rach.Id);
												}
												else
												{
													throw new Exception($"Nie znaleziono w słowniku waluty \"{wartosc}\". Dodaj najpierw wartość do słownika walut.");
												}
											}
										}
										else
										{
											throw new NotSupportedException(definicjaSlownika.TypEncji.FullName);
										}
									}
									else
									{
										// Other dictionary kinds with non-Guid keys end here. The
										// message names the unsupported kind.
										throw new Exception($"Nieobsługiwany rodzaj pola własnego słownikowego: {pole.RodzajSlownika}");
									}
								}
							}
							catch(Exception ex)
							{
								throw new Exception("Błąd podczas ustawiania pola zaawansowanego: " + ex.Message);
							}
						}
						#endregion
						#region typy proste pola
						else
						{
							// Scalar fields are set by their declared type. A type not listed in
							// these branches falls through, and nothing is set or reported.
							if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.Tekst)
							{
								accessor.UstawWartoscTypuTekst(nazwaPola, wartosc);
							}
							else if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.Znakowe255Znakow)
							{
								// Fields limited to 255 characters use the same text setter. The
								// length is not checked here.
								accessor.UstawWartoscTypuTekst(nazwaPola, wartosc);
							}
							else if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.Data)
							{
								System.ComponentModel.DateTimeConverter dtc = new System.ComponentModel.DateTimeConverter();
								// The converter parses the text with the current culture. If the
								// result is not a `DateTime`, the `as` cast gives null, and the
								// field is cleared.
								DateTime? date = wartosc == null ? null : dtc.ConvertFromString(wartosc) as DateTime?;
								accessor.UstawWartoscTypuData(nazwaPola, date);
							}
							else if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.LiczbaCalkowita)
							{
								if (wartosc == null)
								{
									accessor.UstawWartoscTypuLiczbaCalkowita(nazwaPola, null);
								}
								else
								{
									int li;
									// `int.TryParse` uses the current culture and rejects
									// fractions and out-of-range values. For example, "12" is
									// stored as 12, while "12.5" or "3000000000" give the error
									// below.
									if (int.TryParse(wartosc, out li))
									{
										accessor.UstawWartoscTypuLiczbaCalkowita(nazwaPola, li);
									}
									else
									{
										throw new Exception($"To pole własne przyjmuje liczbę całkowitą, nie udało się skonwertować wartości \"{wartosc}\" na liczbę");
									}
								}
							}
							else if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.LiczbaRzeczywista)
							{
								if (wartosc == null)
								{
									accessor.UstawWartoscTypuLiczbaRzeczywista(nazwaPola, null);
								}
								else
								{
									decimal li;
									// `decimal.TryParse` uses the current culture's decimal
									// separator. So "1,5" or "1.5" parses as 1.5, depending on
									// that culture.
									if (decimal.TryParse(wartosc, out li))
									{
										accessor.UstawWartoscTypuLiczbaRzeczywista(nazwaPola, li);
									}
									else
									{
										throw new Exception($"To pole własne przyjmuje liczbę rzeczywistą, nie udało się skonwertować wartości \"{wartosc}\" na liczbę rzeczywistą");
									}
								}
							}
							else if (pole.Typ == TypSkalarnyZaawansowanegoPolaWlasnego.WartoscLogiczna)
							{
								if (wartosc == null)
								{
									accessor.UstawWartoscTypuLogicznego(nazwaPola, null);
								}
								else
								{
									// Values are compared after trimming and lower-casing. "TAK",
									// "Yes", "T" and "1" give true. "NIE", "No", "N" and "0" give
									// false.
									string wartosc2 = wartosc.ToLower().Trim();
									if (wartosc2 == "1" || wartosc2 == "tak" || wartosc2 == "yes" || wartosc2 == "t" || wartosc2 == "y" || wartosc2 == "true")
									{
										accessor.UstawWartoscTypuLogicznego(nazwaPola, true);
									}
									else if (wartosc2 == "0" || wartosc2 == "nie" || wartosc2 == "no" || wartosc2 == "n" || wartosc2 == "false")
									{
										accessor.UstawWartoscTypuLogicznego(nazwaPola, false);
									}
									else
									{
										// Any other text is rejected with an error listing the
										// accepted tokens.
										throw new Exception($"To pole własne przyjmuje wartość logiczną, nie udało się skonwertować wartości \"{wartosc}\" na wartość logiczną. Dopuszczalne wartości, to: 1/0/TAK/NIE/TRUE/FALSE/T/N/Y/N");
									}
								}
							}
						}
						#endregion
					}
					else
					{
						throw new Exception($"Nie udało się wczytać pola zaawansowanego {nazwaPola}");
					}

				}
				catch(Exception ex)
				{
					// Each failure adds one line to the shared error text, so several columns of
					// one row can add several lines. The product keeps any fields set before the
					// failure.
					wynikOperacji.Bledy += $"Błąd przy ustawianiu {parametr}: {ex.Message}\n";
				}
			}
        }
    }
}

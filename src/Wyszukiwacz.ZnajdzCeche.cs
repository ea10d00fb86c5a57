/*
 * Applies one column value from a row to an inventory item. A switch on the column name converts
 * the text and writes it into the item's data, or calls methods on the item. Lookups go through
 * shared static managers and the WyszukiwaczUstawienia settings, and creating a missing group,
 * feature or sales department saves it on the spot. Most problems are appended to the returned
 * WynikOperacji. Symbol and Nazwa failures, and over-long text when SkracajNazwy is off, are
 * thrown instead. After the switch, the same arguments always pass through a fixed chain of
 * further Przeszukaj helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InsERT;
using ApiNexoDodatki2;
using InsERT.Moria.ModelDanych;
using System.IO;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Moria.Magazyny;
using InsERT.Moria.Sfera;
using InsERT.Moria.Asortymenty;
using System.Net.Configuration;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Matches parametr exactly and case-sensitively against column names, then interprets
        /// wartosc for that column. Errors that should not stop the row are collected into the
        /// returned result's Bledy text. Errors meant to stop the row are thrown to the caller, and
        /// they skip the helper chain at the end. Each call handles one column value, so a row is
        /// applied by calling this once per column.
        /// </summary>
        public static WynikOperacji ZnajdzCeche(string parametr, string wartosc, ref IAsortyment asor)
        {
            // A new result object is made on each call. Each case adds its messages to Bledy, and
            // only the "Usuń Towar" case also sets CzyUsunac.
            WynikOperacji wynikOp = new WynikOperacji();

            // There is no default case. A column name that matches none of these labels changes
            // nothing here and reaches only the helper calls after the switch.
            switch (parametr)
            {
                #region Ustawienia Asortymentu
                case "Aktywny":
                    {
                        try
                        {
                            // GetBoolValue returns a nullable. When it yields no value, neither
                            // Aktywuj nor Deaktywuj is called and the item's active state stays as
                            // it was. Exceptions from either call are recorded, not rethrown.
                            bool? aktywny = GetBoolValue(wartosc, false);
                            if (aktywny.HasValue && aktywny.Value)
                            {
                                asor.Aktywuj();
                            }
                            else if (aktywny.HasValue && !aktywny.Value)
                            {
                                asor.Deaktywuj();
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania parametru Aktywny:" + e.Message + "\n";
                        }
                    }
                    break;
                case "Symbol":
                    {
                        // The cell is ignored when items are looked up by symbol and this item
                        // already exists (Id above zero) with a symbol. In that case the symbol is
                        // the key the row was matched by, so it is left as stored.
                        if (WyszukiwaczUstawienia.KluczWyszukiwania == EKluczWyszukiwania.Symbol && asor.Dane.Symbol != null && asor.Dane.Id > 0)
                            break;
                        else
                        {
                            // In either update mode, an existing item keeps its symbol when
                            // NieAktualizujSymbolu is set; a note is recorded and the case ends.
                            // An item with Id zero or below always goes on to receive the symbol.
                            if (WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.AktualizacjaIImport || WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.Aktualizacja)
                            {
                                if (asor.Dane.Id > 0 && WyszukiwaczUstawienia.NieAktualizujSymbolu)
                                {
                                    wynikOp.Bledy += "Towar istniał w bazie - nie zmieniono symbolu zgodnie z ustawieniem\n";
                                    break;
                                }
                            }

                            // The symbol limit is 64 characters. With SkracajNazwy on, a
                            // 70-character value keeps its first 64; with it off, the row fails
                            // with an exception. The length test runs before the empty test, so an
                            // empty value passes here and is rejected a few lines below.
                            if (wartosc.Length > 64)
                                if (WyszukiwaczUstawienia.SkracajNazwy)
                                    wartosc = wartosc.Substring(0, 64);
                                else
                                    throw new System.SystemException("Za długi Symbol (maksymalny możliwy może mieć 64 znaki); ");
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                // A value starting with "0" is assigned outside the try block, so
                                // a setter exception for it leaves the method with its original
                                // message rather than the reworded ones below. Both paths end the
                                // case after assigning.
                                if (wartosc.StartsWith("0"))
                                {
                                    asor.Dane.Symbol = wartosc;
                                    break;
                                }
                                try
                                {
                                    asor.Dane.Symbol = wartosc;
                                }
                                catch (Exception e)
                                {
                                    // Both branches rethrow with a prefixed message, so any
                                    // failure to set the symbol always aborts this call rather
                                    // than being collected into Bledy.
                                    if (e.Message.ToLower().Contains("jest już zajęty")) //serwer pusciil wyjatek o treści "jest już zajęty" i do niego tak trzeba bedzie się odnosić
                                        throw new Exception("Błąd podczas ustawiania symbolu: Symbol \"" + wartosc + "\" jest już zajęty");
                                    else
                                        throw new Exception("Błąd podczas ustawiania symbolu: " + e.Message);
                                }
                                break;
                            }
                            else
                                throw new System.SystemException("Puste pole Symbol; ");
                        }
                    }
                case "Nazwa":
                    {
                        // Same skip rule as for Symbol, applied when the lookup key is the name:
                        // an existing item found by name keeps its stored name.
                        if (WyszukiwaczUstawienia.KluczWyszukiwania == EKluczWyszukiwania.Nazwa && asor.Dane.Nazwa != null && asor.Dane.Id > 0)
                            break;
                        else
                        {
                            if (WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.AktualizacjaIImport || WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.Aktualizacja)
                            {

                                // In update modes, NieAktualizujNazwy protects the name of an
                                // existing item. A note is recorded and the case ends before any
                                // length or empty checks run.
                                if (asor.Dane.Id > 0 && WyszukiwaczUstawienia.NieAktualizujNazwy)
                                {
                                    wynikOp.Bledy += "Towar istniał w bazie - nie zmieniono nazwy zgodnie z ustawieniem\n";
                                    break;
                                }
                            }

                            // The name limit is 255 characters, truncated or thrown depending on
                            // SkracajNazwy. As with Symbol, the empty check comes after this, and
                            // an empty name throws.
                            if (wartosc.Length > 255)
                                if (WyszukiwaczUstawienia.SkracajNazwy)
                                    wartosc = wartosc.Substring(0, 255);
                                else
                                    throw new System.SystemException("Za długa Nazwa (maks do 255 znaków); ");
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                try
                                {
                                    // Unlike Symbol, a failure in the name setter is only recorded
                                    // and processing goes on. The item then keeps its previous
                                    // name.
                                    asor.Dane.Nazwa = wartosc;
                                }
                                catch (Exception e)
                                {
                                    wynikOp.Bledy += "Błędna Nazwa: " + e.Message + "\n";
                                }
                                break;
                            }
                            else
                                throw new System.SystemException("Puste pole Nazwa; ");
                        }
                    }
                case "Nazwa-DopiszPo":
                    {
                        // An empty value appends nothing and leaves the name untouched, so an
                        // empty cell in this column is harmless.
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // C# string concatenation treats a null name as empty, so an item without
                        // a name simply gets wartosc.
                        string tmp = asor.Dane.Nazwa + wartosc;
                        // Truncation keeps the first 255 characters, which cuts the appended tail.
                        // For example, a 250-character name plus a 10-character suffix is 260
                        // characters, so the result keeps the name and only the first 5 suffix
                        // characters. Over-long text with SkracajNazwy off is thrown, because this
                        // check sits outside the try.
                        if (tmp.Length > 255)
                            if (WyszukiwaczUstawienia.SkracajNazwy)
                                tmp = tmp.Substring(0, 255);
                            else
                                throw new System.SystemException("Za długa Nazwa (maks do 255 znaków); ");

                        try
                        {
                            asor.Dane.Nazwa = tmp;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas operacji Nazwa-DopiszPo: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Nazwa-DopiszPrzed":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // Here the prefix comes first, so truncation drops the end of the old name
                        // instead. A 10-character prefix on a 250-character name keeps the whole
                        // prefix and the first 245 characters of the name.
                        string tmp = wartosc + asor.Dane.Nazwa;
                        if (tmp.Length > 255)
                            if (WyszukiwaczUstawienia.SkracajNazwy)
                                tmp = tmp.Substring(0, 255);
                            else
                                throw new System.SystemException("Za długa Nazwa (maks do 255 znaków); ");
                        try
                        {
                            asor.Dane.Nazwa = tmp;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas operacji Nazwa-DopiszPrzed: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Opis":
                    {
                        // A cell holding the four literal characters backslash, r, backslash, n
                        // gets a real line break in their place. This lets a single spreadsheet
                        // cell carry multi-line text. The 4000 limit is checked after the
                        // conversion. An empty value is not skipped here, so it overwrites the
                        // description with an empty string.
                        wartosc = wartosc.Replace("\\r\\n", Environment.NewLine);
                        if (wartosc.Length > 4000)
                            if (WyszukiwaczUstawienia.SkracajNazwy)
                                wartosc = wartosc.Substring(0, 4000);
                            else
                                throw new System.SystemException("Za długi Opis (maks do 4000 znaków); ");
                        try
                        {
                            asor.Dane.Opis = wartosc;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błędny Opis: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Opis-DopiszPo":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // Line-break conversion happens before the concatenation, so only the
                        // appended part is converted; escape text already stored in the
                        // description is left as it is.
                        wartosc = wartosc.Replace("\\r\\n", Environment.NewLine);
                        // The appended text follows the current description, and truncation at
                        // 4000 cuts from the end of the appended part.
                        string tmp = asor.Dane.Opis + wartosc;
                        if (tmp.Length > 4000)
                            if (WyszukiwaczUstawienia.SkracajNazwy)
                                tmp = tmp.Substring(0, 4000);
                            else
                                throw new System.SystemException("Za długi Opis (maks do 4000 znaków); ");
                        try
                        {
                            asor.Dane.Opis = tmp;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas operacji Opis-DopiszPo: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Opis-DopiszPrzed":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        wartosc = wartosc.Replace("\\r\\n", Environment.NewLine);
                        // The prefix goes before the current description, so truncation at 4000
                        // drops the end of the existing text.
                        string tmp = wartosc + asor.Dane.Opis;
                        if (tmp.Length > 4000)
                            if (WyszukiwaczUstawienia.SkracajNazwy)
                                tmp = tmp.Substring(0, 4000);
                            else
                                throw new System.SystemException("Za długi Opis (maks do 4000 znaków); ");
                        try
                        {
                            asor.Dane.Opis = tmp;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas operacji Opis-DopiszPrzed: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Stawka Vat Sprzedaży":
                    {
                        // An empty cell leaves the sales VAT rate unchanged. The rate is never
                        // cleared from here.
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                // The first attempt compares the raw text, case-insensitively,
                                // with every rate's Symbol and Nazwa. A cell that already holds a
                                // rate's exact symbol or name is taken as is, without any numeric
                                // handling.
                                StawkaVat stawkaVat = managerStawkiSp.Dane.Wszystkie()
                                    .FirstOrDefault(x => x.Symbol.ToLower() == (wartosc.ToLower()) || x.Nazwa.ToLower() == wartosc.ToLower());
                                if (stawkaVat == null)
                                {
                                    // The fallback swaps "." for "," and drops "%", then parses
                                    // with the current culture. Under a comma-decimal culture,
                                    // "0.23" becomes "0,23", which parses to 0.23. That is below
                                    // one, so it is read as a fraction and becomes 23.00. An input
                                    // of "8%" parses to 8 and stays 8.
                                    wartosc = wartosc.Replace(".", ",").Replace("%", "");
                                    decimal d;
                                    if (decimal.TryParse(wartosc, out d))
                                    {
                                        if (d < decimal.One)
                                        {
                                            d = d * 100;
                                        }
                                        // Stripping ",00" and then ",0" from the formatted number
                                        // lets a whole rate match a rate named by its bare number.
                                        // For example, 23.00 formats as "23,00" and becomes "23",
                                        // which is then used for a second lookup by symbol or
                                        // name.
                                        wartosc = d.ToString().Replace(",00", "").Replace(",0", "");
                                    }
                                    stawkaVat = managerStawkiSp.Dane.Wszystkie()
                                    .FirstOrDefault(x => x.Symbol.ToLower() == (wartosc.ToLower()) || x.Nazwa.ToLower() == wartosc.ToLower());
                                }
                                if (stawkaVat == null)
                                {
                                    // The message carries the normalised text, for example "23"
                                    // for an input of "0.23". It is caught below and recorded, so
                                    // an unknown rate never aborts the row.
                                    throw new Exception("Nie znaleziono stawki VAT \"" + wartosc + "\"");
                                }

                                asor.Dane.StawkaVatSprzedaz = stawkaVat;
                            }
                            else
                            {
                                asor.Dane.StawkaVatSprzedaz = managerStawkiSp.DaneDomyslne.Stawka23;
                                wynikOp.Bledy += "Puste pole Stawka Vat Sprzedaży. Przypisano domyślną.\n";
                            }

                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Stawka Vat Sprzedaży: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Stawka Vat Zakupu":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                // The purchase rate is resolved by the same two-step lookup,
                                // against the same managerStawkiSp list, and is stored in
                                // StawkaVatKupno.
                                StawkaVat stawkaVat = managerStawkiSp.Dane.Wszystkie()
                                    .FirstOrDefault(x => x.Symbol.ToLower() == (wartosc.ToLower()) || x.Nazwa.ToLower() == wartosc.ToLower());
                                if (stawkaVat == null)
                                {
                                    wartosc = wartosc.Replace(".", ",").Replace("%", "");
                                    decimal d;
                                    if (decimal.TryParse(wartosc, out d))
                                    {
                                        if (d < decimal.One)
                                        {
                                            d = d * 100;
                                        }
                                        wartosc = d.ToString().Replace(",00", "").Replace(",0", "");
                                    }
                                    stawkaVat = managerStawkiSp.Dane.Wszystkie()
                                    .FirstOrDefault(x => x.Symbol.ToLower() == (wartosc.ToLower()) || x.Nazwa.ToLower() == wartosc.ToLower());
                                }
                                if (stawkaVat == null)
                                {
                                    throw new Exception("Nie znaleziono stawki VAT \"" + wartosc + "\"");
                                }

                                asor.Dane.StawkaVatKupno = stawkaVat;
                            }
                            else
                            {
                                asor.Dane.StawkaVatKupno = managerStawkiSp.DaneDomyslne.Stawka23;
                                wynikOp.Bledy += "Puste pole Stawka Vat Sprzedaży. Przypisano domyślną.\n";
                            }

                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Stawka Vat Sprzedaży: " + e.Message + "\n";
                        }
                        break;
                    }
                case "PKWiU":
                    {
                        try
                        {
                            // The value is assigned as given, including an empty string. Any
                            // validation belongs to the setter, and its exceptions become
                            // messages.
                            asor.Dane.PKWiU = wartosc;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas przypisania PKWiU: " + e.Message + "\n";

                        }
                        break;
                    }
                case "Obrót Marża":
                    {
                        try
                        {
                            // With a null result from GetBoolValue, reading .Value throws
                            // InvalidOperationException. That exception is caught here and
                            // recorded, leaving the flag unchanged.
                            asor.Dane.PodlegaObrotowiVATMarza = GetBoolValue(wartosc, true).Value;
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Obrot Marża:" + e.Message + "\n";
                        }
                        break;
                    }
                case "Odwrotne Obciążenie":
                    {
                        try
                        {
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                // Each branch compares the whole lower-cased text, so only these
                                // exact phrases match. For example, "Nie podlega" works but a
                                // phrase with extra inner spaces does not. An empty value leaves
                                // the setting untouched, and the enum is stored as a byte.
                                if (wartosc.ToLower() == "nie stosuj" || wartosc.ToLower() == "nie podlega")
                                {
                                    asor.Dane.PodlegaOdwrotnemuObciazeniu = (byte)EOdwrotneObciazenieAsortymentu.NieStosuj;
                                }
                                else if (wartosc.ToLower() == "zastosuj bez limitu" || wartosc.ToLower() == "zastosuj" || wartosc.ToLower() == "podlega")
                                {
                                    asor.Dane.PodlegaOdwrotnemuObciazeniu = (byte)EOdwrotneObciazenieAsortymentu.ZastosujBezLimitu;

                                }
                                else if (wartosc.ToLower() == "zastosuj po przekroczeniu limitu" || wartosc.ToLower() == "zastosuj z limitem" || wartosc.ToLower() == "podlega z limitem")
                                {
                                    asor.Dane.PodlegaOdwrotnemuObciazeniu = (byte)EOdwrotneObciazenieAsortymentu.ZastosujZLimitem;
                                }
                                else
                                {
                                    throw new Exception("Określona wartość jest nieznana dla tego pola: " + wartosc);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Odwrotne Obciążenie:" + e.Message + "\n";
                        }
                        break;
                    }
                case "Podzielona Płatność":
                    {
                        try
                        {
                            // The boolean reading is tried first. Only when it yields no value do
                            // the text forms "podlega" and "nie podlega" apply. An empty value
                            // with no boolean reading changes nothing, and any other text is
                            // recorded as an error.
                            bool? podzPlat = GetBoolValue(wartosc, false);
                            if (podzPlat.HasValue && podzPlat.Value)
                            {
                                asor.Dane.PodlegaPodzielonejPlatnosci = (byte)EPodzielonaPlatnosc.Podlega;
                            }
                            else if (podzPlat.HasValue && !podzPlat.Value)
                            {
                                asor.Dane.PodlegaPodzielonejPlatnosci = (byte)EPodzielonaPlatnosc.NiePodlega;
                            }
                            else
                            {
                                if (!String.IsNullOrEmpty(wartosc))
                                {
                                    if (wartosc.ToLower() == "nie podlega")
                                    {
                                        asor.Dane.PodlegaPodzielonejPlatnosci = (byte)EPodzielonaPlatnosc.NiePodlega;
                                    }
                                    else if (wartosc.ToLower() == "podlega")
                                    {
                                        asor.Dane.PodlegaPodzielonejPlatnosci = (byte)EPodzielonaPlatnosc.Podlega;
                                    }
                                    else
                                    {
                                        throw new Exception("Nieznana wartość pola");
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Podzielona Płatność:" + e.Message + "\n";
                        }
                        break;
                    }
                case "Kod CN":
                    {
                        try
                        {
                            // The CN code is only written when the cell has text, so an empty cell
                            // never clears an existing code.
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                asor.Dane.KodCN = wartosc;
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Kod CN:" + e.Message + "\n";
                        }
                        break;
                    }
                case "Grupa JPK":
                    {
                        try
                        {
                            if (!String.IsNullOrEmpty(wartosc))
                            {
                                // All spaces are removed and the text upper-cased, so "gtu 05" and
                                // "GTU05" both become "GTU05". BRAK and NULL store 0.
                                wartosc = wartosc.Replace(" ", "").Trim().ToUpper();
                                if (wartosc == "BRAK" || wartosc == "NULL")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 0;
                                }

                                else if (wartosc == "1" || wartosc == "01" || wartosc == "GTU01" || wartosc == "GTU1")
                                {
                                    // Each GTU group n is stored as the bit value 2 to the power
                                    // n-1: GTU01 is 1, GTU02 is 2, GTU03 is 4, up to GTU13 as
                                    // 4096. The value is assigned, not combined, so one cell sets
                                    // exactly one group and replaces any groups stored before.
                                    asor.Dane.GrupaAsortymentuJpkVat = 1;
                                }

                                else if (wartosc == "2" || wartosc == "02" || wartosc == "GTU02" || wartosc == "GTU2")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 2;
                                }

                                else if (wartosc == "3" || wartosc == "03" || wartosc == "GTU03" || wartosc == "GTU3")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 4;
                                }

                                else if (wartosc == "4" || wartosc == "04" || wartosc == "GTU04" || wartosc == "GTU4")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 8;
                                }

                                else if (wartosc == "5" || wartosc == "05" || wartosc == "GTU05" || wartosc == "GTU5")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 16;
                                }

                                else if (wartosc == "6" || wartosc == "06" || wartosc == "GTU06" || wartosc == "GTU6")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 32;
                                }

                                else if (wartosc == "7" || wartosc == "07" || wartosc == "GTU07" || wartosc == "GTU7")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 64;
                                }

                                else if (wartosc == "8" || wartosc == "08" || wartosc == "GTU08" || wartosc == "GTU8")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 128;
                                }

                                else if (wartosc == "9" || wartosc == "09" || wartosc == "GTU09" || wartosc == "GTU9")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 256;
                                }

                                else if (wartosc == "10" || wartosc == "10" || wartosc == "GTU10" || wartosc == "GTU10")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 512;
                                }

                                else if (wartosc == "11" || wartosc == "11" || wartosc == "GTU11" || wartosc == "GTU11")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 1024;
                                }

                                else if (wartosc == "12" || wartosc == "12" || wartosc == "GTU12" || wartosc == "GTU12")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 2048;
                                }

                                else if (wartosc == "13" || wartosc == "13" || wartosc == "GTU13" || wartosc == "GTU13")
                                {
                                    asor.Dane.GrupaAsortymentuJpkVat = 4096;
                                }
                                else
                                {
                                    // Unrecognised codes throw, and the catch below records the
                                    // message without aborting the row.
                                    throw new Exception("Nierozpoznana wartość pola. Wpisz kod grupy, np.: 10, 5, 05, GTU08 itd.");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas ustawiania Grupa JPK" + e.Message + "\n";
                        }
                        break;
                    }
                case "OtwartaCenaNaKasieFiskalnej":
                    {

                        // This case has no empty check, so a blank cell falls through to the error
                        // message and OpenCena keeps its old value. "1" and "0" are compared
                        // exactly; TAK, NIE, TRUE and FALSE are compared after upper-casing.
                        if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                        {
                            asor.Dane.OtwartaCena = true;
                        }
                        else
                        {
                            if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                            {
                                asor.Dane.OtwartaCena = false;
                            }
                            else
                            {
                                wynikOp.Bledy += "Błędna wartość pola OtwartaCenaNaKasieFiskalnej - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n";
                            }
                        }

                        break;
                    }
                case "PrzeznaczonyDoWażeniaNaWadze":
                    {

                        // Same token rules as the open-price flag, and a blank cell is likewise
                        // reported as an invalid value.
                        if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                        {
                            asor.Dane.PrzeznaczonyDoWazenia = true;
                        }
                        else
                        {
                            if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                            {
                                asor.Dane.PrzeznaczonyDoWazenia = false;
                            }
                            else
                            {
                                wynikOp.Bledy += "Błędna wartość pola TowarPrzeznaczonyDoWazeniaNaWadze - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n";
                            }
                        }

                        break;
                    }
                case "Przy Zmianie Wartości Pozycji":
                    {

                        // Substring tests run in a fixed order: price, then quantity, then
                        // discount. "Wylicz cenę" gives Cena and "Wylicz ilość" gives Ilosc. Text
                        // that mentions both price and discount selects Cena, because price is
                        // tested first. Blank text is ignored silently.
                        if (wartosc.ToLower().Contains("cenę") || wartosc.ToLower().Contains("cene"))
                        {
                            asor.Dane.WyliczenieZWartosci = (byte)WyliczenieZWartosci.Cena;
                        }
                        else
                        {
                            if (wartosc.ToLower().Contains("ilość") || wartosc.ToLower().Contains("ilosc"))
                            {
                                asor.Dane.WyliczenieZWartosci = (byte)WyliczenieZWartosci.Ilosc;
                            }
                            else
                            {
                                if (wartosc.ToLower().Contains("rabat"))
                                {
                                    asor.Dane.WyliczenieZWartosci = (byte)WyliczenieZWartosci.Rabat;
                                }
                                else {
                                    if (!string.IsNullOrWhiteSpace(wartosc))
                                    {
                                        wynikOp.Bledy += "Błędna wartość pola Przy Zmianie Wartości Pozycj, przyjmowane wartości: \"Wylicz ilość\", \"Wylicz cenę\", \"Wylicz rabat\".\n";
                                    }
                                }
                            }
                        }

                        break;
                    }
                case "Cena Ewidencyjna":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // Swapping "." for "," before parsing with the current culture lets
                        // "12.50" read as 12.50 where the decimal separator is a comma.
                        // Unparseable text is recorded and the price stays unchanged.
                        wartosc = wartosc.Replace(".", ",");
                        decimal d2 = new decimal();
                        if (decimal.TryParse(wartosc, out d2))
                        {
                            asor.Dane.CenaEwidencyjna = d2;
                        }
                        else { wynikOp.Bledy += "Błąd przy odczycie ceny ewidencyjnej.\n"; }

                        break;
                    }
                case "Cena Ewidencyjna Waluta":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;

                        // The currency is looked up by the cell text. Its Dane reference is stored
                        // on the item, and the business object is disposed immediately after.
                        var waluta = walutyManager.Znajdz(wartosc);
                        if (waluta != null)
                        {
                            asor.Dane.WalutaCenyEwidencyjnej = waluta.Dane;
                            waluta.Dispose();
                        }
                        else { wynikOp.Bledy += "Nie znaleziono takiej waluty (" + wartosc + ").\n"; }

                        break;
                    }
                case "Minimalna marża":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // The nullable percentage is held in an anonymous type. Anonymous-type
                        // properties are read-only, so each change builds a new instance of the
                        // same shape.
                        var parProcent = new { procent = (decimal?)null };
                        decimal pom;
                        // "." becomes "," and "%" is removed before parsing, so "15%" and "0.15"
                        // both parse to numbers.
                        if (Decimal.TryParse(wartosc.Replace(".", ",").Replace("%", ""), out pom)) {
                            parProcent = new { procent = (decimal?)pom };
                        }
                        MinimalnaMarza minimalnaMarza = null;
                        if (parProcent.procent != null)
                        {
                            // Values above 1 are taken as percentages and divided by 100, so "15%"
                            // becomes 15 and then 0.15. The value 0.15 stays as is, and exactly 1
                            // stays 1. The result must equal a margin's Procent exactly.
                            if (parProcent.procent.Value > 1)
                            {
                                parProcent = new { procent = parProcent.procent / 100 };
                            }
                            minimalnaMarza = minimalneMarzeManager.Dane.Wszystkie()
                        .FirstOrDefault(x => x.Procent == parProcent.procent.Value);
                        } else {
                            // Non-numeric text is matched against margin names, trimmed and
                            // case-insensitive.
                            minimalnaMarza = minimalneMarzeManager.Dane.Wszystkie()
                        .FirstOrDefault(x => x.Nazwa.ToLower() == wartosc.Trim().ToLower());
                        }

                        if (minimalnaMarza != null)
                        {
                            asor.Dane.MinimalnaMarza = minimalnaMarza;
                        }
                        else { wynikOp.Bledy += "Nie znaleziono minimalnej marży o nazwie lub wartości: " + wartosc + ".\n"; }

                        break;
                    }
                case "Usługa Recyklingowa":
                {
                    if (String.IsNullOrEmpty(wartosc)) break;

                    // The recycling service is searched for through the inventory manager with the
                    // cell text. Only its Dane reference is kept on the item, and the found object
                    // is disposed.
                    var uslugaRec = managerAsortymentow.Znajdz(wartosc);
                    if (uslugaRec != null)
                    {
                        asor.Dane.UslugaRec = uslugaRec.Dane;
                            uslugaRec.Dispose();
                    }
                    else
                    {
                        wynikOp.Bledy += "Nie znaleziono takiej usługi recyklingowej(" + wartosc + ").\n";
                    }

                    break;
                    }
                case "Asortyment Powiązany":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;

                        // The related item is resolved the same way as the recycling service. A
                        // miss records a message and leaves any existing link in place.
                        var asortPowiazany = managerAsortymentow.Znajdz(wartosc);
                        if (asortPowiazany != null)
                        {
                            asor.Dane.AsortymentPowiazany = asortPowiazany.Dane;
                                asortPowiazany.Dispose();
                        }
                        else
                        {
                            wynikOp.Bledy += "Nie znaleziono takiego Asortymentu Powiązanego(" + wartosc + ").\n";
                        }

                        break;

                }
                case "Dział Sprzedaży":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // The sales department is found by the cell text or created with both
                        // Symbol and Nazwa set to it. The new department is saved at once, before
                        // the item itself.
                        var dzialsp = managerDzialySprzedazy.Znajdz(wartosc);
                        if (dzialsp == null)
                        {
                            dzialsp = managerDzialySprzedazy.Utworz();

                            dzialsp.Dane.Symbol = wartosc;
                            dzialsp.Dane.Nazwa = wartosc;

                            // On a failed save, WypiszBledy runs and the Rozszerzenia.getBledy
                            // text is appended. Rozszerzenia.bledy is then reset to null, so that
                            // text is not repeated in a later failure. The department is disposed
                            // and the item is left unchanged.
                            if (!dzialsp.Zapisz())
                            {
                                dzialsp.WypiszBledy();
                                wynikOp.Bledy += "Błąd przy tworzeniu Działu Sprzedaży (" + wartosc + ") - " + Rozszerzenia.getBledy();
                                Rozszerzenia.bledy = null;
                                dzialsp.Dispose();
                                break;
                            }

                            // Clearing before adding leaves the item with exactly this one sales
                            // department, replacing any it had before.
                            asor.Dane.DzialySprzedazy.Clear();
                            asor.Dane.DzialySprzedazy.Add(dzialsp.Dane);
                            dzialsp.Dispose();
                        }
                        else
                        {
                            asor.Dane.DzialySprzedazy.Clear();
                            asor.Dane.DzialySprzedazy.Add(dzialsp.Dane);
                            dzialsp.Dispose();
                        }
                        break;
                    }
                case "Zamiennik":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Pierwszy picks an item whose symbol matches case-insensitively and
                            // that is not in the recycle bin. A missing item is recorded. These
                            // error messages end without a line break, so the next message
                            // continues on the same line.
                            Asortyment zamiennik = managerAsortymentow.Dane.Pierwszy(x => x.Symbol.ToLower() == wartosc.ToLower() && x.IsInRecycleBin == false);
                            if (zamiennik != null)
                            {
                                // The substitute is attached only if it is not one already, so
                                // repeating the same value does not create duplicates.
                                if (!asor.CzyJestZamiennikiem(zamiennik))
                                    asor.Zamienniki.Dolacz(zamiennik);
                            }
                            else
                                wynikOp.Bledy += "Nie można było ustawić zamiennika - brak takiego towaru (" + wartosc + ").\n";
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas dodawania zamiennika \"" + wartosc + "\": " + e.Message;
                        }
                        break;
                    }
                case "Zamiennik-Usuń":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            Asortyment zamiennik = managerAsortymentow.Dane.Pierwszy(x => x.Symbol.ToLower() == wartosc.ToLower() && x.IsInRecycleBin == false);
                            if (zamiennik != null)
                            {
                                // Detaching happens only for an existing substitute. A known item
                                // that is not linked causes no change and no message.
                                if (asor.CzyJestZamiennikiem(zamiennik))
                                    asor.Zamienniki.Odlacz(zamiennik);
                            }
                            else
                                wynikOp.Bledy += "Nie można było usunąć zamiennika - brak takiego towaru (" + wartosc + ").\n";
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas usuwania zamiennika \"" + wartosc + "\": " + e.Message;
                        }
                        break;
                    }
                case "Strona WWW":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // The web address is always cut to 512 characters, whether or not
                        // SkracajNazwy is set. An empty cell leaves it unchanged.
                        if (wartosc.Length > 512)
                            wartosc = wartosc.Substring(0, 512);
                        asor.Dane.StronaWWW = wartosc;
                        break;
                    }
                case "Uwagi":
                    {   // nadpisuje!
                        // Notes are cut to 255 characters only when SkracajNazwy is on; otherwise
                        // longer text goes to the setter as given. An empty value is not skipped,
                        // so it clears the notes.
                        if (WyszukiwaczUstawienia.SkracajNazwy)
                            if (wartosc.Length > 255)
                                wartosc = wartosc.Substring(0, 255);
                        asor.Dane.Uwagi = wartosc;
                        break;
                    }
                case "Pełna Charakterystyka":
                    {
                        // No length limit is applied to the full characteristics in any of its
                        // variants. The append and prepend forms rely on null concatenating as an
                        // empty string.
                        if (String.IsNullOrEmpty(wartosc)) break;
                        asor.Dane.PelnaCharakterystyka = wartosc;
                        break;
                    }
                case "Pełna Charakterystyka-DopiszPo":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        asor.Dane.PelnaCharakterystyka = asor.Dane.PelnaCharakterystyka + wartosc;
                        break;
                    }
                case "Pełna Charakterystyka-DopiszPrzed":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        asor.Dane.PelnaCharakterystyka = wartosc + asor.Dane.PelnaCharakterystyka;
                        break;
                    }
                case "Pełna Charakterystyka-Plik":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // File.ReadAllText takes wartosc as a path. A relative path resolves
                            // against the process's current directory. Read errors are caught
                            // together with the missing-file exception and recorded.
                            if (File.Exists(wartosc))
                            {
                                asor.Dane.PelnaCharakterystyka = File.ReadAllText(wartosc);
                            }
                            else
                            {
                                throw new Exception("Plik \"" + wartosc + "\" nie istnieje");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd podczas przypisywania Pełna Charakterystyka-Plik: " + e.Message + "\n";
                        }

                        break;
                    }
                case "Grupa":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        // The group is found by the cell text or created with Nazwa set to it. A
                        // failed save follows the same reporting and reset of Rozszerzenia.bledy
                        // as the sales department case.
                        var grupa = managerGrupy.Znajdz(wartosc);

                        if (grupa == null)
                        {
                            grupa = managerGrupy.Utworz();

                            grupa.Dane.Nazwa = wartosc;

                            if (!grupa.Zapisz())
                            {
                                grupa.WypiszBledy();
                                wynikOp.Bledy += "Błąd przy tworzeniu Grupy (" + wartosc + ") - " + Rozszerzenia.getBledy();
                                Rozszerzenia.bledy = null;
                                grupa.Dispose();
                                break;
                            }

                            // The item holds only the Dane reference, so disposing the group
                            // object right after assigning does not undo the link.
                            asor.Dane.Grupa = grupa.Dane;
                            grupa.Dispose();
                        }
                        else
                        {
                            asor.Dane.Grupa = grupa.Dane;
                            grupa.Dispose();
                        }

                        break;
                    }
                case "Cecha":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;

                        try
                        {
                            var cecha = managerCechy.Znajdz(wartosc);

                            if (cecha == null)
                            {
                                cecha = managerCechy.Utworz();

                                cecha.Dane.Nazwa = wartosc;

                                // When the save fails, cecha is set to null after Dispose. This
                                // makes the add step below skip the feature, and the error text
                                // stays in Bledy.
                                if (!cecha.Zapisz())
                                {
                                    cecha.WypiszBledy();
                                    wynikOp.Bledy += "Błąd przy tworzeniu Cechy (" + wartosc + ") - " + Rozszerzenia.getBledy();
                                    Rozszerzenia.bledy = null;
                                    cecha.Dispose();
                                    cecha = null;
                                }
                            }

                            if (cecha != null)
                            {
                                // The feature is added to the item's feature collection with no
                                // check for an existing entry. Unlike the sales department case,
                                // earlier features are kept.
                                asor.Dane.Cechy.Add(cecha.Dane);
                                cecha.Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy ustawianiu Cechy (" + wartosc + ") - " + e.Message + ".\n";
                        }

                        break;
                    }
                case "Cecha-Usuń":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Only the item's own features are searched, by name and
                            // case-insensitively. A name that is not attached is ignored silently.
                            var cecha = asor.Dane.Cechy.FirstOrDefault(x => x.Nazwa.ToLower() == wartosc.ToLower());
                            if (cecha != null)
                            {
                                asor.Dane.Cechy.Remove(cecha);
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy ustawianiu Cechy (" + wartosc + ") - " + e.Message + ".\n";
                        }
                        break;
                    }
                case "StanMinimalny":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        Magazyn magazyn = null;
                        // When WybranyMagazyn is set, the warehouse is looked up with Znajdz first
                        // and then by exact Nazwa across all warehouses. If neither finds it, a
                        // message is recorded and the case ends. When it is empty, the first
                        // warehouse returned by Wszystkie() is used.
                        if (WybranyMagazyn != "")
                        {
                            var m = sfera.PodajObiektTypu<IMagazyny>().Znajdz(WybranyMagazyn);
                            if (m == null)
                            {
                                magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().Where(m2 => m2.Nazwa == WybranyMagazyn).FirstOrDefault();
                                if (magazyn == null)
                                {
                                    wynikOp.Bledy += "Nie znaleziono magazynu: " + WybranyMagazyn + ", dlatego nie ustawiono stanu minimalnego asortymentu \n";
                                    break;
                                }
                            }
                            else
                            {
                                magazyn = m.Dane;
                            }
                        }
                        else
                        {
                            magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().FirstOrDefault();
                        }

                        if (magazyn != null)
                        {
                            decimal tmp = new decimal();
                            // Unlike the price cases, "." is not swapped for "," here, so the text
                            // is parsed as given under the current culture. A failed parse records
                            // a message naming WybranyMagazyn.
                            if (decimal.TryParse(wartosc, out tmp))
                            {
                                tmp = decimal.Parse(wartosc);
                                asor.UstawStanMinimalny(magazyn, tmp);
                            }
                            else
                                wynikOp.Bledy += "Nie można było odczytać wartości dla pola StanMinimalny (" + WybranyMagazyn + ")\n";
                        }
                        else
                        {
                            wynikOp.Bledy += "Nie znaleziono magazynu podstawowego, dlatego nie ustawiono stanu minimalnego asortymentu \n";
                        }
                        break;
                    }
                case "StanOptymalny":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        Magazyn magazyn = null;
                        // Warehouse resolution is the same as for the minimum stock: Znajdz, then
                        // exact name, then the first warehouse when none is chosen.
                        if (WybranyMagazyn != "")
                        {
                            var m = sfera.PodajObiektTypu<IMagazyny>().Znajdz(WybranyMagazyn);
                            if (m == null)
                            {
                                magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().Where(m2 => m2.Nazwa == WybranyMagazyn).FirstOrDefault();
                                if (magazyn == null)
                                {
                                    wynikOp.Bledy += "Nie znaleziono magazynu: " + WybranyMagazyn + ", dlatego nie ustawiono stanu optymalnego asortymentu \n";
                                    break;
                                }
                            }
                            else
                            {
                                magazyn = m.Dane;
                            }
                        }
                        else
                        {
                            magazyn = sfera.PodajObiektTypu<IMagazyny>().Dane.Wszystkie().FirstOrDefault();
                        }

                        if (magazyn != null)
                        {
                            decimal tmp = new decimal();
                            // The optimal stock is parsed without separator replacement, then set
                            // for the resolved warehouse.
                            if (decimal.TryParse(wartosc, out tmp))
                            {
                                tmp = decimal.Parse(wartosc);
                                asor.UstawStanOptymalny(magazyn, tmp);
                            }
                            else
                                wynikOp.Bledy += "Nie można było odczytać wartości dla pola StanOptymalny(" + WybranyMagazyn + ")\n";
                        }
                        else
                        {
                            wynikOp.Bledy += "Nie znaleziono magazynu podstawowego, dlatego nie ustawiono stanu optymalnego asortymentu \n";
                        }
                        break;
                    }
                case "Domyślny średni czas dostawy dla dostawcy":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;

                        int tmp;
                        // An integer parse does not accept a separator. So "5" gives 5, while
                        // "5.0" is turned into "5,0", fails, and is recorded as not being a whole
                        // number.
                        if (int.TryParse(wartosc.Replace(".", ","), out tmp))
                        {
                            asor.Dane.LiczbaDniDoRealizacjiDostawcy = tmp;
                        }
                        else { wynikOp.Bledy += "DomyslnyTerminRealizacjiDostawcy: " + wartosc + " nie jest liczbą całkowitą\n"; }
                        break;
                    }
                case "Domyślny średni czas dostawy dla odbiorcy":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;

                        int tmp;
                        // Same integer rules for the customer delivery days. For example, "14" is
                        // stored as 14.
                        if (int.TryParse(wartosc.Replace(".", ","), out tmp))
                        {
                            asor.Dane.LiczbaDniDoRealizacjiOdbiorcy = tmp;
                        }
                        else { wynikOp.Bledy += "DomyslnyTerminRealizacjiOdbiorcy: " + wartosc + " nie jest liczbą całkowitą\n"; }
                        break;
                    }
                case "Stosuj symbol asortymentu jako domyślny u kontrahenta":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // The accepted tokens are 1, 0 and TAK, NIE, TRUE, FALSE in any case.
                            // Other text throws, and the throw is caught below with the column
                            // name in the message.
                            if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                            {
                                asor.Dane.StosujSymbolAsortymentuJakoDomyslnySymbolUDostawcy = true;
                            }
                            else
                            {
                                if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                                {
                                    asor.Dane.StosujSymbolAsortymentuJakoDomyslnySymbolUDostawcy = false;
                                }
                                else
                                {
                                    throw new Exception("Pole przyjmuje wartości: 0/1/TAK/NIE/TRUE/FALSE;  ");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Stosuj symbol asortymentu jako domyślny u kontrahenta\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Sposób rozbicia na partie":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Every branch compares the whole lower-cased text with listed
                            // phrases, with and without Polish diacritics. The matching enum is
                            // stored as a byte.
                            if (wartosc.ToLower() == "nie rozbijaj" || wartosc.ToLower() == "nierozbijaj" || wartosc.ToLower() == "brak")
                            {
                                asor.Dane.SposobRozbiciaNaPartie = (byte)SposobRozbiciaNaPartie.NieRozbijaj;
                            }
                            else
                            {
                                if (wartosc.ToLower() == "na jedną partię" || wartosc.ToLower() == "na jedna partie" || wartosc.ToLower() == "pojedyncza partia" || wartosc.ToLower() == "pojedynczapartia")
                                {
                                    asor.Dane.SposobRozbiciaNaPartie = (byte)SposobRozbiciaNaPartie.NaJednaPartie;
                                }
                                else
                                {
                                    if (wartosc.ToLower() == "na pojedyncze jednostki w partiach" || wartosc.ToLower() == "na pojedyncze jednostki" || wartosc.ToLower() == "pojedyncze jednostki" || wartosc.ToLower() == "pojedynczejednostki")
                                    {
                                        asor.Dane.SposobRozbiciaNaPartie = (byte)SposobRozbiciaNaPartie.NaPojedynczeJednostki;
                                    }
                                    else
                                    {
                                        if (wartosc.ToLower() == "ręcznie wprowadzane partie" || wartosc.ToLower() == "recznie wprowadzane partie" || wartosc.ToLower() == "recznie" || wartosc.ToLower() == "ręcznie" || wartosc.ToLower() == "partiepeczniewprowadzane")
                                        {
                                            asor.Dane.SposobRozbiciaNaPartie = (byte)SposobRozbiciaNaPartie.RecznieWprowadzanePartie;
                                        }
                                        else
                                        {
                                            throw new Exception("Nierozpoznany sposób rozbicia, należy podać nazwę z nexo, np. \"Na jedną partię\"");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Sposób rozbicia na partie\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Unikalność kodu dostawy":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // The first branch also accepts any text containing "brak
                            // sprawdzania", while the other two branches need an exact phrase.
                            if (wartosc.ToLower().Contains("brak sprawdzania") || wartosc.ToLower() == "brak sprawdzania unikalności" || wartosc.ToLower() == "brak sprawdzania unikalnosci" || wartosc.ToLower() == "brak")
                            {
                                asor.Dane.SprawdzajUnikalnoscNumerowPartii = (byte)SprawdzajUnikalnoscNumeruPartii.BrakSprawdzania;
                            }
                            else if (wartosc.ToLower() == "walidujcalosc" || wartosc.ToLower() == "unikalny w całej kartotece" || wartosc.ToLower() == "unikalny w calej kartotece")

                            {
                                asor.Dane.SprawdzajUnikalnoscNumerowPartii = (byte)SprawdzajUnikalnoscNumeruPartii.WalidujWCalosci;
                            }
                            else if (wartosc.ToLower() == "walidujwobrebieasortymentu" || wartosc.ToLower() == "unikalny w obrębie tego towaru" || wartosc.ToLower() == "unikalny w obrebie tego towaru")
                            {
                                asor.Dane.SprawdzajUnikalnoscNumerowPartii = (byte)SprawdzajUnikalnoscNumeruPartii.WalidujWObrebieAsortymentu;
                            }
                            else
                            {
                                throw new Exception("Nierozpoznany parametr, należy podać nazwę z nexo, np. \"Unikalny w całej kartotece\"");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Unikalność kodu dostawy\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Przy braku kodu dostaw":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Substring tests run in this order: "ostrzegaj", then "blokuj", then
                            // "nic". So "Nic nie rób" gives NieRob, but text that contains both
                            // "ostrzegaj" and "blokuj" selects Ostrzegaj.
                            if (wartosc.ToLower().Contains("ostrzegaj"))
                            {
                                asor.Dane.WymagajNumeruPartii = (byte)WymagajNumeruPartii.Ostrzegaj;
                            }
                            else if (wartosc.ToLower().Contains("blokuj"))

                            {
                                asor.Dane.WymagajNumeruPartii = (byte)WymagajNumeruPartii.Blokuj;
                            }
                            else if (wartosc.ToLower().Contains("nic nie rób") || wartosc.ToLower().Contains("nic nie rob") || wartosc.ToLower().Contains("nic"))
                            {
                                asor.Dane.WymagajNumeruPartii = (byte)WymagajNumeruPartii.NieRob;
                            }
                            else
                            {
                                throw new Exception("Nierozpoznany parametr, należy podać nazwę z nexo, np. \"Blokuj\"");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Przy braku kodu dostaw\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Domyślny termin ważności":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Only the expiry-control flag changes here; the number of days is set
                            // by the neighbouring column.
                            if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                            {
                                asor.Dane.TerminWaznosciKontrola = true;
                            }
                            else
                            {
                                if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                                {
                                    asor.Dane.TerminWaznosciKontrola = false;
                                }
                                else
                                {
                                    throw new Exception("Pole przyjmuje wartości: 0/1/TAK/NIE/TRUE/FALSE;  ");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Domyślny termin ważności\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Domyślny termin ważności (ilość dni)":
                    {
                        if (String.IsNullOrEmpty(wartosc))
                        {
                            break;
                        }

                        wartosc = wartosc.Replace(".", ",");

                        int terminDni = 0;

                        // A parsed day count also switches TerminWaznosciKontrola on. If both
                        // expiry columns are given, the one processed later decides the flag. As
                        // with delivery days, "30.0" fails the integer parse and is recorded.
                        if (int.TryParse(wartosc, out terminDni))
                        {
                            asor.Dane.TerminWaznosciKontrola = true;
                            asor.Dane.TerminWaznosciLiczbaDni = terminDni;
                        }
                        else
                        {
                            wynikOp.Bledy += "Błąd przy odczycie Kontrola terminu ważności (ilość dni).\n";
                        }

                        break;
                    }
                case "Przy braku terminu ważności":
                    {
                        if (String.IsNullOrEmpty(wartosc)) break;
                        try
                        {
                            // Same substring order as for missing delivery codes: warning is
                            // checked before blocking, and blocking before "nic".
                            if (wartosc.ToLower().Contains("ostrzegaj"))
                            {
                                asor.Dane.WymagajTerminuWaznosciPartii = (byte)WymagajTerminuWaznosciPartii.Ostrzegaj;
                            }
                            else if (wartosc.ToLower().Contains("blokuj"))
                            {
                                asor.Dane.WymagajTerminuWaznosciPartii = (byte)WymagajTerminuWaznosciPartii.Blokuj;
                            }
                            else if (wartosc.ToLower().Contains("nic nie rób") || wartosc.ToLower().Contains("nic"))
                            {
                                asor.Dane.WymagajTerminuWaznosciPartii = (byte)WymagajTerminuWaznosciPartii.NieRob;
                            }
                            else
                            {
                                throw new Exception("Nierozpoznany parametr, należy podać nazwę z nexo, np. \"Blokuj\"");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy polu \"Przy braku terminu ważności\": " + e.Message + "\n";
                        }
                        break;
                    }
                case "Najniższa cena sprzedaży netto":
                    {
                        if (String.IsNullOrEmpty(wartosc))
                            break;
                        // The value has the form "price;unit", for example "12,50;kg". The first
                        // part goes through CzyscCene. The optional second part picks an item unit
                        // by its symbol or any alias, case-insensitively. Without it, the base
                        // unit is used, and parts after the second are ignored.
                        var tab = wartosc.Split(';').ToList();
                        try
                        {
                            if (tab.Count > 0)
                            {
                                string cena = CzyscCene(tab[0]);
                                JednostkaMiaryAsortymentu wybranaJm = asor.Dane.PodstawowaJednostkaMiaryAsortymentu;
                                string jmStr = tab.Count > 1 ? tab[1] : null;
                                if (!String.IsNullOrEmpty(jmStr))
                                {
                                    var jmAsor = asor.Dane.JednostkiMiar.FirstOrDefault(x => x.JednostkaMiary.Symbol.ToLower() == jmStr.ToLower() || x.JednostkaMiary.Aliasy.Any(a => a.Alias.ToLower() == jmStr.ToLower()));
                                    // An unknown unit throws. The outer catch records it and no
                                    // price is written.
                                    if (jmAsor == null)
                                        throw new Exception("Asortyment nie posiada jednostki miary \"" + jmStr + "\"");
                                    wybranaJm = jmAsor;
                                }
                                decimal cenaD = new decimal();
                                if (decimal.TryParse(cena, out cenaD))
                                {
                                    try
                                    {
                                        // The item's unit entry is found again by matching the
                                        // underlying JednostkaMiary Id of the chosen entry.
                                        var jmAsortymentu = asor.Dane.JednostkiMiar.FirstOrDefault(x => x.JednostkaMiary.Id == wybranaJm.JednostkaMiary.Id);
                                        if (jmAsortymentu != null)
                                        {
                                            // If the unit has no lowest-price record yet, a new
                                            // one is created. It is added to the unit's
                                            // HistoryczneCeny and linked back to the unit before
                                            // any values are set.
                                            var hist = jmAsortymentu.NajnizszaCenaSprzedazy();
                                            if (hist == null)
                                            {
                                                hist = new HistorycznaCenaAsortymentu();
                                                jmAsortymentu.HistoryczneCeny.Add(hist);
                                                hist.JednostkaMiary = jmAsortymentu;
                                            }
                                            // The record is marked as entered by hand before the
                                            // net price is stored.
                                            hist.CenaWpisanaRecznie = true;
                                            hist.CenaNetto = cenaD;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        wynikOp.Bledy += "Błąd podczas ustawiania Najniższa cena sprzedaży netto: " + e.Message + "\n";
                                    }
                                }
                                else { wynikOp.Bledy += "Błąd przy odczycie Najniższa cena sprzedaży netto - wartość musi być liczbowa.\n"; };
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy Najniższa cena sprzedaży netto: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Najniższa cena sprzedaży brutto":
                    {
                        if (String.IsNullOrEmpty(wartosc))
                            break;
                        var tab = wartosc.Split(';').ToList();
                        try
                        {
                            if (tab.Count > 0)
                            {
                                string cena = CzyscCene(tab[0]);
                                // The gross case works with the item unit entry's own Id. That Id
                                // is matched against the JednostkaMiaryId of the records returned
                                // by NajnizszeCenySprzedazy().
                                int jmAsorId = asor.Dane.PodstawowaJednostkaMiaryAsortymentu.Id;
                                string jmStr = tab.Count > 1 ? tab[1] : null;
                                if (!String.IsNullOrEmpty(jmStr))
                                {
                                    var jmAsor = asor.Dane.JednostkiMiar.FirstOrDefault(x => x.JednostkaMiary.Symbol.ToLower() == jmStr.ToLower() || x.JednostkaMiary.Aliasy.Any(a => a.Alias.ToLower() == jmStr.ToLower()));
                                    if (jmAsor == null)
                                        throw new Exception("Asortyment nie posiada jednostki miary \"" + jmStr + "\"");
                                    jmAsorId = jmAsor.Id;
                                }
                                decimal cenaD = new decimal();
                                if (decimal.TryParse(cena, out cenaD))
                                {
                                    try
                                    {
                                        var histCeny = asor.Dane.NajnizszeCenySprzedazy().FirstOrDefault(x => x.JednostkaMiaryId == jmAsorId);
                                        // When no lowest-price record exists for the unit, nothing
                                        // is created and no message is recorded. This differs from
                                        // the net case, which creates a record.
                                        if (histCeny != null)
                                        {
                                            histCeny.CenaWpisanaRecznie = true;
                                            histCeny.CenaBrutto = cenaD;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        wynikOp.Bledy += "Błąd podczas ustawiania Najniższa cena sprzedaży brutto: " + e.Message + "\n";
                                    }
                                }
                                else { wynikOp.Bledy += "Błąd przy odczycie Najniższa cena sprzedaży brutto - wartość musi być liczbowa.\n"; };
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOp.Bledy += "Błąd przy Najniższa cena sprzedaży brutto: " + e.Message + "\n";
                        }
                        break;
                    }
                case "Usuń Towar":
                    {
                        // Deletion is honoured only when the row's item is being updated. This only sets
                        // CzyUsunac, and the deletion itself happens outside this method.
                        if (WyszukiwaczUstawienia.RealizowanaOperacja == ERodzajDokonywanejOperacji.Aktualizacja)
                        {
                            // An empty value matches no token here, so it records the
                            // invalid-value message. CzyUsunac keeps whatever value the new result
                            // object started with.
                            if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                            {
                                wynikOp.CzyUsunac = true;
                            }
                            else
                            {
                                if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                                {
                                    wynikOp.CzyUsunac = false;
                                }
                                else
                                {
                                    wynikOp.Bledy += "Błędna wartość pola Usuń - musi być: 0/1/TAK/NIE/TRUE/FALSE;  ";
                                }
                            }
                        }
                        else { wynikOp.Bledy += "Wartość pola UsunTowar jest pomijana przy imporcie.\n"; }

                        break;
                    }
                    #endregion
            }

            // After the switch, these helpers always run in this fixed order with the same
            // arguments, whether or not a case above matched. An exception thrown inside the
            // switch, such as an empty or taken Symbol, leaves the method before any of them run.
            PrzeszukajJm(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajDoSklepu(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajFlagi(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajSkladniki(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajProdDostOdbDoUsuwania(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajProducent(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajDostawcaPodstawowy(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajIntrastat(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajZdjecia(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajPolaStd(parametr, wartosc, ref asor, wynikOp);
            PrzeszukajPolaAdv(parametr, wartosc, ref asor, wynikOp);
            return wynikOp;
        }
    }
}

/*
 * Applies spreadsheet columns about an item's suppliers, producer and recipients to an assortment
 * object that is passed by reference. Each public method switches on the column key in parametr
 * and uses the cell text in wartosc. Unknown keys fall through to an empty default, so the same
 * key can be offered to several handlers. Failures do not propagate: each is turned into a line
 * appended to wynikOperacji.Bledy, and processing of the item continues. Within
 * PrzeszukajDostawcaPodstawowy, DostawcaPodstawowy-SymbolPodmiotu must be handled before the other
 * keys, because every other setter requires asor.Dostawcy.Podstawowy to be set already.
 */
using System;
using System.Linq;
using Entities = InsERT.Mox.ObiektyBiznesowe;
using Kernel = InsERT.Moria.ModelDanych;
using System.Data;
using System.Linq.Expressions;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Klienci;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Handles one DostawcaPodstawowy-* column for the item's primary supplier. An empty or
        /// null wartosc leaves the item untouched and records no error. Every setter other than
        /// SymbolPodmiotu throws inside its own try when there is no primary supplier yet. The
        /// catch turns that into an error line telling the user to define the supplier first.
        /// </summary>
        public static void PrzeszukajDostawcaPodstawowy(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "DostawcaPodstawowy-SymbolPodmiotu":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The NIP comparison uses a normalised copy with spaces and dashes
                        // removed, so "123-456-78 90" is compared as "1234567890". The signature
                        // comparison still uses the original text.
                        string wartoscBezKresek = wartosc.Replace(" ", "").Replace("-", "");
                        // Matches either the full signature, compared case-insensitively, or the
                        // normalised NIP. If several subjects match, FirstOrDefault takes the
                        // first one the data source returns.
                        var podmiot = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == wartosc.ToLower()
                        || p.NIP == wartoscBezKresek).FirstOrDefault();
                        if (podmiot != null)
                        {
                            try
                            {
                                // Adds the subject as a supplier only when the item has no
                                // per-subject data row for it yet. Re-importing the same supplier
                                // therefore does not add it twice.
                                if (!asor.Dane.DaneAsortymentuDlaPodmiotow.Any(d => d.Podmiot.Id == podmiot.Id))
                                    asor.Dostawcy.Dodaj(podmiot);

                                // First() expects a per-subject row for this subject to exist at
                                // this point. If none does, it throws, and the catch below reports
                                // the failure.
                                var dostawcaPodstawowy = asor.Dane.DaneAsortymentuDlaPodmiotow.Where(d => d.Podmiot.Id == podmiot.Id).First();
                                asor.Dostawcy.Podstawowy = dostawcaPodstawowy;
                            }
                            catch (Exception exp)
                            {
                                // Only exceptions from adding or assigning land here. An unknown
                                // supplier is reported separately in the else branch.
                                wynikOperacji.Bledy += "Bład podczas ustawiania DostawcaPodstawowy-SymbolPodmiotu: " + exp.Message + "\n";
                            }
                        }
                        else
                        {
                            wynikOperacji.Bledy += "Błąd przy ustawianiu DostawcaPodstawowy-SymbolPodmiotu - nie znaleziono takiego dostawcy w bazie (" + wartosc + ").\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-Usuń":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            // The cell is interpreted by GetBoolValue with true as its second
                            // argument. Deletion happens only when the result is exactly true, so
                            // false or null leave the supplier in place.
                            bool? usun = GetBoolValue(wartosc, true);
                            if (usun == true)
                            {
                                var dp = asor.Dostawcy.Podstawowy;
                                // Removal goes through the subject of the current primary
                                // supplier. It is removed from the item's suppliers collection
                                // rather than the primary link being cleared.
                                asor.Dostawcy.Usun(dp.Podmiot);
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas operacji DostawcaPodstawowy-Usuń: " + e.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-SymbolUKontrahenta":
                    // When the global search key is SymbolDostawcy, this column is ignored
                    // entirely and no error is recorded, even if the cell is filled.
                    if (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy)
                    {
                        if (!String.IsNullOrEmpty(wartosc))
                        {
                            try
                            {
                                if (asor.Dostawcy.Podstawowy == null)
                                {
                                    // This message is reused by every setter below. Throwing it
                                    // inside the try means it reaches the same error line as other
                                    // failures of the setter.
                                    throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                }
                                asor.Dostawcy.Podstawowy.Symbol = wartosc;
                            }
                            catch (Exception e)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-SymbolUKontrahenta: " + e.Message + "\n";
                            }
                        }
                    }
                    break;
                case "DostawcaPodstawowy-NazwaUKontrahenta":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (asor.Dostawcy.Podstawowy == null)
                            {
                                throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                            }
                            // Stores the cell text as given. No trimming or length handling is
                            // done here.
                            asor.Dostawcy.Podstawowy.Nazwa = wartosc;
                        }
                        catch (Exception exp)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-NazwaUKontrahenta: " + exp.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-Ocena":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (asor.Dostawcy.Podstawowy == null)
                            {
                                throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                            }
                            // The name is matched against delivery qualities after trimming the
                            // cell and lowering both sides. For example, " Dobra " matches a
                            // quality named "dobra". Only the first match is used.
                            var jakoscDostawy = jakosciDostaw.Dane.Wszystkie().Where(x=>x.Nazwa.ToLower()==wartosc.Trim().ToLower()).FirstOrDefault();
                            if (jakoscDostawy != null)
                            {
                                asor.Dostawcy.Podstawowy.JakoscDostawy = jakoscDostawy;
                            }
                            else
                            {
                                // The thrown message ends up appended after the "Ocena" prefix in
                                // the catch below.
                                throw new Exception("nie znaleziono jakości dostawy o nazwie [" + wartosc + "]. Należy dodać ją do nexo.");
                            }

                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-Ocena: " + e.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-TerminRealizacji":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // CzyWartoscDoResetowania decides whether the cell is a reset marker. If
                        // it is, the delivery time is cleared to null instead of being parsed as a
                        // number.
                        if (CzyWartoscDoResetowania(wartosc))
                        {
                            try
                            {
                                if (asor.Dostawcy.Podstawowy == null)
                                {
                                    throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                }
                                asor.Dostawcy.Podstawowy.SredniCzasDostawy = null;
                            }
                            catch (Exception exp)
                            {
                                wynikOperacji.Bledy += "Błąd czyszczeniu pola DostawcaPodstawowy-TerminRealizacji: " + exp.Message + "\n";
                            }

                        }
                        else
                        {
                            int dostawcaPodstawowyCzasDostawy;
                            // Only whole numbers parse. A value such as "5.5" or "5 dni" fails
                            // TryParse, and the read error is recorded without touching the
                            // supplier.
                            if (int.TryParse(wartosc, out dostawcaPodstawowyCzasDostawy))
                            {
                                try
                                {
                                    if (asor.Dostawcy.Podstawowy == null)
                                    {
                                        throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                    }
                                    asor.Dostawcy.Podstawowy.SredniCzasDostawy = dostawcaPodstawowyCzasDostawy;
                                }
                                catch (Exception exp)
                                {
                                    wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowyCzasDostawy: " + exp.Message + "\n";
                                }
                            }
                            else
                                wynikOperacji.Bledy += "Błąd przy odczycie DostawcaPodstawowy-TerminRealizacji.\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-Uwagi":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (asor.Dostawcy.Podstawowy == null)
                            {
                                throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                            }
                            // Notes replace the previous value; they are not appended.
                            asor.Dostawcy.Podstawowy.Uwagi = wartosc;
                        }
                        catch (Exception exp)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-Uwagi: " + exp.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-CenaDeklarowanaNetto":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The cell is cleaned by CzyscCene before parsing. Decimal.TryParse then
                        // uses the current culture, so the decimal separator follows the machine's
                        // regional settings.
                        wartosc = CzyscCene(wartosc);
                        // The initial 1 is never used. TryParse always overwrites the out variable
                        // and sets it to 0 when parsing fails.
                        decimal cena = 1;
                        if (Decimal.TryParse(wartosc, out cena))
                        {
                            try
                            {
                                if (asor.Dostawcy.Podstawowy == null)
                                {
                                    throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                }

                                asor.Dostawcy.Podstawowy.CenaDeklarowana = cena;
                                // Netto and Brutto share the same CenaDeklarowana field and differ
                                // only in this flag. If both columns are filled, the one processed
                                // later decides both the price and the flag.
                                asor.Dostawcy.Podstawowy.CenaBrutto = false;
                            }
                            catch (Exception e)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-CenaDeklarowanaNetto: " + e.Message + "\n";
                            }
                        }
                        else
                            wynikOperacji.Bledy += "Błąd przy odczycie DostawcaPodstawowy-CenaDeklarowanaNetto - wartość musi być liczbowa.\n";
                    }
                    break;
                case "DostawcaPodstawowy-CenaDeklarowanaBrutto":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        wartosc = CzyscCene(wartosc);
                        decimal cena = 1;
                        if (Decimal.TryParse(wartosc, out cena))
                        {
                            try
                            {
                                if (asor.Dostawcy.Podstawowy == null)
                                {
                                    throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                }
                                asor.Dostawcy.Podstawowy.CenaDeklarowana = cena;
                                // Marks the declared price as gross. A later Netto column would
                                // switch the flag back to net.
                                asor.Dostawcy.Podstawowy.CenaBrutto = true;
                            }
                            catch (Exception exp)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-CenaDeklarowanaBrutto: " + exp.Message + "\n";
                            }
                        }
                        else
                            wynikOperacji.Bledy += "Błąd przy odczycie DostawcaPodstawowy-CenaDeklarowanaBrutto - wartość musi być liczbowa.\n";
                    }
                    break;
                case "DostawcaPodstawowy-CenaDeklarowanaWaluta":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (asor.Dostawcy.Podstawowy == null)
                            {
                                throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                            }
                            // The currency is looked up by symbol, compared case-insensitively, so
                            // "eur" finds "EUR". The lookup runs only after the primary-supplier
                            // check has passed.
                            var waluta = walutyManager.Dane.Wszystkie().Where(w => w.Symbol.ToLower() == wartosc.ToLower()).FirstOrDefault();
                            if (waluta != null)
                            {
                                asor.Dostawcy.Podstawowy.WalutaCenyDeklarowanej = waluta;
                            }
                            else
                            {
                                throw new Exception("Nie znaleziono w nexo waluty o symbolu " + wartosc);
                            }
                        }
                        catch (Exception exp)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania waluty ceny deklarowanej: " + exp.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-RodzajRabatu":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (asor.Dostawcy.Podstawowy == null)
                            {
                                throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                            }
                            // The codes are compared case-sensitively and without trimming. "kc"
                            // or "KC " fall through to the exception listing the accepted codes.
                            if (wartosc == "KC")
                            {
                                // The enum is stored as a byte in RodzajDeklarowanegoRabatu. Rabat
                                // below compares against the same byte values.
                                asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KUpust;
                            }
                            else if (wartosc == "PC")
                            {
                                asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                            }
                            else if (wartosc == "KW")
                            {
                                asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KWartosciowy;
                            }
                            else if (wartosc == "PW")
                            {
                                asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy;
                            }
                            else
                            {
                                throw new Exception("Nie podano dostępnego rodzaju rabatu (KC/PC/KW/PW)");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-RodzajRabatu: " + e.Message + "\n";
                        }
                    }
                    break;
                case "DostawcaPodstawowy-Rabat":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // CzyscCene is reused for the discount, so the same cleaning and
                        // culture-dependent parsing as for prices apply.
                        wartosc = CzyscCene(wartosc);
                        decimal rabat = 1;
                        if (Decimal.TryParse(wartosc, out rabat))
                        {
                            try
                            {
                                if (asor.Dostawcy.Podstawowy == null)
                                {
                                    throw new Exception("Najpierw zdefiniuj dostawcę używając DostawcaPodstawowy-SymbolPodmiotu\"");
                                }
                                // When no discount kind is set yet, PUpust is assumed and stored.
                                // If this column is handled before RodzajRabatu, the scaling below
                                // is decided by that default, and a later RodzajRabatu value does
                                // not rescale the stored discount.
                                if (asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu == null)
                                    asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                                if (asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust
                                    || asor.Dostawcy.Podstawowy.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy)
                                {
                                    // For the P kinds, a value above 1 is read as a percentage and
                                    // divided by 100. So "15" is stored as 0.15, while "0.15" and
                                    // "1" are stored unchanged. For the K kinds the number is
                                    // stored as given.
                                    if (rabat > 1)
                                        rabat = rabat / 100;
                                }
                                // The value is stored after optional scaling. Negative or very
                                // large numbers are not range-checked here.
                                asor.Dostawcy.Podstawowy.RabatDeklarowany = rabat;
                            }
                            catch (Exception e)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania DostawcaPodstawowy-Rabat: " + e.Message + "\n";
                            }
                        }
                        else
                        {
                            // Unlike the setter errors, a parse failure is recorded without
                            // checking whether a primary supplier exists.
                            wynikOperacji.Bledy += "Błąd przy odczycie DostawcaPodstawowy-Rabat - wartość musi być liczbowa.\n";
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the removal columns for producer, supplier and recipient. Each removal runs only
        /// for a non-empty cell, and every failure is appended to wynikOperacji.Bledy. Supplier and
        /// recipient are located with the same signature-or-NIP lookup used for
        /// DostawcaPodstawowy-SymbolPodmiotu.
        /// </summary>
        public static void PrzeszukajProdDostOdbDoUsuwania(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "Producent-Usuń":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            // As with DostawcaPodstawowy-Usuń, only an exact true from
                            // GetBoolValue triggers removal.
                            bool? usun = GetBoolValue(wartosc, true);
                            if (usun == true)
                            {
                                // Removes the producer of the item.
                                asor.Producent.Usun();
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas operacji Producent-Usuń: " + e.Message + "\n";
                        }
                    }
                    break;
                case "Dostawca-Usuń":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            // Spaces and dashes are stripped so that a NIP written with separators
                            // still matches.
                            string wartoscBezKresek = wartosc.Replace(" ", "").Replace("-", "");
                            // The cell names the supplier to remove directly, by full signature
                            // (case-insensitive) or NIP. It is not tied to the primary supplier,
                            // so any supplier of the item can be targeted.
                            var dostawca = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == wartosc.ToLower()
                            || p.NIP == wartoscBezKresek).FirstOrDefault();

                            if (dostawca != null)
                            {
                                asor.Dostawcy.Usun(dostawca);
                            }
                            else
                            {
                                // Throwing here routes a missing subject through the shared catch,
                                // so the error line starts with the Dostawca-Usuń prefix.
                                throw new Exception("Nie znaleziono takiego dostawcy w bazie ("+wartosc+")");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas operacji Dostawca-Usuń: " + e.Message + "\n";
                        }
                    }
                    break;
                case "Odbiorca-Usuń":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            // Same normalisation as for suppliers, applied to the recipient
                            // lookup.
                            string wartoscBezKresek = wartosc.Replace(" ", "").Replace("-", "");
                            var odbiorca = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == wartosc.ToLower()
                            || p.NIP == wartoscBezKresek).FirstOrDefault();

                            if (odbiorca != null)
                            {
                                // Removes the matched subject from the item's recipients, leaving
                                // its suppliers unchanged even if the same subject is also one of
                                // them.
                                asor.Odbiorcy.Usun(odbiorca);
                            }
                            else
                            {
                                throw new Exception("Nie znaleziono takiego odbiorcy w bazie (" + wartosc + ")");
                            }
                        }
                        catch (Exception e)
                        {
                            wynikOperacji.Bledy += "Błąd podczas operacji Odbiorca-Usuń: " + e.Message + "\n";
                        }
                    }
                    break;
                // Keys not handled here are ignored silently and leave the item unchanged, so
                // other handlers can process them.
                default:
                    break;
            }
        }
    }
}

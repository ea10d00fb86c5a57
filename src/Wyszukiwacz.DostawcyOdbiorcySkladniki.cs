/*
 * Applies the supplier, customer and kit-component columns of one imported spreadsheet row to an
 * assortment item (IAsortyment) in InsERT nexo. The two Dodaj_ methods read every row cell whose
 * column is mapped in the schemat list to a supplier or customer field. They find the business
 * entity by full signature or tax number, reuse or create the item's entry for that entity, and
 * overwrite only the fields that hold usable values. PrzeszukajSkladniki handles one "parameter =
 * value" pair that adds, updates or removes a kit component. All problems go into the returned or
 * given WynikOperacji.Bledy text instead of being thrown to the caller.
 */
using System;
using System.Linq;
using ApiNexoDodatki2;
using System.Data;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Moria.Waluty;
using System.Collections.Generic;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Reads the supplier cells of one row and writes them onto the item's supplier entry, then
        /// returns the collected messages. Any exception thrown inside the outer try, such as an
        /// unknown entity or a schemat list shorter than the row, ends the method and replaces all
        /// messages collected so far with one supplier error. Changes are made on the object passed
        /// in, and no save is called here.
        /// </summary>
        public static WynikOperacji Dodaj_DodajDostawce(ref IAsortyment asor, DataRow dTableRow, List<DGVRow> schemat)
        {
            WynikOperacji wynikOperacji = new WynikOperacji();
            // Dostawca
            string Dostawca_SymbolPodmiotu = null;
            // Unlike the other text fields this starts as "" and not null, so the check on the
            // symbol-without-entity case sees a value only when a column actually filled it.
            string Dostawca_SymbolUKontrahenta = "";
            string Dostawca_NazwaUKontrahenta = null;
            string Dostawca_Ocena = null;
            string Dostawca_Uwagi = null;
            // The -1 values mean the cell was not read or held no number. Later steps only apply
            // numbers greater than -1, so an empty, absent or wrong cell leaves the existing value
            // in nexo as it is.
            int Dostawca_TerminRealizacji = -1;
            decimal Dostawca_CenaDeklarowanaNetto = -1;
            decimal Dostawca_CenaDeklarowanaBrutto = -1;
            string Dostawca_CenaDeklarowanaWaluta = null;
            string Dostawca_RodzajRabatu = null;
            decimal Dostawca_Rabat = -1;
            try
            {
                // Info: Odczyt Dostawcy
                for (int i = 0; i < dTableRow.ItemArray.Length; i++)
                {
                    // Column i of the row is matched to schemat[i] by position, so the schema list
                    // must have at least as many entries as the row has cells. Column names are
                    // compared with exact, case-sensitive string equality.
                    var wybranePoleString = schemat[i].schemat.WybranePole.ToString();
                    if (wybranePoleString.Equals("Dostawca-SymbolPodmiotu"))
                    {
                        Dostawca_SymbolPodmiotu = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Dostawca-SymbolUKontrahenta"))
                    {
                        Dostawca_SymbolUKontrahenta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Dostawca-NazwaUKontrahenta"))
                    {
                        Dostawca_NazwaUKontrahenta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Dostawca-Uwagi"))
                    {
                        Dostawca_Uwagi = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Dostawca-TerminRealizacji"))
                    {
                        var tmp = dTableRow.ItemArray[i].ToString();
                        // An empty cell is skipped and keeps -1. A failed TryParse still writes 0
                        // through its out parameter, so the value is set back to -1 to keep a bad
                        // cell from being applied as zero days.
                        if (!String.IsNullOrEmpty(tmp) && !Int32.TryParse(tmp, out Dostawca_TerminRealizacji))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Dostawca-TerminRealizacji, wymagana wartość liczbowa całkowita." + "\n";
                            Dostawca_TerminRealizacji = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Dostawca-CenaDeklarowanaNetto"))
                    {
                        // CzyscCene's result is parsed with decimal.TryParse under the current
                        // culture. As with the term, a failed parse leaves 0 behind, so it is
                        // reset to -1.
                        string tmp = CzyscCene(dTableRow.ItemArray[i].ToString());
                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Dostawca_CenaDeklarowanaNetto))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Dostawca-CenaDeklarowanaNetto, wymagana wartość liczbowa." + "\n";
                            Dostawca_CenaDeklarowanaNetto = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Dostawca-CenaDeklarowanaBrutto"))
                    {
                        var tmp = CzyscCene(dTableRow.ItemArray[i].ToString());
                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Dostawca_CenaDeklarowanaBrutto))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Dostawca-CenaDeklarowanaBrutto, wymagana wartość liczbowa." + "\n";
                            Dostawca_CenaDeklarowanaBrutto = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Dostawca-CenaDeklarowanaWaluta"))
                    {
                        Dostawca_CenaDeklarowanaWaluta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Dostawca-RodzajRabatu"))
                    {
                        // The discount kind is upper-cased and its spaces are removed, so "k c"
                        // becomes "KC". An unrecognised value is reported here and again when the
                        // fields are applied.
                        Dostawca_RodzajRabatu = dTableRow.ItemArray[i].ToString().ToUpper().Replace(" ", "");
                        if (Dostawca_RodzajRabatu != "" && Dostawca_RodzajRabatu != "KC" && Dostawca_RodzajRabatu != "PC" && Dostawca_RodzajRabatu != "KW" && Dostawca_RodzajRabatu != "PW")
                        {
                            wynikOperacji.Bledy += "Błąd przy polu Dostawca-RodzajRabatu, należ podać jedną z wartości: KC/PC/KW/PW." + "\n";
                        }
                    }
                    else if (wybranePoleString.Equals("Dostawca-Rabat"))
                    {
                        var tmp = CzyscCene(dTableRow.ItemArray[i].ToString());
                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Dostawca_Rabat))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Dostawca-Rabat, wymagana wartość liczbowa." + "\n";
                            Dostawca_Rabat = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Dostawca-Ocena"))
                    {
                        Dostawca_Ocena = dTableRow.ItemArray[i].ToString().Trim();
                    }
                }

                // An entity symbol made only of spaces counts as absent here and falls through to
                // the else-if. That branch tests for exactly "", so it does not report it either.
                if (!String.IsNullOrWhiteSpace(Dostawca_SymbolPodmiotu))
                {
                    // The same cell is also tried as a tax number with spaces and hyphens removed,
                    // for example "123-456-78-90" becomes "1234567890", and that is compared with
                    // the stored NIP.
                    string nipBezKresek = Dostawca_SymbolPodmiotu.Replace(" ", "").Replace("-", "");
                    // The first entity whose full signature matches case-insensitively, or whose
                    // NIP equals the cleaned number, is used. With several matches, the others are
                    // ignored.
                    Podmiot dostawca = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == Dostawca_SymbolPodmiotu.ToLower() || p.NIP == nipBezKresek ).FirstOrDefault();
                    if (dostawca != null)
                    {
                        // An existing supplier entry for this entity is reused, so importing the
                        // same row twice updates the entry instead of adding a second one.
                        DaneAsortymentuDlaPodmiotu asortymentDlaPodmiotu = asor.Dane.Dostawcy().FirstOrDefault(d => d.Podmiot.Id == dostawca.Id);
                        if (asortymentDlaPodmiotu == null)
                        {
                            asortymentDlaPodmiotu = asor.Dostawcy.Dodaj(dostawca);
                        }

                        // When items are looked up by supplier symbol, the symbol at the supplier
                        // is left unchanged even if the cell holds one.
                        if (!String.IsNullOrWhiteSpace(Dostawca_SymbolUKontrahenta) && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy)
                        {
                                asortymentDlaPodmiotu.Symbol = Dostawca_SymbolUKontrahenta;
                        }

                        if (!String.IsNullOrWhiteSpace(Dostawca_NazwaUKontrahenta))
                        {
                            asortymentDlaPodmiotu.Nazwa = Dostawca_NazwaUKontrahenta;
                        }

                        if (!String.IsNullOrWhiteSpace(Dostawca_Uwagi))
                        {
                            asortymentDlaPodmiotu.Uwagi = Dostawca_Uwagi;
                        }

                        if (Dostawca_TerminRealizacji > -1)
                        {
                            asortymentDlaPodmiotu.SredniCzasDostawy = Dostawca_TerminRealizacji;
                        }

                        // Net and gross prices share one field and a flag. If both cells are
                        // filled, the gross block runs last and wins, so CenaBrutto ends up true.
                        if (Dostawca_CenaDeklarowanaNetto > -1)
                        {
                            asortymentDlaPodmiotu.CenaDeklarowana = Dostawca_CenaDeklarowanaNetto;
                            asortymentDlaPodmiotu.CenaBrutto = false;
                        }

                        if (Dostawca_CenaDeklarowanaBrutto > -1)
                        {
                            asortymentDlaPodmiotu.CenaDeklarowana = Dostawca_CenaDeklarowanaBrutto;
                            asortymentDlaPodmiotu.CenaBrutto = true;
                        }

                        // The currency is matched by symbol, case-insensitively. The inner try
                        // keeps an unknown currency from stopping the remaining fields: the throw
                        // below is caught right away and only adds a message.
                        if (!String.IsNullOrWhiteSpace(Dostawca_CenaDeklarowanaWaluta))
                        {
                            try
                            {
                                Waluta waluta = walutyManager.Dane.Wszystkie().Where(w => w.Symbol.ToLower() == Dostawca_CenaDeklarowanaWaluta.ToLower()).FirstOrDefault();

                                if (waluta != null)
                                {
                                    asortymentDlaPodmiotu.WalutaCenyDeklarowanej = waluta;
                                }
                                else
                                {
                                    throw new Exception("Nie znaleziono w nexo waluty o symbolu "+ Dostawca_CenaDeklarowanaWaluta);
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania waluty ceny deklarowanej: " + ex.Message + "\n";
                            }
                        }

                        // The kind was already checked while reading. The else branch repeats that
                        // message, without a newline, for a value outside KC/PC/KW/PW, and leaves
                        // the stored kind as it was.
                        if (!String.IsNullOrWhiteSpace(Dostawca_RodzajRabatu))
                        {
                            if (Dostawca_RodzajRabatu == "KC")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KUpust;
                            }
                            else if (Dostawca_RodzajRabatu == "PC")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                            }
                            else if (Dostawca_RodzajRabatu == "KW")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KWartosciowy;
                            }
                            else if (Dostawca_RodzajRabatu == "PW")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania Dostawca-RodzajRabatu: Nie podano dostępnego rodzaju rabatu (KC/PC/KW/PW)";
                            }
                        }
                        // When the entry has no discount kind, PUpust is set before the rate is
                        // stored. For the two percentage kinds (PUpust, PWartosciowy), a rate
                        // above 1 counts as whole percents: 15 becomes 0.15, while 1 and 0.5 stay
                        // as they are. The other two kinds keep the number unchanged.
                        if (Dostawca_Rabat > -1)
                        {
                            if (asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == null)
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                            }
                            if (asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust || asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy)
                            {
                                if (Dostawca_Rabat > 1) Dostawca_Rabat = Dostawca_Rabat / 100;
                            }
                            asortymentDlaPodmiotu.RabatDeklarowany = Dostawca_Rabat;
                                
                        }

                        // The rating is the name of a delivery quality defined in nexo, matched
                        // case-insensitively after the cell was trimmed. A missing name adds a
                        // message with no trailing newline and leaves the entry's quality as it
                        // was.
                        if (!String.IsNullOrWhiteSpace(Dostawca_Ocena))
                        {
                            JakoscDostawy jakosc = jakosciDostaw.Dane.Wszystkie().Where(x => x.Nazwa.ToLower() == Dostawca_Ocena.ToLower()).FirstOrDefault();
                            if (jakosc != null)
                            {
                                asortymentDlaPodmiotu.JakoscDostawy = jakosc;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania Dostawca-Ocena - nie znaleziono jakości dostawy o nazwie [" + Dostawca_Ocena + "]. Należy dodać ją do nexo.";
                            }
                        }
                    }
                    else
                    {
                        // This exception goes to the outer catch, which replaces everything
                        // collected so far with this single error.
                        throw new Exception("Nie można ustawić Dostawcy " + Dostawca_SymbolPodmiotu + ", ponieważ podmiot o takim symbolu nie istnieje");
                    }
                }
                else if (Dostawca_SymbolPodmiotu == "" && Dostawca_SymbolUKontrahenta != "" && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy)
                {
                    throw new Exception("Aby ustawić symbol u dostawcy, należy podać również symbol podmiotu, który jest dostawcą (pole Dostawca-SymbolPodmiotu)");
                }
            }
            catch (Exception e)
            {
                // Plain assignment, not +=, so earlier read errors for this row are discarded in
                // favour of this one.
                wynikOperacji.Bledy = "Błąd przy ustawianiu Dostawcy: " + e.Message + "\n";
            }
            return wynikOperacji;
        }

        /// <summary>
        /// Mirrors the supplier method for the customer role, using the same column-to-field
        /// reading, entity lookup and field rules. It differs in its starting values, in how the
        /// existing entry is found, and in asor.Odbiorcy.Dodaj creating the entry when none exists.
        /// </summary>
        public static WynikOperacji Dodaj_DodajOdbiorce(ref IAsortyment asor, DataRow dTableRow, List<DGVRow> schemat)
        {
            WynikOperacji wynikOperacji = new WynikOperacji();
            // Odbiorca
            string Odbiorca_SymbolPodmiotu = "";
            // All customer text fields start as "", so the empty-symbol check further down also
            // fires when no entity column is mapped at all.
            string Odbiorca_SymbolUKontrahenta = "";
            string Odbiorca_NazwaUKontrahenta = "";
            string Odbiorca_Ocena = "";
            string Odbiorca_Uwagi = "";
            int Odbiorca_TerminRealizacji = -1;
            decimal Odbiorca_CenaDeklarowanaNetto = -1;
            decimal Odbiorca_CenaDeklarowanaBrutto = -1;
            // The currency defaults to "PLN". Because of that, every found customer entry gets a
            // currency lookup even when no currency column is mapped. An empty mapped cell
            // replaces the default and skips the lookup.
            string Odbiorca_CenaDeklarowanaWaluta = "PLN";
            string Odbiorca_RodzajRabatu = "";
            decimal Odbiorca_Rabat = -1;
            try
            {
                //Informacje o odbiorcy
                for (int i = 0; i < dTableRow.ItemArray.Length; i++)
                {
                    // Position-based matching of columns to schemat entries, as in the supplier
                    // method.
                    var wybranePoleString = schemat[i].schemat.WybranePole.ToString();
                    if (wybranePoleString.Equals("Odbiorca-SymbolPodmiotu"))
                    {
                        Odbiorca_SymbolPodmiotu = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Odbiorca-SymbolUKontrahenta"))
                    {
                        Odbiorca_SymbolUKontrahenta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Odbiorca-NazwaUKontrahenta"))
                    {
                        Odbiorca_NazwaUKontrahenta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Odbiorca-Uwagi"))
                    {
                        Odbiorca_Uwagi = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Odbiorca-TerminRealizacji"))
                    {
                        var tmp = dTableRow.ItemArray[i].ToString();
                        // Same handling as for suppliers: an empty cell keeps -1, and an
                        // unparsable one is reset from TryParse's 0 back to -1.
                        if (!String.IsNullOrEmpty(tmp) && !Int32.TryParse(tmp, out Odbiorca_TerminRealizacji))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Odbiorca-TerminRealizacji, wymagana wartość liczbowa całkowita." + "\n";
                            Odbiorca_TerminRealizacji = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Odbiorca-CenaDeklarowanaNetto"))
                    {
                        string tmp = CzyscCene(dTableRow.ItemArray[i].ToString());
                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Odbiorca_CenaDeklarowanaNetto))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Odbiorca-CenaDeklarowanaNetto, wymagana wartość liczbowa." + "\n";
                            Odbiorca_CenaDeklarowanaNetto = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Odbiorca-CenaDeklarowanaBrutto"))
                    {
                        var tmp = CzyscCene(dTableRow.ItemArray[i].ToString());

                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Odbiorca_CenaDeklarowanaBrutto))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Odbiorca-CenaDeklarowanaBrutto, wymagana wartość liczbowa." + "\n";
                            Odbiorca_CenaDeklarowanaBrutto = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Odbiorca-CenaDeklarowanaWaluta"))
                    {
                        Odbiorca_CenaDeklarowanaWaluta = dTableRow.ItemArray[i].ToString();
                    }
                    else if (wybranePoleString.Equals("Odbiorca-RodzajRabatu"))
                    {
                        // Normalised the same way as the supplier kind: upper-cased and with
                        // spaces removed.
                        Odbiorca_RodzajRabatu = dTableRow.ItemArray[i].ToString().ToUpper().Replace(" ", "");
                        if (Odbiorca_RodzajRabatu != "" && Odbiorca_RodzajRabatu != "KC" && Odbiorca_RodzajRabatu != "PC" && Odbiorca_RodzajRabatu != "KW" && Odbiorca_RodzajRabatu != "PW")
                        {
                            wynikOperacji.Bledy += "Błąd przy polu Odbiorca-RodzajRabatu, należ podać jedną z wartości: KC/PC/KW/PW." + "\n";
                        }
                    }
                    else if (wybranePoleString.Equals("Odbiorca-Rabat"))
                    {
                        var tmp = CzyscCene(dTableRow.ItemArray[i].ToString());

                        if (!string.IsNullOrEmpty(tmp) && !decimal.TryParse(tmp, out Odbiorca_Rabat))
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie Odbiorca-Rabat, wymagana wartość liczbowa." + "\n";
                            Odbiorca_Rabat = -1;
                        }
                    }
                    else if (wybranePoleString.Equals("Odbiorca-Ocena"))
                    {
                        Odbiorca_Ocena = dTableRow.ItemArray[i].ToString().Trim();
                    }
                }

                if (!String.IsNullOrWhiteSpace(Odbiorca_SymbolPodmiotu))
                {
                    // Same two-way lookup as for suppliers: full signature case-insensitively, or
                    // the NIP with spaces and hyphens removed.
                    string nipBezKresek = Odbiorca_SymbolPodmiotu.Replace(" ", "").Replace("-", "");
                    Podmiot odbiorca = podmiotyManager.Dane.Wszystkie().Where(p => p.Sygnatura.PelnaSygnatura.ToLower() == Odbiorca_SymbolPodmiotu.ToLower() || p.NIP == nipBezKresek).FirstOrDefault();
                    if (odbiorca != null)
                    {
                        // Only the entity's customer entry (Rola 4) is reused. An entity already
                        // linked in another role gets a customer entry of its own.
                        DaneAsortymentuDlaPodmiotu asortymentDlaPodmiotu = asor.Dane.DaneAsortymentuDlaPodmiotow.Where(d => d.Podmiot.Id == odbiorca.Id && d.Rola == 4).FirstOrDefault();
                        if (asortymentDlaPodmiotu == null)
                        {
                            asortymentDlaPodmiotu = asor.Odbiorcy.Dodaj(odbiorca);
                        }

                        // The search-key test here also uses SymbolDostawcy, the same mode as for
                        // suppliers.
                        if (!String.IsNullOrWhiteSpace(Odbiorca_SymbolUKontrahenta) && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy)
                        {
                            asortymentDlaPodmiotu.Symbol = Odbiorca_SymbolUKontrahenta;
                        }

                        if (!String.IsNullOrWhiteSpace(Odbiorca_NazwaUKontrahenta))
                        {
                            asortymentDlaPodmiotu.Nazwa = Odbiorca_NazwaUKontrahenta;
                        }

                        if (!String.IsNullOrWhiteSpace(Odbiorca_Uwagi))
                        {
                            asortymentDlaPodmiotu.Uwagi = Odbiorca_Uwagi;
                        }

                        if (Odbiorca_TerminRealizacji > -1)
                        {
                            asortymentDlaPodmiotu.SredniCzasDostawy = Odbiorca_TerminRealizacji;
                        }

                        if (Odbiorca_CenaDeklarowanaNetto > -1)
                        {
                            asortymentDlaPodmiotu.CenaDeklarowana = Odbiorca_CenaDeklarowanaNetto;
                            asortymentDlaPodmiotu.CenaBrutto = false;
                        }

                        // If both net and gross are given, gross is applied last and sets
                        // CenaBrutto to true.
                        if (Odbiorca_CenaDeklarowanaBrutto > -1)
                        {
                            asortymentDlaPodmiotu.CenaDeklarowana = Odbiorca_CenaDeklarowanaBrutto;
                            asortymentDlaPodmiotu.CenaBrutto = true;
                        }

                        // With the "PLN" default this branch runs unless a mapped currency cell
                        // was blank. If nexo has no currency with that symbol, each such row gets
                        // a message.
                        if (!String.IsNullOrWhiteSpace(Odbiorca_CenaDeklarowanaWaluta))
                        {
                            try
                            {
                                Waluta waluta = walutyManager.Dane.Wszystkie().Where(w => w.Symbol.ToLower() == Odbiorca_CenaDeklarowanaWaluta.ToLower()).FirstOrDefault();

                                if (waluta != null)
                                {
                                    asortymentDlaPodmiotu.WalutaCenyDeklarowanej = waluta;
                                }
                                else
                                {
                                    throw new Exception("Nie znaleziono w nexo waluty o symbolu " + Odbiorca_CenaDeklarowanaWaluta);
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania waluty ceny deklarowanej: " + ex.Message + "\n";
                            }
                        }

                        // The kind starts as "", so only a filled, mapped cell reaches this check.
                        // An unrecognised value adds a message with no newline.
                        if (Odbiorca_RodzajRabatu != "")
                        {
                            if (Odbiorca_RodzajRabatu == "KC")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KUpust;
                            }
                            else if (Odbiorca_RodzajRabatu == "PC")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                            }
                            else if (Odbiorca_RodzajRabatu == "KW")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.KWartosciowy;
                            }
                            else if (Odbiorca_RodzajRabatu == "PW")
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania Odbiorca-RodzajRabatu: Nie podano dostępnego rodzaju rabatu (KC/PC/KW/PW)";
                            }
                        }

                        // As for suppliers, the kind defaults to 2 and a percentage rate above 1 is
                        // read as whole percents, so 15 is stored as 0.15.
                        if (Odbiorca_Rabat > -1)
                        {
                            if (asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == null)
                            {
                                asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu = (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust;
                            }
                            if (asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust || asortymentDlaPodmiotu.RodzajDeklarowanegoRabatu == (byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PWartosciowy)
                            {
                                if (Odbiorca_Rabat > 1) Odbiorca_Rabat = Odbiorca_Rabat / 100;
                            }
                            asortymentDlaPodmiotu.RabatDeklarowany = Odbiorca_Rabat;
                        }

                        // Same lookup of delivery quality by name as for suppliers,
                        // case-insensitive on a trimmed cell.
                        if (!String.IsNullOrWhiteSpace(Odbiorca_Ocena))
                        {
                            JakoscDostawy jakosc = jakosciDostaw.Dane.Wszystkie().Where(x => x.Nazwa.ToLower() == Odbiorca_Ocena.ToLower()).FirstOrDefault();
                            if (jakosc != null)
                            {
                                asortymentDlaPodmiotu.JakoscDostawy = jakosc;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd podczas ustawiania Odbiorca-Ocena - nie znaleziono jakości dostawy o nazwie [" + Odbiorca_Ocena + "]. Należy dodać ją do nexo.";
                            }
                        }
                    }
                    else
                    {
                        // Caught by the outer catch, which replaces any earlier customer messages.
                        throw new Exception("Nie można ustawić Odbriocy " + Odbiorca_SymbolPodmiotu + ", ponieważ podmiot o takim symbolu nie istnieje");
                    }
                }
                else if (Odbiorca_SymbolPodmiotu == "" && Odbiorca_SymbolUKontrahenta != "" && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy)
                {
                    throw new Exception("Aby ustawić symbol u odbiorcy, należy podać również symbol podmiotu, który jest dostawcą (pole Odbiorca-SymbolPodmiotu)");
                }
            }
            catch (Exception e)
            {
                // Assignment replaces the messages collected while reading this row.
                wynikOperacji.Bledy = "Błąd przy ustawianiu Odbiorcy: " + e.Message + "\n";
            }
            return wynikOperacji;
        }

        /// <summary>
        /// Handles one parameter of a row for kit components. "Składnik-Dodaj" adds or updates a
        /// component and "Składnik-Usuń" removes one. Any other parameter does nothing. Errors are
        /// appended to the given wynikOperacji, never thrown, so a bad component does not stop the
        /// other parameters.
        /// </summary>
        public static void PrzeszukajSkladniki(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            // The case labels must match exactly, including the Polish letters and the case.
            switch (parametr)
            {
                case "Składnik-Dodaj":
                    {
                        // An empty value does nothing and adds no message.
                        if (!string.IsNullOrEmpty(wartosc))
                        {
                            try
                            {
                                // Components may only be added to an item whose kind is a kit. Any
                                // other item gets a message and is left unchanged.
                                if (asor.Dane.Rodzaj.CzyKomplet())
                                {
                                    string symbol = null;
                                    // Without a ":" part the whole value is the symbol, the
                                    // quantity is 1, and neither unit nor cost is set.
                                    decimal ilosc = 1;
                                    string jednostkaMiary = null;
                                    decimal? koszt = null;

                                    symbol = wartosc;
                                    // Fields are split on ":" in the order symbol, quantity, unit,
                                    // cost. For example "Towar123:5:szt:59,99" gives symbol
                                    // Towar123, quantity 5, unit "szt" and cost 59.99. Parts
                                    // beyond the fourth are ignored, and the symbol part is not
                                    // trimmed.
                                    if (wartosc.Contains(":"))
                                    {
                                        var skladnik = wartosc.Split(':').ToList();

                                        if (skladnik.Count() == 0)
                                        {
                                            throw new Exception("Błędny format wartości Składnik-Dodaj. Schemat podawania: Symbol_Asortymentu:Ilość:JednostkaMiary:Koszt np.: Towar123:5:szt:59,99");
                                        }
                                        symbol = skladnik.Count() > 0 ? skladnik[0] : wartosc;
                                        if (skladnik.Count() > 1)
                                        {
                                            decimal tmpIlosc;
                                            // Dots are turned into commas before parsing with the
                                            // current culture, so "2.5" and "2,5" are read alike
                                            // under a culture that uses a comma as decimal
                                            // separator.
                                            if (!decimal.TryParse(skladnik[1].ToString().Trim().Replace(".", ","), out tmpIlosc))
                                            {
                                                throw new Exception("Błędna wartość Ilości składnika - wartość nie jest liczbą");
                                            }
                                            ilosc = tmpIlosc;
                                        }
                                        if (skladnik.Count() > 2)
                                        {
                                            string tmpJm = skladnik[2].ToString().Trim();
                                            if (!string.IsNullOrWhiteSpace(tmpJm))
                                            {
                                                jednostkaMiary = tmpJm;
                                            }
                                        }
                                        if (skladnik.Count() > 3)
                                        {
                                            decimal tmpKoszt;
                                            if (!decimal.TryParse(skladnik[3].ToString().Trim().Replace(".", ","), out tmpKoszt))
                                            {
                                                throw new Exception("Błędna wartość Ilości składnika - wartość nie jest liczbą");
                                            }
                                            koszt = tmpKoszt;
                                        }
                                    }

                                    // The component item is found by symbol, case-insensitively,
                                    // and items in the recycle bin are skipped.
                                    var skladnikAsortyment = managerAsortymentow.Dane.Pierwszy(x => x.Symbol.ToLower() == symbol.ToLower() && x.IsInRecycleBin == false);

                                    if (skladnikAsortyment != null)
                                    {


                                        // An existing component is matched case-insensitively too,
                                        // so it is updated instead of added again.
                                        var istniejacySkladnikKompletu = asor.Dane.SkladnikiKompletu.Where(x => x.Skladnik.Symbol.ToLower() == symbol.ToLower()).FirstOrDefault();
                                        // Only a new component gets its item and unit set. For a
                                        // component already in the kit, a given unit is ignored
                                        // and only quantity and cost change.
                                        if (istniejacySkladnikKompletu == null)
                                        {
                                            istniejacySkladnikKompletu = new SkladnikKompletu();
                                            asor.Dane.SkladnikiKompletu.Add(istniejacySkladnikKompletu);
                                            istniejacySkladnikKompletu.Skladnik = skladnikAsortyment;
                                            // With no unit given, the component uses the item's
                                            // basic unit of measure.
                                            if (string.IsNullOrWhiteSpace(jednostkaMiary))
                                            {
                                                istniejacySkladnikKompletu.JednostkaMiaryAsortymentu = skladnikAsortyment.PodstawowaJednostkaMiaryAsortymentu;
                                            }
                                            else
                                            {
                                                // The given unit may match one of the item's units
                                                // by symbol, by name or by an alias symbol, all
                                                // case-insensitively. The first match is used.
                                                var jm = skladnikAsortyment.JednostkiMiar.FirstOrDefault(x => x.JednostkaMiary.Symbol.ToLower() == jednostkaMiary.ToLower() ||
                                                x.JednostkaMiary.Nazwa.ToLower() == jednostkaMiary.ToLower() ||
                                                x.JednostkaMiary.Aliasy.Any(a => a.JednostkaMiary.Symbol.ToLower() == jednostkaMiary.ToLower()));
                                                if (jm != null)
                                                {
                                                    istniejacySkladnikKompletu.JednostkaMiaryAsortymentu = jm;
                                                }
                                                else
                                                {
                                                    throw new Exception("Błędna jednostka miary składnika - nie istnieje jednostka o symbolu " + jednostkaMiary + " przypisana dla asortymentu \"" + skladnikAsortyment.Symbol + "\"");
                                                }
                                            }
                                        }
                                        // The quantity is always written, so a value with only a
                                        // symbol resets an existing component's quantity to 1.
                                        istniejacySkladnikKompletu.Ilosc = ilosc;
                                        // The cost is changed only when a fourth part was given.
                                        // Otherwise the component keeps its current price.
                                        if (koszt != null)
                                        {
                                            istniejacySkladnikKompletu.Cena = koszt.Value;
                                        }
                                    }
                                    else
                                    {
                                        throw new Exception("W bazie nexo nie istnieje asortyment o symbolu \"" + wartosc + "\"");
                                    }
                                }
                                else
                                {
                                    throw new Exception("Asortyment nie jest kompletem, dlatego nie można do niego dodawać składników");
                                }
                            }
                            catch (Exception e)
                            {
                                wynikOperacji.Bledy += "Błąd dodawania składnika (" + wartosc + ") - " + e.Message + ".\n";
                            }
                        }
                        break;
                    }
                case "Składnik-Usuń":
                    {
                        // An empty value does nothing.
                        if (!string.IsNullOrEmpty(wartosc))
                        {
                            try
                            {
                                // Removal matches the symbol case-insensitively. A symbol that is
                                // not a component is ignored without a message.
                                var skladnik = asor.Dane.SkladnikiKompletu.Where(x => x.Skladnik.Symbol.ToLower() == wartosc.ToLower()).FirstOrDefault();
                                if (skladnik != null)
                                {
                                    asor.Dane.SkladnikiKompletu.Remove(skladnik);
                                }
                            }
                            catch (Exception e)
                            {
                                wynikOperacji.Bledy += "Błąd usuwania składnika (" + wartosc + ") - " + e.Message + ".\n";
                            }
                        }
                        break;
                    }

            }
        }
    }
}

/*
 * Applies single spreadsheet cells to a product being imported into nexo. Each method receives a
 * column name (parametr), the cell text (wartosc) and the product, then switches on the column
 * name and writes the matching field of asor.Dane. The three methods cover online-shop and
 * comparison-site settings, the product's own flag and its comment, and Intrastat data. A column
 * name a method does not recognise leaves the product untouched. Problems never stop processing:
 * they are appended as text to wynikOperacji.Bledy, usually one line each, so one result object
 * gathers every error of a row.
 */
namespace Nexo_Import_Towarow_XLS
{
    using System;
    using System.Linq;
    using InsERT.Moria.Asortymenty;
    using InsERT.Moria.Flagi;
    using InsERT.Moria.Intrastat;
    using InsERT.Moria.ModelDanych;
    using InsERT.Moria.Klienci;

    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Handles the sales-channel columns. The yes/no columns accept 1/TAK/TRUE and 0/NIE/FALSE,
        /// with the words in any letter case, because they are compared after ToUpper. For example
        /// "tak" sets the switch true, while "2" or "yes" leaves it unchanged and adds an error
        /// line. asor is taken by ref, but only its Dane is changed here; the reference itself is
        /// not replaced.
        /// </summary>
        public static void PrzeszukajDoSklepu(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "DoSklepuInternetowego":
                    if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                        asor.Dane.SklepInternetowy = true;
                    else if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                        asor.Dane.SklepInternetowy = false;
                    else wynikOperacji.Bledy += ($"Błędna wartość pola DoSklepuInternetowego - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n");
                    break;
                // Each DoSklepuInternetowego-<code> column stores its text as a comparison-site
                // attribute chosen by a numeric Typ, and turns the online-shop switch on as a side
                // effect. An existing attribute with that Typ is reused and its Wartosc
                // overwritten.
                case "DoSklepuInternetowego-Producent":
                    try
                    {
                        // The switch is set before the attribute work, so it stays true even if
                        // the lookup or Add below throws and only an error line is recorded.
                        asor.Dane.SklepInternetowy = true;
                        // FirstOrDefault gives null when the product has no attribute of this Typ
                        // yet, which leads to creating one.
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 0).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 0;
                        }
                        atrPor.Wartosc = wartosc;
                        // Add runs in both branches, for a found attribute as well as for a new
                        // one.
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        // Any failure becomes one error line naming the column plus the exception
                        // message, and the row carries on.
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-Producent: {ex.Message}\n";
                    }
                    break;
                case "DoSklepuInternetowego-KodProducenta":
                    try
                    {
                        asor.Dane.SklepInternetowy = true;
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 1).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 1;
                        }
                        atrPor.Wartosc = wartosc;
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-KodProducenta: {ex.Message}\n";
                    }
                    break;
                case "DoSklepuInternetowego-EAN":
                    try
                    {
                        asor.Dane.SklepInternetowy = true;
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 2).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 2;
                        }
                        atrPor.Wartosc = wartosc;
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-EAN: {ex.Message}\n";
                    }
                    break;
                case "DoSklepuInternetowego-ISBN":
                    try
                    {
                        asor.Dane.SklepInternetowy = true;
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 3).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 3;
                        }
                        atrPor.Wartosc = wartosc;
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-ISBN: {ex.Message}\n";
                    }
                    break;
                // Here the Typ codes do not follow the case order: BLOZ7 uses 5 and BLOZ12 uses 4.
                // Keep each code paired with its own column when editing or copying these blocks.
                case "DoSklepuInternetowego-BLOZ7":
                    try
                    {
                        asor.Dane.SklepInternetowy = true;
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 5).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 5;
                        }
                        atrPor.Wartosc = wartosc;
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-BLOZ7: {ex.Message}\n";
                    }
                    break;
                case "DoSklepuInternetowego-BLOZ12":
                    try
                    {
                        asor.Dane.SklepInternetowy = true;
                        var atrPor = asor.Dane.AtrybutyPorownywarekInternetowych.Where(a => a.Typ == 4).FirstOrDefault();
                        if (atrPor == null)
                        {
                            atrPor = new AtrybutPorownywarekInternetowych();
                            atrPor.Typ = 4;
                        }
                        atrPor.Wartosc = wartosc;
                        asor.Dane.AtrybutyPorownywarekInternetowych.Add(atrPor);
                    }
                    catch (Exception ex)
                    {
                        wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd przy ustawianiu DoSklepuInternetowego-BLOZ12: {ex.Message}\n";
                    }
                    break;
                // Same yes/no parsing as DoSklepuInternetowego, applied to the auction-service
                // switch.
                case "DoSerwisuAukcyjnego":
                    if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                        asor.Dane.SerwisAukcyjny = true;
                    else if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                        asor.Dane.SerwisAukcyjny = false;
                    else wynikOperacji.Bledy += ($"Błędna wartość pola DoSerwisuAukcyjnego - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n");
                    break;
                // The label is matched exactly and contains ż, so a column name written without
                // that letter does not reach this case.
                case "DoSprzedażyMobilnej":
                    if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                        asor.Dane.SprzedazMobilna = true;
                    else if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                        asor.Dane.SprzedazMobilna = false;
                    else wynikOperacji.Bledy += ($"Błędna wartość pola DoSprzedazyMobilnej - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n");
                    break;
            }
        }

        /// <summary>
        /// Handles the flag columns: assigning a user flag by name, setting the flag comment, and
        /// clearing the flag. An empty cell in Flaga-Nadaj or Flaga-Usuń is skipped without an
        /// error. Flag lookups go through the shared flagiManager member of this partial class.
        /// </summary>
        public static void PrzeszukajFlagi(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch(parametr)
            {
                case "Flaga-Nadaj":
                    {
                        if (!string.IsNullOrEmpty(wartosc))
                        {
                            // The flag is searched by name among all flags from flagiManager,
                            // ignoring letter case, and the first match is taken. A cell
                            // "promocja" finds a flag named "Promocja". Flags are never created
                            // here.
                            var flaga = flagiManager.Dane.Wszystkie().Where(f => f.Nazwa.ToLower() == wartosc.ToLower()).FirstOrDefault();
                            if (flaga != null)
                            {
                                asor.Dane.FlagaWlasna = flaga;
                            }
                            else
                            {
                                // A missing flag is only reported; the product keeps whatever flag
                                // it had.
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Brak w nexo flagi o nazwie: {wartosc}. Należy ja dodać do nexo przed importem.\n";
                            }
                        }
                    }
                    break;

                case "Flaga-NadajKomentarz":
                    {
                        // The comment goes into FlagHeader, so a header must already be present on
                        // the product. Without one, an error is recorded and the cell is dropped.
                        // Unlike the other flag columns, an empty or null cell is written as it
                        // is.
                        if (asor.Dane.FlagHeader != null)
                        {
                            try
                            {
                                asor.Dane.FlagHeader.Description = wartosc;
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd ustawiania pola Flaga-NadajKomentarz: {ex.Message}.\n";
                            }
                        }
                        else
                        {
                            wynikOperacji.Bledy += $"Nie można wstawić komentarza, ponieważ nie ustawiono flagi.\n";
                        }
                    }
                    break;

                case "Flaga-Usuń":
                    {
                        if (!string.IsNullOrEmpty(wartosc))
                        {
                            // Removal is honoured only when the row's product is being updated. When
                            // it is being added the cell is reported and ignored.
                            if (WyszukiwaczUstawienia.RealizowanaOperacja == ERodzajDokonywanejOperacji.Aktualizacja)
                            {
                                // 1/TAK/TRUE clears the flag. 0/NIE/FALSE is accepted and keeps
                                // the current flag. Any other text adds an error.
                                if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                                    asor.Dane.FlagaWlasna = null;
                                else if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                                { }
                                else wynikOperacji.Bledy += ($"Błędna wartość pola Usuń - musi być: 0/1/TAK/NIE/TRUE/FALSE;  ");
                            }
                            else wynikOperacji.Bledy += ($"Wartość pola Flaga-Usuń jest pomijana przy imporcie.\n");
                        }
                    }
                    break;

                // Columns that are not flag columns fall through with no effect and no error.
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles the Intrastat columns. An empty or whitespace-only cell leaves its field as it
        /// is, so clearing a field needs text that GetUstawNull accepts. Each case runs inside its
        /// own try. Any exception, including the ones thrown on purpose for unknown values, becomes
        /// one error line prefixed with the column name.
        /// </summary>
        public static void PrzeszukajIntrastat(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "INTRASTAT-Uwzględniaj":
                    {
                        if (!string.IsNullOrWhiteSpace(wartosc))
                        {
                            try
                            {
                                // GetBoolValue converts the text and its .Value is stored. If the
                                // conversion or reading .Value throws, the catch below records the
                                // error and the field keeps its old value.
                                asor.Dane.UwzglednianyWIntrastacie = GetBoolValue(wartosc, true).Value;
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd podczas ustawiania INTRASTAT-Uwzględniaj: {ex.Message}\n";
                            }
                        }
                    }
                    break;

                case "INTRASTAT-Domyślny kraj pochodzenia":
                    {
                        if (!string.IsNullOrWhiteSpace(wartosc))
                        {
                            try
                            {
                                // Clearing resets the retrieval mode to 0 together with the
                                // country. A found country sets mode 1. In both branches the two
                                // fields change as a pair.
                                if (GetUstawNull(wartosc))
                                {
                                    asor.Dane.SposobPobieraniaPanstwaPochodzenia = 0;
                                    asor.Dane.DomyslnePanstwoPochodzenia = null;
                                }
                                else
                                {
                                    // The cell is matched against the EU country code or the
                                    // country name, ignoring case, and the first match wins. A
                                    // cell "pl" matches a country whose KodPanstwaUE is "PL".
                                    var panstwo = panstwaManager.Dane.Wszystkie().Where(x => x.KodPanstwaUE.ToLower() == wartosc.ToLower() || x.Nazwa.ToLower() == wartosc.ToLower()).FirstOrDefault();
                                    if (panstwo == null)
                                    {
                                        // Thrown only to reach the catch below, which turns the
                                        // message into an error line; the fields stay unchanged.
                                        throw new Exception($"Nie znaleziono kraju o kodzie lub nazwie: {wartosc}");
                                    }
                                    else
                                    {
                                        asor.Dane.SposobPobieraniaPanstwaPochodzenia = 1;
                                        asor.Dane.DomyslnePanstwoPochodzenia = panstwo;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd podczas ustawiania INTRASTAT-Domyślny kraj pochodzenia: {ex.Message}\n";
                            }
                        }
                    }
                    break;

                case "INTRASTAT-Jm uzupełniająca":
                    {
                        if (!string.IsNullOrWhiteSpace(wartosc))
                        {
                            try
                            {
                                if (GetUstawNull(wartosc))
                                {
                                    asor.Dane.UzupelniajacaJednostkaMiaryAsortymentu = null;
                                }
                                else
                                {
                                    // Only units already attached to this product are searched, by
                                    // symbol, by name or by any alias, ignoring case. A cell "szt"
                                    // matches a unit whose symbol is "SZT". A unit that is not on
                                    // the product gives the error below.
                                    var jm = asor.Dane.JednostkiMiar.Where(x => x.JednostkaMiary.Symbol.ToLower() == wartosc.ToLower() || x.JednostkaMiary.Nazwa.ToLower() == wartosc.ToLower() ||
                                    x.JednostkaMiary.Aliasy.Any(a => a.Alias.ToLower() == wartosc.ToLower())).FirstOrDefault();
                                    if (jm == null)
                                    {
                                        throw new Exception($"Asortyment nie ma przypisanej j.m.: {wartosc} dlatego nie można jej ustawić.");
                                    }
                                    else
                                    {
                                        asor.Dane.UzupelniajacaJednostkaMiaryAsortymentu = jm;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd podczas ustawiania INTRASTAT-Jm uzupełniająca: {ex.Message}\n";
                            }
                        }
                    }
                    break;

                case "INTRASTAT-Wartość statystyczna":
                    {
                        if (!string.IsNullOrWhiteSpace(wartosc))
                        {
                            try
                            {
                                // The accepted phrases are compared whole after lowercasing, with
                                // and without Polish letters. So "Fakturowa" is accepted, while
                                // "fakturowa " with a trailing space, or "faktura", falls through
                                // to the error.
                                if (GetUstawNull(wartosc))
                                {
                                    asor.Dane.FunkcjaWyliczaniaCenyStatystycznej = null;
                                }
                                else if (wartosc.ToLower() == "taka sama jak wartość fakturowa" || wartosc.ToLower() == "taka sama jak wartosc fakturowa" ||
                                wartosc.ToLower() == "wartość fakturowa" || wartosc.ToLower() == "wartosc fakturowa" || wartosc.ToLower() == "fakturowa")
                                {
                                    asor.Dane.FunkcjaWyliczaniaCenyStatystycznej = WbudowaneFunkcjeWyliczaniaCenyStatystycznej.ZWartosciFakturowej;
                                }
                                else if (wartosc.ToLower() == "wg ceny ewidencyjnej" || wartosc.ToLower() == "ceny ewidencyjnej" || wartosc.ToLower() == "ewidencyjnej" ||
                                    wartosc.ToLower() == "cena ewidencyjna" || wartosc.ToLower() == "ewidencyjna")
                                {
                                    asor.Dane.FunkcjaWyliczaniaCenyStatystycznej = WbudowaneFunkcjeWyliczaniaCenyStatystycznej.CenaEwidencyjna;
                                }
                                else
                                {
                                    // Unrecognised text is reported together with the accepted
                                    // short forms, and the stored function is not changed.
                                    throw new Exception($"Nierozpoznana wartość \"{wartosc}\". Pole przyjmuje: fakturowa/ewidencyjna.");
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd podczas ustawiania INTRASTAT-Wartość statystyczna: {ex.Message}\n";
                            }
                        }
                    }
                    break;

                case "INTRASTAT-Opis do deklaracji":
                    {
                        if (!string.IsNullOrWhiteSpace(wartosc))
                        {
                            try
                            {
                                // Clearing the description sets its retrieval mode to 1, while
                                // typed text sets mode 0 and stores that text. The mode and
                                // OpisDoIntrastatu are changed together in both branches.
                                if (GetUstawNull(wartosc))
                                {
                                    asor.Dane.OpisDoIntrastatu = null;
                                    asor.Dane.SposobPobieraniaOpisuDoIntrastatu = 1;
                                }
                                else
                                {
                                    asor.Dane.SposobPobieraniaOpisuDoIntrastatu = 0;
                                    asor.Dane.OpisDoIntrastatu = wartosc;
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy = wynikOperacji.Bledy + $"Błąd podczas ustawiania INTRASTAT-Opis do deklaracji: {ex.Message}\n";
                            }
                        }
                    }
                    break;

            }
        }
    }
}

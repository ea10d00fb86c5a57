/*
 * Applies values from one imported table row to an assortment item. It can attach an extra unit of
 * measure with its conversion, barcode, fiscal-device and size data, and it can attach a file
 * taken from a local path or downloaded over HTTP(S). It also records which warehouse the stock
 * values belong to. Every method walks the row's columns in step with the schema list, where
 * schemat[j].schemat.WybranePole names the field held in column j, so the list needs at least as
 * many entries as the row has columns. Most problems are appended as text to the returned
 * WynikOperacji.Bledy instead of being thrown. The methods share the class's static managers,
 * helpers and the WybranyMagazyn field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Moria.Asortymenty;
using InsERT.Mox;
using System.IO;
using InsERT.Moria.BibliotekaZalacznikow;
using InsERT.Moria.BibliotekaDokumentow;


namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Adds or updates one extra unit of measure on asor from the row. It never calls Zapisz on
        /// asor, so the changes stay on the object for the caller to save. It returns null, not a
        /// WynikOperacji, when the row has no non-blank extra-unit value, so callers must handle a
        /// null result.
        /// </summary>
        public static WynikOperacji Dodaj_DodatkowaJm(ref IAsortyment asor, DataRow dTableRow, List<DGVRow> schemat)
        {
            WynikOperacji wynik = new WynikOperacji();

            // Defaults to 1 when the row has no conversion column. It is passed with 1 to
            // DodajJednostkeMiary for a new unit, or written to LiczbaJednostkiNadrzednej for an
            // existing one.
            decimal przelicznik = 1;
            string dodatkowaJmZwykla = "";
            string dodatkowaJmKK = "";
            string dodJmJm = "";
            bool UF = false;
            string nazwaDlaUF = "";
            // -1 means "not given". Only values greater than -1 are written to KodPLU, so a parsed
            // -5 is silently ignored.
            int PLU = -1;
            // Null means the column is absent or could not be parsed, and such properties are left
            // unchanged on the unit.
            decimal? masaBrutto = null;
            decimal? masaNetto = null;
            string masaBruttoJm = "";
            string masaNettoJm = "";
            decimal? obj = null;
            decimal? szer = null;
            decimal? wys = null;
            decimal? dlug = null;
            string opakowanieZwrotne = "";


            // If two columns map to the same field, the later column wins. Parse errors are
            // recorded and the loop continues, so one bad cell does not stop the other fields.
            // decimal.TryParse uses the current culture, so whether "1,5" or "1.5" parses depends
            // on the machine's settings.
            for (int j = 0; j < dTableRow.ItemArray.Length; j++)
            {
                string zmienna = schemat[j].schemat.WybranePole.ToString();
                if (zmienna.Equals("DodatkowaJednostkaMiary"))
                {
                    dodatkowaJmZwykla = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-Przelicznik"))
                {
                    // An empty cell is reported as an error but leaves przelicznik at its default
                    // of 1.
                    if (dTableRow.ItemArray[j].ToString() == "")
                    {
                        wynik.Bledy = wynik.Bledy + "Puste pole DodatkowaJmPrzelicznik.\n ";
                    }
                    else if (!decimal.TryParse(dTableRow.ItemArray[j].ToString(), out przelicznik))
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJmPrzelicznik.\n ";
                    }
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-DoJednostki"))
                {
                    dodJmJm = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-OpakowanieZwrotne"))
                {
                    opakowanieZwrotne = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-MasaBruttoJm"))
                {
                    masaBruttoJm = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-MasaNettoJm"))
                {
                    masaNettoJm = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-KodKreskowy"))
                {
                    dodatkowaJmKK = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-WysyłajDoUF"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    // TAK/NIE and TRUE/FALSE are matched case-insensitively, while 1 and 0 must
                    // match exactly. Any other value, including an empty cell, records an error
                    // and leaves UF unchanged.
                    if (s.Equals("1") || s.ToUpper().Equals("TAK") || s.ToUpper().Equals("TRUE"))
                    {
                        UF = true;
                    }
                    else if (s.Equals("0") || s.ToUpper().Equals("NIE") || s.ToUpper().Equals("FALSE"))
                    {
                        UF = false;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błędna wartość pola DodatkowaJednostkaMiary-WysyłajDoUF - musi być: 0/1/TAK/NIE/TRUE/FALSE.\n  ";
                    }
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-NazwaDlaUF"))
                {
                    nazwaDlaUF = dTableRow.ItemArray[j].ToString();
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-KodPLU"))
                {
                    // An empty PLU cell fails Int32.TryParse and is reported as an error, like any
                    // other non-integer text.
                    string s = dTableRow.ItemArray[j].ToString();
                    int p = 0;
                    if (Int32.TryParse(s, out p))
                    {
                        PLU = p;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-KodPLU.\n";
                    }
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-MasaBrutto"))
                {
                    // The numeric size and mass columns follow the same pattern: an empty or
                    // unparsable cell records an error and keeps the value null, so the unit's
                    // current value is not overwritten.
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal m;
                    if (decimal.TryParse(s, out m))
                    {
                        masaBrutto = m;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-MasaBrutto.\n";
                    }
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-MasaNetto"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal m;
                    if (decimal.TryParse(s, out m))
                    {
                        masaNetto = m;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-MasaNetto.\n";
                    }
                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-Objętość"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal m;
                    if (decimal.TryParse(s, out m))
                    {
                        obj = m;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-Objętość.\n";
                    }

                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-Szerokość"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal d;
                    if (decimal.TryParse(s, out d))
                    {
                        szer = d;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-Szerokość.\n";
                    }

                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-Wysokość"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal d;
                    if (decimal.TryParse(s, out d))
                    {
                        wys = d;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-Wysokość.\n";
                    }

                }
                else if (zmienna.Equals("DodatkowaJednostkaMiary-Długość"))
                {
                    string s = dTableRow.ItemArray[j].ToString();
                    decimal d;
                    if (decimal.TryParse(s, out d))
                    {
                        dlug = d;
                    }
                    else
                    {
                        wynik.Bledy = wynik.Bledy + "Błąd przy odczycie DodatkowaJednostkaMiary-Długość.\n";
                    }
                }
            }

            // The check runs only after the whole row is parsed, so parse errors from a row
            // without an extra unit are discarded together with the null return.
            if(string.IsNullOrWhiteSpace(dodatkowaJmZwykla))
            {
                return null;
            }


            // When ZnajdzJm finds nothing, a global unit is created whose symbol and name are both
            // the cell text.
            JednostkaMiary dodatkowaJm = ZnajdzJm(dodatkowaJmZwykla);

            try
            {
                if (dodatkowaJm == null)
                {
                    using (var dodatkowaJmDoDodania = managerJednostekMiar.Utworz())
                    {
                        dodatkowaJmDoDodania.Dane.Symbol = dodatkowaJmZwykla;
                        dodatkowaJmDoDodania.Dane.Nazwa = dodatkowaJmZwykla;
                        if (!dodatkowaJmDoDodania.Zapisz())
                        {
                            dodatkowaJmDoDodania.WypiszBledy();
                            // The thrown exception is caught by the outer handler at the end of
                            // the method, so the message lands in Bledy and no unit is attached to
                            // the item.
                            throw new SystemException("Nie udało się dodać jednostki dodatkowej " + dodatkowaJmZwykla + ": " + Rozszerzenia.getBledy() +".\n");
                        }
                        else
                        {
                            // Re-reads the saved unit by its Id from the manager's full set to get
                            // the entity that the assortment API accepts. This is done inside the
                            // using block, before the creator is disposed.
                            dodatkowaJm = managerJednostekMiar.Dane.Wszystkie().Where(x => x.Id == dodatkowaJmDoDodania.Dane.Id).FirstOrDefault();
                        }
                    }

                }

                if (dodatkowaJm == null)
                    throw new Exception("Nie udało się dodanie dodatkowej jm \"" + dodatkowaJmZwykla + "\"");
                    
                JednostkaMiaryAsortymentu jmAsortymentu = null;

                if (!string.IsNullOrWhiteSpace(dodJmJm))
                {
                    // Matches the target unit by symbol or name, case-insensitively, skipping
                    // units in the recycle bin. This lookup differs from ZnajdzJm, which is used
                    // for the extra unit itself.
                    JednostkaMiary doJm = managerJednostekMiar.Dane.Wszystkie().Where(x => x.IsInRecycleBin == false && (x.Symbol.ToLower() == dodJmJm.ToLower() || x.Nazwa.ToLower() == dodJmJm.ToLower())).FirstOrDefault();

                    if (doJm != null)
                    {
                        // With a target unit given, a unit not yet on the item is added with the
                        // conversion pair (1, przelicznik).
                        jmAsortymentu = asor.JednostkiMiary.ZnajdzJednostkeMiary(dodatkowaJm);
                        if (jmAsortymentu == null)
                        {
                            jmAsortymentu = asor.JednostkiMiary.DodajJednostkeMiary(dodatkowaJm, doJm, 1, przelicznik);
                        }
                        else
                        {
                            // For a unit already on the item, only the first converter's
                            // LiczbaJednostkiNadrzednej is updated, and the target unit from the
                            // row is not reapplied. If there is no converter, First() throws and
                            // the outer catch records the message.
                            jmAsortymentu.PrzelicznikJednostkiPodrzednej.First().LiczbaJednostkiNadrzednej = przelicznik;
                        }
                    }
                    else
                    {
                        // An unknown target unit stops the whole method through the outer catch.
                        // Nothing is attached, and no barcode, masses or sizes are applied.
                        throw new Exception("Nie znaleziono jednostki \"" + dodJmJm + "\", dlatego nie można było przypisać jednostki dodatkowej");
                    }
                }
                else
                {
                    // Without a target unit, a new extra unit is attached to the item's base unit
                    // using only the two-argument DodajJednostkeMiary overload, so przelicznik is
                    // not passed. An existing unit is left as it is.
                    jmAsortymentu = asor.JednostkiMiary.ZnajdzJednostkeMiary(dodatkowaJm);
                    if (jmAsortymentu == null)
                    {
                        jmAsortymentu = asor.JednostkiMiary.DodajJednostkeMiary(dodatkowaJm, asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary());
                    }
                }

                if (jmAsortymentu != null)
                {

                    if (!string.IsNullOrWhiteSpace(dodatkowaJmKK))
                    {
                        // Reuses a barcode already on this unit when the text matches exactly, so
                        // repeated imports do not add duplicates. Either way the code becomes the
                        // unit's primary barcode.
                        var kk = jmAsortymentu.KodyKreskowe.Where(x => x.Kod == dodatkowaJmKK).FirstOrDefault();

                        if (kk == null)
                        {
                            kk = new KodKreskowy();
                            kk.Kod = dodatkowaJmKK;
                            jmAsortymentu.KodyKreskowe.Add(kk);

                        }

                        jmAsortymentu.PodstawowyKodKreskowy = kk;

                    }

                    if (!string.IsNullOrWhiteSpace(opakowanieZwrotne))
                    {
                        // The returnable packaging must exist by symbol and be of a packaging
                        // kind. A failure is recorded, but the remaining properties are still
                        // applied.
                        Asortyment opakowanie = managerAsortymentow.Dane.WyszukajPoSymbolu(opakowanieZwrotne);
                        if (opakowanie == null)
                        {
                            wynik.Bledy += ("Błąd przy polu DodatkowaJednostkaMiary-OpakowanieZwrotne: nie znaleziono asortymentu o symbolu \"" + opakowanieZwrotne + "\".\n");
                        }
                        else if (!(opakowanie.Rodzaj.CzyOpakowanie()))
                        {
                            wynik.Bledy += ("Błąd przy polu DodatkowaJednostkaMiary-OpakowanieZwrotne: Asortyment \"" + opakowanieZwrotne + "\" nie jest opakowaniem.\n");
                        }
                        else
                        {
                            jmAsortymentu.OpakowanieZwrotne = opakowanie;
                        }
                    }

                    // Assigned on every run. A row without the WysyłajDoUF column therefore sets
                    // synchronisation to false on an existing unit.
                    jmAsortymentu.SynchronizujZUrzadzeniem = UF;

                    // Compared with "" rather than checked for whitespace, so a cell of spaces is
                    // written as the fiscal name.
                    if (nazwaDlaUF != "")
                    {
                        jmAsortymentu.NazwaAsortymentuDlaUrzadzeniaFiskalnego = nazwaDlaUF;
                    }

                    if (PLU > -1)
                    {
                        jmAsortymentu.KodPLU = PLU;
                    }

                    // Gross is applied before net, and each one clears MasaNettoTakaSamaJakBrutto
                    // when it differs from the other current value. The flag is never set back to
                    // true here. Example: the current net is 2.0 and the row has gross 2.5 and net
                    // 2.5. Then 2.0 != 2.5 clears the flag, Masa becomes 2.5, and the net check
                    // finds 2.5 == 2.5 and leaves the flag as it is.
                    if (masaBrutto.HasValue)
                    {
                        if (jmAsortymentu.MasaNetto != masaBrutto)
                        {
                            jmAsortymentu.MasaNettoTakaSamaJakBrutto = false;
                        }
                        jmAsortymentu.Masa = masaBrutto;
                    }
                    if (masaNetto.HasValue)
                    {
                        if (jmAsortymentu.Masa != masaNetto)
                        {
                            jmAsortymentu.MasaNettoTakaSamaJakBrutto = false;
                        }
                        jmAsortymentu.MasaNetto = masaNetto;
                    }
                    if (obj.HasValue)
                    {
                        jmAsortymentu.Objetosc = obj;
                    }
                    if (szer.HasValue)
                    {
                        jmAsortymentu.RozmiarSzerokosc = szer;
                    }
                    if (wys.HasValue)
                    {
                        jmAsortymentu.RozmiarWysokosc = wys;
                    }
                    if (dlug.HasValue)
                    {
                        jmAsortymentu.RozmiarDlugosc = dlug;
                    }
                    // The mass unit lookups have their own try blocks, so a failure on one of them
                    // is recorded without aborting the other.
                    if (!string.IsNullOrWhiteSpace(masaBruttoJm))
                    {
                        try
                        {
                            JednostkaMiary jm = ZnajdzJm(masaBruttoJm);
                            if(jm != null)
                            {
                                jmAsortymentu.JednostkaMiaryMasy = jm;
                            }
                            else
                            {
                                wynik.Bledy += "Błąd przy DodatkowaJednostkaMiary-MasaBruttoJm: w nexo nie istnieje jednostka masy o symbolu " + masaBruttoJm +".\n";
                            }
                        }
                        catch (Exception e)
                        {
                            wynik.Bledy += "Błąd podczas ustawiania DodatkowaJednostkaMiary-MasaBruttoJm: " + e.Message + "\n";
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(masaNettoJm))
                    {
                        try
                        {
                            JednostkaMiary jm = ZnajdzJm(masaNettoJm);
                            if (jm != null)
                            {
                                jmAsortymentu.JednostkaMiaryMasyNetto = jm;
                            }
                            else
                            {
                                wynik.Bledy += "Błąd przy DodatkowaJednostkaMiary-MasaNettoJm: w nexo nie istnieje jednostka masy o symbolu "+ masaNettoJm+ ".\n";
                            }
                        }
                        catch (Exception e)
                        {
                            wynik.Bledy += "Błąd podczas ustawiania DodatkowaJednostkaMiary-MasaNettoJm: " + e.Message + "\n";
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception after the row is parsed ends the method here. Changes already made
                // to asor before the exception stay on the object.
                wynik.Bledy = wynik.Bledy + e.Message + "\n";
            }

            return wynik;
        }
        /// <summary>
        /// Links a file to an existing assortment item. It reuses an attachment with the same name
        /// if one exists, otherwise it creates one from the file. A temporary copy is made for web
        /// links.
        /// </summary>
        public static WynikOperacji Dodaj_DodajZalacznik(ref IAsortyment asor, DataRow dTableRow, List<DGVRow> schemat)
        {
            WynikOperacji wynik = new WynikOperacji();

            // Both managers are obtained outside the try block, so a failure here propagates to
            // the caller instead of going to Bledy.
            IBibliotekaZalacznikow zalacznikiMenadzer = sfera.BibliotekaZalacznikow();
            IKategorieElementuBibliotekiDokumentow kategoriaMenadzer = sfera.PodajObiektTypu<IKategorieElementuBibliotekiDokumentow>();

            string pathDoZalacznika = "";
            string nazwaZalacznika = "";
            string opisZalacznika = "";
            string Kategoria = "";
            bool toDelete = false;
            try
            {
                for (int j = 0; j < dTableRow.ItemArray.Length; j++)
                {
                    string zmienna = schemat[j].schemat.WybranePole.ToString();
                    if (zmienna.Equals("Załącznik-Link"))
                    {
                        pathDoZalacznika = dTableRow.ItemArray[j].ToString();
                    }
                    else if (zmienna.Equals("Załącznik-Nazwa"))
                    {
                        nazwaZalacznika = dTableRow.ItemArray[j].ToString();
                    }
                    else if (zmienna.Equals("Załącznik-Opis"))
                    {
                        opisZalacznika = dTableRow.ItemArray[j].ToString();
                    }
                    else if (zmienna.Equals("Załącznik-Kategoria"))
                    {
                        Kategoria = dTableRow.ItemArray[j].ToString();
                    }
                }

                if (!String.IsNullOrEmpty(pathDoZalacznika))
                {
                    // A new item not yet saved has no Id, and the code refuses to add an
                    // attachment to it.
                    if (asor.Dane == null || asor.Dane.Id == 0)
                    {
                        throw new Exception("Załączniki można dodać tylko podczas aktualizacji towaru");
                    }
                    //jeżeli ścieżka do załącznika jest linkiem, załącznik jest pobierany do katalogu tymczasowego i usuwany po dodaniu załącznika
                    if(pathDoZalacznika.ToLower().StartsWith("http://") || pathDoZalacznika.ToLower().StartsWith("https://"))
                    {
                        using(var client = new System.Net.WebClient())
                        {
                            // The temporary file name is a new GUID. It gets an extension only for
                            // .jpg, .jpeg, .png or .bmp, checked case-insensitively, so a link
                            // ending in ".PNG" becomes "<guid>.png" and a .pdf link gets no
                            // extension.
                            string pathTemp = Path.GetTempPath() + Guid.NewGuid();
                            if (pathDoZalacznika.ToLower().EndsWith(".jpg")) pathTemp += ".jpg";
                            if (pathDoZalacznika.ToLower().EndsWith(".jpeg")) pathTemp += ".jpeg";
                            if (pathDoZalacznika.ToLower().EndsWith(".png")) pathTemp += ".png";
                            if (pathDoZalacznika.ToLower().EndsWith(".bmp")) pathTemp += ".bmp";
                            try
                            {
                                client.DownloadFile(pathDoZalacznika, pathTemp);
                                // From here on the path points to the temporary file. With no name
                                // column, the default name at the lookup below becomes the GUID,
                                // so a downloaded file never matches an existing attachment by
                                // name.
                                pathDoZalacznika = pathTemp;
                                toDelete = true;
                            }
                            catch(Exception e)
                            {
                                // toDelete is still false when the download fails, so the handler
                                // at the end does not try to delete the temporary path.
                                throw new Exception("Błąd pobierania załącznika: " + e.Message);
                            }
                        }
                    }

                    // File.Exists also returns false for paths the process cannot access, which is
                    // why the message below mentions both cases.
                    if (File.Exists(pathDoZalacznika))
                    {
                        string nazwaDoSzukania = String.IsNullOrEmpty(nazwaZalacznika) ? Path.GetFileNameWithoutExtension(pathDoZalacznika) : nazwaZalacznika;
                        bool czyPrzypisane = false;
                        try
                        {
                            // Searches all attachments for an exact, case-sensitive name match and
                            // takes the first one. Only a link to the item is added: the
                            // description and category from the row are not applied to that
                            // attachment.
                            var poNazwie = zalacznikiMenadzer.Dane.Wszystkie().Where(x => x.Nazwa == nazwaDoSzukania).FirstOrDefault();
                            if (poNazwie != null)
                            {
                                using (var z = zalacznikiMenadzer.Znajdz(poNazwie))
                                {
                                    if (z != null)
                                    {
                                        // Set before saving, so a failed save is reported without
                                        // also creating a duplicate attachment. If Znajdz returns
                                        // null, the flag stays false and a new attachment is
                                        // created.
                                        czyPrzypisane = true;
                                        z.DodajPowiazanie(asor.Dane);
                                        if (!z.Zapisz())
                                        {
                                            z.WypiszBledy();
                                            wynik.Bledy += ("Błąd zapisu załącznika: " + Rozszerzenia.getBledy() + "\n");
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // If the exception happens before czyPrzypisane is set, execution
                            // falls through and a new attachment is created from the file.
                            wynik.Bledy += ("Błąd podczas przypisywania załącznika: " + e.Message + "\n");
                        }

                        if (!czyPrzypisane)
                        {
                            using(var z = zalacznikiMenadzer.Utworz())
                            {
                                // Loads the file content first. The name and description are
                                // overridden only when the row supplies them.
                                z.Wczytaj(pathDoZalacznika);
                                z.DodajPowiazanie(asor.Dane);
                                if (!String.IsNullOrEmpty(nazwaZalacznika))
                                {
                                    z.Dane.Nazwa = nazwaZalacznika;
                                }
                                if (!String.IsNullOrEmpty(opisZalacznika))
                                {
                                    z.Dane.Opis = opisZalacznika;
                                }
                                if (!string.IsNullOrEmpty(Kategoria))
                                {
                                    // The category is matched by name, case-insensitively, among
                                    // existing categories. A missing category is only a warning,
                                    // and the attachment is still saved without it.
                                    var kat = kategoriaMenadzer.Dane.Wszystkie().Where(x => x.Nazwa.ToLower() == Kategoria.ToLower()).FirstOrDefault();
                                    if (kat != null)
                                    {
                                        z.Dane.Kategoria = kat;
                                    }
                                    else
                                    {
                                        wynik.Bledy += ("Ostrzeżenie przy zapisie załącznika: Nie znaleziono kategorii o nazwie \"" + Kategoria + "\" - należy dodać ją w nexo\n");
                                    }
                                }
                                if (!z.Zapisz())
                                {
                                    z.WypiszBledy();
                                    wynik.Bledy += ("Błąd zapisu załącznika: " + Rozszerzenia.getBledy() + "\n");
                                }
                            }
                        }
                        // Only downloaded temporary files are deleted. A local source file is
                        // never removed. If an exception is thrown before this point, the
                        // handler below deletes the temporary file.
                        if (toDelete)
                        {
                            File.Delete(pathDoZalacznika);
                        }
                    }
                    else
                    {
                        wynik.Bledy += ("Nie dodano załącznika - nie znaleziono pliku (lub brak dostępu): \"" + pathDoZalacznika + "\"\n");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                // Adds the inner exception's message, when it is present and non-empty, because
                // wrapped errors often carry the real cause there.
                if (ex.InnerException != null && ex.InnerException.Message != "")
                    message += "\n" + ex.InnerException.Message;
                wynik.Bledy += ("Błąd dodawania załącznika: " + message + "\n");
                if (toDelete)
                {
                    File.Delete(pathDoZalacznika);
                }
            }

            return wynik;
        }

        /// <summary>
        /// Stores the row's StanDlaMagazynu value in the shared static WybranyMagazyn, with the
        /// last matching column winning. When the row has no such column, the value left by an
        /// earlier row stays in place.
        /// </summary>
        public static void UstalWybranyMagazynStanow(DataRow dTableRow, List<DGVRow> schemat)
        {
            for (int i = 0; i < dTableRow.ItemArray.Length; i++)
            {
                if (schemat[i].schemat.WybranePole.ToString().Equals("StanDlaMagazynu"))
                {
                    WybranyMagazyn = dTableRow.ItemArray[i].ToString();
                }
            }
        }
    }

}

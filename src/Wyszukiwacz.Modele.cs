/*
 * Imports spreadsheet rows into models and their variants, reading each column's meaning from the
 * schema entry at the same index by its WybranePole text. Dodaj_Model creates or updates a model's
 * symbol, name, description and pictures; depending on WyszukiwaczUstawienia, it can first detach
 * the existing pictures and unlink the existing variants. Dodaj_DoModelu works only on a model
 * already saved in the database. It either unlinks one variant, or adds properties to the model
 * and then links an assortment to it with its feature values. Both methods use the static managers
 * modeleManager and managerAsortymentow and report through WynikOperacji, collecting recoverable
 * problems in Bledy and throwing for the rest. Downloaded pictures are written to the temp folder
 * and their paths are kept in the shared ZdjeciaLocalPath list.
 */
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Zdjecia;
using InsERT.Mox.ObiektyBiznesowe;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.IO;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        //Dodanie/zaktualizowanie modelu + manipulowanie zdjęciami
        public static WynikOperacji Dodaj_Model(DataRow dTableRow, List<DGVRow> schemat)
        {
            // Builds one WynikOperacji per row. It returns null when the row has no symbol, name
            // or description. It throws when a new model would have no name or when detaching
            // pictures fails. A failed save is caught and reported through Status Blad and Bledy
            // instead.
            WynikOperacji result = new WynikOperacji();

            #region Tworzenie symbolu i nazwy modelu
            string symbol = null;
            string nazwa = null;
            string opis = null;
            // The schema list is indexed in step with the row's columns, so it needs at least as
            // many entries as ItemArray has. If a field is mapped to several columns, the last one
            // wins.
            for (int i = 0; i < dTableRow.ItemArray.Length; i++)
            {
                String komorkaSchematu = schemat[i].schemat.WybranePole.ToString();
                if (komorkaSchematu.Equals("Model-Symbol"))
                {
                    symbol = dTableRow.ItemArray[i].ToString();
                }
                if (komorkaSchematu.Equals("Model-Nazwa"))
                {
                    nazwa = dTableRow.ItemArray[i].ToString();
                }
                if (komorkaSchematu.Equals("Model-Opis"))
                {
                    opis = dTableRow.ItemArray[i].ToString();
                }
            }

            // A row with all three model fields blank does not describe a model, so the caller
            // receives null rather than a result.
            if ((String.IsNullOrWhiteSpace(symbol)) && (String.IsNullOrWhiteSpace(nazwa)) && (String.IsNullOrWhiteSpace(opis))) { return null; }
            #endregion

            #region Tworzenie obiektu klasy IModel (nowy lub istniejący)
            InsERT.Moria.Asortymenty.IModel model = null;
            // An existing model is looked up only when a symbol is given and the operation kind is
            // not Dodaj; in Dodaj mode a new model is always created below. Both sides are
            // lowercased, so "ABC-1" matches a stored "abc-1".
            if ((!String.IsNullOrWhiteSpace(symbol)) && (WyszukiwaczUstawienia.RodzajOperacji != ERodzajOperacji.Dodaj))
            {
                // The plain data record is found first, and Znajdz then turns it into a business
                // object that can be edited, saved and disposed.
                var model_ = modeleManager.Dane.Wszystkie().Where(m => m.Sygnatura.PelnaSygnatura.ToLower() == symbol.ToLower()).FirstOrDefault();
                if (model_ != null)
                {
                    model = modeleManager.Znajdz(model_);
                    result.Status = EStatusOperacji.Zaktualizowano;

                    //Usuwanie wszystkich istniejących zdjęć
                    if (WyszukiwaczUstawienia.UsunZdjecia)
                    {
                        // Any failure while detaching pictures stops the whole row: it is rethrown
                        // with a prefix before any field or picture of the row is applied.
                        try
                        {
                            IGaleriaZdjecObiektu galeria = model.PobierzGalerieZdjec();
                            foreach (var zdjecie in galeria.PobierzZdjecia()) { galeria.OdlaczZdjecie(zdjecie); }
                        }
                        catch (Exception ex) { throw new Exception("Błąd podczas odłączania zdjęcia - " + ex.Message); }
                    }

                    //Usuwanie wariantów z modelu
                    if (WyszukiwaczUstawienia.UsunWariantyModelu)
                    {
                        // Each variant linked to the model is loaded through the assortment
                        // manager, unlinked from the model and stripped of its assortment
                        // properties, then saved at once. A failed save is recorded in Bledy and
                        // the loop moves on to the next variant.
                        for(int i = 0; i < model.Dane.Asortymenty.Count; i++)
                        {
                            var wariantModelu = managerAsortymentow.Znajdz(model.Dane.Asortymenty.ElementAt(i));
                            wariantModelu.Dane.Model = null;
                            wariantModelu.Dane.WlasciwosciAsortymentu.Clear();
                            if (!wariantModelu.Zapisz()) { Rozszerzenia.WypiszBledy(wariantModelu); result.Bledy += "Błąd usuwania wariantu z modelu: " + Rozszerzenia.getBledy() + "\n"; }
                            if (wariantModelu != null) { wariantModelu.Dispose(); }
                        }
                    }
                }
                else
                {
                    // The symbol was given but not found, so a new model carrying this symbol is
                    // created below.
                    result.Status = EStatusOperacji.Dodano;
                }
                    
            }

            //Nie udało się pobrać modelu - dodaj nowy.
            if (model == null)
            {
                // This branch is reached in Dodaj mode, when no symbol was given, or when the
                // lookup failed. A new model needs a name; the symbol is optional and is set only
                // if it is not blank.
                if (!String.IsNullOrWhiteSpace(nazwa))
                {
                    model = modeleManager.Utworz();
                    if (!String.IsNullOrWhiteSpace(symbol)) { model.Dane.Sygnatura.PelnaSygnatura = symbol; }
                }
                else { throw new Exception("Pole Model-Nazwa jest puste - nie można dodać modelu."); }
            }
            #endregion

            #region Ustawianie parametrów operacji - nazwa, opis i ewentualny symbol
            // Null here means no column was mapped to the field. An empty cell still overwrites,
            // because DBNull and empty values turn into "" rather than null.
            if (nazwa != null) { model.Dane.Nazwa = nazwa; }
            if (opis != null) { model.Dane.Opis = opis; }
            result.Symbol = symbol;
            // When no name column exists, the name is reported as "" so the result always carries
            // text.
            result.Nazwa = (nazwa == null) ? "" : nazwa;
            result.RodzajOperacji = WyszukiwaczUstawienia.RodzajOperacji;
            #endregion

            #region Dodawanie zdjęć
            // A second pass over the columns handles picture cells once the model object exists.
            // Empty cells are skipped, so a row without pictures leaves the gallery as it is.
            for (int i = 0; i < dTableRow.ItemArray.Length; i++)
            {
                String komorkaSchematu = schemat[i].schemat.WybranePole.ToString();
                String celSchematu = dTableRow.ItemArray[i].ToString();

                if(celSchematu != "")
                {
                    //Import zwykłego zdjęcia
                    if (komorkaSchematu.Equals("Model-Zdjęcie") && !String.IsNullOrEmpty(celSchematu))
                    {
                        // Links are recognised by a scheme anywhere in the text, ignoring case,
                        // as in the main-picture branch below.
                        if (celSchematu.ToLower().Contains("http://") || celSchematu.ToLower().Contains("https://"))
                        {
                            //Import zdjęcia z adresu internetowego
                            try
                            {
                                // The link first goes through PrzerobGoogleDrive. The returned
                                // text is what gets downloaded, and its ending chooses the temp
                                // file's extension.
                                celSchematu = PrzerobGoogleDrive(celSchematu);
                                using (WebClient client = new WebClient())
                                {
                                    //Pobieranie zdjęcia do TEMP katalogu(% TEMP %) i dodanie do modelu.
                                    string path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
                                    // The temp name is a fresh GUID in the system temp folder,
                                    // with the extension copied from the link's ending regardless
                                    // of case; a link ending in ".PNG" gives "<guid>.png". A link
                                    // with none of these endings leaves the file without an
                                    // extension.
                                    if (celSchematu.ToLower().EndsWith(".jpg")) { path = path + ".jpg"; }
                                    if (celSchematu.ToLower().EndsWith(".jpeg")) { path = path + ".jpeg"; }
                                    if (celSchematu.ToLower().EndsWith(".png")) { path = path + ".png"; }
                                    if (celSchematu.ToLower().EndsWith(".bmp")) { path = path + ".bmp"; }

                                    // Download and gallery errors, including network failures, are
                                    // caught below and added to Bledy, so one bad picture does not
                                    // stop the rest of the row.
                                    client.DownloadFile(celSchematu, path);

                                    //Usuwanie zdjęcia co następuje przy zamknięciu importera, aby nie mogło być otwarte/używane/zablokowane!
                                    ZdjeciaLocalPath.Add(path);

                                    model.PobierzGalerieZdjec().DodajZdjecie(path);
                                }
                            }
                            catch (Exception ex) { result.Bledy += "Błąd pobierania Zdjęcia: " + ex.Message; }
                            
                        }
                        else
                        {
                            // A local path is accepted when one of these extensions appears
                            // anywhere in the text, not only at the end, so "a.jpg.bak" passes.
                            // Unlike downloads, .gif is accepted here. File.Exists then decides.
                            if (celSchematu.ToLower().Contains(".jpg") || celSchematu.ToLower().Contains(".png") || celSchematu.ToLower().Contains(".jpeg") || celSchematu.ToLower().Contains(".bmp") || celSchematu.ToLower().Contains(".gif"))
                            {
                                // A missing file or an unknown format is reported with a
                                // newline-terminated message, while caught exceptions are appended
                                // without one.
                                if (File.Exists(celSchematu))
                                {
                                    try
                                    {
                                        //Dodanie zdjęcia zwykłego
                                        model.PobierzGalerieZdjec().DodajZdjecie(celSchematu);
                                    }
                                    catch (Exception ex) { result.Bledy += "Błąd dodawania Zdjęcia: " + ex.Message; }
                                }
                                else { result.Bledy += "Błąd importu Zdjęcia: Nie znaleziono takiego pliku.\n"; }
                            }
                            else { result.Bledy += "Błąd importu Zdjęcia: Nierozpoznany format pliku.\n"; }
                        }
                    }

                    //Import zdjęcia głównego + dodanie do galerii zdjęć
                    if (komorkaSchematu.Equals("Model-ZdjęcieGłówne") && !String.IsNullOrEmpty(celSchematu))
                    {
                        // Detection and download work as for the plain picture, except that an
                        // unknown ending defaults to ".jpg", so the temp file always gets an
                        // extension.
                        if (celSchematu.ToLower().Contains("http://") || celSchematu.ToLower().Contains("https://"))
                        {
                            //Import zdjęcia z adresu internetowego
                            try
                            {
                                celSchematu = PrzerobGoogleDrive(celSchematu);
                                using (WebClient client = new WebClient())
                                {
                                    //Pobieranie zdjęcia do TEMP katalogu(% TEMP %) i dodanie do modelu.
                                    string path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString();
                                    if (celSchematu.ToLower().EndsWith(".jpg")) { path = path + ".jpg"; }
                                    else if (celSchematu.ToLower().EndsWith(".jpeg")) { path = path + ".jpeg"; }
                                    else if (celSchematu.ToLower().EndsWith(".png")) { path = path + ".png"; }
                                    else if (celSchematu.ToLower().EndsWith(".bmp")) { path = path + ".bmp"; }
                                    else { path += ".jpg"; }

                                    client.DownloadFile(celSchematu, path);
                                    //Usuwanie zdjęcia co następuje zwykle przy zamknięciu importera, aby nie mogło być otwarte/używane/zablokowane!
                                    ZdjeciaLocalPath.Add(path);

                                    IGaleriaZdjecObiektu galeria = model.PobierzGalerieZdjec();

                                    //Dodanie zdjęcia do galerii
                                    galeria.DodajZdjecie(path);

                                    //Ustawienie zdjęcia jako Główne
                                    IZdjecie zdj = galeria.PobierzZdjecia().LastOrDefault();
                                    // The picture just added is taken to be the last one the
                                    // gallery returns, and that one is marked as primary. With an
                                    // empty picture list nothing is marked.
                                    if (zdj != null)
                                    {
                                        galeria.UstawJakoPodstawowe(zdj);
                                    }
                                }
                            }
                            catch (Exception ex) { result.Bledy += "Błąd dodawania Zdjęcia Głównego: " + ex.Message; }

                        }
                        else
                        {
                            // A local main picture goes through the same format and existence
                            // checks as a plain picture before it is added and marked as primary.
                            if (celSchematu.ToLower().Contains(".jpg") || celSchematu.ToLower().Contains(".png") || celSchematu.ToLower().Contains(".jpeg") || celSchematu.ToLower().Contains(".bmp") || celSchematu.ToLower().Contains(".gif"))
                            {
                                if (File.Exists(celSchematu))
                                {
                                    try
                                    {
                                        IGaleriaZdjecObiektu galeria = model.PobierzGalerieZdjec();

                                        //Dodanie zdjęcia do galerii
                                        galeria.DodajZdjecie(celSchematu);

                                        //Ustawienie zdjęcia jako Główne
                                        IZdjecie zdj = galeria.PobierzZdjecia().LastOrDefault();
                                        if (zdj != null)
                                        {
                                            galeria.UstawJakoPodstawowe(zdj);
                                        }
                                    }
                                    catch (Exception ex) { result.Bledy += "Błąd dodawania Zdjęcia Głównego: " + ex.Message; }
                                }
                                else { result.Bledy += "Błąd dodawania Zdjęcia Głównego: Nie znaleziono takiego pliku.\n"; }
                            }
                            else
                            { result.Bledy += "Błąd dodawania Zdjęcia Głównego: Nierozpoznany format pliku.\n"; }
                        }
                    }
                }
                
            }
            #endregion

            // The model is saved once, after all fields and pictures. On failure, WypiszBledy
            // collects the model's errors and getBledy returns them as text, which becomes the
            // message of the exception caught just below.
            try
            {
                if (!model.Zapisz())
                {
                    Rozszerzenia.WypiszBledy(model);
                    throw new Exception(Rozszerzenia.getBledy());
                }
            }
            catch (Exception ex) { result.Status = EStatusOperacji.Blad;  result.Bledy += ex.Message + "\n"; }

            // The model is disposed whether or not the save succeeded. The result is returned even
            // on failure, with Status set to Blad.
            if (model != null) { model.Dispose(); }
            return result;
        }

        /// <summary>
        /// Handles a row aimed at an existing model. It either unlinks one variant and returns
        /// early, or adds properties, saves the model and, if the schema asks for it, links an
        /// assortment with its feature values. It throws for a blank or unknown model symbol, a
        /// failed variant removal and a failed model save; feature and assortment-save problems go
        /// to Bledy.
        /// </summary>
        public static WynikOperacji Dodaj_DoModelu(DataRow dTableRow, List<DGVRow> schemat)
        {
            WynikOperacji result = new WynikOperacji();

            String symbolModelu = "";
            String symbolAsortymentu = "";
            List<String> wlasciwosci = new List<string>();
            List<String> cechyDostepne = new List<string>();
            String wariantDoUsuniecia = null;

            #region Wyszukiwanie w Schemacie w poszukiwaniu wszystkich informacji o ustawieniach Wariantu modelu
            // Property and feature columns may repeat, and each adds one entry to its list, empty
            // cells included; empty entries are skipped later. For the single-value fields, the
            // last column wins.
            for (int i = 0; i < dTableRow.ItemArray.Length; i++)
            {
                String komorkaSchematu = schemat[i].schemat.WybranePole.ToString();
                if (komorkaSchematu.Equals("Model-Symbol")) { symbolModelu = dTableRow.ItemArray[i].ToString(); }
                else if (komorkaSchematu.Equals("Model-UstawWariant")) { symbolAsortymentu = dTableRow.ItemArray[i].ToString(); }
                else if (komorkaSchematu.Equals("Model-DodajWłaściwość")) { wlasciwosci.Add(dTableRow.ItemArray[i].ToString()); }
                else if (komorkaSchematu.Equals("Model-CechaWariantu")) { cechyDostepne.Add(dTableRow.ItemArray[i].ToString()); }
                else if (komorkaSchematu.Equals("Model-UsuńWariant")) { wariantDoUsuniecia = dTableRow.ItemArray[i].ToString(); }
            }
            #endregion

            #region Pobieranie modelu
            InsERT.Moria.Asortymenty.IModel model = null;

            if (String.IsNullOrEmpty(symbolModelu)) { throw new Exception("Podano pusty symbol modelu"); }

            //Pobieranie modelu zapisanego w bazie
            var model_ = modeleManager.Dane.Wszystkie().Where(m => m.Sygnatura.PelnaSygnatura.ToLower() == symbolModelu.ToLower()).FirstOrDefault();
            // The model must already exist and is matched case-insensitively by its full
            // signature; this method never creates one.
            if (model_ == null) { throw new Exception("Model o symbolu " + symbolModelu + " nie istnieje\n"); }
            model = modeleManager.Znajdz(model_);
            #endregion

            #region Usuwanie wariantu modelu
            // When the row names a variant to remove, nothing else in the row is applied: the
            // method returns after unlinking it or throws.
            if (!String.IsNullOrWhiteSpace(wariantDoUsuniecia))
            {
                try
                {
                    result.Symbol = wariantDoUsuniecia;
                    //Pobieranie asortymentu (wariantu) z modelu
                    Asortyment wariantModelu = model.Dane.Asortymenty.FirstOrDefault(a => a.Symbol.ToLower() == wariantDoUsuniecia.ToLower());
                    // The variant is searched only among this model's own assortments, by symbol
                    // and ignoring case, so an assortment linked to another model is reported as
                    // not assigned.
                    if(wariantModelu == null) { throw new Exception("Błąd usuwania wariantu \"" + wariantDoUsuniecia + "\" z modelu: Taki asortyment nie jest przypisany do tego modelu."); }

                    //Pobranie asortymentu obiektowo (manager)
                    if (model.Dane.Asortymenty.Any(x => x.Id == wariantModelu.Id))
                    {
                        //Manager asortymentowy
                        using (var war = managerAsortymentow.Znajdz(wariantModelu))
                        {
                            //Usunięcie wariantu z modelu (usunięcie modelu z asortymentu)
                            war.Dane.Model = null;
                            //Zapisanie operacji! aby usnąć model z asortymentu
                            if (war.Zapisz()) { result.Status = EStatusOperacji.Usunieto; }
                            else
                            {
                                Rozszerzenia.WypiszBledy(war);
                                throw new Exception(Rozszerzenia.getBledy());
                            }      
                        }
                    }
                    else
                    {
                        result.Status = EStatusOperacji.Blad;
                        throw new Exception("Model nie posiada wariantu o symbolu \"" + wariantModelu.Symbol + "\"");
                    }
                    result.Nazwa = wariantModelu.Nazwa;
                    // The finally block below disposes the model on both the early return and the
                    // throw. Any failure is rethrown with a "Błąd usuwania wariantu" prefix, so
                    // the caller gets an exception rather than a result.
                    return result;
                }
                catch (Exception ex) { result.Status = EStatusOperacji.Blad; throw new Exception("Błąd usuwania wariantu: " + ex.Message); }
                finally { try { model.Dispose(); } catch (Exception) { } }
            }
            #endregion

            #region Przypisywanie właściwości do modelu
            // Each non-empty property cell is passed to Dodaj_WlasciwoscModelu. A failure for one
            // property is recorded, and the others still run.
            for (int i = 0; i < wlasciwosci.Count; i++)
            {
                if (!String.IsNullOrEmpty(wlasciwosci[i]))
                {
                    try { Dodaj_WlasciwoscModelu(model, wlasciwosci[i]); }
                    catch (Exception ex) { result.Bledy += "Błąd podczas ustalania właściwości " + wlasciwosci[i] + ": " + ex.Message; }
                }
            }
                
            //Przypisywanie pojedyńczych wariantów dostępnych do tych właściwości
            for (int i = 0; i < cechyDostepne.Count; i++)
            {
                // Feature cells are passed to the same helper with their whole text, such as
                // "Kolor:Czerwony", before they are split and applied to the assortment further
                // down.
                if (!String.IsNullOrEmpty(cechyDostepne[i]))
                {
                    try { Dodaj_WlasciwoscModelu(model, cechyDostepne[i]); }
                    catch (Exception ex) { result.Bledy += "Błąd podczas przypisywania właściwości " + cechyDostepne[i] + ": " + ex.Message; }
                }
            }

            // The id is kept because the business object is disposed in the finally block below,
            // and the model record is reloaded by this id afterwards.
            int modelId = model.Dane.Id;

            try
            {
                //Zapisywanie modelu z nowymi właściwościami, aby system mógł pracować nad modelem - ustawiać warianty ect
                if (model.Zapisz()) { result.Status = EStatusOperacji.Zaktualizowano; }
                else
                {
                    Rozszerzenia.WypiszBledy(model);
                    throw new Exception(Rozszerzenia.getBledy());
                }
            }
            catch (Exception ex) { result.Status = EStatusOperacji.Blad; result.Bledy += ex.Message + "\n"; throw new Exception("Błąd zapisu modelu po dodaniu właściwości - " + ex.Message); }
            finally
            {
                //Zwolnienie pamięci modelu
                try { model.Dispose(); } catch (Exception) { }
            }

            //Odświeżenie REFERENCJI modelu do pracy
            model_ = modeleManager.Dane.Wszystkie().Where(m => m.Id == modelId).FirstOrDefault();
            #endregion

            #region Tworzenie/Dodawanie Cechy
            // Assortment linking runs only when the schema has a Model-UstawWariant column at all;
            // otherwise the result reports just the property update.
            if (schemat.Any(s => s.schemat.WybranePole == "Model-UstawWariant"))
            {
                if (symbolModelu == "" && symbolAsortymentu != "") { throw new Exception("Puste pole Model-Symbol, uzupełnij je aby zdefiniować do jakiego modelu ma zostać przypisany asortyment + " + symbolAsortymentu + "\n"); }
                else if (symbolModelu != "" && symbolAsortymentu == "") { throw new Exception("Puste pole Model-UstawWariant, uzupełnij je aby zdefiniować który asortyment przypisać do modelu " + symbolModelu + "\n"); }
                else if (symbolModelu == "" && symbolAsortymentu == "") { return null; }

                //Pobieranie asortymentu
                var asortyment_ = managerAsortymentow.Dane.Wszystkie().Where(a => a.Symbol.ToLower() == symbolAsortymentu.ToLower()).FirstOrDefault();
                InsERT.Moria.Asortymenty.IAsortyment asortyment = null;
                // The assortment is found by symbol, ignoring case, among all assortments, then
                // loaded as a business object for editing.
                if (asortyment_ == null) { throw new Exception("Asortyment o symbolu " + symbolAsortymentu + " nie istnieje\n"); }
                asortyment = managerAsortymentow.Znajdz(asortyment_);

                // The link is set on both sides. The assortment record is added to the reloaded
                // model's collection only if no assortment with that symbol is there yet, so a
                // repeated row does not add it twice; then the model is set on the assortment.
                if (!model_.Asortymenty.Any(a => a.Symbol.ToLower() == symbolAsortymentu.ToLower())){model_.Asortymenty.Add(asortyment_);}

                //Przypisywanie modelu do asortymentu
                asortyment.Dane.Model = model_;


                //Przypisywanie cechy do właściwości asortymentu
                for (int i = 0; i < cechyDostepne.Count; i++)
                {
                    if (!String.IsNullOrEmpty(cechyDostepne[i]))
                    {
                        // Errors for one feature cell, including a property the model lacks, are
                        // appended to Bledy, and the next cell is still processed.
                        try
                        {
                            // A feature cell must split into exactly two parts at a colon. "Kolor
                            // : Czerwony" gives "Kolor" and "Czerwony" after trimming, while
                            // "Rozmiar" or "A:B:C" give one or three parts and are skipped without
                            // any message.
                            string[] cechaNazwaWartosc = cechyDostepne[i].Split(':');
                            if (cechaNazwaWartosc.Count() == 2)
                            {
                                cechaNazwaWartosc[0] = cechaNazwaWartosc[0].Trim();
                                cechaNazwaWartosc[1] = cechaNazwaWartosc[1].Trim();

                                //Próba znalezienia właściwści o Nazwie lub Symbolu otrzymanym
                                var wlasciwoscModelu = model_.WlasciwosciModelu.Where(x => x.Wlasciwosc.Symbol.ToLower().Trim() == cechaNazwaWartosc[0].ToLower() || x.Wlasciwosc.Nazwa.ToLower().Trim() == cechaNazwaWartosc[0].ToLower()).FirstOrDefault();
                                //Jeżeli wlaściwości nie ma przypisanej do modelu, to nie ustawiaj cechy bo wystąpi błąd
                                if(wlasciwoscModelu == null)
                                {throw new Exception("Model nie ma przypisanej właściowści \"" + cechaNazwaWartosc[0] + "\". Przypisz ją najpierw, aby móc ustawiać warianty.");}

                                //Pobieranie właściwości => Modelu
                                var wlasciwoscAsortymentu = asortyment.Dane.WlasciwosciAsortymentu.FirstOrDefault(x => x.Wlasciwosc.Id == wlasciwoscModelu.Wlasciwosc.Id);
                                // If the assortment lacks this property, a new entry is added,
                                // copying the property and its Wymagana and Unikalna flags from
                                // the model's entry.
                                if (wlasciwoscAsortymentu == null) //Kopiowanie WłaściwościModelu na WłaściwośćAsortymentu - tworzenie 
                                {
                                    wlasciwoscAsortymentu = new WlasciwoscAsortymentu();
                                    asortyment.Dane.WlasciwosciAsortymentu.Add(wlasciwoscAsortymentu); //Dodanie nowej właściwości w asortymencie jeżeli ta jeszcze nie istnieje
                                    wlasciwoscAsortymentu.Wlasciwosc = wlasciwoscModelu.Wlasciwosc;
                                    wlasciwoscAsortymentu.Wymagana = wlasciwoscModelu.Wymagana;
                                    wlasciwoscAsortymentu.Unikalna = wlasciwoscModelu.Unikalna;
                                }
                                if(wlasciwoscAsortymentu != null)
                                {
                                    //Sprawdzanie czy jest wpisana ilość cech jest większa niż 1, i jeżeli tak to wyczyść wpisy => bo mogą być domyślne, niepotrzebne itp
                                    if (wlasciwoscAsortymentu.CechyAsortymentu.Count > 1) { wlasciwoscAsortymentu.CechyAsortymentu.Clear(); }
                                    //Wstawianie cechy asortymentu do właściwości (wlasciwoscAsortymentu dziedziczy po wlasciwympierwotnie ale dostaje najważniejsze dane od nadrzędnej właściwości)
                                    var cechaAsortymentu = wlasciwoscAsortymentu.CechyAsortymentu.FirstOrDefault(x => x.Nazwa.ToLower().Trim() == cechaNazwaWartosc[1].ToLower());

                                    // When the requested value is not already set, the list is
                                    // cleared and one value is put in its place. That value is the
                                    // property's own feature with that name, ignoring case, or
                                    // else the model entry's default, with a note in Bledy. For
                                    // values Czerwony and Niebieski, the cell "Kolor:niebieski"
                                    // picks Niebieski.
                                    if (cechaAsortymentu == null)
                                    {
                                        //Jeżeli nie istnieje to dodaj nową cechę => cechy muszą być dodane do WłaściwościAsortymentu (nie Model)
                                        wlasciwoscAsortymentu.CechyAsortymentu.Clear();
                                        var nowaCecha = wlasciwoscModelu.Wlasciwosc.CechyAsortymentu.Where(c => c.Nazwa.ToLower().Trim() == cechaNazwaWartosc[1].ToLower()).FirstOrDefault();
                                        if (nowaCecha != null) { wlasciwoscAsortymentu.CechyAsortymentu.Add(nowaCecha); }
                                        else
                                        {
                                            wlasciwoscAsortymentu.CechyAsortymentu.Add(wlasciwoscModelu.DomyslnaCechaAsortymentu);
                                            result.Bledy += "Nie znaleziono Cechy " + cechaNazwaWartosc[1] + " dla Wariantu modelu, więc przypisany domyślną";
                                        }

                                        // The variant's description and name are regenerated only
                                        // when a value changed. A row that repeats the current
                                        // single value leaves them as they are.
                                        asortyment.WygenerujOpisWariantu();
                                        asortyment.WygenerujNazweWariantu();
                                    }
                                    
                                }
                            }
                        }
                        catch (Exception ex){ result.Bledy += "Nie dodano Cechy do Wariantu modelu:" + ex.Message; }
                    }
                }

                //Zapisanie asortymentu z dodanymi cechami
                try
                {
                    //Zmiany o zapisane w bazie, odczytanie wpisanych danych przez system, potwierdzenie DODANIA!
                    if (!asortyment.Zapisz())
                    {
                        // The assortment is disposed before the throw and also after a successful
                        // save, so it is released on both paths. The exception is caught just
                        // below and becomes Status Blad, with its message in Bledy.
                        Rozszerzenia.WypiszBledy(asortyment);
                        asortyment.Dispose();
                        throw new Exception(Rozszerzenia.getBledy());
                    }
                    //Zwolnienie pamięci ASORTYMENTU
                    asortyment.Dispose();
                }
                catch (Exception ex) { result.Status = EStatusOperacji.Blad; result.Bledy += "Nie udało się dodać Wariantu do modelu:" + ex.Message; }
            }
            #endregion

            // On the normal path the result names the model, taking its name from the record
            // reloaded after the save. Status stays Zaktualizowano unless the assortment save
            // failed.
            result.Symbol = symbolModelu;
            result.Nazwa = model_.Nazwa;
            result.RodzajOperacji = WyszukiwaczUstawienia.RodzajOperacji;
            return result;
        }
    }
}

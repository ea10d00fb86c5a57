/*
 * Helpers for the goods import that work on the ERP's data through the Sfera handle and the static
 * managers. The main chain turns a colon-separated text such as "Rozmiar:L:Nie:Tak:L" into a
 * property with features on a product model: Dodaj_WlasciwoscModelu calls Uzupelnij_Wlasciwosc,
 * which finds or creates the property and calls DodajCecheDoWlasciwosci for each feature.
 * Dodaj_WlasciwoscAsortymentu is a separate path that fetches its own managers from sfera and
 * handles exactly "Property:Feature". The remaining helpers parse yes/no and reset markers, clean
 * price text, rewrite Google Drive links, find units of measure and resolve custom-field
 * dictionaries. The static handle and managers must be assigned before these helpers run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Flagi;
using InsERT.Moria.Klienci;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Sfera;


namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// A decimal literal keeps its written scale, so this value is 1 with fourteen decimal
        /// places.
        /// </summary>
        public static decimal Precision = 1.00000000000000m;
        /// <summary>
        /// Stays null until assigned. Dodaj_WlasciwoscAsortymentu calls PodajObiektTypu on it, so
        /// it must be set before that method runs.
        /// </summary>
        static Uchwyt sfera = null;
        static string WybranyMagazyn = "";
        /// <summary>
        /// Local paths of downloaded images. UsunZdjeciaTemp deletes each one and then starts a
        /// new, empty list.
        /// </summary>
        static List<string> ZdjeciaLocalPath = new List<string>();

        #region Managery

        /// <summary>
        /// Shared managers start as null. Uzupelnij_Wlasciwosc and Dodaj_WlasciwoscModelu read
        /// wlasciwosciManager, DodajCecheDoWlasciwosci reads managerCechy, and ZnajdzJm reads
        /// managerJednostekMiar, so each must be assigned before those calls.
        /// </summary>
        static InsERT.Moria.Slowniki.IStawkiVat managerStawkiSp = null;
        static IJednostkiMiar managerJednostekMiar = null;
        static IAsortymenty managerAsortymentow = null;
        static InsERT.Moria.Waluty.IWaluty walutyManager = null;
        static InsERT.Moria.Promocje.IMinimalneMarze minimalneMarzeManager = null;
        static IDzialySprzedazy managerDzialySprzedazy = null;
        static IGrupyAsortymentu managerGrupy = null;
        static ICechyAsortymentu managerCechy = null;
        static IPodmioty podmiotyManager = null;
        static IJakosciDostaw jakosciDostaw = null;
        static IModele modeleManager = null;
        static IWlasciwosci wlasciwosciManager = null;
        static IFlagiWlasne flagiManager = null;
        static IProstePolaWlasne polaWlasneManager = null;
        static InsERT.Moria.Klienci.IPanstwa panstwaManager = null;
        #endregion

        #region metody pomocnicze
        /// <summary>
        /// Dodaje do podanej właściwości jej cechę, tworząc cechę, jeżeli nie istnieje w Nexo (do podanej Właściwości zostanie dodana cecha, jeżeli nie jest w niej przypisana).
        /// </summary>
        /// <param name="daneWlasciwosci">Dane o właściwości w formacie: Właściwość:Cecha. np.: "Rozmiar:XL"</param>
        /// <returns>Wlaściwość z cechami z pliku. Jeżeli nie uda sie dodać, to Exception</returns>
        static WlasciwoscAsortymentu Dodaj_WlasciwoscAsortymentu(string daneWlasciwosci)
        {
            // This local variable shadows the static wlasciwosciManager. The method therefore
            // depends only on sfera being set, not on the static field.
            IWlasciwosci wlasciwosciManager = sfera.PodajObiektTypu<IWlasciwosci>();

            IWlasciwosc wlasciwosc = null;

            var daneWlasciwosc = daneWlasciwosci.Split(':');

            WlasciwoscAsortymentu result = new WlasciwoscAsortymentu();

            // Only input that splits into exactly two parts gets past these checks. For example,
            // "Rozmiar:XL" gives ["Rozmiar","XL"] and passes, "Rozmiar" gives one part and hits
            // the second throw, and "A:B:C" gives three parts and hits the third.
            if (daneWlasciwosc.Count() == 0) throw new Exception("Nierozpoznany format Cechy Wariantu (" + daneWlasciwosci + ") - powinien być w formacie Właściwość:Cecha, np.: Rozmiar:XL");
            if (daneWlasciwosc.Count() == 1) throw new Exception("Zły format Cechy Wariantu (" + daneWlasciwosci + ") - brakuje części Cechy. Dane powinny być w formacie Właściwość:Cecha, np.: Rozmiar:XL, podana została tylko Właściwość");
            if (daneWlasciwosc.Count() > 2) throw new Exception("Nierozpoznany format Cechy Wariantu (" + daneWlasciwosci + ") - powinien być w formacie Właściwość:Cecha, np.: Rozmiar:XL, a jest kilka znaków \":\"");

            // dodaj właściwość, jeżeli nie istnieje lub dodaj cechę do właściwości, jeżeli ta cecha nie występuje
            string wlasciwoscS = daneWlasciwosc[0];
            string cechaS = daneWlasciwosc[1];
            // Properties are matched by Nazwa only, case-insensitively and without trimming. When
            // several match, the first one wins.
            var wl = wlasciwosciManager.Dane.Wszystkie().Where(w => w.Nazwa.ToLower() == wlasciwoscS.ToLower()).FirstOrDefault();

            if (wl != null)
            {
                // An existing property is opened as an editable business object, so a feature can
                // be added to it and saved further down.
                wlasciwosc = wlasciwosciManager.Znajdz(wl);
            }
            else // dodaj Właściwość do tworzenia modelu
            {
                // A new property gets the raw text as both its symbol and its name, with no
                // trimming. It is saved at once, so the feature binding below has a stored
                // property to attach to.
                wlasciwosc = wlasciwosciManager.Utworz();
                wlasciwosc.Dane.Symbol = wlasciwoscS;
                wlasciwosc.Dane.Nazwa = wlasciwoscS;
                if (!wlasciwosc.Zapisz())
                {
                    wlasciwosc.WypiszBledy();
                    throw new Exception("Błąd podczas dodawania właściwości modelu " + wlasciwoscS + ": " + Rozszerzenia.getBledy());
                }
            } // if is null

            ICechyAsortymentu cechaAsortymentuManager = sfera.PodajObiektTypu<ICechyAsortymentu>();
            // Features are looked up by name across all features, not only those already bound to
            // this property. Two properties can therefore share one feature.
            var ch = cechaAsortymentuManager.Dane.Wszystkie().Where(c => c.Nazwa.ToLower() == cechaS.ToLower()).FirstOrDefault();
            if (ch == null)
            {
                // Everything in this block, including the exception thrown after a failed save, is
                // rethrown with the "Dodawanie cechy niepowiodło się" prefix added to the message.
                try
                {
                    ICechaAsortymentu cecha = cechaAsortymentuManager.Utworz();
                    cecha.Dane.Nazwa = cechaS;
                    // A failed save is reported like a failed property save, and nothing is
                    // handed on.
                    if (!cecha.Zapisz())
                    {
                        cecha.WypiszBledy();
                        cecha.Dispose();
                        throw new Exception(Rozszerzenia.getBledy());
                    }
                    // The saved data is taken before Dispose, so ch stays usable after the
                    // business object is released.
                    ch = cecha.Dane;
                    cecha.Dispose();
                }
                catch (Exception e)
                {
                    throw new Exception("Dodawanie cechy niepowiodło się: " + e.Message);
                }
            } // if is null

            // sprawdzanie, czy podana cecha jest dodana do podanej właściwości
            if (!wlasciwosc.Dane.CechyAsortymentu.Any(c => c.Id == ch.Id))
            {
                // The feature is bound from the property side and persisted by saving the
                // property. The Id check skips this step when the same pair is imported again, so
                // no duplicate binding is created.
                wlasciwosc.Dane.CechyAsortymentu.Add(ch);
                if (!wlasciwosc.Zapisz())
                {
                    wlasciwosc.WypiszBledy();
                    throw new Exception("Błąd podczas dodawania cechy " + cechaS + " do właściwości " + wlasciwoscS + ": " + Rozszerzenia.getBledy());
                };

            } // if any

            // The property's data is read before its business object is disposed. The result
            // carries that property and exactly one feature, the one named in the input.
            result.Wlasciwosc = wlasciwosc.Dane;
            wlasciwosc.Dispose();
            result.CechyAsortymentu.Add(ch);
            return result;
        }

        /// <summary>
        /// Dodaje do modelu danych właściwość z cechami (jeżeli nie są uzupełnione, to uzupełnia)
        /// </summary>
        /// <param name="model">Model do którego dodajemy właściwość</param>
        /// <param name="daneWlasciwosci"> ciąg tekstowy określający nazwę właściwości</param>
        /// <returns>Zwraca WlasciwoscModelu - właściwość bez cech przypisana do modelu.(Cechę można dodać przez: <formatka wariantów>.WartosciAsortymentu.Add(CechaAsortymentu)</returns>
        static WlasciwoscModelu Dodaj_WlasciwoscModelu(InsERT.Moria.Asortymenty.IModel model, string daneWlasciwosci)
        {
            // Parts by position: 0 is the property, 1 a feature, 2 the unique flag, 3 the required
            // flag, 4 the default feature name. For example, "Rozmiar:L:Nie:Tak:L" gives unique =
            // false, required = true and default = "L".
            var daneWlasciwosc = daneWlasciwosci.Split(':').ToList();

            if (daneWlasciwosc.Count == 0)
            {
                throw new Exception("Błędny format Właściowści Modelu. Schemat podawania: Właściwość:Cecha:CzyUnikalna:CzyWymagana, np.: Rozmiar:L:Nie:Tak");
            }

            InsERT.Moria.ModelDanych.Wlasciwosc wlasciwosc = null;

            int idWlasciwosci = -1;
            try
            {
                // Makes sure the property and the features named in parts 1 and 4 exist and are
                // bound. It returns the property's Id, and any failure is rethrown with a context
                // prefix.
                idWlasciwosci = Uzupelnij_Wlasciwosc(daneWlasciwosci);
            }
            catch (Exception e)
            {
                throw new Exception("Błąd przy uzupełnianiu właściwości modelu: " + e.Message);
            }

            WlasciwoscModelu result = null;
            try
            {
                // Re-reads the property by Id through the static manager, so it picks up the data
                // saved by Uzupelnij_Wlasciwosc.
                wlasciwosc = wlasciwosciManager.Dane.Wszystkie().Where(x => x.Id == idWlasciwosci).FirstOrDefault();
                // The model's existing properties are compared by trimmed, case-insensitive
                // Symbol. When the model already has this property, that entry is returned
                // unchanged and parts 2 to 4 are not applied.
                result = model.Dane.WlasciwosciModelu.Where(w => w.Wlasciwosc.Symbol.ToLower().Trim() == wlasciwosc.Symbol.ToLower().Trim()).FirstOrDefault();
                if (wlasciwosc != null && result == null)
                {
                    // The new entry is added to the model's collection before its fields are set.
                    // Because it is the same object, the assignments below still reach the added
                    // entry. The model itself is not saved here.
                    result = new InsERT.Moria.ModelDanych.WlasciwoscModelu();
                    // dodawanie Właściwości do Modelu
                    model.Dane.WlasciwosciModelu.Add(result);
                    // określenie czy Właściwość ma mieć unikalne wartości
                    if (daneWlasciwosc.Count > 2)
                    {
                        // "tak", "true", "t" and "1" in any case mean true, and any other text,
                        // such as "Nie", means false. The value is not trimmed, so " tak" gives
                        // false.
                        var unikalnaStr = daneWlasciwosc[2].ToLower(); //Unikalna = bool
                        if (unikalnaStr == "tak" || unikalnaStr == "true" || unikalnaStr == "t" || unikalnaStr == "1")
                        {
                            result.Unikalna = true;
                        }
                        else result.Unikalna = false;
                    }
                    // With fewer than four parts, Wymagana keeps whatever value the new object
                    // starts with, and the same holds for Unikalna below three parts.
                    if (daneWlasciwosc.Count > 3)
                    {
                        var wymaganaStr = daneWlasciwosc[3].ToLower();
                        if (wymaganaStr == "tak" || wymaganaStr == "true" || wymaganaStr == "t" || wymaganaStr == "1")
                        {
                            result.Wymagana = true;
                        }
                        else result.Wymagana = false;
                    }
                    if (daneWlasciwosc.Count > 4)
                    {
                        string wartosc = daneWlasciwosc[4];
                        // The default is looked up among the property's own features by name.
                        // Uzupelnij_Wlasciwosc has already bound part 4 to the property, so the
                        // name is normally found; when it is not, the default is left unset and no
                        // error is raised.
                        var wkDomyslna = wlasciwosc.CechyAsortymentu.FirstOrDefault(c => c.Nazwa.ToLower() == wartosc.ToLower());
                        if (wkDomyslna != null)
                        {
                            result.DomyslnaCechaAsortymentu = wkDomyslna; // InsERT.Moria.ModelDanych.CechaAsortymentu
                        }
                    }
                    result.Wlasciwosc = wlasciwosc; // InsERT.Moria.ModelDanych.Wlasciwosc
                }
                return result;
            }
            catch (Exception e)
            {
                // Any failure while attaching, including one from the lookups above, is rethrown
                // with this prefix.
                throw new Exception("Nie dodano Właściwości do Modelu: " + e.Message);
            }
        }
        /// <summary>
        /// metoda pomocnicza do Dodaj_WlasciwoscModelu służąca za uzupełnienie Właściwości w programie
        /// </summary>
        static int Uzupelnij_Wlasciwosc(string daneWlasciwosci)
        {
            IWlasciwosc wlasciwosc = null;
            var daneWlasciwosc = daneWlasciwosci.Split(':').ToList();

            if (daneWlasciwosc.Count == 0)
            {
                throw new Exception("Błędny format Właściowści Modelu. Schemat podawania: Właściwość:Cecha:CzyUnikalna:CzyWymagana, np.: Rozmiar:L:Nie:Tak");
            }
            // sprawdzić czy jest, jeżeli nie to dodać 
            if (daneWlasciwosc.Count > 0)
            {
                var wlasciwoscS = daneWlasciwosc[0];
                // Matches on Symbol or on trimmed Nazwa, case-insensitively, so "rozmiar" finds a
                // property whose symbol is "Rozmiar".
                var wl = wlasciwosciManager.Dane.Wszystkie().Where(w => w.Symbol.ToLower() == wlasciwoscS.ToLower() || w.Nazwa.ToLower().Trim() == wlasciwoscS.ToLower().Trim()).FirstOrDefault();
                if (wl != null)
                {
                    wlasciwosc = wlasciwosciManager.Znajdz(wl);
                }
                else
                {
                    wlasciwosc = wlasciwosciManager.Utworz();
                    // A newly created property stores the trimmed text as both its symbol and its
                    // name.
                    wlasciwosc.Dane.Symbol = daneWlasciwosc[0].Trim();
                    wlasciwosc.Dane.Nazwa = daneWlasciwosc[0].Trim();
                    if (!wlasciwosc.Zapisz())
                    {
                        wlasciwosc.WypiszBledy();
                        throw new Exception("Błąd podczas dodawania właściwości modelu " + daneWlasciwosc[0].Trim() + ": " + Rozszerzenia.getBledy());
                    }
                }
            }

            // sprawdzić, czy jest cecha, jeżeli nie to dodać
            if (daneWlasciwosc.Count > 1)
            {
                // DodajCecheDoWlasciwosci saves the binding through the feature object. The
                // property is then disposed and reopened from its saved data before it is used
                // again.
                DodajCecheDoWlasciwosci(daneWlasciwosc[1], wlasciwosc.Dane);
                var daneZapisane = wlasciwosc.Dane;
                wlasciwosc.Dispose();
                wlasciwosc = wlasciwosciManager.Znajdz(daneZapisane);
            }

            // Part 4, the default feature name, is also made sure to exist on the property, so
            // Dodaj_WlasciwoscModelu can find it as a default. Parts 2 and 3 are not used here.
            if (daneWlasciwosc.Count > 4)
            {
                DodajCecheDoWlasciwosci(daneWlasciwosc[4], wlasciwosc.Dane);
            }

            // The Id is read before Dispose and is the method's only output.
            var result = wlasciwosc.Dane.Id;
            if (wlasciwosc != null)
                wlasciwosc.Dispose();

            return result;
        }

        /// <summary>
        /// Finds a feature by its trimmed name, case-insensitively, or creates it. It then binds
        /// the feature to the given property when they are not yet linked, saving through the
        /// feature object.
        /// </summary>
        private static void DodajCecheDoWlasciwosci(string nazwaCechy, InsERT.Moria.ModelDanych.Wlasciwosc wlasciwosc)
        {
            string cechaS = nazwaCechy.Trim();
            var szukanaCecha = managerCechy.Dane.Wszystkie().Where(c => c.Nazwa.ToLower() == cechaS.ToLower()).FirstOrDefault();
            ICechaAsortymentu cecha = null;

            if (szukanaCecha == null)
            {
                try
                {
                    cecha = managerCechy.Utworz();
                    cecha.Dane.Nazwa = cechaS;
                    // After a successful save, cecha is kept open rather than disposed, because it
                    // may still need to be edited and saved to add the binding below.
                    if (cecha.Zapisz())
                    {
                        szukanaCecha = cecha.Dane;
                    }
                    else
                    {
                        cecha.WypiszBledy();
                        cecha.Dispose();
                        throw new Exception(Rozszerzenia.getBledy());
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Dodawanie cechy niepowiodło się: " + e.Message);
                }
            }
            else { cecha = managerCechy.Znajdz(szukanaCecha); }
            // sprawdzanie, czy podana cecha jest dodana do podanej właściwości

            if (!wlasciwosc.CechyAsortymentu.Any(c => c.Id == szukanaCecha.Id))
            {
                try
                {   //dodaj wiazanie
                    // The binding is added from the feature side and persisted by saving cecha,
                    // not the property.
                    cecha.Dane.Wlasciwosci.Add(wlasciwosc);
                }
                catch (Exception e)
                {
                    cecha.Dispose();
                    throw new Exception("Błąd podczas dodawania cechy do właściwości " + cechaS + ": " + e.Message);
                }
                // A save failure reports the errors and disposes the feature before throwing. The
                // message names the property because the binding being saved belongs to it.
                if (!cecha.Zapisz())
                {
                    cecha.WypiszBledy();
                    cecha.Dispose();
                    throw new Exception("Błąd podczas zapisywania właściwości modelu " + wlasciwosc.Nazwa + ": " + Rozszerzenia.getBledy());
                }
            } // if not contains
            // On every path that does not throw, the feature object is disposed here, whether or
            // not a binding was added.
            if (cecha != null)
                cecha.Dispose();
        }

        /// <summary>
        /// Wczytuje plik obrazu i zwraca jego zawartość jako tablicę bajtów
        /// </summary>
        /// <param name="path">Ścieżka do obrazu</param>
        static byte[] imgToByte(string path)
        {
            // Reads the whole file into memory. A missing or unreadable path ends in an exception
            // from File.ReadAllBytes.
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Funkcja do czyszczenia pustych znaków w ciągu znaków - szuka specjalnych znaków, zastępuje je pustym ciągiem, lub zastępuje "." => "," oraz upercase()
        /// </summary>
        /// <param name="cenaInput">Input nie wyczyszczony np. " 321.32 zł "</param>
        /// <returns>Output wyczyszczony znakowo, np. "321,32"</returns>
        static string CzyscCene(string cenaInput)
        {
            // Worked trace: " 321.32 zł " becomes " 321.32 ZŁ ", then "321.32 ZŁ", then "321,32
            // ZŁ", then "321,32 " and finally "321,32". Upper-casing first is what lets "zł" and
            // "pln" match the upper-case markers.
            return cenaInput.ToUpper().Trim().Replace(".", ",").Replace("PLN", "").Replace("ZŁ", "").Replace(" ", "");
        }
        /// <summary>
        /// Usuwanie folderu z tymczasowo pobranymi zdjęciami
        /// </summary>
        public static void UsunZdjeciaTemp()
        {
            //usuwanie istniejacych zdjec
            try
            {
                // Each deletion has its own try, so one file that cannot be deleted does not stop
                // the others.
                foreach (var path in ZdjeciaLocalPath)
                {
                    try
                    {
                        File.Delete(path);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }

            // The list is replaced whether or not each deletion worked, so paths that failed are
            // no longer tracked.
            ZdjeciaLocalPath = new List<string>();
        }

        public static bool CzyWartoscDoResetowania(string wartosc)
        {
            // True only for the exact text "null" in any case, with no trimming, so " null" gives
            // false. GetUstawNull accepts more spellings and removes spaces.
            if (!string.IsNullOrWhiteSpace(wartosc) && wartosc.ToLower() == "null")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true, false, or null when the input is empty or unrecognised and zglaszajBlad is
        /// false. All spaces are removed first, so "T A K" becomes "TAK" and gives true. Unlike the
        /// flags in Dodaj_WlasciwoscModelu, "Y" and "N" are accepted here.
        /// </summary>
        public static bool? GetBoolValue(string wartosc, bool zglaszajBlad)
        {
            if (!string.IsNullOrEmpty(wartosc))
            {
                wartosc = wartosc.Trim().Replace(" ", "");
                if (wartosc == "1" || wartosc.ToUpper() == "TAK" || wartosc.ToUpper() == "TRUE" ||
                    wartosc.ToUpper() == "T" || wartosc.ToUpper() == "Y")
                {
                    return true;
                }
                else if (wartosc == "0" || wartosc.ToUpper() == "NIE" || wartosc.ToUpper() == "FALSE" || wartosc.ToUpper() == "N")
                {
                    return false;
                }
                else if (zglaszajBlad)
                {
                    throw new Exception("Nieprawidłowa wartość. Dostępne, to: 1/TAK/TRUE/T/Y/0/NIE/FALSE/N");
                }
            } //if isNotEmpty

            return null;
        }

        /// <summary>
        /// Spaces are removed and the text is compared upper-cased, so "  brak " gives true. Null
        /// or empty input always gives false, even when zglaszajBlad is true.
        /// </summary>
        public static bool GetUstawNull(string wartosc, bool zglaszajBlad = false)
        {
            if (!string.IsNullOrEmpty(wartosc))
            {
                wartosc = wartosc.Trim().Replace(" ", "");
                if (wartosc.ToUpper() == "NULL" || wartosc.ToUpper() == "CLEAR" || wartosc.ToUpper() == "EMPTY" || wartosc.ToUpper() == "BRAK")
                {
                    return true;
                }
                else if (zglaszajBlad)
                {
                    throw new Exception("Nieprawidłowa wartość. Dostępne, to: NULL/BRAK/CLEAR/EMPTY");
                }
            }
            return false;
        }

        /// <summary>
        /// Przerabia link do Google Drive na link, który umożliwia bezpośrednie wyświetlenie.
        /// Zamienia:
        /// https://drive.google.com/open?id=<ID pliku>
        ///     =>
        /// https://drive.google.com/uc?export=download&id=<ID pliku>
        /// </summary>
        static string PrzerobGoogleDrive(string link)
        {
            // Only links that begin with the exact open?id= prefix are rewritten. Null, blank and
            // every other link form are returned as given.
            if (!string.IsNullOrWhiteSpace(link))
            {
                if (link.StartsWith("https://drive.google.com/open?id="))
                {
                    link = link.Replace("https://drive.google.com/open?id=", "https://drive.google.com/uc?export=download&id=");
                }
            } // is not null
            return link;
        }

        /// <summary>
        /// Funkcja zwraca obiekt JednostkaMiary na podstawie przekazanego ciągu znaków (Symbol lub Nazwa lub Alias).
        /// </summary>
        /// <param name="wartosc">przekazany ciąg znaków określający obiekt jednostki miary w Nexo</param>
        static JednostkaMiary ZnajdzJm(string wartosc)
        {
            // Only units not in the recycle bin are considered, matched case-insensitively on
            // symbol, name or any alias, with the first match winning. Blank input or no match
            // gives null.
            if (!string.IsNullOrWhiteSpace(wartosc))
            {
                //JednostkaMiary
                return managerJednostekMiar.Dane.Wszystkie().Where(x => x.IsInRecycleBin == false && (x.Symbol.ToLower() == wartosc.ToLower() || x.Nazwa.ToLower() == wartosc.ToLower() || x.Aliasy.Any(a => a.Alias.ToLower() == wartosc.ToLower()))).FirstOrDefault();
            } //if is not null, or whitespace
            return null;
        }

        /// <summary>
        /// Returns the dictionary source behind a custom field, cast according to the field's
        /// dictionary kind. A field that does not reference a dictionary gives null, and an
        /// unhandled kind, key type or entity type raises NotSupportedException naming it.
        /// </summary>
        public static ISlownikoweZrodloDanych PobierzSlownikAdv(IZaawansowanePoleWlasne pole)
        {
            if (pole.JestReferencjaDoSlownika)
            {
                var zrodlo = pole.PobierzDefinicjeSlownika();
                switch (pole.RodzajSlownika)
                {
                    case RodzajSlownikowegoZrodlaDanych.Ogolny:
                        {
                            // General dictionaries are treated as int-keyed sources of
                            // PozycjaSlownikaWlasnego entries.
                            var slownik = (ISlownikoweZrodloDanych<int, PozycjaSlownikaWlasnego>)zrodlo;
                            var zapytanie = slownik.UtworzZapytanieLinqTypowane();
                            foreach (var pozycja in zapytanie)
                            {
                                var id = pozycja.Id;
                                var wartosc = pozycja.Wartosc;
                                var aktywna = pozycja.Aktywna;
                            }
                            return slownik;
                        }

                    case RodzajSlownikowegoZrodlaDanych.Zlozona:
                        {
                            // Composite dictionaries are cast according to their key type. Only
                            // int and Guid keys are handled, and any other key type throws with
                            // its full type name.
                            if (zrodlo.TypKlucza == typeof(int))
                            {
                                return (ISlownikoweZrodloDanych<int>)zrodlo;
                            }
                            else if (zrodlo.TypKlucza == typeof(Guid))
                            {
                                return (ISlownikoweZrodloDanych<Guid>)zrodlo;
                            }
                            else
                            {
                                throw new NotSupportedException(zrodlo.TypKlucza.FullName);
                            }
                        }

                    case RodzajSlownikowegoZrodlaDanych.Walutowe:
                        {
                            // Currency dictionaries are accepted only when their entity type is
                            // Waluta, and are then returned as Guid-keyed sources of currencies.
                            if (zrodlo.TypEncji == typeof(Waluta))
                            {
                                return (ISlownikoweZrodloDanych<Guid, Waluta>)zrodlo;
                            }
                            else
                            {
                                throw new NotSupportedException(zrodlo.TypEncji.FullName);
                            }
                        }

                    default:
                        {
                            throw new NotSupportedException(pole.RodzajSlownika.ToString());
                        }
                }
            }

            return null;
        }
        #endregion
    }
}

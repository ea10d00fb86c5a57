/*
 * Imports spreadsheet rows into the InsERT nexo assortment, either updating an existing item or
 * creating a new one from a DataRow. Both methods set WyszukiwaczUstawienia.RealizowanaOperacja
 * first, then pass each cell to Wyszukiwacz.ZnajdzCeche together with the field name chosen for
 * that column in dataGridView1. They also add suppliers, recipients, attachments and additional
 * units, and merge every step's errors into one WynikOperacji. For an update, the optional
 * clean-up flags wipe existing data before the row is applied, and nothing is saved here. For a
 * new item, the method saves it itself and deletes it again if adding additional units then fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WinForms = System.Windows.Forms;
using InsERT.Moria.Sfera;
using InsERT.Moria.Asortymenty;
using GenericParsing; //https://genericparser.codeplex.com/ do odczytu plików csv i innych
using InsERT.Moria.Magazyny;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Moria.ModelDanych;
using InsERT.Moria;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

namespace Nexo_Import_Towarow_XLS
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Applies one row to an existing item passed by ref, without saving it. The Usun* flags
        /// run first, then the set-for-all base unit, additional units, the warehouse choice, the
        /// column values, suppliers, recipients, attachments and finally the set-for-all VAT rates.
        /// Features, photos, additional units, attachments and substitutes rethrow failures as
        /// exceptions with a Polish prefix. Kit components, materials, the JPK group, barcodes and
        /// price thresholds swallow them. Supplier clearing is not wrapped at all.
        /// </summary>
        private WynikOperacji AktualizujTowar(ref IAsortyment asor, DataRow dTableRow)
        {
            WynikOperacji wO = new WynikOperacji();
            // Set before any Wyszukiwacz call below, so they all see an update in progress.
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;

            #region rozsuwaj rzucaj usuwaj
            if (WyszukiwaczUstawienia.UsunCechy)
            { // zasięg: tylko dodatkowe info o towarach
                try
                {
                    // i never grows, so each pass removes element 0 until the feature collection
                    // is empty.
                    int i = 0;
                    while (i < asor.Dane.Cechy.Count)
                        asor.Dane.Cechy.Remove(asor.Dane.Cechy.ElementAt(i));
                        
                    
                }
                catch (Exception err)
                {
                    throw new Exception("Błąd podczas usuwania cech: " + err.Message);
                }
            }
            if (WyszukiwaczUstawienia.UsunZdjecia)
            {
                try
                {
                    // Photos are only detached from this item's gallery; the loop does not delete
                    // them.
                    InsERT.Moria.Zdjecia.IGaleriaZdjecObiektu galeria = asor.PobierzGalerieZdjec();
                    foreach (InsERT.Moria.Zdjecia.IZdjecie zdj in galeria.PobierzZdjecia())
                        galeria.OdlaczZdjecie(zdj);
                }
                catch (Exception err)
                {
                    throw new Exception("Błąd podczas odłączania zdjęć: " + err.Message);
                }
            }
            if (WyszukiwaczUstawienia.UsunDodatkoweJm)
            {
                // ostatniej dodatkowej jednostki metryzacyjnej nie można usunąć gdy aktualnie jest główną
                try
                {for (int i = 0; i < asor.Dane.JednostkiMiar.Count; i++)
                    {

                    // Every unit except the base unit is removed, so the item ends with only its
                    // base unit.
                    if (asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().JednostkaMiary != asor.Dane.JednostkiMiar.ElementAt(i).JednostkaMiary)
                    {
                        asor.JednostkiMiary.UsunJednostkeMiary(asor.Dane.JednostkiMiar.ElementAt(i).JednostkaMiary);
                        // After a removal the loop's i++ turns -1 into 0, so the check restarts at element 0.
                        i = -1; //uff, udalo sie usunac drugi element (zwiekszyl sie o 1), ale i tak zaczynam sprawdzanie od poczatku , w ten sposob usune wszystkie niegłówne jm-ki
                    }
                }
                }
                catch (Exception err)
                {
                    throw new Exception("Błąd podczas usuwania dodatkowych jm: " + err.Message);
                }
            }
           
            if (WyszukiwaczUstawienia.UsunSkladnikiKompletu)
            {
                // A failure here is ignored and the update goes on.
                try { asor.Dane.SkladnikiKompletu.Clear(); }
                catch (Exception) { }
            }

            if (WyszukiwaczUstawienia.UsunMaterialy)
            {
                try { asor.Dane.Materialy.Clear(); }
                catch (Exception) { }
            }

            if (WyszukiwaczUstawienia.UsunKodyJpk)
            {
                // Zero clears the JPK VAT group; a failure is ignored.
                try { asor.Dane.GrupaAsortymentuJpkVat = 0; }
                catch (Exception) { }
            }

            // This outer catch absorbs the exception rethrown by the inner one, so a failure while
            // clearing barcodes never stops the update.
            try
            {
                if (WyszukiwaczUstawienia.UsunKodyKreskoweJm)
                {
                    try
                    {
                        // Only the barcodes are cleared; the units themselves remain.
                        for (int i = 0; i < asor.Dane.JednostkiMiar.Count; i++)
                            asor.Dane.JednostkiMiar.ElementAt(i).KodyKreskowe.Clear();
                    }
                    catch (Exception err)
                    {
                        throw new Exception("Błąd podczas usuwania dodatkowych kodów kreksowych: " + err.Message);
                    }
                }
            }
            catch (Exception) { }

            // Not wrapped in try, so a failure here propagates to the caller.
            if (WyszukiwaczUstawienia.UsunDostawcow)
                asor.Dane.DaneAsortymentuDlaPodmiotow.Clear();

            if (WyszukiwaczUstawienia.UsunProgiCenowe)
            {
                foreach (PozycjaCennika item in asor.Dane.PozycjeCennika)
                {
                    try
                    {
                        // Only price entries with a minimum quantity above zero (the price
                        // thresholds) are looked up through managerPozCen and deleted; base prices
                        // stay.
                        if (item.IloscMinAsortymentu > 0)
                        {
                            var pC = managerPozCen.Znajdz(item);
                            if (pC != null) pC.Usun();
                        }
                    }
                    catch (Exception) { }
                }
            }
            if (WyszukiwaczUstawienia.UsunZalaczniki)
            {
                try
                {
                    // A failure to get the library is rethrown. A failure on a single attachment
                    // is swallowed, so the loop moves on to the next link.
                    InsERT.Moria.BibliotekaZalacznikow.IBibliotekaZalacznikow bibliotekaZalacznikow = sfera.BibliotekaZalacznikow();
                    foreach (InsERT.Moria.ModelDanych.PowiazanieZalacznika powiazanie in asor.Dane.BibliotekaZalacznikow) // powiązany z towarem 
                        try
                        {
                            // Each attachment object is disposed after its link to this item is
                            // removed and saved.
                            using (InsERT.Moria.BibliotekaZalacznikow.IZalacznikWBibliotece zalacznik = bibliotekaZalacznikow.Znajdz(powiazanie.Zalacznik)) //pobieram obiekt z biblioteki 
                            {
                                zalacznik.UsunPowiazanie(asor.Dane); // usuwa powiązanie 
                                zalacznik.Zapisz();
                            }
                        }
                        catch (Exception) { }

                }
                catch (Exception err)
                {
                    throw new Exception("Błąd podczas usuwania załączników: " + err.Message);
                }
            }
            if (WyszukiwaczUstawienia.UsunZamienniki)
            {
                try
                {
                    asor.Zamienniki.OdlaczWszystkie();
                }
                catch (Exception err)
                {
                    throw new Exception("Błąd podczas odłączania zamienników: " + err.Message);
                }
            }

            #endregion

            #region rzuc ustawien wszystkim pozycjom

            // The base unit is set before additional units and column values, so a base unit
            // column in the row can still overwrite it.
            if (WyszukiwaczUstawienia.UstawWszystkimPozycjom) //jeśli checkbox zaznaczony, to bierze dane jednej komórki i podstawia pod wszystkie
            {
            //jednostka miary podstawowa
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("JednostkaMiaryPodstawowa", WyszukiwaczUstawienia.UstawJmWszystkim, ref asor));
            }



            #endregion
          // When updating, additional units are added before the columns are processed. When
          // adding, this happens only after the first save.
          wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodatkowaJm(ref asor, dTableRow, SchematImportu));
            // ustalam który magazyn jest aktualnie wybrany (jeśli jest taka opcja w schemacie)
            Wyszukiwacz.UstalWybranyMagazynStanow(dTableRow, SchematImportu);
            // uzupełnia pozostałe cechy
            for (int i = 0; i < dTable.Columns.Count; i++)
            {   // jeśli cecha nie jest pusta to wybiera jej nazwę z listy wyboru w xaml'u , (jej wartość i tak ta sama)
                // Column i of dTable is matched to item i of dataGridView1, so the grid needs a
                // row for every column, in the same order.
                string cechaOzn = ((DGVRow)this.dataGridView1.Items[i]).schemat.WybranePole;
                string cechaWartosc = dTableRow.ItemArray[i].ToString();
                // A result with CzyUsunac set stops the column loop and is handed on to the
                // worker, which then deletes the item.
                var returnMsg=Wyszukiwacz.ZnajdzCeche(cechaOzn,  cechaWartosc,  ref asor);
                wO.DodajBledyPodOperacji(returnMsg);
                if (returnMsg.CzyUsunac)
                {
                    wO.CzyUsunac = true;
                    break;
                }
                
            }
            // Supplier, recipient and attachment data from the row are applied after every column,
            // even when the loop broke early on CzyUsunac.
            wO.DodajBledyPodOperacji( Wyszukiwacz.Dodaj_DodajDostawce(ref asor, dTableRow, SchematImportu));

            wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodajOdbiorce(ref asor, dTableRow, SchematImportu));

            wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodajZalacznik(ref asor, dTableRow, SchematImportu));


            if (WyszukiwaczUstawienia.UstawWszystkimPozycjom)
            {

                // Applied after the column loop, so the set-for-all VAT rate overrides any VAT
                // value taken from the row.
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("Stawka Vat Sprzedaży", WyszukiwaczUstawienia.UstawStawkeVATWszystkim, ref asor));
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("Stawka Vat Zakupu", WyszukiwaczUstawienia.UstawStawkeVATWszystkim, ref asor));


            }



            // The caller gets errors and the CzyUsunac flag; saving is left to the caller.
            return wO;

        }

        /// <summary>
        /// Creates a new item through managerAsor and assigns it to the ref parameter. It picks the
        /// kind and template, applies the row, then saves. If the save fails, the item is disposed,
        /// the ref is set to null and an exception with the collected errors is thrown. On success
        /// it returns the symbol and name.
        /// </summary>
        private WynikOperacji DodajTowar(ref IAsortyment asor, DataRow dTableRow)
        {
            WynikOperacji wO = new WynikOperacji();
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Dodawanie;
            asor = managerAsor.Utworz();
            #region rzuc z usuwaj - Rodzaj Towaru
            // Kind codes used below: 1 product, 2 service, 4 packaging, 8 kit. It stays 1 when no
            // column is mapped to Rodzaj or its cells are empty.
            int rodzaj = 1; ;


            // The set-for-all kind is compared with exact, case-sensitive names; any other text
            // falls back to 1.
            if (WyszukiwaczUstawienia.UstawWszystkimPozycjom)
            { if (WyszukiwaczUstawienia.UstawRodzajWszystkim == "Towar") { rodzaj = 1; }
              else if (WyszukiwaczUstawienia.UstawRodzajWszystkim == "Usługa") { rodzaj = 2; }
              else if (WyszukiwaczUstawienia.UstawRodzajWszystkim == "Opakowanie") { rodzaj = 4; }
              else if (WyszukiwaczUstawienia.UstawRodzajWszystkim == "Komplet") { rodzaj = 8; }
              else { rodzaj = 1; }
            } 
            else
                    
            {
                for (int i = 0; i < dTable.Columns.Count; i++)
                {

                    // Lowercased so that, for example, "Kpl." becomes "kpl." and maps to 8.
                    string s = dTableRow.ItemArray[i].ToString().ToLower();
                    if (!String.IsNullOrEmpty(s) && ((DGVRow)this.dataGridView1.Items[i]).schemat.WybranePole.Equals("Rodzaj"))
                    {
                        int numb = 1;
                        // A numeric cell must be exactly 1, 2, 4 or 8; "3" throws and stops the
                        // whole add.
                        if (int.TryParse(s, out numb))
                        {    // nota bene: jesli napis w komorce jest przepisany na liczby, to i tak pojdzie do mojej walidacji 1,2,4,8 // liczba
                            if (numb == 1 || numb == 2 || numb == 4 || numb == 8)
                            {
                                rodzaj = numb;
                                break;
                            }
                            else { throw new Exception("Nieprawidłowa wartość. Dopuszczalne wartości, to: 1, 2, 4 lub 8);"); }

                        }
                        else
                        {

                            // An unknown word throws as well. The first non-empty Rodzaj cell
                            // decides and breaks the loop.
                            if (s == "towar" || s == "tw") { rodzaj = 1; break; }
                            else if (s == "usługa" || s == "usluga" || s == "us") { rodzaj = 2; break; }
                            else if (s == "op" || s == "op." || s == "opakowanie") { rodzaj = 4; break; }
                            else if (s == "kpl" || s == "kpl." || s == "komplet" || s == "kt") { rodzaj = 8; break; }
                            else
                            { throw new Exception("Błąd przy odczycie Rodzaj pozycji (Dopuszczalne wartości: towar/usługa/opakowanie/komplet/1/2/4/8);"); }

                        }
                    }

                }

            }
            // The kind is set before the template is applied, and each kind gets its own default
            // template.
            if (rodzaj == 1)
            {
                asor.Dane.Rodzaj = managerRodzajuAsortymentu.DaneDomyslne.Towar;
                asor.WypelnijNaPodstawieSzablonu(szablony.DaneDomyslne.Towar);
               

            }
            else if (rodzaj == 2)
            {
                asor.Dane.Rodzaj = managerRodzajuAsortymentu.DaneDomyslne.Usluga;
                // dla usług domyślny sposób rozbicia na default jest 1-push produkcji, czyli usuwam tu
                asor.Dane.SposobRozbiciaNaPartie = (byte)SposobRozbiciaNaPartie.NieRozbijaj;
                asor.WypelnijNaPodstawieSzablonu(szablony.DaneDomyslne.Usluga);
                
            }
            else if (rodzaj == 4)
            {
                asor.Dane.Rodzaj = managerRodzajuAsortymentu.DaneDomyslne.Opakowanie;
                asor.WypelnijNaPodstawieSzablonu(szablony.DaneDomyslne.Opakowanie);
                
            }
            else if (rodzaj == 8)
            {
                asor.Dane.Rodzaj = managerRodzajuAsortymentu.DaneDomyslne.Komplet;
                // obsluga trybu tworzenia kompletu
                asor.WypelnijNaPodstawieSzablonu(szablony.DaneDomyslne.Komplet);
            }
            else { asor.Dane.Rodzaj = managerRodzajuAsortymentu.DaneDomyslne.Towar; // default jest Towar
                asor.WypelnijNaPodstawieSzablonu(szablony.DaneDomyslne.Towar);}


            #endregion

            #region rzuc ustawien wszystkim pozycjom

            // Applied before the column loop, so a base unit column in the row still wins.
            if (WyszukiwaczUstawienia.UstawWszystkimPozycjom) //jeśli checkbox zaznaczony, to bierze dane jednej komórki i podstawia pod wszystkie
            {
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("JednostkaMiaryPodstawowa", WyszukiwaczUstawienia.UstawJmWszystkim, ref asor));
            }
                #endregion

            // ustalam który magazyn jest aktualnie wybrany (jeśli jest taka opcja w schemacie)
            Wyszukiwacz.UstalWybranyMagazynStanow(dTableRow, SchematImportu);
            // uzupełnia cechy
            for (int i = 0; i < dTable.Columns.Count; i++)
            {   // jeśli cecha nie jest pusta to wybiera jej nazwę z listy wyboru w xaml'u , (jej wartość i tak ta sama)
                string cechaOzn = ((DGVRow)this.dataGridView1.Items[i]).schemat.WybranePole;
                string cechaWartosc = dTableRow.ItemArray[i].ToString();
                // Unlike the update, CzyUsunac is not checked here, so every column is processed.
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche(cechaOzn, cechaWartosc, ref asor));

                
            }
            if (WyszukiwaczUstawienia.UstawWszystkimPozycjom)
            {

                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("Stawka Vat Sprzedaży", WyszukiwaczUstawienia.UstawStawkeVATWszystkim, ref asor));
                wO.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche("Stawka Vat Zakupu", WyszukiwaczUstawienia.UstawStawkeVATWszystkim, ref asor));


            }

            // dodaj dostawce
            wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodajDostawce(ref asor, dTableRow, SchematImportu));
            wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodajOdbiorce(ref asor, dTableRow, SchematImportu));
            wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodajZalacznik(ref asor, dTableRow, SchematImportu));
            // Only a null symbol triggers automatic numbering; an empty string is kept.
            if (asor.Dane.Symbol == null)
                asor.AutoSymbol();

            // Symbol and name are read now, before the save, and returned in the result.
            String symbol = asor.Dane.Symbol;

            String nazwa = asor.Dane.Nazwa;
            // The first save must succeed before additional units can be added below.
            if (!asor.Zapisz())
            {
                Rozszerzenia.WypiszBledy(asor);
                // WypiszBledy collects the item's validation errors and getBledy reads them back
                // as text for the exception.
                wO.Bledy = Rozszerzenia.getBledy(); // wez te dane
                asor.Dispose();
                // Clearing the ref tells the caller no item exists.
                asor = null;
                throw new Exception(wO.Bledy);
            }


         try
            {
                // Additional units (with their barcodes) go onto the already saved item. A failure
                // deletes that item, so no partly built record is left.
                wO.DodajBledyPodOperacji(Wyszukiwacz.Dodaj_DodatkowaJm(ref asor, dTableRow, SchematImportu));
            }
            catch (Exception err)
            {
                // usuwa towar z symbolem, bo uszkodzone KK dla danego towaru
                asor.Usun();
                asor.Dispose();
                throw new Exception("Błąd przy ustawianiu dodatkowej jednostki miary: " + err.Message);

            }
         

            // Only a successful path reaches here, carrying the saved item's symbol and name.
            wO.Symbol = symbol;

            wO.Nazwa = nazwa;
            return wO;


        } // dodaj z domyślnymi wartościami komórek
    }

}

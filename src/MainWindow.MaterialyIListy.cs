/*
 * Turns mapped file columns into Nexo data and builds the field list for that mapping.
 * GenerujListy fills ComboboxLista with every field name a column can be mapped to. It also fills
 * the price names in ceny and the advanced custom fields in WyszukiwaczUstawienia.PolaAdv.
 * DodajJakoMaterial reads the MateriałDo columns of one file row, through the grid row sharing
 * each column's index, and records the imported item as a material of the named service, reporting
 * problems as text. updateButton_Click validates the recognition key and schema, rechecks the
 * licence and starts updateWorker in update mode.
 */
using System;
using System.Linq;
using System.Windows;

namespace Nexo_Import_Towarow_XLS
{
    partial class MainWindow
    {
        /// <summary>
        /// Dodaje asortyment jako materiał do usługi wskazanej w pliku
        /// </summary>
        /// <param name="asor">Asortyment dodawany jako materiał</param>
        /// <param name="dTableRow">DataRow wiersza pliku</param>
        private string DodajJakoMaterial(ref InsERT.Moria.Asortymenty.IAsortyment asor, System.Data.DataRow dTableRow)
        {
            // Collects every warning and the final error as one string with no separators. The
            // method returns it instead of throwing, so an empty result means nothing went wrong
            // or there was nothing to do.
            string komunikat = "";

            // Any exception below, including the wrapped parse errors and the rethrow from the
            // service block, lands in the outer catch and becomes text in komunikat.
            try
            {
                // zmienne danych materiału, uzupełniane z pliku
                string materialDo = "";
                // Quantity defaults to 1 and is always written to the material, so a file without
                // a MateriałDo-Ilość column still sets Ilosc to 1 on every run.
                decimal materialDoIlosc = 1;
                // -1 marks a cost that was not given: any negative value, parsed or defaulted,
                // leaves the material's Cena as it was.
                decimal materialDoKoszt = -1;
                // BlokujIlosc is written only when this holds a value.
                bool? materialDoBlokadaIlosci = null;
                // Null or empty unit text leaves the material's unit unchanged. The loop below
                // pairs each dTable column with the grid row of the same index, whose
                // schemat.WybranePole names the field mapped to that column. It therefore needs
                // dataGridView1 to hold one row per file column, in the same order.
                string materialDoJm = null;

                // odczyt pól materiałDo z wiersza pliku
                for (int kolumna = 0; kolumna < dTable.Columns.Count; kolumna++)
                {
                    // pole dla MateriałDo
                    if ((dataGridView1.Items[kolumna] as DGVRow).schemat.WybranePole.Equals("MateriałDo"))
                    {
                        // If several columns map to MateriałDo, the last one wins. An empty cell
                        // leaves materialDo empty, and the whole service step is skipped.
                        materialDo = dTableRow[kolumna].ToString().Trim();
                    }

                    // pole dla MateriałDo_Ilość
                    else if ((dataGridView1.Items[kolumna] as DGVRow).schemat.WybranePole.Equals("MateriałDo-Ilość"))
                    {
                        try
                        {
                            // Dots become commas so that a value like 2.5 is read as 2,5, which
                            // relies on the current culture using a comma as decimal separator.
                            // TryParse writes 0 to the out variable on failure, hence the reset
                            // below.
                            if (!decimal.TryParse(dTableRow[kolumna].ToString().Trim().Replace(".", ","), out materialDoIlosc))
                            {
                                // Restore the default 1 and keep going; the row is not rejected,
                                // the warning just goes into komunikat.
                                materialDoIlosc = 1;
                                komunikat += "Błądna wartość pola MateriałDo-Ilość - wartość nie jest liczbą";
                            }
                        }
                        catch (Exception err)
                        {
                            // Rethrown with the field name so the outer catch can tell which
                            // column failed.
                            throw new Exception("Błąd podczas odczytu wartości pola MateriałDo-Ilość " + err.Message);
                        }
                    }

                    // pole dla MateriałDo_Koszt
                    else if ((dataGridView1.Items[kolumna] as DGVRow).schemat.WybranePole.Equals("MateriałDo-Koszt"))
                    {
                        try
                        {
                            // Same parsing as the quantity; e.g. "abc" falls back to the -1
                            // sentinel, leaves the price unchanged and adds a warning.
                            if (!decimal.TryParse(dTableRow[kolumna].ToString().Trim().Replace(".", ","), out materialDoKoszt))
                            {
                                // Restore the sentinel, since TryParse set the variable to 0,
                                // which would otherwise overwrite the price with 0.
                                materialDoKoszt = -1;
                                komunikat += "Błądna wartość pola MateriałDo-Koszt - wartość nie jest liczbą";
                            }
                        }
                        catch (Exception err)
                        {
                            throw new Exception("Błąd podczas odczytu wartości pola MateriałDo-Koszt " + err.Message);
                        }
                    }

                    // pole dla MateriałDo_Blokada Ilości
                    else if ((dataGridView1.Items[kolumna] as DGVRow).schemat.WybranePole.Equals("MateriałDo-Blokada Ilości"))
                    {
                        try
                        {
                            // The text is trimmed, has dots turned into commas and is lowercased
                            // before Wyszukiwacz.GetBoolValue converts it. Whatever that call
                            // throws is rethrown with the field name.
                            materialDoBlokadaIlosci = Wyszukiwacz.GetBoolValue(dTableRow[kolumna].ToString().Trim().Replace(".", ",").ToLower(), true);

                        }
                        catch (Exception err)
                        {
                            throw new Exception("Błąd podczas odczytu wartości pola MateriałDo-Blokada Ilości " + err.Message);
                        }
                    }

                    // pole dla MateriałDo_Jm
                    else if ((dataGridView1.Items[kolumna] as DGVRow).schemat.WybranePole.Equals("MateriałDo-Jm"))
                    {
                        // Kept as raw text; it is matched later against the imported item's own
                        // units of measure.
                        materialDoJm = dTableRow[kolumna].ToString().Trim();
                    }
                }

                // sprawdzenie czy tag materiału do ma wartość
                if (!string.IsNullOrEmpty(materialDo))
                {
                    // pobieranie rodzaju - usluga
                    InsERT.Moria.ModelDanych.RodzajAsortymentu rodzajUsluga = managerRodzajuAsortymentu.DaneDomyslne.Usluga;

                    // szukanie usługi
                    var usluga = managerAsor.Dane.Wszystkie().Where(x => x.Symbol.ToLower() == materialDo.ToLower()).FirstOrDefault();

                    // sprawdzenie czy znaleziono usługę
                    if (usluga == null)
                    {
                        // The service is found by a case-insensitive comparison of Symbol over all
                        // items from Wszystkie(), taking the first match. No match ends the step
                        // with this message, and nothing is saved.
                        throw new Exception("Usługa o symbolu \"" + materialDo + "\" nie istnieje w bazie nexo");
                    }

                    // sprawdzenie czy aby na pewno to usługa
                    if (usluga.Rodzaj.Id != rodzajUsluga.Id)
                    {
                        // Compares kind Ids with the default Usluga kind from
                        // managerRodzajuAsortymentu, so an item of any other kind with the same
                        // symbol is refused.
                        throw new Exception("Asortyment \"" + materialDo + "\" nie jest usługą");
                    }

                    // zmienne pomocnicze
                    InsERT.Moria.Asortymenty.IAsortyment asortymentUsluga = null;

                    // Znajdz turns the data row into an editable business object. The finally
                    // below disposes it whether the save succeeded, failed or an exception
                    // occurred.
                    try
                    {
                        // pobieranie obiektu biznesowego ze schemtu bazodanowego
                        asortymentUsluga = managerAsor.Znajdz(usluga);

                        // pobieranie materiału z materiałów usługi lub tworzenie nowego jeżeli nie ema go u usługi
                        string symbolMaterialu = asor.Dane.Symbol;
                        // An existing material row for this item is reused, matched by Symbol, so
                        // importing the same file twice updates one row instead of adding a
                        // second.
                        InsERT.Moria.ModelDanych.Material material = asortymentUsluga.Dane.Materialy.Where(x => x.AsortymentMaterialu.Symbol == symbolMaterialu).FirstOrDefault();
                        if (material == null)
                        {
                            // A new material is added to the service's list first and then linked
                            // to the imported item's data.
                            material = new InsERT.Moria.ModelDanych.Material();

                            //dodawanie wiersza do tablicy
                            asortymentUsluga.Dane.Materialy.Add(material);

                            // uzupełnienie badanego materiału symbolem aktualnego towaru
                            material.AsortymentMaterialu = asor.Dane;
                        }

                        // uzupełnienie tagu ilość dla materiału
                        material.Ilosc = materialDoIlosc;

                        // uzupełnienie tagu koszt dla materiału
                        if (materialDoKoszt >= 0)
                        {
                            // Written only for a non-negative cost: an empty or unreadable cost
                            // keeps the current price, while 0 from the file sets it to 0.
                            material.Cena = materialDoKoszt;
                        }

                        // uzupełnienie tagu blokada Ilości dla materiału jeżeli jest ustawiony
                        if (materialDoBlokadaIlosci != null)
                        {
                            // Written as given, true or false, when the column yielded a value.
                            material.BlokujIlosc = materialDoBlokadaIlosci.Value;
                        }

                        // uzupełnienie tagu Jm dla materiału
                        if (!string.IsNullOrEmpty(materialDoJm))
                        {
                            // The unit is searched among the units of the imported item, not of
                            // the service, matching symbol or name case-insensitively; e.g. "SZT"
                            // matches a unit whose symbol is "szt".
                            var jednostka = asor.Dane.JednostkiMiar.Where(x => x.JednostkaMiary.Symbol.ToLower() == materialDoJm.ToLower() || x.JednostkaMiary.Nazwa.ToLower() == materialDoJm.ToLower()).FirstOrDefault();

                            if (jednostka == null)
                            {
                                // Thrown before Zapisz is called, so the service is not saved in
                                // this run.
                                throw new Exception("Asortyment " + $"\"{asor.Dane.Symbol}\"" + " nie posiada jednostki miary: " + $"\"{materialDoJm}\"");
                            }

                            // The material now uses the matched unit of the imported item.
                            material.JednostkaMiaryAsortymentu = jednostka;
                        }

                        // zapis usługi
                        if (!asortymentUsluga.Zapisz())
                        {
                            // Rozszerzenia.WypiszBledy is given the object, and
                            // Rozszerzenia.getBledy then provides the message text, which reaches
                            // komunikat through the outer catch.
                            Rozszerzenia.WypiszBledy(asortymentUsluga);
                            throw new Exception(Rozszerzenia.getBledy());
                        }
                    }
                    catch (Exception ee)
                    {
                        // Rethrown as is; the finally runs first and the outer catch turns the
                        // message into text.
                        throw ee;
                    }
                    finally
                    {
                        try
                        {
                            // If Znajdz threw, asortymentUsluga is still null and Dispose raises
                            // an exception, which the empty catch absorbs so the original error is
                            // the one reported.
                            asortymentUsluga.Dispose();
                        }
                        catch { }
                    }
                }

            }
            catch (Exception e)
            {
                // Every failure, from parsing to saving, is reported with this prefix after any
                // warnings already collected.
                komunikat += "Błąd podczas próby dodawania materiału do usługi: " + e.Message;
            }

            // Returned to the caller both on success and after a caught failure; the text is the
            // only sign of what happened.
            return komunikat;
        }

        #region Metody

        /// <summary>
        /// Generuje dostępne listy do wyboru dla schematu, który decyduje jakie wartości są do zaciągnięcia
        /// </summary>
        private void GenerujListy()
        {
            #region Ceny i cenniki
            // Each price list adds nine combo entries built from its Tytul, so two price lists
            // with the same title give identical entries.
            foreach (var cennik in managerCenniki.Dane.Wszystkie())
            {
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Brutto");
                // ceny receives three names per price list: the Brutto and Netto names also shown
                // in the combo, and a Cena Nabycia name that the combo does not contain.
                ceny.Add("Cennik " + cennik.Tytul + " Brutto");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Netto");
                ceny.Add("Cennik " + cennik.Tytul + " Netto");

                ComboboxLista.Add("Cennik " + cennik.Tytul + " Podstawa kalkulacji");
                ceny.Add("Cennik " + cennik.Tytul + " Cena Nabycia");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Próg cenowy");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Koszt");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Szacowany koszt");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Rabat domyślny");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Rabat dopuszczalny");
                ComboboxLista.Add("Cennik " + cennik.Tytul + " Blokada zmiany ceny");
            }
            #endregion

            #region Towar
            // The entries from here on don't depend on the database, apart from the advanced
            // custom fields.
            ComboboxLista.Add("Aktywny");
            ComboboxLista.Add("Symbol");
            ComboboxLista.Add("Nazwa");
            ComboboxLista.Add("Nazwa-DopiszPo");
            ComboboxLista.Add("Nazwa-DopiszPrzed");
            ComboboxLista.Add("Opis");
            ComboboxLista.Add("Opis-DopiszPo");
            ComboboxLista.Add("Opis-DopiszPrzed");
            ComboboxLista.Add("Stawka Vat Sprzedaży");
            ComboboxLista.Add("Stawka Vat Zakupu");
            ComboboxLista.Add("PKWiU");
            ComboboxLista.Add("Obrót Marża");
            ComboboxLista.Add("Odwrotne Obciążenie");
            ComboboxLista.Add("Podzielona Płatność");
            ComboboxLista.Add("Kod CN");
            ComboboxLista.Add("Grupa JPK");
            ComboboxLista.Add("Przy Zmianie Wartości Pozycji");
            ComboboxLista.Add("Minimalna marża");
            ComboboxLista.Add("Najniższa cena sprzedaży netto");
            ComboboxLista.Add("Najniższa cena sprzedaży brutto");
            ComboboxLista.Add("Usuń Towar");

            ComboboxLista.Add("JednostkaMiaryPodstawowa");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-KodKreskowy");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-KodKreskowyDodatkowy");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-OpakowanieZwrotne");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-WysyłajDoUF");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-NazwaDlaUF");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-KodPLU");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-MasaBrutto");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-MasaBruttoJm");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-MasaNetto");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-MasaNettoJm");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-Objętość");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-ObjętośćJm");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-RozmiarWys");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-RozmiarSzer");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-RozmiarDł");
            ComboboxLista.Add("JednostkaMiaryPodstawowa-RozmiarJm");

            ComboboxLista.Add("Jednostka Sprzedaży");
            ComboboxLista.Add("Jednostka Sprzedaży Ilość");
            ComboboxLista.Add("Jednostka Zakupu");
            ComboboxLista.Add("Jednostka Zakupu Ilość");
            ComboboxLista.Add("Jednostka Porównawcza");
            ComboboxLista.Add("OtwartaCenaNaKasieFiskalnej");
            ComboboxLista.Add("PrzeznaczonyDoWażeniaNaWadze");
            ComboboxLista.Add("Cena Ewidencyjna");
            ComboboxLista.Add("Cena Ewidencyjna Waluta");
            ComboboxLista.Add("Usługa Recyklingowa");
            ComboboxLista.Add("Asortyment Powiązany");
            ComboboxLista.Add("Dział Sprzedaży");
            ComboboxLista.Add("Zamiennik");
            ComboboxLista.Add("Zamiennik-Usuń");
            ComboboxLista.Add("Strona WWW");
            ComboboxLista.Add("Uwagi");

            ComboboxLista.Add("Pełna Charakterystyka");
            ComboboxLista.Add("Pełna Charakterystyka-DopiszPo");
            ComboboxLista.Add("Pełna Charakterystyka-DopiszPrzed");
            ComboboxLista.Add("Pełna Charakterystyka-Plik");
            ComboboxLista.Add("Grupa");

            ComboboxLista.Add("Cecha");
            ComboboxLista.Add("Cecha-Usuń");

            ComboboxLista.Add("DoSklepuInternetowego");
            ComboboxLista.Add("DoSklepuInternetowego-Producent");
            ComboboxLista.Add("DoSklepuInternetowego-KodProducenta");
            ComboboxLista.Add("DoSklepuInternetowego-EAN");
            ComboboxLista.Add("DoSklepuInternetowego-ISBN");
            ComboboxLista.Add("DoSklepuInternetowego-BLOZ7");
            ComboboxLista.Add("DoSklepuInternetowego-BLOZ12");
            ComboboxLista.Add("DoSerwisuAukcyjnego");
            ComboboxLista.Add("DoSprzedażyMobilnej");

            ComboboxLista.Add("Domyślny średni czas dostawy dla dostawcy");
            ComboboxLista.Add("Domyślny średni czas dostawy dla odbiorcy");
            ComboboxLista.Add("Stosuj symbol asortymentu jako domyślny u kontrahenta");
            ComboboxLista.Add("Sposób rozbicia na partie");
            ComboboxLista.Add("Unikalność kodu dostawy");
            ComboboxLista.Add("Przy braku kodu dostaw");

            ComboboxLista.Add("Domyślny termin ważności");
            ComboboxLista.Add("Domyślny termin ważności (ilość dni)");
            ComboboxLista.Add("Przy braku terminu ważności");
            ComboboxLista.Add("Składnik-Dodaj");
            ComboboxLista.Add("Składnik-Usuń");
            ComboboxLista.Add("Pole Własne 1");
            ComboboxLista.Add("Pole Własne 2");
            ComboboxLista.Add("Pole Własne 3");
            ComboboxLista.Add("Pole Własne 4");
            ComboboxLista.Add("Pole Własne 5");
            ComboboxLista.Add("Pole Własne 6");
            ComboboxLista.Add("Pole Własne 7");
            ComboboxLista.Add("Pole Własne 8");

            // pola własne advanced
            try
            {
                // SprobujPobracZaawansowanePolaWlasne fills WyszukiwaczUstawienia.PolaAdv, which
                // other code reads too, and its result decides whether any advanced entries are
                // added.
                var zaawansowane = sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IZaawansowanePolaWlasne>();

                // sprawdzenie czy w bazie danych wgl istnieja pola własne
                if (zaawansowane.SprobujPobracZaawansowanePolaWlasne<InsERT.Moria.ModelDanych.Asortyment>(out WyszukiwaczUstawienia.PolaAdv))
                {
                    foreach (InsERT.Moria.PolaWlasne2.IZaawansowanePoleWlasne pole in WyszukiwaczUstawienia.PolaAdv)
                    {
                        // Each advanced field is offered under its Nazwa with the "Pole Adv - "
                        // prefix; e.g. a field named Kolor becomes "Pole Adv - Kolor".
                        ComboboxLista.Add("Pole Adv - " + pole.Nazwa);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is reported as a warning and the remaining entries are still added.
                System.Windows.MessageBox.Show("Błąd przy pobieraniu nazw pól własnych zaawansowanych:\n\n" + e.Message, "Błąd pól własnych adv", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }

            ComboboxLista.Add("Zdjęcie");
            ComboboxLista.Add("Zdjęcie Główne");
            ComboboxLista.Add("Rodzaj");
            #endregion

            #region Relacje z podmiotami

            ComboboxLista.Add("Producent-SymbolPodmiotu");
            ComboboxLista.Add("Producent-SymbolUKontrahenta");
            ComboboxLista.Add("Producent-NazwaUKontrahenta");
            ComboboxLista.Add("Producent-TerminRealizacji");
            ComboboxLista.Add("Producent-Uwagi");
            ComboboxLista.Add("Producent-CenaDeklarowanaNetto");
            ComboboxLista.Add("Producent-CenaDeklarowanaBrutto");
            ComboboxLista.Add("Producent-CenaDeklarowanaWaluta");
            ComboboxLista.Add("Producent-RodzajRabatu");
            ComboboxLista.Add("Producent-Rabat");
            ComboboxLista.Add("Producent-Ocena");
            ComboboxLista.Add("Producent-Usuń");

            ComboboxLista.Add("DostawcaPodstawowy-SymbolPodmiotu");
            ComboboxLista.Add("DostawcaPodstawowy-SymbolUKontrahenta");
            ComboboxLista.Add("DostawcaPodstawowy-NazwaUKontrahenta");
            ComboboxLista.Add("DostawcaPodstawowy-TerminRealizacji");
            ComboboxLista.Add("DostawcaPodstawowy-Uwagi");
            ComboboxLista.Add("DostawcaPodstawowy-CenaDeklarowanaNetto");
            ComboboxLista.Add("DostawcaPodstawowy-CenaDeklarowanaBrutto");
            ComboboxLista.Add("DostawcaPodstawowy-CenaDeklarowanaWaluta");
            ComboboxLista.Add("DostawcaPodstawowy-RodzajRabatu");
            ComboboxLista.Add("DostawcaPodstawowy-Rabat");
            ComboboxLista.Add("DostawcaPodstawowy-Ocena");
            ComboboxLista.Add("DostawcaPodstawowy-Usuń");

            ComboboxLista.Add("Dostawca-SymbolPodmiotu");
            ComboboxLista.Add("Dostawca-SymbolUKontrahenta");
            ComboboxLista.Add("Dostawca-NazwaUKontrahenta");
            ComboboxLista.Add("Dostawca-TerminRealizacji");
            ComboboxLista.Add("Dostawca-Uwagi");
            ComboboxLista.Add("Dostawca-CenaDeklarowanaNetto");
            ComboboxLista.Add("Dostawca-CenaDeklarowanaBrutto");
            ComboboxLista.Add("Dostawca-CenaDeklarowanaWaluta");
            ComboboxLista.Add("Dostawca-RodzajRabatu");
            ComboboxLista.Add("Dostawca-Rabat");
            ComboboxLista.Add("Dostawca-Ocena");
            ComboboxLista.Add("Dostawca-Usuń");

            ComboboxLista.Add("Odbiorca-SymbolPodmiotu");
            ComboboxLista.Add("Odbiorca-SymbolUKontrahenta");
            ComboboxLista.Add("Odbiorca-NazwaUKontrahenta");
            ComboboxLista.Add("Odbiorca-TerminRealizacji");
            ComboboxLista.Add("Odbiorca-Uwagi");
            ComboboxLista.Add("Odbiorca-CenaDeklarowanaNetto");
            ComboboxLista.Add("Odbiorca-CenaDeklarowanaBrutto");
            ComboboxLista.Add("Odbiorca-CenaDeklarowanaWaluta");
            ComboboxLista.Add("Odbiorca-RodzajRabatu");
            ComboboxLista.Add("Odbiorca-Rabat");
            ComboboxLista.Add("Odbiorca-Ocena");
            ComboboxLista.Add("Odbiorca-Usuń");

            #endregion

            #region Rubryka Dodatkowe

            // Additional-unit entries repeat most basic-unit properties and add Przelicznik and
            // DoJednostki.
            ComboboxLista.Add("DodatkowaJednostkaMiary");
            ComboboxLista.Add("DodatkowaJednostkaMiary-Przelicznik");
            ComboboxLista.Add("DodatkowaJednostkaMiary-DoJednostki");
            ComboboxLista.Add("DodatkowaJednostkaMiary-KodKreskowy");
            ComboboxLista.Add("DodatkowaJednostkaMiary-OpakowanieZwrotne");
            ComboboxLista.Add("DodatkowaJednostkaMiary-WysyłajDoUF");
            ComboboxLista.Add("DodatkowaJednostkaMiary-NazwaDlaUF");
            ComboboxLista.Add("DodatkowaJednostkaMiary-KodPLU");
            ComboboxLista.Add("DodatkowaJednostkaMiary-MasaBrutto");
            ComboboxLista.Add("DodatkowaJednostkaMiary-MasaBruttoJm");
            ComboboxLista.Add("DodatkowaJednostkaMiary-MasaNetto");
            ComboboxLista.Add("DodatkowaJednostkaMiary-MasaNettoJm");
            ComboboxLista.Add("DodatkowaJednostkaMiary-Objętość");
            ComboboxLista.Add("DodatkowaJednostkaMiary-Szerokość");
            ComboboxLista.Add("DodatkowaJednostkaMiary-Wysokość");
            ComboboxLista.Add("DodatkowaJednostkaMiary-Długość");

            ComboboxLista.Add("StanMagazynowy");
            ComboboxLista.Add("StanMinimalny");
            ComboboxLista.Add("StanOptymalny");
            ComboboxLista.Add("StanDlaMagazynu");

            ComboboxLista.Add("Załącznik-Link");
            ComboboxLista.Add("Załącznik-Nazwa");
            ComboboxLista.Add("Załącznik-Opis");
            ComboboxLista.Add("Załącznik-Kategoria");

            ComboboxLista.Add("Model-Symbol");
            ComboboxLista.Add("Model-Nazwa");
            ComboboxLista.Add("Model-Opis");
            ComboboxLista.Add("Model-ZdjęcieGłówne");
            ComboboxLista.Add("Model-Zdjęcie");
            ComboboxLista.Add("Model-DodajWłaściwość");
            ComboboxLista.Add("Model-UstawWariant");
            ComboboxLista.Add("Model-CechaWariantu");
            ComboboxLista.Add("Model-UsuńWariant");

            ComboboxLista.Add("Flaga-Nadaj");
            ComboboxLista.Add("Flaga-NadajKomentarz");
            ComboboxLista.Add("Flaga-Usuń");

            ComboboxLista.Add("INTRASTAT-Uwzględniaj");
            ComboboxLista.Add("INTRASTAT-Domyślny kraj pochodzenia");
            ComboboxLista.Add("INTRASTAT-Jm uzupełniająca");
            ComboboxLista.Add("INTRASTAT-Wartość statystyczna");
            ComboboxLista.Add("INTRASTAT-Opis do deklaracji");
            #endregion

            #region Zakupy
            // zKompletu entries mirror the MateriałDo quantity, cost, lock and unit entries.
            ComboboxLista.Add("zKompletu");
            ComboboxLista.Add("zKompletu-Ilość");
            ComboboxLista.Add("zKompletu-Koszt");
            ComboboxLista.Add("zKompletu-Blokada Ilości");
            ComboboxLista.Add("zKompletu-Jm");

            // These five names are compared literally with WybranePole in DodajJakoMaterial, so
            // any change here must be made there too.
            ComboboxLista.Add("MateriałDo");
            ComboboxLista.Add("MateriałDo-Ilość");
            ComboboxLista.Add("MateriałDo-Koszt");
            ComboboxLista.Add("MateriałDo-Blokada Ilości");
            ComboboxLista.Add("MateriałDo-Jm");
            #endregion

            ComboboxLista.Add("---");

            // Sorting with the default comparer orders all entries alphabetically, including "---"
            // and the database-driven ones, so the grouping by regions above is not the display
            // order.
            ComboboxLista.Sort();
        }
        #endregion

        /// <summary>
        /// Runs an update pass in the background after a chain of checks. When sender is null the
        /// call comes from code rather than a click, and all message boxes are suppressed.
        /// </summary>
        private void updateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ustalenie ustawienia plikowego
                UI_ZapiszUstawienia();

                // Nothing happens unless AktywneUstawienieDlaWszystkich returns true;
                // UI_ZapiszUstawienia has already run by then. In this handler the mode is always
                // Aktualizacja.
                if (AktywneUstawienieDlaWszystkich())
                {
                    // sprawdzenie czy wybrano według czego rozpoznawać towary
                    if (rozpoznajCombo.SelectedItem == null)
                    {
                        // Without a chosen recognition key, existing items can't be found, so the
                        // handler stops here.
                        if (sender != null)
                        {
                            System.Windows.MessageBox.Show("Musisz wybrać według jakiego pola rozpoznawane będą towary, aby móc je zaktualizować (np. Symbol, Nazwa Towaru, Kod Kreskowy). \n\n(Opcja \"Rozpoznaj towary według:\")", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        }
                    }

                    // sprawdzenie po czym rozpoznawać użytkownik chce dany asortyment w bazie na schemacie
                    else if (SprawdzCzyWybranoKluczRozpoznawaniaNaSchemacie())
                    {
                        // pobieranie ustawień z GUI, UI (User Interface)
                        PobierzUstawieniaZGUI();

                        // wartość w combo
                        PobierzKluczRozpoznawania();

                        // ustawienie "tylko aktualizacja"
                        WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Aktualizacja; // aktualizacja

                        // sprawdzenie czy zostały wybrane wszystkie wymagane pola na schemacie, rozpoznajAsortymentPo, rodzaj pola, jak obsłużyć pola systemowe
                        if (SprawdzPolaSchematu() && !updateWorker.IsBusy)
                        {
                            // init raport okna
                            raportWindow = new RaportWindow();

                            // Wyczyść Labele informujące o postępie prac
                            pomyslnieLabel.Content = "0";
                            // Progress counters start at zero for each run.
                            blednieLabel.Content = "0";

                            // Wyłączenie okna do czasu zakończenia prac
                            ZmienStanUI(false);

                            // sprawdzenie licencji
                            if (UstawieniaGlobalne.CzyWaznaLicencja(nip))
                            {
                                // The licence is checked again on every run and overrides the demo
                                // flag set at startup. A failed check does not stop the run; it
                                // continues in demo mode.
                                demo = false;

                                // kupLabel is shown exactly while demo mode is on.
                                kupLabel.Visibility = System.Windows.Visibility.Hidden;
                            }
                            else
                            {
                                demo = true;

                                kupLabel.Visibility = System.Windows.Visibility.Visible;

                                // program przechodzi w tryb demo
                                if (sender != null)
                                {
                                    System.Windows.MessageBox.Show("Nie udało się pobrać danych licencji. Być może w trakcie działania programu licencja właśnie wygasła lub nastąpił problem z połączeniem internetowym lub chwilowo nie działa serwer licencji.\n\nProgram przechodzi w tryb demo. Jeżeli posiadasz aktywną licencję, uruchom program ponownie i sprawdź status licencji.", "Błąd licencji", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                                }
                            }

                            // The schema is read with PobierzSchematImportu only now, after all
                            // checks, just before the worker starts.
                            if (!updateWorker.IsBusy)
                            {
                                // pobieranie schematu
                                PobierzSchematImportu();

                                // The worker runs with the settings, key and schema gathered
                                // above; demo reflects the licence check just made.
                                updateWorker.RunWorkerAsync();
                            }
                        }
                    }
                    else
                    {
                        if (sender != null)
                        {
                            System.Windows.MessageBox.Show("Na schemacie nie wybrano pola, które zaznaczono w opcji \"Rozpoznaj towary według:\".", "Błąd", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        }

                        // upewnienie się czy programowo nie wyłączono timera
                        if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                        {
                            // With automatic operations ticked, the timer is switched back on, so
                            // a run that could not start doesn't end later automatic runs.
                            timerAutoOperacji.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception re-enables the window, which ZmienStanUI(false) may already have
                // disabled.
                ZmienStanUI(true);

                // Error text is shown only for a click. A call from code fails silently apart from
                // the restored UI and timer.
                if (sender != null)
                {
                    System.Windows.MessageBox.Show(err.Message);
                }

                // upewnienie się czy programowo nie wyłączono timera
                if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                {
                    // Same timer restore as in the failed schema check.
                    timerAutoOperacji.Enabled = true;
                }
            }
        }
    }
}

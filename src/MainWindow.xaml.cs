/*
 * Imports the rows of the loaded table dTable as assortment items through the InsERT Sfera API, on
 * a BackgroundWorker so the window stays responsive. The click handler saves and checks the
 * settings and the column schema, checks the licence to set demo mode, resets the counters and the
 * report window, and then starts the worker. DoWork handles one row at a time and sends a
 * WynikOperacji for each row, or for each model step, through ReportProgress. ProgressChanged runs
 * on the UI thread, where it adds that result to raportWindow and updates the counters.
 * RunWorkerCompleted restores the UI, then either re-arms the auto-operation timer or shows the
 * report. State shared across these handlers: dTable, SchematImportu, demo, sfera and
 * raportWindow.
 */
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using InsERT.Moria.Sfera;
using InsERT.Moria.Asortymenty;
using InsERT.Mox.ObiektyBiznesowe;
using Microsoft.Win32;
using MessageBox = System.Windows.MessageBox;
using GenericParsing;
using System.Timers;
using OfficeOpenXml;

namespace Nexo_Import_Towarow_XLS
{
    public partial class MainWindow : Window
    {
        #region zmienne globalne

        public bool bladSubiekta = false;
        /// <summary>
        /// Created anew for each import in the click handler, filled by ProgressChanged and shown
        /// by RunWorkerCompleted.
        /// </summary>
        public RaportWindow raportWindow;


        bool czyJestNowszaWersja = false;
        bool userKliknalComboBoxDgv = false;
        OleDbConnection excelConn;

        /// <summary>
        /// Starts as null; DoWork passes it to Wyszukiwacz.Ustaw at the start of every run.
        /// </summary>
        private Uchwyt sfera = null;
        /// <summary>
        /// Set by the click handler from the licence check; when true, DoWork stops after rows i =
        /// 0..4, five rows in all.
        /// </summary>
        private bool demo = false;
        #endregion

        #region Eventy

        /// <summary>
        /// A null sender suppresses every message box, so callers that pass null get an unattended
        /// run. On validation failure or error, auto mode re-enables the timer.
        /// </summary>
        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Settings are saved before any validation, so they persist even when the import
                // is rejected.
                UI_ZapiszUstawienia();

                if (AktywneUstawienieDlaWszystkich())
                {
                    bool czySymbol = true;
                    bool czyNazwa = false;
                    for (int i = 0; i < dTable.Columns.Count; i++)
                    {
                        // Copies the field chosen for column i in the grid into schemat[i]. This
                        // assumes the grid has at least as many rows as dTable has columns.
                        schemat[i] = (dataGridView1.Items[i] as DGVRow).schemat.WybranePole;
                        if (schemat[i] == "Symbol")
                        {
                            czySymbol = true;
                        }
                        else if (schemat[i] == "Nazwa")
                        {
                            czyNazwa = true;
                        }
                        else if (schemat[i] == "Model-Nazwa")
                        {
                            czyNazwa = true;
                        }

                        if (czySymbol && czyNazwa)
                        {
                            break;
                        }
                    }

                    // Worked out up front but used only to reject skip-existing mode when the
                    // recognition key has no column.
                    bool czyWybranoKluczRozpoznawaniaNaSchemacie = SprawdzCzyWybranoKluczRozpoznawaniaNaSchemacie();

                    if (czySymbol && czyNazwa)
                    {
                        PobierzUstawieniaZGUI();
                        PobierzKluczRozpoznawania();

                        WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Import;
                        if (WyszukiwaczUstawienia.NieImportujJesliIstnieje && !czyWybranoKluczRozpoznawaniaNaSchemacie)
                        {
                            throw new Exception("Na schemacie nie wybrano pola, które zaznaczono w opcji \"Rozpoznaj towary według:\".");
                        }

                        if (SprawdzPolaSchematu() && !importWorker.IsBusy)
                        {
                            // A new window each run keeps results from an earlier import out of
                            // this report.
                            raportWindow = new RaportWindow();
                            pomyslnieLabel.Content = "0";
                            blednieLabel.Content = "0";
                            // Locks the UI; every error path and the completion handler call
                            // ZmienStanUI(true) to unlock it.
                            ZmienStanUI(false);

                            if (UstawieniaGlobalne.CzyWaznaLicencja(nip))
                            {
                                demo = false;
                                kupLabel.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                demo = true;

                                kupLabel.Visibility = Visibility.Visible;

                                if (sender != null)
                                {
                                    MessageBox.Show("Nie udało się pobrać danych licencji. Być może w trakcie działania programu licencja właśnie wygasła lub nastąpił problem z połączeniem internetowym lub chwilowo nie działa serwer licencji.\n\nProgram przechodzi w tryb demo. Jeżeli posiadasz aktywną licencję, uruchom program ponownie i sprawdź status licencji.", "Błąd licencji", MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }

                            if (!importWorker.IsBusy)
                            {
                                // SchematImportu must be filled here, before RunWorkerAsync,
                                // because DoWork only reads it.
                                PobierzSchematImportu();
                                importWorker.RunWorkerAsync();
                            }
                        }
                    }
                    else
                    {
                        if (sender != null)
                        {
                            MessageBox.Show("Nie wybrano wszystkich obowiązkowych pól: Nazwa Towaru.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                        }

                        if (checkBoxAutoOperacje.IsChecked.Value)
                        {
                            if (!timerAutoOperacji.Enabled)
                            {
                                timerAutoOperacji.Enabled = true;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Unlocks the UI, since the exception may come after ZmienStanUI(false) has run.
                ZmienStanUI(true);
                if (sender != null)
                {
                    MessageBox.Show(ex.Message);
                }

                if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                {
                    timerAutoOperacji.Enabled = true;
                }
            }
        }

        private void importWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Wyszukiwacz.Ustaw(sfera);
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Import;

            WynikOperacji wynik;

            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                // In demo mode the check i >= 5 ends the loop before the sixth row.
                if (importWorker.CancellationPending || (demo && i >= 5))
                {
                    break;
                }

                wynik = new WynikOperacji();
                // Sheet row numbers are offset by two: i = 0 is reported as row 2.
                wynik.WierszExcela = i + 2;

                IAsortyment asortyment = null;

                try
                {
                    // If any column is mapped to Model-Symbol, the row is treated as a model. The
                    // model is added first, then the item is attached to it, and each step reports
                    // its own result.
                    if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                    {
                        //dodawanie modelu
                        var dodanieModelu = Wyszukiwacz.Dodaj_Model(dTable.Rows[i], SchematImportu);
                        if (dodanieModelu != null)
                        {
                            dodanieModelu.WierszExcela = i + 2;
                            //wysyłamy informację do gui o wyniku operacji
                            importWorker.ReportProgress(i * 100 / dTable.Rows.Count, dodanieModelu);
                        }

                        //dodawanie asortymentu do modelu
                        var dodanieAsortymentu = Wyszukiwacz.Dodaj_DoModelu(dTable.Rows[i], SchematImportu);
                        if (dodanieAsortymentu != null)
                        {
                            dodanieAsortymentu.WierszExcela = i + 2;
                            //wysyłamy informację do gui o wyniku operacji
                            importWorker.ReportProgress(i * 100 / dTable.Rows.Count, dodanieAsortymentu);
                        }
                        // With wynik null, the report at the end of the loop carries only
                        // progress, which ProgressChanged skips for the counters and the report.
                        wynik = null;
                    }
                    else if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-")))
                    {
                        if (!SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                        {
                            throw new Exception("Jeżeli wybrano pole dotyczące modelu, należy przy tym użyć pola \"Model-Symbol\"\n");
                        }
                    }
                    else
                    {
                        // Skip-existing mode: lookup exceptions are ignored, so the item counts as
                        // missing. A found item is disposed and the row ends as an error that
                        // names its symbol.
                        if (WyszukiwaczUstawienia.NieImportujJesliIstnieje)
                        {
                            try
                            {
                                try
                                {
                                    asortyment = WyszukajTowar(dTable.Rows[i], WyszukiwaczUstawienia.KluczWyszukiwania);
                                }
                                // ignorujemy, gdy towar nie istnieje
                                catch (Exception) { }

                                // jeżeli towar istnieje
                                if (asortyment != null)
                                {
                                    string symbol = asortyment.Dane.Symbol;
                                    asortyment.Dispose();
                                    asortyment = null;
                                    throw new Exception("Pominięto - asortyment (" + symbol + ") już istnieje");
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(ex.Message);
                            }
                        }
                        // DodajTowar may replace asortyment through ref; its sub-operation errors
                        // are added to this row's result.
                        wynik.DodajBledyPodOperacji(DodajTowar(ref asortyment, dTable.Rows[i])); // dodajemy towar oraz parametry i pola uzupełniające

                        wynik.Symbol = asortyment.Dane.Symbol;
                        wynik.Nazwa = asortyment.Dane.Nazwa;


                        wynik.Bledy += DodajDoKompletu(ref asortyment, dTable.Rows[i]);
                        wynik.Bledy += DodajJakoMaterial(ref asortyment, dTable.Rows[i]);

                        // Prices are added only after a successful save, from a snapshot list of
                        // the saved item's price-list positions.
                        bool powodzenie = asortyment.Zapisz();

                        if (powodzenie)
                        {
                            wynik.Status = EStatusOperacji.Dodano;
                            var pozycjeCennika = asortyment.Dane.PozycjeCennika.ToList(); //tworzymy listę zapasową pozycji cennika
                            wynik.Bledy += DodajCeny(asortyment.Dane, pozycjeCennika, dTable.Rows[i]); // dodajemy ceny i ewentualnie przeliczamy pozostałe w nowo dodanym towarze

                            wynik.Bledy += DodajDoKompletu(ref asortyment, dTable.Rows[i]);
                            wynik.Bledy += DodajJakoMaterial(ref asortyment, dTable.Rows[i]);

                            if (asortyment != null)
                            {
                                asortyment.Dispose();
                            }
                        }
                        else
                        {
                            // On a failed save, the errors are gathered and the object is disposed
                            // and nulled before the throw. The catch then uses the message alone
                            // and does not dispose the object a second time.
                            Rozszerzenia.WypiszBledy(asortyment);
                            wynik.Bledy = Rozszerzenia.getBledy();
                            if (asortyment != null)
                            {
                                asortyment.Dispose();
                                asortyment = null;
                            }
                            throw new Exception(wynik.Bledy);
                        }
                    }
                }
                catch (Exception bl)
                {
                    // An empty or null name is shown as "(---)" so that the report row is not
                    // blank.
                    if (wynik.Nazwa is null || wynik.Nazwa != null && wynik.Nazwa == "")
                    {
                        wynik.Nazwa = "(---)";
                    }

                    if (asortyment != null)
                    {
                        Rozszerzenia.WypiszBledy(asortyment);
                        wynik.Bledy = bl.Message + "\n" + Rozszerzenia.getBledy();
                    }
                    else
                    {
                        wynik.Bledy = bl.Message;
                    }
                    wynik.Status = EStatusOperacji.Blad;
                    if (asortyment != null)
                    {
                        asortyment.Dispose();
                    }

                    // Cleared so the next row's error text does not include this row's messages.
                    Rozszerzenia.bledy = null;
                }
                finally
                {
                    // Temporary images are deleted after every row, on success and on failure
                    // alike.
                    Wyszukiwacz.UsunZdjeciaTemp();
                }

                if (wynik != null)
                {
                    wynik.WierszExcela = i + 2;
                }

                // One report per row; a failed row still counts, because its exception was caught
                // above.
                importWorker.ReportProgress(i * 100 / dTable.Rows.Count, wynik);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so the labels and
        /// raportWindow can be touched here directly.
        /// </summary>
        private void importWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Pobranie obiektu wynikowego z parametru
            WynikOperacji wynik = e.UserState as WynikOperacji;

            // Ustawienie wartości paska postępu na podstawie procentu zakończenia operacji
            progressBar.Value = (e.ProgressPercentage >= 100) ? 100 : e.ProgressPercentage;

            // Sprawdzenie czy obiekt wynikowy nie jest null
            if (wynik != null)
            {
                // Dodanie informacji o wyniku operacji do okna raportowania
                raportWindow.DodajInfo(wynik);

                // Aktualizacja liczników sukcesów i błędów
                if (wynik.Status != EStatusOperacji.Blad)
                {
                    // Zwiększ licznik sukcesów (pomyslnie)
                    int wartoscLabela = int.Parse(pomyslnieLabel.Content.ToString());
                    // The counters live only as label text and are parsed back before each
                    // increment; the click handler resets them to "0".
                    pomyslnieLabel.Content = (wartoscLabela + 1).ToString();
                }
                else
                {
                    // Zwiększ licznik błędów (blednie)
                    int wartoscLabela = int.Parse(blednieLabel.Content.ToString());
                    blednieLabel.Content = (wartoscLabela + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Per-row exceptions are caught inside DoWork, so e.Error holds only failures outside the
        /// per-row try, such as Wyszukiwacz.Ustaw.
        /// </summary>
        private void importWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Value = 100;
            ZmienStanUI(true);

            // In auto mode, the timer is re-armed and the method returns before the error or
            // report is shown.
            if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
            {
                timerAutoOperacji.Enabled = true;
                return;
            }

            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message);
            }
            else if (raportWindow != null)
            {
                // The report opens owned by the main window, so it stays on top of it.
                raportWindow.Owner = this;
                raportWindow.Show();
            }
        }
        #endregion

    }
}

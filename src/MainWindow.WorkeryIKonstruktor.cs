/*
 * Processes the rows of the loaded data table on background workers, in two modes: update only,
 * and update-or-add. It also sets up the main window by connecting the InsERT Sfera session,
 * wiring the workers and timer, checking the licence NIP and sending a usage log, and it releases
 * the session and spreadsheet connection on close. The click handler validates the column mapping
 * and starts a worker. The worker then reports one WynikOperacji per row through ReportProgress,
 * and the UI-thread handlers turn these into the progress bar, success and error counters and the
 * report window. Shared state includes dTable, the static Wyszukiwacz and Rozszerzenia helpers,
 * and the demo flag.
 */
using InsERT.Moria.Asortymenty;
using InsERT.Moria.CennikiICeny;

using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Sfera;
using InsERT.Moria.Waluty;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Mox.Product;
using System;

using System.Drawing;
using System.Linq;
using System.Windows;
using System.Data.OleDb;
using GenericParsing;
using Microsoft.Win32;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.IO.Compression;
using InsERT;
using ApiZenrilor_Dodatki;
using OfficeOpenXml;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;
using Brushes = System.Windows.Media.Brushes;
using System.Windows.Resources;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Logika interakcji dla klasy MainWindow.xaml
    /// </summary>


    public partial class MainWindow : System.Windows.Window
    {

        #region Workery



        /// <summary>
        /// Runs on the worker thread and processes dTable row by row. It stops on cancellation, or
        /// after five rows in demo mode. The import schema picks one of three paths for each row:
        /// model columns go to Wyszukiwacz, a model field without Model-Symbol fails, and otherwise
        /// an existing item is looked up, updated, extended and saved. Each row ends with one
        /// ReportProgress call carrying its WynikOperacji, or null for model rows, whose results
        /// were already reported by two earlier calls.
        /// </summary>
        private void updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The session and the operation kind are set once before the loop, so every row in the
            // run uses the same settings.
            Wyszukiwacz.Ustaw(sfera);
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Aktualizacja;
            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                if (updateWorker.CancellationPending) break;
                // In demo mode only rows with index 0 to 4 are processed, so at most five rows are
                // handled.
                if (demo && i >= 5)
                    break;
                WynikOperacji wynikOperacji = new WynikOperacji();
                // The row index is reported shifted by two, so index 0 appears as 2 in the report.
                wynikOperacji.WierszExcela = i + 2;
                IAsortyment asortyment = null;
                try
                {
                    // A Model-Symbol column takes priority. The row is handed to Wyszukiwacz
                    // twice, once for the model and once for adding to the model, and each
                    // non-null result is reported on its own.
                    if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                    {
                        WynikOperacji wynik1 = Wyszukiwacz.Dodaj_Model(dTable.Rows[i], SchematImportu);
                        if (wynik1 != null)
                        {
                            wynik1.WierszExcela = i + 2;
                            updateWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynik1);
                        }

                        WynikOperacji wynik2 = Wyszukiwacz.Dodaj_DoModelu(dTable.Rows[i], SchematImportu);
                        if (wynik2 != null)
                        {
                            wynik2.WierszExcela = i + 2;
                            updateWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynik2);
                        }
                        // Setting the row result to null makes the closing ReportProgress carry
                        // null, which the progress handler treats as a plain progress tick, so a
                        // model row is not counted a third time.
                        wynikOperacji = null;
                    }
                    else if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-")))
                    {
                        // This branch is reached only when some Model- field is chosen without
                        // Model-Symbol, so the row always fails here with that explanation.
                        if (!SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                            throw new Exception(@"Jeżeli wybrano pole dotyczące modelu, należy przy tym użyć pola ""Model-Symbol""" + "\n");
                    }
                    else
                    {
                        // A lookup failure is rethrown with just its message, and a null result
                        // becomes the not-found error below. In this loop a missing item is never
                        // created.
                        try { asortyment = WyszukajTowar(dTable.Rows[i], WyszukiwaczUstawienia.KluczWyszukiwania); }
                        catch (Exception ex) { throw new Exception(ex.Message); }
                        if (asortyment != null)
                        {
                            // AktualizujTowar changes the item in memory through ref and returns
                            // its sub-errors. CzyUsunac asks for the item to be deleted instead of
                            // saved.
                            WynikOperacji bledyPodFunkcjami = AktualizujTowar(ref asortyment, dTable.Rows[i]);
                            wynikOperacji.Symbol = asortyment.Dane.Symbol;
                            wynikOperacji.Nazwa = asortyment.Dane.Nazwa;
                            if (bledyPodFunkcjami.CzyUsunac == true)
                            {
                                // Pending edits are rolled back before Usun, and the set, material
                                // and price steps are skipped for a deleted item.
                                asortyment.WycofajZmiany();
                                asortyment.Usun();
                                asortyment.Dispose();
                                wynikOperacji.Status = EStatusOperacji.Usunieto;
                            }
                            else
                            {
                                // Sub-errors are merged first. Set and material membership are
                                // then applied to the same unsaved object before Zapisz, and their
                                // error texts are appended to Bledy.
                                wynikOperacji.DodajBledyPodOperacji(bledyPodFunkcjami);
                                wynikOperacji.Bledy +=
                                    DodajDoKompletu(ref asortyment, dTable.Rows[i]);
                                wynikOperacji.Bledy +=
                                    DodajJakoMaterial(ref asortyment, dTable.Rows[i]);
                                if (asortyment.Zapisz())
                                {
                                    wynikOperacji.Status = EStatusOperacji.Zaktualizowano;

                                    // Prices are applied only after a successful save, working on
                                    // a list copied from the saved item's price positions. Their
                                    // errors are appended but do not change the Zaktualizowano
                                    // status.
                                    List<PozycjaCennika> ceny = asortyment.Dane.PozycjeCennika.ToList();
                                    wynikOperacji.Bledy += DodajCeny(asortyment.Dane, ceny, dTable.Rows[i]);

                                    if (asortyment != null)
                                    {
                                        asortyment.Dispose();
                                    }
                                }
                                else
                                {
                                    // On a failed save, the object's collected errors become the
                                    // row's message. The object is disposed and set to null before
                                    // throwing, so the catch block neither reads errors from it
                                    // nor disposes it a second time.
                                    Rozszerzenia.WypiszBledy(asortyment);
                                    wynikOperacji.Bledy = Rozszerzenia.getBledy();

                                    if (asortyment != null)
                                    {
                                        asortyment.Dispose();
                                        asortyment = null;
                                    }
                                    throw new Exception(wynikOperacji.Bledy);
                                }
                            }
                        }
                        else
                        {
                            throw new Exception("Nie znaleziono towaru do aktualizacji");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A missing or empty name is shown as "(---)" in the report.
                    if (wynikOperacji.Nazwa == null || (wynikOperacji.Nazwa != null && wynikOperacji.Nazwa == ""))
                    {
                        wynikOperacji.Nazwa = "(---)";
                    }
                    // When the object still exists, its collected errors are appended after the
                    // exception text.
                    if (asortyment != null)
                    {
                        Rozszerzenia.WypiszBledy(asortyment);
                        wynikOperacji.Bledy = ex.Message + "\n" + Rozszerzenia.getBledy();
                    }
                    else
                    {
                        wynikOperacji.Bledy = ex.Message;
                    }
                    wynikOperacji.Status = EStatusOperacji.Blad;
                    if (asortyment != null)
                    {
                        asortyment.Dispose();
                    }
                    // Rozszerzenia keeps collected errors in a static field. Clearing it here
                    // keeps one row's errors out of the next row's message.
                    Rozszerzenia.bledy = null;
                }
                finally
                {
                    // Temporary images are removed after every row that entered the try block,
                    // whatever its outcome.
                    Wyszukiwacz.UsunZdjeciaTemp();
                }
                if (wynikOperacji != null)
                    wynikOperacji.WierszExcela = i + 2;
                // Progress is the share of rows started: with 10 rows, index 3 reports 30 and the
                // last row reports 90. The completion handler then sets the bar to 100.
                updateWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynikOperacji);
            }
        }
        /// <summary>
        /// Runs on the UI thread for each report and caps the bar at 100. Any status other than
        /// Blad counts as a success, including Usunieto. The counters are parsed back from the
        /// label text, which the click handler resets to "0" before a run, so the labels must hold
        /// plain integers.
        /// </summary>
        private void updateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WynikOperacji wynikOperacji = e.UserState as WynikOperacji;
            progressBar.Value = e.ProgressPercentage >= 100 ? 100 : e.ProgressPercentage;
            if (wynikOperacji != null)
            {
                raportWindow.DodajInfo(wynikOperacji);
                if (wynikOperacji.Status != EStatusOperacji.Blad)
                {
                    int pomyslnie = int.Parse(pomyslnieLabel.Content.ToString());
                    pomyslnieLabel.Content = (pomyslnie + 1).ToString();
                }
                else
                {
                    int bledne = int.Parse(blednieLabel.Content.ToString());
                    blednieLabel.Content = (bledne + 1).ToString();
                }
            }
        }
        /// <summary>
        /// When automatic operations are on and the timer is stopped, the timer is restarted and
        /// neither an error nor the report window is shown. Otherwise an unhandled worker error is
        /// shown in a message box, or, if there was none, the collected report opens as a child of
        /// this window.
        /// </summary>
        private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Value = 100;
            ZmienStanUI(true);

            if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
            {
                timerAutoOperacji.Enabled = true;
            }
            else if (e.Error != null)
            {
                System.Windows.MessageBox.Show(e.Error.Message);
            }
            else
            {
                if (raportWindow != null)
                {
                    raportWindow.Owner = this;
                    raportWindow.Show();
                }
            }
        }

        /// <summary>
        /// Validates the mapping before starting updImpWorker. A null sender suppresses every
        /// dialog. Each rejection path re-enables the auto-operation timer when that option is
        /// checked and the timer is stopped.
        /// </summary>
        private void updImpButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Settings are saved first, and nothing more happens unless
                // AktywneUstawienieDlaWszystkich returns true.
                UI_ZapiszUstawienia();

                if (AktywneUstawienieDlaWszystkich())
                {
                    bool symbol = true, nazwa = false;
                    // A lookup key must be chosen, because rows are matched to existing items by
                    // it.
                    if (rozpoznajCombo.SelectedItem == null)
                    {
                        if (sender != null) System.Windows.MessageBox.Show("Musisz wybrać według jakiego pola rozpoznawane będą towary, aby móc je zaktualizować (np. Symbol, Nazwa Towaru, Kod Kreskowy). \n\n(Opcja \"Rozpoznaj towary według:\")", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Each grid row describes one dTable column, and its chosen field name is
                    // copied into schemat. Because symbol starts as true, the loop stops at the
                    // first Nazwa or Model-Nazwa column, and the check below then passes.
                    for (int i = 0; i < dTable.Columns.Count; i++)//poprawny symbol
                    {
                        schemat[i] = (dataGridView1.Items[i] as DGVRow).schemat.WybranePole;
                        if (schemat[i] == "Symbol")
                        {
                            symbol = true;
                        }
                        else if (schemat[i] == "Nazwa")
                        {
                            nazwa = true;
                        }
                        else if (schemat[i] == "Model-Nazwa")
                        {
                            nazwa = true;
                        }
                        if ((symbol & nazwa) == true)
                            break;
                    }
                    // The field chosen as the lookup key must also be among the mapped columns.
                    bool czyWybranoKluczRozpoznawania = SprawdzCzyWybranoKluczRozpoznawaniaNaSchemacie();

                    if (symbol & nazwa)
                    {
                        if (czyWybranoKluczRozpoznawania)
                        {
                            // Settings and the lookup key are read from the UI before switching to
                            // update-and-import, and SprawdzPolaSchematu must approve the schema
                            // before anything starts.
                            PobierzUstawieniaZGUI();
                            PobierzKluczRozpoznawania();
                            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.AktualizacjaIImport;
                            if (SprawdzPolaSchematu())
                            {
                                #region UI
                                // Only an idle worker is started. The report window and both
                                // counters are reset for the new run before the controls are
                                // disabled.
                                if (!updImpWorker.IsBusy)//etap przygotowawczy (uruchomienie asynchronicznego procesu)
                                {
                                    //GUI
                                    raportWindow = new RaportWindow();
                                    pomyslnieLabel.Content = "0";
                                    blednieLabel.Content = "0";

                                    ZmienStanUI(false);
                                    // The licence is checked again on every run. A failed check
                                    // switches to demo mode, which limits the worker to five rows.
                                    if (UstawieniaGlobalne.CzyWaznaLicencja(nip))
                                    {
                                        demo = false;
                                        kupLabel.Visibility = Visibility.Hidden;
                                    }
                                    else
                                    {
                                        demo = true;
                                        kupLabel.Visibility = Visibility.Visible;
                                        if (sender != null) System.Windows.MessageBox.Show("Nie udało się pobrać danych licencji. Być może w trakcie działania programu licencja właśnie wygasła lub nastąpił problem z połączeniem internetowym lub chwilowo nie działa serwer licencji.\n\nProgram przechodzi w tryb demo. Jeżeli posiadasz aktywną licencję, uruchom program ponownie i sprawdź status licencji.", "Błąd licencji", MessageBoxButton.OK, MessageBoxImage.Hand);
                                    }
                                    if (!updImpWorker.IsBusy)
                                    {
                                        // SchematImportu, which DoWork reads on every row, is
                                        // prepared on the UI thread just before the worker starts.
                                        PobierzSchematImportu();
                                        updImpWorker.RunWorkerAsync();
                                    }
                                }
                                #endregion
                            }
                        }
                        else
                        {
                            if (sender != null) System.Windows.MessageBox.Show("Na schemacie nie wybrano pola, które zaznaczono w opcji \"Rozpoznaj towary według:\".", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                            if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                            {
                                timerAutoOperacji.Enabled = true;
                            }
                        }
                    }
                    else
                    {
                        if (sender != null) System.Windows.MessageBox.Show("Nie wybrałeś wszystkich obowiązkowych pól, które mogą być potrzebne podczas dodawania towaru: Nazwa Towaru.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                        if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                        {
                            timerAutoOperacji.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception re-enables the controls that ZmienStanUI(false) may already have
                // disabled.
                ZmienStanUI(true);
                if (sender != null) System.Windows.MessageBox.Show(ex.Message);
                if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
                {
                    timerAutoOperacji.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Follows the same row loop as updateWorker_DoWork, except that a failed or empty lookup
        /// leads to adding a new item. DodajTowar builds that item, which then receives set,
        /// material and price data and the Dodano status.
        /// </summary>
        private void updImpWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Wyszukiwacz.Ustaw(sfera);
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.AktualizacjaIImport;
            for (int i = 0; i < dTable.Rows.Count; i++)
            {
                if (updImpWorker.CancellationPending) break;
                if (demo && i >= 5)
                    break;
                WynikOperacji wynikOperacji = new WynikOperacji();
                wynikOperacji.WierszExcela = i + 2;
                IAsortyment asortyment = null;
                try
                {
                    if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                    {
                        WynikOperacji wynik1 = Wyszukiwacz.Dodaj_Model(dTable.Rows[i], SchematImportu);
                        if (wynik1 != null)
                        {
                            wynik1.WierszExcela = i + 2;
                            updImpWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynik1);
                        }

                        WynikOperacji wynik2 = Wyszukiwacz.Dodaj_DoModelu(dTable.Rows[i], SchematImportu);
                        if (wynik2 != null)
                        {
                            wynik2.WierszExcela = i + 2;
                            updImpWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynik2);
                        }
                        wynikOperacji = null;
                    }
                    else if (SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-")))
                    {
                        if (!SchematImportu.Any(s => s.schemat.WybranePole.Contains("Model-Symbol")))
                            throw new Exception(@"Jeżeli wybrano pole dotyczące modelu, należy przy tym użyć pola ""Model-Symbol""" + "\n");
                    }
                    else
                    {
                        // Lookup exceptions are discarded, so any lookup failure is treated like
                        // no match and the row is added as a new item.
                        try
                        {
                            asortyment = WyszukajTowar(dTable.Rows[i], WyszukiwaczUstawienia.KluczWyszukiwania);
                        }
                        catch (Exception) { }
                        if (asortyment != null)
                        {
                            WynikOperacji bledyPodFunkcjami = AktualizujTowar(ref asortyment, dTable.Rows[i]);
                            wynikOperacji.Symbol = asortyment.Dane.Symbol;
                            wynikOperacji.Nazwa = asortyment.Dane.Nazwa;
                            if (bledyPodFunkcjami.CzyUsunac == true)
                            {
                                asortyment.WycofajZmiany();
                                asortyment.Usun();
                                asortyment.Dispose();
                                wynikOperacji.Status = EStatusOperacji.Usunieto;
                            }
                            else
                            {
                                wynikOperacji.DodajBledyPodOperacji(bledyPodFunkcjami);
                                wynikOperacji.Bledy +=
                                    DodajDoKompletu(ref asortyment, dTable.Rows[i]);
                                wynikOperacji.Bledy +=
                                    DodajJakoMaterial(ref asortyment, dTable.Rows[i]);
                                if (asortyment.Zapisz())
                                {
                                    wynikOperacji.Status = EStatusOperacji.Zaktualizowano;

                                    List<PozycjaCennika> ceny = asortyment.Dane.PozycjeCennika.ToList();
                                    wynikOperacji.Bledy += DodajCeny(asortyment.Dane, ceny, dTable.Rows[i]);

                                    if (asortyment != null)
                                    {
                                        asortyment.Dispose();
                                    }
                                }
                                else
                                {
                                    Rozszerzenia.WypiszBledy(asortyment);
                                    wynikOperacji.Bledy = Rozszerzenia.getBledy();

                                    if (asortyment != null)
                                    {
                                        asortyment.Dispose();
                                        asortyment = null;
                                    }
                                    throw new Exception(wynikOperacji.Bledy);
                                }
                            }
                        }
                        else
                        {
                            // DodajTowar fills asortyment through ref. Its sub-errors are merged
                            // before Symbol and Nazwa are read from the new object.
                            wynikOperacji.DodajBledyPodOperacji(DodajTowar(ref asortyment, dTable.Rows[i]));
                            wynikOperacji.Symbol = asortyment.Dane.Symbol;
                            wynikOperacji.Nazwa = asortyment.Dane.Nazwa;
                            wynikOperacji.Bledy +=
                                DodajDoKompletu(ref asortyment, dTable.Rows[i]);
                            wynikOperacji.Bledy +=
                                DodajJakoMaterial(ref asortyment, dTable.Rows[i]);
                            if (asortyment.Zapisz())
                            {
                                wynikOperacji.Status = EStatusOperacji.Dodano;

                                List<PozycjaCennika> ceny = asortyment.Dane.PozycjeCennika.ToList();
                                wynikOperacji.Bledy += DodajCeny(asortyment.Dane, ceny, dTable.Rows[i]);

                                if (asortyment != null)
                                {
                                    asortyment.Dispose();
                                }
                            }
                            else
                            {
                                Rozszerzenia.WypiszBledy(asortyment);
                                // Here the save errors are appended to what earlier steps
                                // recorded, whereas the update branch replaces them.
                                wynikOperacji.Bledy += Rozszerzenia.getBledy();

                                if (asortyment != null)
                                {
                                    asortyment.Dispose();
                                    asortyment = null;
                                }
                                throw new Exception(wynikOperacji.Bledy);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (wynikOperacji.Nazwa == null || (wynikOperacji.Nazwa != null && wynikOperacji.Nazwa == ""))
                    {
                        wynikOperacji.Nazwa = "(---)";
                    }
                    if (asortyment != null)
                    {
                        Rozszerzenia.WypiszBledy(asortyment);
                        wynikOperacji.Bledy = ex.Message + "\n" + Rozszerzenia.getBledy();
                    }
                    else
                    {
                        wynikOperacji.Bledy = ex.Message;
                    }
                    wynikOperacji.Status = EStatusOperacji.Blad;
                    if (asortyment != null)
                    {
                        asortyment.Dispose();
                    }
                    Rozszerzenia.bledy = null;
                }
                finally
                {
                    Wyszukiwacz.UsunZdjeciaTemp();
                }
                if (wynikOperacji != null)
                    wynikOperacji.WierszExcela = i + 2;
                updImpWorker.ReportProgress((i * 100) / dTable.Rows.Count, wynikOperacji);
            }
        }
        /// <summary>
        /// Applies the same counting rules as updateWorker_ProgressChanged: null only moves the
        /// bar, and any status other than Blad counts as a success.
        /// </summary>
        private void updImpWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            WynikOperacji wynikOperacji = e.UserState as WynikOperacji;
            progressBar.Value = e.ProgressPercentage >= 100 ? 100 : e.ProgressPercentage;
            if (wynikOperacji != null)
            {
                raportWindow.DodajInfo(wynikOperacji);
                if (wynikOperacji.Status != EStatusOperacji.Blad)
                {
                    int pomyslnie = int.Parse(pomyslnieLabel.Content.ToString());
                    pomyslnieLabel.Content = (pomyslnie + 1).ToString();
                }
                else
                {
                    int bledne = int.Parse(blednieLabel.Content.ToString());
                    blednieLabel.Content = (bledne + 1).ToString();
                }
            }
        }
        /// <summary>
        /// Follows the same completion rules as updateWorker_RunWorkerCompleted: the auto-operation
        /// timer takes precedence over showing an error or the report.
        /// </summary>
        private void updImpWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressBar.Value = 100;
            ZmienStanUI(true);

            if (checkBoxAutoOperacje.IsChecked.Value && !timerAutoOperacji.Enabled)
            {
                timerAutoOperacji.Enabled = true;
            }
            else if (e.Error != null)
            {
                System.Windows.MessageBox.Show(e.Error.Message);
            }
            else
            {
                if (raportWindow != null)
                {
                    raportWindow.Owner = this;
                    raportWindow.Show();
                }
            }
        }
        #endregion

        #region zmienneGlobalne

        public List<DGVRow> wiersze { get; set; }

        /// <summary>
        /// Holds the loaded spreadsheet rows. Both worker loops read it from the worker thread, and
        /// row i is reported as i + 2.
        /// </summary>
        DataTable dTable = new DataTable();
        /// <summary>
        /// Each of the three workers is set up in the constructor to report progress and accept
        /// cancellation.
        /// </summary>
        private BackgroundWorker importWorker = new BackgroundWorker();

        private BackgroundWorker updateWorker = new BackgroundWorker();

        private BackgroundWorker updImpWorker = new BackgroundWorker();

        private List<string> ComboboxLista = new List<string>();
        /// <summary>
        /// Holds the chosen field name for each dTable column and is filled by the
        /// update-and-import click handler. Its fixed length caps the columns it can hold at 350.
        /// </summary>
        private string[] schemat = new string[350];


        private List<string> ceny = new List<string>();

        string nazwaWczytanegoPliku = "";

        /// <summary>
        /// Holds the licence NIP, which stays "demo" until the constructor overwrites it.
        /// </summary>
        string nip = "demo";

        #endregion


        #region konstruktory

        /// <summary>
        /// Connects the session first, so construction throws if connecting or logging in fails. It
        /// then stores the demo flag and NIP, wires the workers and timer, colours the version
        /// label and starts the log upload on a background task.
        /// </summary>
        public MainWindow(bool demo, string nip, string nazwaPodmiotu = "", string wersjaNexo = "")
        {
            InitializeComponent();// należy do XAMLa


            labelWersja.Text = "Wersja: " + UstawieniaGlobalne.Wersja;

            // Besides returning the session, UruchomSfere fills the static managers used by the
            // item helpers.
            sfera = UruchomSfere(DanePolaczeniaZeStartu.Serwer, DanePolaczeniaZeStartu.Baza, DanePolaczeniaZeStartu.LoginNexo, DanePolaczeniaZeStartu.HasloNexo, DanePolaczeniaZeStartu.Autentykacja,
                DanePolaczeniaZeStartu.BazaUser, DanePolaczeniaZeStartu.BazaPassword);
            this.demo = demo;
            this.nip = nip;


            #region workery
            importWorker.DoWork += new DoWorkEventHandler(importWorker_DoWork);
            importWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importWorker_RunWorkerCompleted);
            importWorker.ProgressChanged += new ProgressChangedEventHandler(importWorker_ProgressChanged);
            importWorker.WorkerReportsProgress = true;
            importWorker.WorkerSupportsCancellation = true;

            updateWorker.DoWork += new DoWorkEventHandler(updateWorker_DoWork);
            updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateWorker_RunWorkerCompleted);
            updateWorker.ProgressChanged += new ProgressChangedEventHandler(updateWorker_ProgressChanged);
            updateWorker.WorkerReportsProgress = true;
            updateWorker.WorkerSupportsCancellation = true;

            updImpWorker.DoWork += new DoWorkEventHandler(updImpWorker_DoWork);
            updImpWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updImpWorker_RunWorkerCompleted);
            updImpWorker.ProgressChanged += new ProgressChangedEventHandler(updImpWorker_ProgressChanged);
            updImpWorker.WorkerSupportsCancellation = true;
            updImpWorker.WorkerReportsProgress = true;
            #endregion

            #region timerAutoOperacji
            timerAutoOperacji.Elapsed += timerAutoOperacji_Elapsed;
            #endregion
            #region Wersja
            // Version text is compared part by part, so "1.2.10" is older than "1.3.0"; a parse
            // failure leaves the label unchanged.
            if (UstawieniaGlobalne.InfoOWersji != null && UstawieniaGlobalne.InfoOWersji[0] != null)
            {
                try
                {
                    Version wersja = Version.Parse(UstawieniaGlobalne.Wersja);
                    Version jestWersja = Version.Parse(UstawieniaGlobalne.InfoOWersji[0]);

                    if (jestWersja == wersja)
                    {
                        labelWersja.Foreground = Brushes.DarkGreen;
                    }
                    else if (wersja < jestWersja)
                    {
                        labelWersja.Foreground = Brushes.DarkRed;
                        labelWersja.Text += " (jest już " + UstawieniaGlobalne.InfoOWersji[0] + ")";
                        czyJestNowszaWersja = true;
                    }
                }
                catch
                {
                }
            }

            try
            {
                // The company name and program version passed at startup are appended to the
                // window title.
                this.Title += $" ({nazwaPodmiotu}, wersja: {wersjaNexo})";
            }
            catch (Exception) { }
            #endregion
            // Started last, after sfera and nip are set, because WyslijLog reads both. It is not
            // awaited, so the window opens without waiting for the upload.
            Task.Run(async () => { await WyslijLog(); });
        }
        #endregion

        #region wczytywanie, zamykanie, autozapisywanie, wyslane requesty
        /// <summary>
        /// Runs once the window content is shown. For a non-demo run it strips dashes from the NIP
        /// and ends the process if the NIP does not match the open company. Settings are then
        /// loaded, UI_Zaladowano is set only afterwards, and the promo page loads from a background
        /// task.
        /// </summary>
        private void kreatorWindow_ContentRendered(object sender, EventArgs e)
        {
            if (demo)
            {
                MessageBox.Show("Program działa w wersji demo. \n\nTo znaczy, że można importować / aktualizować do 5 towarów. \nJeśli chcesz skorzystać z pełnej funkcjonalności musisz zakupić licencję.", "Wersja demo", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                kupLabel.Visibility = Visibility.Visible;
            }
            else
            {
                nip = nip.Replace("-", "");
                if (!czyNipPoprawny(nip))
                {
                    MessageBox.Show("Podany NIP nie odpowiada numerowi NIP wybranego podmiotu w Subiekcie nexo. Sprawdź poprawność numeru NIP. \n\nAby skorzystaj z wersji demonstracyjnej wpisz \"demo\" w pola NIP i Klucz.", "Błąd", MessageBoxButton.OK, MessageBoxImage.Hand);
                    // Exit ends the process at once, before any settings are loaded.
                    Environment.Exit(0);
                }
            }

            UI_WczytajUstawienia();
            UI_Zaladowano = true;

            Task.Run(async () => { await Zaladuj(); });
        }
        /// <summary>
        /// Sends a usage log with the add-on symbol, NIP, program version, IP address, host name
        /// and database name. The public IP comes from the API. If that throws, the first local
        /// IPv4 address is used, and "nie pobrano" remains when there is none. Every other failure
        /// is swallowed.
        /// </summary>
        private async Task WyslijLog()
        {
            string ip = "nie pobrano";
            try
            {
                ip = UstawieniaGlobalne.ApiZenrilor.GetPublicIP();
            }
            catch
            {
                IPAddress ipAddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();
                if (ipAddress != null)
                {
                    ip = ipAddress.ToString();
                }
            }
            try
            {
                IPHostEntry ipHost = Dns.GetHostEntry(Dns.GetHostName());

                string nazwaBazy = sfera.PodajPolaczenie().Database;
                try
                {
                    // When the open company's formatted NIP differs from the licence NIP, it is
                    // added in parentheses to the database name, for example
                    // "Baza(123-456-78-90)"; a lookup failure leaves the name unchanged.
                    string nipMojejFirmy = sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>().ZnajdzMojaFirme().Dane.NIPSformatowany;

                    if (nipMojejFirmy != nip)
                        nazwaBazy += $"({nipMojejFirmy})";
                }
                catch
                {
                }
                UstawieniaGlobalne.ApiZenrilor.WyslijLog(UstawieniaGlobalne.Pobierz_DaneDodatku().Symbol, nip, UstawieniaGlobalne.Wersja, ip, ipHost.HostName, nazwaBazy);
            }
            catch { }
        }

        /// <summary>
        /// Called from a thread-pool task, so the navigation is dispatched back to the UI thread
        /// that owns the browser control.
        /// </summary>
        private async Task Zaladuj() => await Dispatcher.InvokeAsync(() => webBrowser.Navigate(UstawieniaGlobalne.PromoLink));

        //metody globalne
        private void kreatorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closes the session's connection and disposes the session, ignoring errors. It then
            // disposes the spreadsheet connection and ends the process, which also stops any
            // worker still running.
            try
            {
                if (sfera != null)
                {
                    sfera.PodajPolaczenie().Close();
                    sfera.Dispose();
                }
            }
            catch { }

            if (excelConn != null)
            {
                excelConn.Dispose();
            }

            Environment.Exit(0);
        }
        #endregion

        #region wersjaNexo

        /// <summary>
        /// Strips spaces and dashes, then accepts the NIP when it is a substring of the open
        /// company's NIP or NIPUE, so "1234567890" matches "PL1234567890". It needs a connected
        /// sfera.
        /// </summary>
        private bool czyNipPoprawny(string nip)
        {
            var podmioty = sfera.PodajObiektTypu<InsERT.Moria.Klienci.IPodmioty>();
            nip = nip.Replace(" ", "").Replace("-", "").ToString();
            var info = podmioty.ZnajdzMojaFirme();
            if (info.Dane.NIP.Contains(nip) || info.Dane.NIPUE.Contains(nip))
                return true;
            return false;
        }

        /// <summary>
        /// Builds the connection data, connects as Subiekt, then checks the password and logs the
        /// operator in. If either step fails, the session is disposed and an ArgumentException is
        /// thrown. The static managers are filled from the session only after a successful login.
        /// When autentykacja is true, user and pass are not used.
        /// </summary>
        public static Uchwyt UruchomSfere(string serwer, string baza, string login, string loginPass, bool autentykacja = true,
            string user = "sa", string pass = "")
        {
            DanePolaczenia danePolaczenia;
            Uchwyt sfera;
            try
            {
                if (autentykacja)
                {
                    danePolaczenia = DanePolaczenia.Jawne(serwer, baza);
                }
                else
                {
                    danePolaczenia = DanePolaczenia.Jawne(serwer, baza, false, user, pass);
                }

                sfera = (new MenedzerPolaczen()).Polacz(danePolaczenia, ProductId.Subiekt);
            }
            catch (Exception ex)
            {
                // Connection errors are rethrown with a hint to adapt the program to the company's
                // version. Only the message text is kept, not the inner exception.
                throw new Exception(ex.Message + "\n\nSpróbuj dostosować program do wybranego podmiotu.\nKliknij w przycisk \"Dostosuj do wersji podmiotu\".");
            }

            if (!sfera.SprawdzHaslo(login, loginPass))
            {
                sfera.Dispose();
                throw new ArgumentException("Nieprawidłowa nazwa lub hasło użytkownika.");
            }
            if (!sfera.ZalogujOperatora(login, loginPass))
            {
                sfera.Dispose();
                throw new ArgumentException("Nie udało się zalogować mimo poprawnego hasła.\n\nByć może przekroczono liczbę stanowisk.");
            }
            managerAsor = sfera.PodajObiektTypu<IAsortymenty>();
            managerRodzajuAsortymentu = sfera.PodajObiektTypu<IRodzajeAsortymentu>();

            managerCenniki = sfera.PodajObiektTypu<ICenniki>();
            managerPozCen = sfera.PodajObiektTypu<IPozycjeCennika>();
            prostePolaWlasne = sfera.PodajObiektTypu<InsERT.Moria.PolaWlasne2.IProstePolaWlasne>();
            szablony = sfera.PodajObiektTypu<ISzablonyAsortymentu>();

            return sfera;
        }

        #endregion
    }
}

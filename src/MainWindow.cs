/*
 * Loads a product table from a disk file or a web address (CSV/TXT, XLS or XLSX) into the shared
 * DataTable dTable, then builds one grid row per column that pairs the column with a field from
 * ComboboxLista, guessing the field from the header text. A non-null sender on the load handler
 * means an interactive load with dialogs and error messages, while a null sender reloads silently.
 * Each loader fills arkuszeCombo only while it is empty, so clearing it first is what lets a new
 * file list its own sheets, and the current selection picks the sheet on a reload. Other helpers
 * copy control values and the chosen matching key into WyszukiwaczUstawienia, read the column
 * mapping back from the grid, toggle controls during work and ask three background workers to
 * cancel.
 */
using ApiNexoDodatki2;
using GenericParsing;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace Nexo_Import_Towarow_XLS
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// In disk mode the dialog result sets the path, the short file name and the load button.
        /// The file is then opened once only to prove it is readable. In web mode the text box
        /// already holds the address, so it loads directly.
        /// </summary>
        private void przegladajButton_Click(object sender, RoutedEventArgs e)
        {
            // Declared outside the try so the outer catch can close it. It stays null when the
            // dialog is cancelled or OpenFile fails.
            Stream myStream = null;
            try
            {
                if (radioDysk.IsChecked == true)
                {
                    OpenFileDialog openFileDialog1 = new OpenFileDialog
                    {
                        Filter = "Wszystkie dostępne |*.xlsx;*.xls;*.csv; | Skoroszyt Excel (*.xlsx)|*.xlsx| Skoroszyt Excel 97-2003 (*.xls)|*.xls| Pliki CSV (*.csv)|*.csv",
                        FilterIndex = 1,
                        RestoreDirectory = true
                    };
                    if (openFileDialog1.ShowDialog() == true)
                        try
                        {
                            sciezkaTextBox.Text = openFileDialog1.FileName;
                            nazwaWczytanegoPliku = openFileDialog1.SafeFileName;
                            wczytajButton.IsEnabled = true;
                            // OpenFile throws if the file cannot be opened, for example when it is
                            // locked. The inner catch then shows the message, while the path and
                            // the enabled load button stay set.
                            if ((myStream = openFileDialog1.OpenFile()) != null)
                            {
                                // Closed at once because the loaders reopen the file by path.
                                myStream.Close();
                                arkuszeCombo.Items.Clear();
                                // Passing the real, non-null sender makes this an interactive
                                // load, so the CSV settings dialog, the XLS warning and error
                                // messages can appear.
                                wczytajButton_Click(sender, e);
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                } else {
                    arkuszeCombo.Items.Clear();
                    wczytajButton_Click(sender, e);
                }
            }
            catch (Exception)
            {
                // The inner catch absorbs any failure here, including myStream still being null.
                try {
                    myStream.Close();
                    myStream.Dispose();
                } catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Resolves the source to a local path and dispatches on its suffix to the CSV, XLS or XLSX
        /// loader. Each loader ends by replacing dTable and rebuilding the mapping grid.
        /// </summary>
        private void wczytajButton_Click(object sender, RoutedEventArgs e)
        {
            // A non-null sender means a user-started load. This flag is passed to the loaders as
            // their message switch.
            bool pierwszeWczytanie = sender != null;

            try
            {
                string plik = sciezkaTextBox.Text;
                if (sender != null)
                {
                    // The field list is built only once. Later interactive loads reuse it, and
                    // silent loads never build it.
                    if (ComboboxLista.Count() == 0)
                    {
                        GenerujListy();
                    }
                }

                if (radioAdresWww.IsChecked == true)
                {
                    try
                    {
                        //pobieranie pliku z internetu

                        string rozszerzenie = Path.GetExtension(plik);
                        // The download goes to the temp folder under a fixed name, so each
                        // download overwrites the previous one. plik is then switched to that
                        // local copy, and the suffix of the address decides the format.
                        using (WebClient client = new WebClient())
                        {
                            string tmp = Path.GetTempPath() + "\\imp_temp_file." + rozszerzenie;
                            client.DownloadFile(new Uri(plik), tmp);
                            plik = tmp;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rewrapped so the outer catch shows one message with a download-error
                        // prefix. On a silent reload it is swallowed like any other error.
                        throw new Exception("Błąd podczas pobierania pliku:\n\n" + ex.Message);
                    }
                }

                // The format is chosen from the lower-cased path suffix. "xlsx" never ends with
                // "xls", so the XLS and XLSX tests cannot both match. A path matching none of them
                // loads nothing, but execution still reaches the button lines below.
                if (plik.ToLower().EndsWith("csv") || plik.ToLower().EndsWith("txt"))
                {
                    wczytajCSV(plik, wyswietlajMessageBox: pierwszeWczytanie);
                }
                else if (plik.ToLower().EndsWith("xls"))
                {
                    wczytajXLS(plik, pierwszeWczytanie);
                }
                else if (plik.ToLower().EndsWith("xlsx"))
                {
                    wczytajXLSX(plik, pierwszeWczytanie);
                }
                // Reached whenever no exception escaped. The loaders catch their own errors, so
                // these buttons are enabled even after a loader has reported a failure.
                zapiszSchematButton.IsEnabled = true;
                otworzSchematButton.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Silent reloads drop errors without any message.
                if (sender != null)
                {
                    MessageBox.Show(ex.Message);
                }
            }


        }

        /// <summary>
        /// Turns a worksheet into an all-string DataTable named after the sheet. Row 1 supplies the
        /// column names and every later row becomes one DataRow.
        /// </summary>
        private DataTable WorksheetToDataTable(ExcelWorksheet oSheet)
        {
            // Dimension is the used range. An empty sheet has no Dimension, so the exception ends
            // in wczytajXLSX's catch.
            int totalRows = oSheet.Dimension.End.Row;
            int totalCols = oSheet.Dimension.End.Column;
            // Shared by every header cell of the sheet and never reset, so suffixes keep counting
            // up across different names.
            int repeated = 1;
            
            DataTable dt = new DataTable(oSheet.Name);
            DataRow dr = null;
            for (int i = 1; i <= totalRows; i++)
            {
                // Row 1 creates no data row. From row 2 on, each sheet row adds one DataRow, and
                // sheet column j lands in index j - 1.
                if (i > 1) dr = dt.Rows.Add();
                for (int j = 1; j <= totalCols; j++)
                {
                    if (i == 1)
                    {
                        if (oSheet.Cells[i, j].Value != null)
                        {
                            string kolumna = oSheet.Cells[i, j].Value.ToString();
                            // Renames duplicate headers. Example with headers Cena, Cena, Cena:
                            // the second finds Cena taken, replaces "_1" with nothing and appends
                            // "_2", giving Cena_2. The third, with repeated now 2, becomes Cena_3.
                            while(dt.Columns.Contains(kolumna))
                            {
                                kolumna = kolumna.Replace("_" + repeated.ToString(), "") + "_" + (++repeated).ToString();
                            }
                            dt.Columns.Add(kolumna);
                        } else
                        {
                            // An empty header cell still adds a column, so positions stay aligned.
                            // DataTable gives a column with an empty name a default ColumnN name.
                            dt.Columns.Add("");
                        }
                    }
                    else
                    {
                        if (oSheet.Cells[i, j].Value != null)
                        {
                            // ToString formats numbers and dates with the current culture, so the
                            // table holds their display text.
                            dr[j - 1] = oSheet.Cells[i, j].Value.ToString();
                        }
                        else
                        {
                            dr[j - 1] = "";
                        }
                    }
                }
                // Checked after the row has been filled, so sheet rows 2 through 120001 are kept.
                // That caps the table at 120000 data rows.
                if (i > 120000)
                {
                    break;
                }
            }

            return dt;
        }

        /// <summary>
        /// Parses a delimited file with GenericParser, using the given column delimiter, text
        /// qualifier and encoding name. The result is a DataTable whose column names come from the
        /// first row unless firstRowHeader is false.
        /// </summary>
        public DataTable GetDataTableFromCsv(string path, char column, char text, string kodowanie = "utf-8", bool firstRowHeader = true)
        {
            string fullFilePath = Path.GetDirectoryName(path);
            string fileName = Path.GetFileName(path);

            DataTable dataTable;
            using (GenericParserAdapter adap = new GenericParserAdapter(path))
            {
                adap.MaxBufferSize = 198000;
                adap.MaxRows = 0;

                // Encoding.GetEncoding throws ArgumentException for an unknown name. That
                // exception surfaces in wczytajCSV's catch.
                System.Text.Encoding encode = System.Text.Encoding.GetEncoding(kodowanie);
                // Sets the same file again, this time with the explicit encoding, so the parser
                // decodes it with kodowanie.
                adap.SetDataSource(path, encode);
                adap.ColumnDelimiter = column;
                adap.TextQualifier = text;
                adap.FirstRowHasHeader = firstRowHeader;
                dataTable = adap.GetDataTable();
            }
            return dataTable;
        }

        /// <summary>
        /// Loads a CSV or TXT file through the delimiter settings dialog. The dialog's choices are
        /// stored in the Csv* fields so that a later silent reload can parse the file the same way
        /// without asking.
        /// </summary>
        private void wczytajCSV(string source, bool wyswietlajMessageBox = true)
        {
            using (CsvSettingsForm form = new CsvSettingsForm(this, source))
            {
                // On a silent load the dialog is skipped and the settings saved by the last
                // interactive load are reused. Cancelling the dialog leaves the grid and dTable
                // unchanged.
                if (!wyswietlajMessageBox || form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    dataGridView1.ItemsSource = null;
                    try
                    {
                        // Only an interactive load overwrites the stored settings.
                        if (wyswietlajMessageBox)
                        {
                            CsvKodowanie = form.encode;
                            CsvKolumna = form.column;
                            CsvPierwszyHeader = true;
                            CsvKwalifikatorTekstu = form.text;
                        }

                        // firstRowHeader is left at its default of true, so the first line always
                        // supplies the column names.
                        dTable = GetDataTableFromCsv(source, CsvKolumna, CsvKwalifikatorTekstu, CsvKodowanie);
                        // A CSV has no sheets. This single placeholder entry keeps the combo
                        // non-empty with a selection, matching what the Excel loaders produce.
                        if (arkuszeCombo.Items.Count == 0)
                        {
                            arkuszeCombo.Items.Add("CSV");
                            arkuszeCombo.SelectedIndex = 0;
                        }

                        WczytajNaglowkiDoDgv();
                    }
                    catch (Exception ex)
                    {
                        if (wyswietlajMessageBox)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads an old-format workbook through the Jet OLE DB provider. The sheet named in
        /// arkuszeCombo is read into dTable, and the connection is kept in the excelConn field.
        /// </summary>
        private void wczytajXLS(string source, bool wyswietlajMessageBox = true)
        {
            if (wyswietlajMessageBox)
            {
                MessageBox.Show("Starszy format XLS jest niezalecany, ponieważ może powodować błędy w niektórych sytuacjach.\n\nZalecamy zapisanie pliku do nowszego formatu - XLSX.", "Zalecany format XLSX", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

             dataGridView1.ItemsSource = null;
            DataTable excelSheets = null;
            try
            {
                string conn = null;
                // HDR=YES makes the first row the column names. IMEX=1 makes the provider read
                // columns with mixed types as text.
                conn = "Provider=Microsoft.Jet.OleDb.4.0; data source=" + source + "; Extended Properties=\"Excel 8.0;HDR=YES;IMEX=1\"";

                excelConn = new OleDbConnection(conn);
                excelConn.Open();
                // Each worksheet comes back as a schema row with its name in TABLE_NAME. These
                // names fill the combo on the first load only.
                excelSheets = excelConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);

                if (arkuszeCombo.Items.Count == 0)
                {
                    for (int i = 0; i < excelSheets.Rows.Count; i++)
                    {
                        arkuszeCombo.Items.Add(excelSheets.Rows[i]["TABLE_NAME"].ToString());
                    }
                    arkuszeCombo.SelectedIndex = 0;
                }

                // Closing brackets are stripped so the name can be wrapped in [ ]. For example,
                // Arkusz1$ becomes the query select * from [Arkusz1$].
                string sheet = arkuszeCombo.SelectedItem.ToString().Replace("]", "");
                OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter("select * from [" + sheet + "]", excelConn);
                DataSet dataset = new DataSet();
                // The table is stored under the bracketed name, so the lookup below must use
                // exactly the same key.
                oleDbDataAdapter.Fill(dataset, "[" + sheet + "]");
                // Closed right after the fill, because the DataSet keeps its own copy of the rows.
                excelConn.Close();
                dTable = dataset.Tables["[" + sheet + "]"];
                WczytajNaglowkiDoDgv();
            }
            catch (Exception ex)
            {
                // The null-conditional call covers a failure before the connection object was
                // assigned.
                excelConn?.Close();
                if (wyswietlajMessageBox)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Loads an .xlsx workbook with EPPlus. On the first load it lists every sheet name, then
        /// converts the selected sheet with WorksheetToDataTable.
        /// </summary>
        private void wczytajXLSX(string source, bool wyswietlajMessageBox = true)
        {
            dataGridView1.ItemsSource = null;
            try
            {
                // The package is disposed once the sheet has been copied. The DataTable keeps only
                // strings, so it does not depend on the package.
                using (ExcelPackage excel = new ExcelPackage(new FileInfo(source)))
                {

                    if (arkuszeCombo.Items.Count == 0)
                    {
                        for (int i = 0; i < excel.Workbook.Worksheets.Count; i++)
                        {
                            // Worksheets are indexed from 1 here, so combo entry 0 holds sheet 1.
                            // The same +1 shift is applied when the sheet is picked below.
                            int j = i + 1;
                            arkuszeCombo.Items.Add(excel.Workbook.Worksheets[j].Name);
                        }
                        arkuszeCombo.SelectedIndex = 0;
                    }

                    dTable = WorksheetToDataTable(excel.Workbook.Worksheets[(arkuszeCombo.SelectedIndex + 1)]);
                    WczytajNaglowkiDoDgv();
                }
            }
            catch (Exception ex)
            {
                if (wyswietlajMessageBox)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }



        /// <summary>
        /// Builds the mapping grid with one DGVRow per dTable column, preselecting a field for each
        /// header through a cascade. The cascade tries an exact match, then a fixed alias table,
        /// then looser containment tests. If nothing matches, it falls back to the first field in
        /// the list.
        /// </summary>
        private void WczytajNaglowkiDoDgv()
        {

            wiersze = new List<DGVRow>();

            for (int i = 0; i < dTable.Columns.Count; i++)
            {
                SchematRow schemat = new SchematRow();
                // ListaPolTw refers to the same ComboboxLista list, so an index found in one is
                // valid in the other.
                schemat.ListaPolTw = ComboboxLista;

                string nl = dTable.Columns[i].ColumnName.ToLower();
                string naglowekTabelaExcel = dTable.Columns[i].ColumnName;
                // Step 1: a header equal to a field name, ignoring case, is taken as it is.
                string opcjaSchematu = ComboboxLista.Where(c => c.ToLower().Equals(naglowekTabelaExcel.ToLower())).FirstOrDefault();

                // Step 2: known aliases, compared after lower-casing and removing spaces. For
                // example, "Kod Produktu" becomes kodproduktu, which maps to Symbol. If the target
                // field is not in the list, FirstOrDefault gives null and the later steps still
                // run.
                if (opcjaSchematu == null)
                {
                    // Symbol
                    if (nl.Replace(" ", "") == "kod" || nl.Replace(" ", "") == "kodproduktu" || nl.Replace(" ", "") == "reference" || nl.Replace(" ", "") == "index" || nl.Replace(" ", "") == "indeks" || nl.Replace(" ", "") == "sku")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "Symbol").FirstOrDefault();
                    }
                    // Cena Zakupu
                    else if (nl.Replace(" ", "") == "cenazakupu" || nl.Replace(" ", "") == "cenakartotekowa")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "Cena Ewidencyjna").FirstOrDefault();
                    }
                    // EAN
                    else if (nl.Replace(" ", "") == "ean" || nl.Replace(" ", "") == "kodkreskowy")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa-KodKreskowy").FirstOrDefault();
                    }
                    // Jednostka miary
                    else if (nl.Replace(" ", "") == "jm" || nl.Replace(" ", "") == "jednostkamiary" || nl.Replace(" ", "") == "unit")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa").FirstOrDefault();
                    }
                    // Image/Zdjęcie
                    else if (nl.Replace(" ", "").StartsWith("img") || nl.Replace(" ", "").StartsWith("image"))
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "Zdjęcie").FirstOrDefault();
                    }
                    // TaxRate, VAT
                    else if (nl.Replace(" ", "") == "vat" || nl.Replace(" ", "") == "tax")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "Stawka Vat Sprzedaży").FirstOrDefault();
                    }
                    // Producent
                    else if (nl.Replace(" ", "") == "producent" || nl.Replace(" ", "") == "producer")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "Producent-SymbolPodmiotu").FirstOrDefault();
                    }
                    // Dostawca
                    else if (nl.Replace(" ", "") == "dostawca" || nl.Replace(" ", "") == "supplier")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "DostawcaPodstawowy-SymbolPodmiotu").FirstOrDefault();
                    }
                    // Długość
                    else if (UsunPlZnaki(nl.Replace(" ", "")) == "dlugosc")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa-RozmiarDł").FirstOrDefault();
                    }
                    // Wysokość
                    else if (UsunPlZnaki(nl.Replace(" ", "")) == "wysokosc")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa-RozmiarWys").FirstOrDefault();
                    }
                    // Szerokość
                    else if (UsunPlZnaki(nl.Replace(" ", "")) == "szerokosc")
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa-RozmiarSzer").FirstOrDefault();
                    }
                    // Waga
                    else if (nl.Replace(" ", "") == "waga"
                        || nl.Replace(" ", "") == "masa"
                        || UsunPlZnaki(nl.Replace(" ", "")) == "ciezar" )
                    {
                        opcjaSchematu = ComboboxLista.Where(x => x == "JednostkaMiaryPodstawowa-Masa").FirstOrDefault();
                    }
                }

                // zawiera nazwę kolumny w schemacie oraz "podstawowa"
                if (opcjaSchematu == null)
                {
                    // Step 3: the shortest field that contains the header and also the text
                    // "podst", ignoring case.
                    opcjaSchematu = ComboboxLista.OrderBy(c => c.Length).Where(c => c.ToLower().Contains(naglowekTabelaExcel.ToLower()) && c.ToLower().Contains("podst")).FirstOrDefault();
                }

                // opcja schematu zawiera nazwę kolumny (bez spacji i polskich znaków), od najkrótszej opcji
                if (opcjaSchematu == null)
                {
                    // Step 4: the shortest field containing the header once spaces and Polish
                    // letters are removed from both. For example, a header "Cena ewid" reduces to
                    // cenaewid, which matches "Cena Ewidencyjna".
                    opcjaSchematu = ComboboxLista.OrderBy(c => c.Length).Where(c => UsunPlZnaki(c.Replace(" ", "").ToLower()).Contains(UsunPlZnaki(naglowekTabelaExcel.Replace(" ", "").ToLower()))).FirstOrDefault();
                }

                // opcja schematu zawiera nazwę kolumny, od najkrótszej opcji
                if (opcjaSchematu == null)
                {
                    // Step 5: the shortest field containing the header, ignoring case but keeping
                    // spaces.
                    opcjaSchematu = ComboboxLista.OrderBy(c => c.Length).Where(c => c.ToLower().Contains(naglowekTabelaExcel.ToLower())).FirstOrDefault();
                }

                // nazwa kolumny zawiera opcję schematu
                // szuka w kolejności od najdłuższej nazwy opcji schematu, gdyż kolumna może zawierać więcej informacji niż opcja - wybierana jest najdłuższa pasująca opcja
                if (opcjaSchematu == null)
                {
                    // Step 6 reverses the test: the header contains the field name. Longest first
                    // means a header "Cena Ewidencyjna netto" picks "Cena Ewidencyjna" over a
                    // shorter "Cena" if both are listed.
                    opcjaSchematu = ComboboxLista.OrderByDescending(c => c.Length).Where(c => naglowekTabelaExcel.ToLower().Contains(c.ToLower())).FirstOrDefault();
                }

                // nazwa kolumny zawiera opcję schematu, bez polskich znaków
                // szuka w kolejności od najdłuższej nazwy opcji schematu
                if (opcjaSchematu == null)
                {
                    // Step 7: the same as step 6, but with Polish letters removed from both sides.
                    opcjaSchematu = ComboboxLista.OrderByDescending(c => c.Length).Where(c => UsunPlZnaki(naglowekTabelaExcel.ToLower()).Contains(UsunPlZnaki(c.ToLower()))).FirstOrDefault();
                }

                int index = schemat.ListaPolTw.IndexOf(opcjaSchematu);
                if (opcjaSchematu != null && index >= 0)
                {
                    schemat.WybranePole = schemat.ListaPolTw[index];
                }
                else
                {
                    // No match falls back to the first entry. This requires ComboboxLista to be
                    // non-empty, or the indexer throws.
                    schemat.WybranePole = schemat.ListaPolTw[0];
                }

                // Index records the column position, so the order of grid rows matches the order
                // of dTable columns.
                wiersze.Add(new DGVRow { ColExcel = dTable.Columns[i].ColumnName, schemat = schemat, Index = i});
                opcjaSchematu = null;
            }
            dataGridView1.ItemsSource = null;
            dataGridView1.ItemsSource = wiersze;
        }

        /// <summary>
        /// Maps only lower-case Polish letters to ASCII, so callers lower-case their text first. A
        /// null input returns null through the null-conditional chain.
        /// </summary>
        private string UsunPlZnaki(string input)
        {
            return input?.Replace("ą", "a")?
                    .Replace("ę", "e")?
                    .Replace("ó", "o")?
                    .Replace("ł", "l")?
                    .Replace("ć", "c")?
                    .Replace("ń", "n")?
                    .Replace("ś", "s")?
                    .Replace("ż", "z")?
                    .Replace("ź", "z");
        }

        private void pokazButton_Click(object sender, RoutedEventArgs e)
        {
            // The report window is shown only once it exists. Owner keeps it tied to this window.
            if (raportWindow != null)
            {
                raportWindow.Owner = this;
                raportWindow.Show();
            }
        }
        private void zatrzymajButton_Click(Object sender, RoutedEventArgs e)
        {
            // CancelAsync only raises CancellationPending, and each worker has to check it itself.
            // It throws InvalidOperationException if a worker was not created with
            // WorkerSupportsCancellation.
            updateWorker.CancelAsync();
            importWorker.CancelAsync();
            updImpWorker.CancelAsync();
        }

        /// <summary>
        /// sprawdza, czy przy zaznaczonym ustawieniu dla wszystkich pola VAT i JM są wypełnione
        /// </summary>
        private bool AktywneUstawienieDlaWszystkich()
        {
            // When the checkbox is unchecked, nothing is validated and the method returns true.
            if (ustawWszystkimCheckBox.IsChecked == true)
            {
                bool _vatOk = (string.IsNullOrEmpty(vatTextBox.Text) == false);
                bool _jmOk = (string.IsNullOrEmpty(jmTextBox.Text) == false);
                if (_vatOk == false)
                {
                    MessageBox.Show("Przy aktywnym ustawieniu \"Ustaw powyższe wartości dla wszystkich\" pole \"VAT\" nie może być puste", "Puste pole VAT", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                if (_jmOk == false)
                {
                    MessageBox.Show("Przy aktywnym ustawieniu \"Ustaw powyższe wartości dla wszystkich\" pole \"JM\" nie może być puste", "Puste pole JM", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Both warnings can appear before the single false result.
                if (_vatOk == false || _jmOk == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the current control values into WyszukiwaczUstawienia. IsChecked.Value throws
        /// InvalidOperationException if any of these checkboxes is in the indeterminate (null)
        /// state.
        /// </summary>
        private void PobierzUstawieniaZGUI()
        {
            WyszukiwaczUstawienia.UstawJmWszystkim = jmTextBox.Text;
            WyszukiwaczUstawienia.UstawRodzajWszystkim = rodzajeCombo.Text.ToString();
            WyszukiwaczUstawienia.UstawStawkeVATWszystkim = vatTextBox.Text;
            WyszukiwaczUstawienia.SkracajNazwy = skrocNazwyCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UstawWszystkimPozycjom = ustawWszystkimCheckBox.IsChecked.Value;

            WyszukiwaczUstawienia.UsunCechy = usunCechyCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunDodatkoweJm = usunKodyCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunSkladnikiKompletu = usunSkladnikiKompletuCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunMaterialy = usunMaterialyCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunKodyKreskoweJm = usunDodakoweKodyPodstJmCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunZdjecia = usunZdjeciaCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunDostawcow = usunDostawcowCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunKodyJpk = usunGrupyJpkCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunWariantyModelu = usunWariantyCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.NieAktualizujSymbolu = nieZmieniajSymboluCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.NieAktualizujNazwy = nieZmieniajNazwCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunProgiCenowe = usunProgiCenCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunZalaczniki = usunZalcznikiCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.UsunZamienniki = usunZamiennikiCheckBox.IsChecked.Value;
            WyszukiwaczUstawienia.NieImportujJesliIstnieje = nieImportujJesliIstniejeCheckBox.IsChecked.Value;
        }

        /// <summary>
        /// Reads the mapping back from the grid by position, including each row's chosen field. It
        /// assumes the grid rows were built from the current dTable, one per column, so that
        /// Items[i] exists for every column.
        /// </summary>
        private List<DGVRow> PobierzSchematImportu()
        {
            SchematImportu = new List<DGVRow>();
            for (int i = 0; i < dTable.Columns.Count; i++)
            {
                SchematImportu.Add(dataGridView1.Items[i] as DGVRow);
            }
            return SchematImportu;
        }

        /// <summary>
        /// A false stan locks the source, mapping and option controls while work runs. The stop
        /// button is not toggled here; it is only bolded to draw attention.
        /// </summary>
        private void ZmienStanUI(bool stan)
        {
            expanderDodatkoweOpcje.IsEnabled = stan;
            radioAdresWww.IsEnabled = stan;
            radioDysk.IsEnabled = stan;
            sciezkaTextBox.IsEnabled = stan;
            importButton.IsEnabled = stan;
            updateButton.IsEnabled = stan;
            updImpButton.IsEnabled = stan;
            przegladajButton.IsEnabled = stan;
            wczytajButton.IsEnabled = stan;
            dataGridView1.IsEnabled = stan;
            ustawWszystkimCheckBox.IsEnabled = stan;
            skrocNazwyCheckBox.IsEnabled = stan;
            rozpoznajCombo.IsEnabled = stan;
            if (stan == false)
            {
                zatrzymajButton.FontWeight = FontWeights.Bold;
            }
            else
            {
                zatrzymajButton.FontWeight = FontWeights.Normal;
            }
            pokazButton.IsEnabled = stan;
            rodzajeCombo.IsEnabled = stan;
            vatTextBox.IsEnabled = stan;
            jmTextBox.IsEnabled = stan;
            arkuszeCombo.IsEnabled = stan;
            usunCechyCheckBox.IsEnabled = stan;
            usunDodakoweKodyPodstJmCheckBox.IsEnabled = stan;
            usunKodyCheckBox.IsEnabled = stan;
            usunZdjeciaCheckBox.IsEnabled = stan;
            usunWariantyCheckBox.IsEnabled = stan;
            nieZmieniajSymboluCheckBox.IsEnabled = stan;
            nieZmieniajNazwCheckBox.IsEnabled = stan;
            usunDostawcowCheckBox.IsEnabled = stan;
            usunSkladnikiKompletuCheckBox.IsEnabled = stan;
            usunMaterialyCheckBox.IsEnabled = stan;
            usunGrupyJpkCheckBox.IsEnabled = stan;
            usunProgiCenCheckBox.IsEnabled = stan;
        }

        /// <summary>
        /// Translates the visible text of rozpoznajCombo into an EKluczWyszukiwania value. The
        /// string Equals used here compares ordinally and is case-sensitive. Text matching no
        /// branch leaves the previous key in place, and a null SelectedValue throws.
        /// </summary>
        private void PobierzKluczRozpoznawania()
        {
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Symbol"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Symbol;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Nazwa"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Nazwa;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Kod kreskowy"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.KodKreskowy;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Symbol u Producenta"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.SymbolProducenta;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Symbol u Dostawcy"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.SymbolDostawcy;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Nazwa u Producenta"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.NazwaUProducenta;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Nazwa u Dostawcy"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.NazwaUDostawcy;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Symbol u Dostawcy/Producenta"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.SymbolUProdDost;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Nazwa u Dostawcy/Producenta"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.NazwaUProdDost;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Opis"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Opis;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Uwagi"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Uwagi;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PLU"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PLU;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW1"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW1;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW2"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW2;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW3"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW3;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW4"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW4;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW5"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW5;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW6"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW6;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW7"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW7;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW8"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW8;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("PW dowolne"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.PW;
                return;
            }
            if (rozpoznajCombo.SelectedValue.ToString().Equals("Dowolne"))
            {
                WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Dowolne;
                return;
            }
        }
    }
}

using ApiNexoDodatki2;
using GenericParsing;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.CennikiICeny;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Sfera;
using Microsoft.Win32;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextReader = System.IO.TextReader;

using System.Windows.Documents;
using System.Threading;
using System.Timers;

#pragma warning disable IDE1006 // Naming Styles


namespace Nexo_Import_Towarow_XLS
{
    public partial class MainWindow : Window
    {
        private static bool UI_Zaladowano = false;
        /// <summary>
        /// Ticks once a second; the auto-operation counters below are counted in seconds.
        /// </summary>
        private static System.Timers.Timer timerAutoOperacji = new System.Timers.Timer(1000);
        private static int timerAutoOperacji_Sekund = 0;
        private static int ustawionoSekund = 0;
        private static int ileWyswietlonoRazyMsgBoxZTimera = 0;
        private static bool ZapisanoSchematLokalnie = false;
        private static char CsvKolumna = ';';
        private static char CsvKwalifikatorTekstu = '"';
        private static string CsvKodowanie = "UTF-8";
        private static bool CsvPierwszyHeader = true;
        private static DataTable wczytanySchematDT = null;
        public static decimal Precision = 1.00000000000000M;
        private static List<DGVRow> SchematImportu = new List<DGVRow>();
        private static IRodzajeAsortymentu managerRodzajuAsortymentu = null;
        private static IAsortymenty managerAsor = null;
        private static ICenniki managerCenniki = null;
        private static IPozycjeCennika managerPozCen = null;
        private static IProstePolaWlasne prostePolaWlasne = null;
        private static ISzablonyAsortymentu szablony = null;

        internal MainWindow kreatorWindow;
        internal System.Windows.Forms.Integration.WindowsFormsHost windowsFormsHost1;
        internal System.Windows.Forms.WebBrowser webBrowser;
        internal ComboBox rodzajeCombo;
        internal TextBox vatTextBox;
        internal TextBox jmTextBox;
        internal CheckBox ustawWszystkimCheckBox;
        internal CheckBox skrocNazwyCheckBox;
        internal ComboBox rozpoznajCombo;
        internal Expander expanderDodatkoweOpcje;
        internal CheckBox usunCechyCheckBox;
        internal CheckBox usunZdjeciaCheckBox;
        internal CheckBox usunKodyCheckBox;
        internal CheckBox usunDodakoweKodyPodstJmCheckBox;
        internal CheckBox usunSkladnikiKompletuCheckBox;
        internal CheckBox usunMaterialyCheckBox;
        internal CheckBox usunDostawcowCheckBox;
        internal CheckBox usunGrupyJpkCheckBox;
        internal CheckBox usunWariantyCheckBox;
        internal CheckBox usunProgiCenCheckBox;
        internal CheckBox usunZamiennikiCheckBox;
        internal CheckBox usunZalcznikiCheckBox;
        internal CheckBox nieZmieniajSymboluCheckBox;
        internal CheckBox nieZmieniajNazwCheckBox;
        internal CheckBox nieImportujJesliIstniejeCheckBox;
        internal Label pomyslnieLabel;
        internal Label blednieLabel;
        internal ProgressBar progressBar;
        internal Button zatrzymajButton;
        internal Button pokazButton;
        internal TextBlock labelWersja;
        internal Label kupLabel;
        internal Label labelWyslijSugestie;
        internal Label labelZglosBlad;
        internal RadioButton radioDysk;
        internal RadioButton radioAdresWww;
        internal Label labelPodRadioButtons;
        internal TextBox sciezkaTextBox;
        internal Button przegladajButton;
        internal Button wczytajButton;
        internal ComboBox arkuszeCombo;
        internal Button zapiszSchematButton;
        internal Button otworzSchematButton;
        internal Button wyczyscSchematButton;
        internal Button importButton;
        internal Button updateButton;
        internal Button updImpButton;
        internal CheckBox checkBoxAutoOperacje;
        internal ComboBox comboBoxRodzajAutoOperacji;
        internal TextBox textBoxPowtarzajAutoCo;
        internal Label labelPozostaloMinut;
        internal DataGrid dataGridView1;

        public void InitializeComponent()
        {
            kreatorWindow = this;
            kreatorWindow.Title = "Import Excel - Towary NEXO PREMIUM";
            kreatorWindow.Height = 790;
            kreatorWindow.Width = 1550;
            kreatorWindow.MinHeight = 580;
            kreatorWindow.Closing += kreatorWindow_Closing;
            kreatorWindow.ContentRendered += kreatorWindow_ContentRendered;
            kreatorWindow.SizeChanged += kreatorWindow_SizeChanged;

            webBrowser = new System.Windows.Forms.WebBrowser();
            webBrowser.NewWindow += webBrowser_NewWindow;
            windowsFormsHost1 = new System.Windows.Forms.Integration.WindowsFormsHost();
            windowsFormsHost1.Child = webBrowser;

            rodzajeCombo = new ComboBox();
            foreach (var rodzaj in new[] { "Towar", "Usługa", "Opakowanie", "Komplet" })
            {
                rodzajeCombo.Items.Add(rodzaj);
            }
            vatTextBox = new TextBox();
            jmTextBox = new TextBox();
            ustawWszystkimCheckBox = new CheckBox();
            ustawWszystkimCheckBox.Content = "Ustaw powyższe wartości dla wszystkich";
            skrocNazwyCheckBox = new CheckBox();
            skrocNazwyCheckBox.Content = "Automatycznie skracaj nazwy i opisy";
            rozpoznajCombo = new ComboBox();
            foreach (var klucz in new[] {
                "Symbol", "Nazwa", "Kod kreskowy", "Symbol u Producenta", "Symbol u Dostawcy", "Nazwa u Producenta",
                "Nazwa u Dostawcy", "Symbol u Dostawcy/Producenta", "Nazwa u Dostawcy/Producenta", "Opis", "Uwagi", "PLU",
                "PW1", "PW2", "PW3", "PW4", "PW5", "PW6", "PW7", "PW8", "PW dowolne", "Dowolne" })
            {
                rozpoznajCombo.Items.Add(klucz);
            }
            var panelUstawien = new StackPanel();
            panelUstawien.Children.Add(new Label { Content = "Rodzaj" });
            panelUstawien.Children.Add(rodzajeCombo);
            panelUstawien.Children.Add(new Label { Content = "VAT" });
            panelUstawien.Children.Add(vatTextBox);
            panelUstawien.Children.Add(new Label { Content = "JM" });
            panelUstawien.Children.Add(jmTextBox);
            panelUstawien.Children.Add(ustawWszystkimCheckBox);
            panelUstawien.Children.Add(skrocNazwyCheckBox);
            panelUstawien.Children.Add(new Label { Content = "Rozpoznaj towar po :" });
            panelUstawien.Children.Add(rozpoznajCombo);

            usunCechyCheckBox = new CheckBox { Content = "Usuń cechy" };
            usunZdjeciaCheckBox = new CheckBox { Content = "Usuń zdjęcia" };
            usunKodyCheckBox = new CheckBox { Content = "Usuń dodatkowe jednostki miary" };
            usunDodakoweKodyPodstJmCheckBox = new CheckBox { Content = "Usuń kody kreskowe jednostek miary" };
            usunSkladnikiKompletuCheckBox = new CheckBox { Content = "Usuń składniki kompletu" };
            usunMaterialyCheckBox = new CheckBox { Content = "Usuń materiały" };
            usunDostawcowCheckBox = new CheckBox { Content = "Usuń dostawców" };
            usunGrupyJpkCheckBox = new CheckBox { Content = "Usuń grupy JPK" };
            usunWariantyCheckBox = new CheckBox { Content = "Usuń warianty modelu" };
            usunProgiCenCheckBox = new CheckBox { Content = "Usuń progi cenowe" };
            usunZamiennikiCheckBox = new CheckBox { Content = "Usuń zamienniki" };
            usunZalcznikiCheckBox = new CheckBox { Content = "Usuń załączniki" };
            nieZmieniajSymboluCheckBox = new CheckBox { Content = "Nie zmieniaj symbolu" };
            nieZmieniajNazwCheckBox = new CheckBox { Content = "Nie zmieniaj nazwy" };
            nieImportujJesliIstniejeCheckBox = new CheckBox { Content = "Nie importuj, jeśli towar istnieje" };
            var panelDodatkowychOpcji = new StackPanel();
            foreach (var opcja in new[] {
                usunCechyCheckBox, usunZdjeciaCheckBox, usunKodyCheckBox, usunDodakoweKodyPodstJmCheckBox,
                usunSkladnikiKompletuCheckBox, usunMaterialyCheckBox, usunDostawcowCheckBox, usunGrupyJpkCheckBox,
                usunWariantyCheckBox, usunProgiCenCheckBox, usunZamiennikiCheckBox, usunZalcznikiCheckBox,
                nieZmieniajSymboluCheckBox, nieZmieniajNazwCheckBox, nieImportujJesliIstniejeCheckBox })
            {
                panelDodatkowychOpcji.Children.Add(opcja);
            }
            expanderDodatkoweOpcje = new Expander();
            expanderDodatkoweOpcje.Header = "Dodatkowe opcje";
            expanderDodatkoweOpcje.Content = new ScrollViewer { Content = panelDodatkowychOpcji, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            panelUstawien.Children.Add(expanderDodatkoweOpcje);

            pomyslnieLabel = new Label();
            pomyslnieLabel.Content = "0";
            blednieLabel = new Label();
            blednieLabel.Content = "0";
            progressBar = new ProgressBar();
            zatrzymajButton = new Button();
            zatrzymajButton.Content = "Zatrzymaj";
            zatrzymajButton.Click += zatrzymajButton_Click;
            pokazButton = new Button();
            pokazButton.Content = "Pokaż raport";
            pokazButton.Click += pokazButton_Click;
            var panelPostepu = new StackPanel();
            panelPostepu.Children.Add(pomyslnieLabel);
            panelPostepu.Children.Add(blednieLabel);
            panelPostepu.Children.Add(progressBar);
            panelPostepu.Children.Add(zatrzymajButton);
            panelPostepu.Children.Add(pokazButton);

            var linkEmail = new Hyperlink();
            linkEmail.Inlines.Add("Napisz e-mail");
            linkEmail.NavigateUri = new Uri("mailto:info@dostawca.example?subject=W sprawie programu Subiekt Nexo Import XLS - Towary");
            linkEmail.RequestNavigate += Email_RequestNavigate;
            var linkStrona = new Hyperlink();
            linkStrona.Inlines.Add("Strona dostawcy");
            linkStrona.NavigateUri = new Uri("https://www.dostawca.example");
            linkStrona.RequestNavigate += Strona_RequestNavigate;
            var linkInformacje = new Hyperlink();
            linkInformacje.Inlines.Add("Informacje o programie");
            linkInformacje.NavigateUri = new Uri("http://www.dostawca.example/realizacje/programy/subiekt_nexo_import_xls.html");
            linkInformacje.RequestNavigate += Hyperlink_RequestNavigate;
            labelWersja = new TextBlock();
            labelWersja.Text = "Dostawca Oprogramowania <NIP> wersja <WER> ";
            kupLabel = new Label();
            kupLabel.Content = "Program działa w wersji demo.";
            kupLabel.Visibility = Visibility.Collapsed;
            var linkKup = new Hyperlink();
            linkKup.Inlines.Add("Kup licencję");
            linkKup.NavigateUri = linkInformacje.NavigateUri;
            linkKup.RequestNavigate += Hyperlink_RequestNavigate;
            labelWyslijSugestie = new Label();
            labelWyslijSugestie.Content = "Zgłoś uwagę...";
            labelWyslijSugestie.MouseUp += labelWyslijSugestie_MouseUp;
            labelZglosBlad = new Label();
            labelZglosBlad.Content = "Zgłoś błąd...";
            labelZglosBlad.MouseUp += labelZglosBlad_MouseUp;
            var panelInformacji = new StackPanel();
            panelInformacji.Children.Add(new TextBlock(linkEmail));
            panelInformacji.Children.Add(new TextBlock(linkStrona));
            panelInformacji.Children.Add(new TextBlock(linkInformacje));
            panelInformacji.Children.Add(labelWersja);
            panelInformacji.Children.Add(kupLabel);
            panelInformacji.Children.Add(new TextBlock(linkKup));
            panelInformacji.Children.Add(labelWyslijSugestie);
            panelInformacji.Children.Add(labelZglosBlad);

            radioDysk = new RadioButton();
            radioDysk.Content = "Plik na dysku lokalnym:";
            radioDysk.IsChecked = true;
            radioDysk.Checked += radioDysk_Checked;
            radioAdresWww = new RadioButton();
            radioAdresWww.Content = "Plik o adresie www:";
            radioAdresWww.Checked += radioAdresWww_Checked;
            labelPodRadioButtons = new Label();
            labelPodRadioButtons.Content = "Wczytaj plik importu:";
            sciezkaTextBox = new TextBox();
            sciezkaTextBox.IsReadOnly = true;
            sciezkaTextBox.KeyDown += sciezkaTextBox_KeyDown;
            przegladajButton = new Button();
            przegladajButton.Content = "Przeglądaj";
            przegladajButton.Click += przegladajButton_Click;
            wczytajButton = new Button();
            wczytajButton.Content = "Wczytaj";
            wczytajButton.IsEnabled = false;
            wczytajButton.Click += wczytajButton_Click;
            arkuszeCombo = new ComboBox();
            arkuszeCombo.SelectionChanged += arkuszeCombo_SelectionChanged;
            var ustawieniaCsvButton = new Button();
            ustawieniaCsvButton.Content = "Ustawienia CSV";
            ustawieniaCsvButton.Click += Button_Click;
            zapiszSchematButton = new Button();
            zapiszSchematButton.Content = "Zapisz schemat";
            zapiszSchematButton.IsEnabled = false;
            zapiszSchematButton.Click += zapiszSchematButton_Click;
            otworzSchematButton = new Button();
            otworzSchematButton.Content = "Wczytaj schemat";
            otworzSchematButton.IsEnabled = false;
            otworzSchematButton.Click += otworzSchematButton_Click;
            wyczyscSchematButton = new Button();
            wyczyscSchematButton.Content = "Wyczyść schemat";
            wyczyscSchematButton.Click += wyczyscSchematButton_Click;
            importButton = new Button();
            importButton.Content = "IMPORTUJ TOWARY";
            importButton.Click += importButton_Click;
            updateButton = new Button();
            updateButton.Content = "TYLKO AKTUALIZUJ";
            updateButton.Click += updateButton_Click;
            updImpButton = new Button();
            updImpButton.Content = "AKTUALIZUJ / IMPORTUJ\nnowe towary";
            updImpButton.Click += updImpButton_Click;
            checkBoxAutoOperacje = new CheckBox();
            checkBoxAutoOperacje.Content = "Automatycznie uruchamiaj operację";
            checkBoxAutoOperacje.Checked += checkBoxAutoOperacje_Checked;
            checkBoxAutoOperacje.Unchecked += checkBoxAutoOperacje_Unchecked;
            comboBoxRodzajAutoOperacji = new ComboBox();
            comboBoxRodzajAutoOperacji.Items.Add("TYLKO IMPORT");
            comboBoxRodzajAutoOperacji.Items.Add("TYLKO AKTUALIZACJA");
            comboBoxRodzajAutoOperacji.Items.Add("AKTUALIZACJA I IMPORT");
            textBoxPowtarzajAutoCo = new TextBox();
            textBoxPowtarzajAutoCo.MaxLength = 2;
            textBoxPowtarzajAutoCo.PreviewTextInput += NumberValidationTextBox;
            textBoxPowtarzajAutoCo.TextChanged += textBoxPowtarzajAutoCo_TextChanged;
            labelPozostaloMinut = new Label();
            labelPozostaloMinut.Content = "...";
            var panelPliku = new StackPanel();
            panelPliku.Children.Add(radioDysk);
            panelPliku.Children.Add(radioAdresWww);
            panelPliku.Children.Add(labelPodRadioButtons);
            panelPliku.Children.Add(sciezkaTextBox);
            panelPliku.Children.Add(przegladajButton);
            panelPliku.Children.Add(wczytajButton);
            panelPliku.Children.Add(arkuszeCombo);
            panelPliku.Children.Add(ustawieniaCsvButton);
            panelPliku.Children.Add(zapiszSchematButton);
            panelPliku.Children.Add(otworzSchematButton);
            panelPliku.Children.Add(wyczyscSchematButton);
            panelPliku.Children.Add(importButton);
            panelPliku.Children.Add(updateButton);
            panelPliku.Children.Add(updImpButton);
            panelPliku.Children.Add(checkBoxAutoOperacje);
            panelPliku.Children.Add(comboBoxRodzajAutoOperacji);
            panelPliku.Children.Add(new Label { Content = "Powtarzaj co:" });
            panelPliku.Children.Add(textBoxPowtarzajAutoCo);
            panelPliku.Children.Add(new Label { Content = "minut" });
            panelPliku.Children.Add(new Label { Content = "Pozostało:" });
            panelPliku.Children.Add(labelPozostaloMinut);

            var poleComboFactory = new FrameworkElementFactory(typeof(ComboBox));
            poleComboFactory.SetBinding(ComboBox.ItemsSourceProperty, new System.Windows.Data.Binding("schemat.ListaPolTw") { Mode = System.Windows.Data.BindingMode.OneWay });
            poleComboFactory.SetBinding(ComboBox.SelectedItemProperty, new System.Windows.Data.Binding("schemat.WybranePole") { Mode = System.Windows.Data.BindingMode.TwoWay });
            poleComboFactory.SetBinding(FrameworkElement.ToolTipProperty, new System.Windows.Data.Binding("Index") { Mode = System.Windows.Data.BindingMode.OneWay });
            poleComboFactory.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler(ComboBox_SelectionChanged));
            poleComboFactory.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(ComboBox_PreviewMouseDown));
            var resetButtonFactory = new FrameworkElementFactory(typeof(Button));
            resetButtonFactory.SetValue(ContentControl.ContentProperty, "X");
            resetButtonFactory.SetBinding(FrameworkElement.ToolTipProperty, new System.Windows.Data.Binding("Index") { Mode = System.Windows.Data.BindingMode.OneWay });
            resetButtonFactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(dgvButtonReset_Click));
            dataGridView1 = new DataGrid();
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.CanUserSortColumns = false;
            dataGridView1.CanUserAddRows = false;
            dataGridView1.Columns.Add(new DataGridTextColumn { Header = "Wczytany z pliku", Binding = new System.Windows.Data.Binding("ColExcel"), IsReadOnly = true });
            dataGridView1.Columns.Add(new DataGridTemplateColumn { Header = "Wybrane pole", CellTemplate = new DataTemplate { VisualTree = poleComboFactory } });
            dataGridView1.Columns.Add(new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = resetButtonFactory } });

            var panelLewy = new StackPanel();
            panelLewy.Children.Add(windowsFormsHost1);
            panelLewy.Children.Add(panelUstawien);
            panelLewy.Children.Add(panelPostepu);
            panelLewy.Children.Add(panelInformacji);
            panelLewy.Children.Add(panelPliku);
            var przewijanyPanelLewy = new ScrollViewer { Content = panelLewy, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            DockPanel.SetDock(przewijanyPanelLewy, Dock.Left);

            var panelGlowny = new DockPanel();
            panelGlowny.Children.Add(przewijanyPanelLewy);
            panelGlowny.Children.Add(dataGridView1);
            Content = panelGlowny;
        }

        bool SprawdzPolaSchematu()
        {
            var ileKontrahentowSzukaneSymbolemProducenta = wiersze.Where(x => x.schemat.WybranePole.StartsWith("Producent-")).Count();
            var czyPoleSymboluWSchemacie = wiersze.Any(x => x.schemat.WybranePole == "Producent-SymbolUKontrahenta");
            // One Producent-* field can stand alone only when it is Producent-SymbolUKontrahenta
            // and the search key uses the producer's symbol; any other single field, or two or
            // more Producent-* fields, needs Producent-SymbolPodmiotu to pick the entity.
            if ((
                    ileKontrahentowSzukaneSymbolemProducenta == 1
          &&
                    (
                        !czyPoleSymboluWSchemacie
                        || (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolProducenta && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolUProdDost)
                    )
                )
              || ileKontrahentowSzukaneSymbolemProducenta > 1
            )
            {
                // Only a warning here: the check still passes, so a missing
                // Producent-SymbolPodmiotu does not block the import.
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "Producent-SymbolPodmiotu") < 0)
                {
                    MessageBox.Show($"Pamiętaj, aby wybrać również pole Producent-SymbolPodmiotu.\n\nJeżeli kartoteka nie ma wybranego podmiotu, który ma być producentem, to reszta wybranych pól odnośnie producenta (Producent-*) nie zadziała.", "Nie wybrano Producent-SymbolPodmiotu", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // Same rule as for the producer, for the primary supplier fields, paired with the
            // SymbolDostawcy or SymbolUProdDost search keys.
            var ileKontrahentowSzukaneSymbolemDostawcyPodstawowego = wiersze.Where(x => x.schemat.WybranePole.StartsWith("DostawcaPodstawowy-")).Count();
            var czyPoleSymboluWSchematDostawca = wiersze.Any(x => x.schemat.WybranePole == "DostawcaPodstawowy-SymbolUKontrahenta");
            if ((
                    ileKontrahentowSzukaneSymbolemDostawcyPodstawowego == 1
          &&
                    (
                        !czyPoleSymboluWSchematDostawca
                        || (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolUProdDost)
                    )
                )
              || ileKontrahentowSzukaneSymbolemDostawcyPodstawowego > 1
            )
            {
                // Like the producer check, this only warns and lets validation go on.
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "DostawcaPodstawowy-SymbolPodmiotu") < 0)
                {
                    MessageBox.Show($"Pamiętaj, aby wybrać również pole DostawcaPodstawowy-SymbolPodmiotu.\n\nJeżeli kartoteka nie ma wybranego podmiotu, który ma być podstawowym dostawcą, to reszta wybranych pól DostawcaPodstawowy-* nie zadziała.", "Nie wybrano DostawcaPodstawowy-SymbolPodmiotu", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            // Same condition again for Dostawca-* fields, but unlike the two checks above a
            // missing Dostawca-SymbolPodmiotu fails validation.
            var ileKontrahentowSzukaneSymbolemDostawcy = wiersze.Where(x => x.schemat.WybranePole.StartsWith("Dostawca-")).Count();
            var czyPoleSymboluWSchemacieDostawcy = wiersze.Any(x => x.schemat.WybranePole == "Dostawca-SymbolUKontrahenta");
            if ((
                    ileKontrahentowSzukaneSymbolemDostawcy == 1
          &&
                    (
                        !czyPoleSymboluWSchemacieDostawcy
                        || (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolDostawcy && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.SymbolUProdDost)
                    )
                )
              || ileKontrahentowSzukaneSymbolemDostawcy > 1
            )
            {
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "Dostawca-SymbolPodmiotu") < 0)
                {
                    MessageBox.Show($"Wybierz pole Dostawca-SymbolPodmiotu.\n\nJeśli chcesz przypisać dane do dostawcy przy użyciu jakiegokolwiek pola zaczynającego się na Dostawca-*, to musisz jeszcze wybrać pole \"Dostawca-SymbolPodmiotu\", aby wskazać do którego dostawcy chcesz przypisać wybrane wartości.", "Nie wybrano Dostawca-SymbolPodmiotu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // Any Odbiorca-* field needs Odbiorca-SymbolPodmiotu, with no exception for a single
            // field.
            if (wiersze.Any(x => x.schemat.WybranePole.StartsWith("Odbiorca-")))
            {
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "Odbiorca-SymbolPodmiotu") < 0)
                {
                    MessageBox.Show($"Wybierz pole Odbiorca-SymbolPodmiotu.\n\nJeśli chcesz przypisać dane do odbiorcy przy użyciu jakiegokolwiek pola zaczynającego się na Odbiorca-*, to musisz jeszcze wybrać pole \"Odbiorca-SymbolPodmiotu\", aby wskazać do którego odbiorcy chcesz przypisać wybrane wartości.", "Nie wybrano Odbiorca-SymbolPodmiotu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // The prefix also matches the field DodatkowaJednostkaMiary itself, so the inner check
            // fails only when just its sub-fields are chosen.
            if (wiersze.Any(x => x.schemat.WybranePole.StartsWith("DodatkowaJednostkaMiary")))
            {
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "DodatkowaJednostkaMiary") < 0)
                {
                    MessageBox.Show($"Wybierz pole DodatkowaJednostkaMiary.\n\nNa schemacie wskazano pola od dodatkowej jednostki miary, ale nie wskazano do której dodatkowej jednostki miary mają one zostać przypisane.", "Nie wybrano DodatkowaJednostkaMiary", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // zKompletu-* fields need the plain zKompletu field to name the set the item is added
            // to.
            if (wiersze.Any(x => x.schemat.WybranePole.StartsWith("zKompletu-")))
            {
                if (wiersze.FindIndex(x => x.schemat.WybranePole == "zKompletu") < 0)
                {
                    MessageBox.Show($"Wybierz pole zKompletu.\n\nJeśli wybrano informacje dotyczące jak do kompletu ma zostać przypisany asortyment, to należy jeszcze wskazać przy użyciu pola \"zKompletu\" do którego z kompletów ma być przypisany.", "Nie wybrano zKompletu", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            // When searching by barcode for an update, at most one of the three barcode fields may
            // be mapped; any two of them together fail validation.
            if (WyszukiwaczUstawienia.KluczWyszukiwania == EKluczWyszukiwania.KodKreskowy)
            {
                if (WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.Aktualizacja || WyszukiwaczUstawienia.RodzajOperacji == ERodzajOperacji.AktualizacjaIImport)
                {
                    var czyTowarZKodemKreskowym = wiersze.Any(x => x.schemat.WybranePole.Equals("JednostkaMiaryPodstawowa-KodKreskowy"));
                    var czyTowarZKodemKreskowymDodatkowo = wiersze.Any(x => x.schemat.WybranePole.Equals("DodatkowaJednostkaMiary-KodKreskowy"));
                    var czyTowarZKodemKreskowymDodatkowoZJednostkaPodst = wiersze.Any(x => x.schemat.WybranePole.Equals("JednostkaMiaryPodstawowa-KodKreskowyDodatkowy"));
                    if ((czyTowarZKodemKreskowym && czyTowarZKodemKreskowymDodatkowo) || (czyTowarZKodemKreskowym && czyTowarZKodemKreskowymDodatkowoZJednostkaPodst) || (czyTowarZKodemKreskowymDodatkowo && czyTowarZKodemKreskowymDodatkowoZJednostkaPodst))
                    {
                        MessageBox.Show("Wybrano kilka pól, które przechowują kody kreskowe.\n\nJeśli wybrano rozpoznawanie po \"Kod kreskowy\", to nie można wybrać kilku pól, które przechowują kody kreskowe.\n\nNależy zostawić tylko jedno pole - JednostkaMiaryPodstawowa-KodKreskowy lub DodatkowaJednostkaMiary-KodKreskowy lub JednostkaMiaryPodstawowa-KodKreskowyDodatkowy.\n\nJeżeli jednak chcesz dodać wartości do tych pól jednocześnie, to należy skorzystać z rozpoznawania po innym polu niż \"Kod kreskowy\".", "Nie można wybrać kilku kodów kreskowych podczas rozpoznawaniu po kodzie kreskowym", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
            }
            // Columns mapped to "---" are left out, so a scheme of Model* fields plus unmapped
            // columns passes; All on an empty set is true.
            bool WszystkieWybranePolaRozpoczynajaSieNaModel = wiersze.Where(x => x.schemat.WybranePole != "---").All(x => x.schemat.WybranePole.StartsWith("Model"));
            if (wiersze.Any(x => x.schemat.WybranePole.StartsWith("Model")) && WszystkieWybranePolaRozpoczynajaSieNaModel == false)
            {
                MessageBox.Show($"Jeśli na schemato wybrano jakieś pole od modeli, czy rozpoczynające się Model-*, to nie można stosować pól od zwykłych asortymentów.", "Wybierz tylko pola modelu", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Counts how many columns map to each field; "---" is grouped like any other name and
            // let through by JestPolemMulti.
            var powtarzajaceSiePolaNaSchemacie =
                from x in (
                    from w in wiersze
                    group w by w.schemat.WybranePole
                )
                select new
                {
                    pole = x.Key,
                    ile = x.Count()
                }
                ;
            // Sorted by count descending so the first field reported is the one repeated most.
            foreach (var pozycja in from x in powtarzajaceSiePolaNaSchemacie
                              orderby x.ile descending
                              select x)
            {
                if (pozycja.ile > 1 && !JestPolemMulti(pozycja.pole))
                {
                    MessageBox.Show($"Pole \"{pozycja.pole}\" wybrano kilkukrotnie na schemacie.\n\nPopraw schemat i przypisz to pole tylko do jednej kolumny.", "Błędny schemat", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Fields that may be mapped to several columns at once, so repeats of them are not
        /// reported as duplicates. "---" marks an unmapped column.
        /// </summary>
        bool JestPolemMulti(string nazwa)
        {
            if (nazwa == "---") return true;
            if (nazwa == "Cecha") return true;
            if (nazwa == "Cecha-Usuń") return true;
            if (nazwa == "Składnik-Dodaj") return true;
            if (nazwa == "Składnik-Usuń") return true;
            if (nazwa == "Zdjęcie") return true;
            if (nazwa == "Zamiennik") return true;
            if (nazwa == "Dział Sprzedaży") return true;
            if (nazwa == "Asortyment Powiązany") return true;
            if (nazwa == "Model-CechaWariantu") return true;
            if (nazwa == "Model-DodajWłaściwość") return true;
            if (nazwa == "Model-Zdjęcie") return true;
            if (nazwa == "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy") return true;
            return false;
        }
    }
}

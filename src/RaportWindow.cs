using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Report of a run: one line for each processed row. Closing only hides it, so that the same
    /// window can be shown again.
    /// </summary>
    public class RaportWindow : Window
    {
        /// <summary>
        /// Bound as the grid's ItemsSource, so each added result shows at once without rebuilding
        /// the grid. Nothing here clears it, so results pile up while the window lives.
        /// </summary>
        private readonly ObservableCollection<WynikOperacji> wyniki = new ObservableCollection<WynikOperacji>();

        public RaportWindow()
        {
            Title = "Raport";
            Width = 900;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            DataGrid tabela = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                CanUserAddRows = false,
                ItemsSource = wyniki
            };
            // Binding paths are WynikOperacji property names. A mistyped name gives an empty
            // column, not an error.
            DodajKolumne(tabela, "Wiersz", "WierszExcela");
            DodajKolumne(tabela, "Symbol", "Symbol");
            DodajKolumne(tabela, "Nazwa", "Nazwa");
            DodajKolumne(tabela, "Status", "Status");
            DodajKolumne(tabela, "Błędy", "Bledy");
            Content = tabela;
        }

        public void DodajInfo(WynikOperacji wynik)
        {
            wyniki.Add(wynik);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Cancelling and hiding keeps the window reusable, because a WPF window that has
            // really closed cannot be shown again.
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        private static void DodajKolumne(DataGrid tabela, string naglowek, string pole)
        {
            tabela.Columns.Add(new DataGridTextColumn { Header = naglowek, Binding = new Binding(pole) });
        }
    }
}

// Stand-in for the maker's ApiNexoDodatki library, which can't be had here: the layout shared by the
// suggestion and bug report dialogs.
using System;
using System.Windows;
using System.Windows.Controls;

namespace ApiNexoDodatki
{
    internal static class OknoZgloszenia
    {
        /// <summary>
        /// A multi-line text box with "Wyślij" and "Anuluj"; "Wyślij" hands the text to wyslij and
        /// closes, or shows the error and stays open.
        /// </summary>
        public static void Zbuduj(Window okno, string opis, string tekst, Action<string> wyslij)
        {
            okno.Width = 500;
            okno.Height = 350;
            okno.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            TextBox pole = new TextBox
            {
                Text = tekst ?? "",
                AcceptsReturn = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Margin = new Thickness(0, 5, 0, 10)
            };

            Button wyslijButton = new Button { Content = "Wyślij", Width = 80, Margin = new Thickness(0, 0, 10, 0) };
            wyslijButton.Click += (s, e) =>
            {
                try
                {
                    wyslij(pole.Text);
                    okno.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            };
            Button anulujButton = new Button { Content = "Anuluj", Width = 80, IsCancel = true };

            StackPanel przyciski = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            przyciski.Children.Add(wyslijButton);
            przyciski.Children.Add(anulujButton);

            DockPanel panel = new DockPanel { Margin = new Thickness(10) };
            TextBlock naglowek = new TextBlock { Text = opis };
            DockPanel.SetDock(naglowek, Dock.Top);
            DockPanel.SetDock(przyciski, Dock.Bottom);
            panel.Children.Add(naglowek);
            panel.Children.Add(przyciski);
            panel.Children.Add(pole);
            okno.Content = panel;
        }
    }
}

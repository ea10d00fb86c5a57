using System.Windows;
using System.Windows.Controls;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Tells the user that stock quantities are not imported, while the stock levels are.
    /// </summary>
    public class StanyInfoWindow : Window
    {
        public StanyInfoWindow()
        {
            Title = "Stany magazynowe";
            // The window takes the size of its text and button. The text's MaxWidth makes it wrap
            // at 450 instead of widening the window.
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            // CenterOwner only centres the window when the caller sets Owner before showing it.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            TextBlock opis = new TextBlock
            {
                Text = "Pole StanMagazynowy (ilość towaru w magazynie) nie jest importowane.\n\n" +
                    "Importowane są natomiast pola:\n" +
                    "- StanMinimalny - stan minimalny towaru,\n" +
                    "- StanOptymalny - stan optymalny towaru,\n" +
                    "- StanDlaMagazynu - nazwa lub symbol magazynu, którego dotyczą oba powyższe stany.",
                TextWrapping = TextWrapping.Wrap,
                MaxWidth = 450,
                Margin = new Thickness(0, 0, 0, 15)
            };

            // Being both default and cancel, the button closes the window on Enter and on Escape.
            Button okButton = new Button { Content = "OK", Width = 80, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
            okButton.Click += (s, e) => Close();

            StackPanel panel = new StackPanel { Margin = new Thickness(15) };
            panel.Children.Add(opis);
            panel.Children.Add(okButton);
            Content = panel;
        }
    }
}

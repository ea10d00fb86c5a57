/*
 * Starts the program. With fewer than four arguments it shows usage and exits. Otherwise it stores
 * server, database, login and password in DanePolaczeniaZeStartu, derives demo mode from the
 * licence check and runs MainWindow.
 */
using System;
using System.Windows;

namespace Nexo_Import_Towarow_XLS
{
    public class App : System.Windows.Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                MessageBox.Show("Użycie: Nexo_Import_Towarow_XLS.exe <serwer> <baza> <login> <hasło> [nip]\n\nNIP domyślnie: demo", "Nexo Import Towarów XLS", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            DanePolaczeniaZeStartu.Serwer = args[0];
            DanePolaczeniaZeStartu.Baza = args[1];
            DanePolaczeniaZeStartu.LoginNexo = args[2];
            DanePolaczeniaZeStartu.HasloNexo = args[3];
            string nip = args.Length > 4 ? args[4] : "demo";
            // Demo is on whenever the licence check fails. Without a fifth argument the NIP
            // checked is "demo".
            bool demo = !UstawieniaGlobalne.CzyWaznaLicencja(nip);

            App app = new App();
            MainWindow window;
            try
            {
                // A constructor failure is shown and ends the program before Run.
                window = new MainWindow(demo, nip);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Błąd", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            app.Run(window);
        }
    }
}

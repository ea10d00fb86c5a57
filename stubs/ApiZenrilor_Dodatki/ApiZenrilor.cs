// Stand-in for the maker's web services (ApiZenrilor_Dodatki), which can't be had here: whatever
// would be sent is appended to a local text file, no newer version is known, the public IP can't be
// fetched, and every licence is refused, so the program runs in its demo mode.
using System;
using System.IO;

namespace ApiZenrilor_Dodatki
{
    /// <summary>
    /// Client of the maker's services: licence check, newest version, usage log, public IP,
    /// suggestions and bug reports.
    /// </summary>
    public class ApiZenrilor
    {
        private static readonly string sciezkaPliku = Path.Combine(Path.GetTempPath(), "ApiZenrilor_Dodatki.txt");
        private static readonly object blokada = new object();

        /// <summary>
        /// Always throws: there is no service here to tell the public address.
        /// </summary>
        public string GetPublicIP()
        {
            throw new InvalidOperationException("Usługa podająca publiczny adres IP jest niedostępna.");
        }

        public void WyslijLog(string symbolDodatku, string nip, string wersja, string ip, string nazwaHosta, string nazwaBazy)
        {
            Zapisz("Log", $"dodatek={symbolDodatku}; nip={nip}; wersja={wersja}; ip={ip}; host={nazwaHosta}; baza={nazwaBazy}");
        }

        /// <summary>
        /// Records the query and refuses the licence, always; a failed write changes nothing.
        /// </summary>
        public bool CzyWaznaLicencja(string nip, string symbolDodatku)
        {
            try
            {
                Zapisz("Licencja", $"dodatek={symbolDodatku}; nip={nip}; odpowiedź=brak licencji");
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Null: no information about versions is available.
        /// </summary>
        public string[] PobierzInfoOWersji(string symbolDodatku)
        {
            return null;
        }

        public void WyslijSugestie(string nip, string symbolDodatku, string tekst)
        {
            Zapisz("Sugestia", $"dodatek={symbolDodatku}; nip={nip}\n{tekst}");
        }

        public void ZglosBlad(string nip, string symbolDodatku, string tekst)
        {
            Zapisz("Błąd", $"dodatek={symbolDodatku}; nip={nip}\n{tekst}");
        }

        private static void Zapisz(string rodzaj, string tresc)
        {
            lock (blokada)
            {
                File.AppendAllText(sciezkaPliku, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {rodzaj}: {tresc}{Environment.NewLine}");
            }
        }
    }
}

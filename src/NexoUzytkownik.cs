/*
 * Pairs two settable strings, Login and Nazwa, either passed to the constructor or assigned
 * afterwards.
 */
namespace Nexo_Import_Towarow_XLS
{
    class NexoUzytkownik
    {
        public string Login { get; set; }
        public string Nazwa { get; set; }

        public NexoUzytkownik() { }
        public NexoUzytkownik(string login, string nazwa)
        {
            this.Login = login;
            this.Nazwa = nazwa;
        }
    }
}

// Stand-in for the maker's ApiNexoDodatki library, which can't be had here: the dialog for reporting
// a bug, handed on to the ApiZenrilor_Dodatki stand-in.
using ApiZenrilor_Dodatki;
using System.Windows;

namespace ApiNexoDodatki
{
    public class ZglosBladWindow : Window
    {
        public ZglosBladWindow(string nip, DaneDodatku daneDodatku, string tekst)
        {
            Title = "Zgłoś błąd";
            OknoZgloszenia.Zbuduj(this, "Opisz błąd:", tekst,
                t => new ApiZenrilor().ZglosBlad(nip, daneDodatku?.Symbol, t));
        }
    }
}

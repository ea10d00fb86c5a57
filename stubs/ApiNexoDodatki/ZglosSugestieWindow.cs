// Stand-in for the maker's ApiNexoDodatki library, which can't be had here: the dialog for sending a
// suggestion, handed on to the ApiZenrilor_Dodatki stand-in.
using ApiZenrilor_Dodatki;
using System.Windows;

namespace ApiNexoDodatki
{
    public class ZglosSugestieWindow : Window
    {
        public ZglosSugestieWindow(string nip, DaneDodatku daneDodatku, string tekst)
        {
            Title = "Wyślij sugestię";
            OknoZgloszenia.Zbuduj(this, "Opisz swoją sugestię:", tekst,
                t => new ApiZenrilor().WyslijSugestie(nip, daneDodatku?.Symbol, t));
        }
    }
}

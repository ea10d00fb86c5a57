/*
 * Ties an IAsortyment object to a message string and a usun flag; the shorter constructors let
 * callers omit the message, which becomes empty, or the flag, which becomes false.
 */
using InsERT.Moria.Asortymenty;

namespace Nexo_Import_Towarow_XLS
{
    public class PozycjaRaportu
    {
        public IAsortyment towar { get; set; }
        public string wiadomosc { get; set; }
        public bool usun { get; set; }
        public PozycjaRaportu (IAsortyment towar)
        {
            this.towar = towar;
            // An empty string rather than null, so the message is never null after this
            // constructor.
            this.wiadomosc = "";
            usun = false;
        }
        public PozycjaRaportu(IAsortyment towar, string wiadomosc)
        {
            this.towar = towar;
            this.wiadomosc = wiadomosc;
            usun = false;
        }
        public PozycjaRaportu(IAsortyment towar, string wiadomosc, bool usun)
        {
            this.towar = towar;
            this.wiadomosc = wiadomosc;
            this.usun = usun;
        }
    }
}

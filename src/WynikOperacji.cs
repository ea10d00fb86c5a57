/*
 * Holds a symbol and name, an operation kind and status, accumulated error text, a removal flag
 * and an Excel row number. Each constructor fills a different subset of these.
 * DodajBledyPodOperacji folds a nested result's errors into this one's text.
 */
using System;

namespace Nexo_Import_Towarow_XLS
{
    public class WynikOperacji
    {
        public String Symbol { get; set; }
        public String Nazwa { get; set; }
        public ERodzajOperacji RodzajOperacji { get; set; }
        public EStatusOperacji Status { get; set; }
        public String Bledy { get; set; }
        public bool CzyUsunac { get; set; }
        public int WierszExcela { get; set; }

        public WynikOperacji()
        {
            CzyUsunac = false;
        }

        /// <summary>
        /// Only the row number is set here; Symbol, Nazwa and Bledy stay null.
        /// </summary>
        public WynikOperacji(int nrWierszExcela)
        {
            WierszExcela = nrWierszExcela;
        }

        public WynikOperacji(String symbol, String nazwa)
        {
            this.Symbol = symbol;
            this.Nazwa = nazwa;
        }

        public WynikOperacji(String symbol, String nazwa, ERodzajOperacji rodzajOperacji)
        {
            this.Symbol = symbol;
            this.Nazwa = nazwa;
            this.RodzajOperacji = rodzajOperacji;
        }

        public WynikOperacji(String symbol, String nazwa, ERodzajOperacji rodzajOperacji, EStatusOperacji status)
        {
            this.Symbol = symbol;
            this.Nazwa = nazwa;
            this.RodzajOperacji = rodzajOperacji;
            this.Status = status;
        }

        public void DodajBledyPodOperacji(WynikOperacji wynikPodOperacji)
        {
            // Null or empty sub-result errors are skipped. Otherwise they are appended after a
            // newline, so if this result has no errors yet, null + "\n" + "x" gives "\nx".
            if (wynikPodOperacji != null && wynikPodOperacji.Bledy != null && wynikPodOperacji.Bledy != "")
            {
                this.Bledy = this.Bledy + "\n" + wynikPodOperacji.Bledy;
            }
        }
    }
}

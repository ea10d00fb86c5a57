using System;
using System.Reflection;
using ApiNexoDodatki;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// The program's version and its gateway to the maker's web services.
    /// </summary>
    public static class UstawieniaGlobalne
    {
        private const string SymbolDodatku = "Nexo_Import_Towarow_XLS";

        private static readonly Lazy<string[]> infoOWersji =
            new Lazy<string[]>(() => ApiZenrilor.PobierzInfoOWersji(SymbolDodatku));

        /// <summary>
        /// The maker's web services client.
        /// </summary>
        public static ApiZenrilor_Dodatki.ApiZenrilor ApiZenrilor { get; } = new ApiZenrilor_Dodatki.ApiZenrilor();

        /// <summary>
        /// The assembly's version as "x.y.z".
        /// </summary>
        public static string Wersja
        {
            get
            {
                Version v = typeof(UstawieniaGlobalne).Assembly.GetName().Version;
                return $"{v.Major}.{v.Minor}.{v.Build}";
            }
        }

        /// <summary>
        /// [0] is the newest published version; null when the services give no information. Asked
        /// once, on first use.
        /// </summary>
        public static string[] InfoOWersji => infoOWersji.Value;

        /// <summary>
        /// The promo page for the embedded browser; the maker's page can't be had, so a blank one.
        /// </summary>
        public static string PromoLink => "about:blank";

        public static bool CzyWaznaLicencja(string nip)
        {
            return ApiZenrilor.CzyWaznaLicencja(nip, SymbolDodatku);
        }

        public static DaneDodatku Pobierz_DaneDodatku()
        {
            return new DaneDodatku { Symbol = SymbolDodatku };
        }
    }
}

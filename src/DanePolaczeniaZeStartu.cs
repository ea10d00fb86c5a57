namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Connection data that the start fills in before MainWindow connects to Sfera.
    /// </summary>
    public static class DanePolaczeniaZeStartu
    {
        public static string Serwer { get; set; }
        public static string Baza { get; set; }
        public static string LoginNexo { get; set; }
        public static string HasloNexo { get; set; }

        /// <summary>
        /// True: integrated authentication; false: the SQL login BazaUser / BazaPassword.
        /// </summary>
        public static bool Autentykacja { get; set; } = true;

        public static string BazaUser { get; set; }
        public static string BazaPassword { get; set; }
    }
}

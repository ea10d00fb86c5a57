using InsERT.Mox.ObiektyBiznesowe;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Collects the save errors of the ERP's business objects into one shared text, which callers
    /// read with getBledy and reset by setting bledy to null.
    /// </summary>
    public static class Rozszerzenia
    {
        public static string bledy;

        /// <summary>
        /// Appends the object's errors from its last failed save, one per line.
        /// </summary>
        public static void WypiszBledy(this IObiektBiznesowy obiekt)
        {
            foreach (var blad in obiekt.Bledy)
            {
                bledy += blad + "\n";
            }
        }

        public static string getBledy()
        {
            return bledy ?? "";
        }
    }
}

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// One row of the mapping grid: a column of the loaded file, its position, and the field chosen
    /// for it.
    /// </summary>
    public class DGVRow
    {
        public string ColExcel { get; set; }
        public SchematRow schemat { get; set; }
        public int Index { get; set; }
    }
}

using System.Collections.Generic;

namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// The fields offered for a grid row ("---" leaves the column unmapped) and the one chosen.
    /// </summary>
    public class SchematRow
    {
        public List<string> ListaPolTw { get; set; }
        public string WybranePole { get; set; }
    }
}

// Stand-in for the maker's ApiNexoDodatki library, which can't be had here: the add-on's data as the
// maker's services know it.
namespace ApiNexoDodatki
{
    /// <summary>
    /// Describes the add-on to the maker's services.
    /// </summary>
    public class DaneDodatku
    {
        public string Symbol { get; set; }
    }
}

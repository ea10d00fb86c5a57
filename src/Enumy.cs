namespace Nexo_Import_Towarow_XLS
{
    /// <summary>
    /// Mode of the whole run: import, update, or update-and-import.
    /// </summary>
    public enum ERodzajOperacji
    {
        Import,
        Aktualizacja,
        AktualizacjaIImport,
        Dodaj
    }

    /// <summary>
    /// Outcome of one report row; every value except Blad counts as a success.
    /// </summary>
    public enum EStatusOperacji
    {
        Dodano,
        Zaktualizowano,
        Usunieto,
        Blad
    }
}

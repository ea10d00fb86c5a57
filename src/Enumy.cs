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

    /// <summary>
    /// What is being done to the current item: adding a new one or updating one that was found.
    /// </summary>
    public enum ERodzajDokonywanejOperacji
    {
        Aktualizacja,
        Dodawanie
    }

    /// <summary>
    /// The key that finds an existing item, chosen in "Rozpoznaj towary według"; its column is not
    /// overwritten on an item that was found.
    /// </summary>
    public enum EKluczWyszukiwania
    {
        Symbol,
        Nazwa,
        KodKreskowy,
        SymbolProducenta,
        SymbolDostawcy,
        NazwaUProducenta,
        NazwaUDostawcy,
        SymbolUProdDost,
        NazwaUProdDost,
        Opis,
        Uwagi,
        PLU,
        PW1,
        PW2,
        PW3,
        PW4,
        PW5,
        PW6,
        PW7,
        PW8,
        PW,
        Dowolne
    }
}

/*
 * Checks producer, supplier and receiver columns. Producer and primary supplier cells go through
 * Kolumny. Other suppliers and receivers go through Dodaj_DodajDostawce and Dodaj_DodajOdbiorce,
 * which take the whole row and return a WynikOperacji. The tests cover how subjects are looked up,
 * how prices and discounts are parsed, that bad numbers are reported while earlier values stay,
 * that unknown subjects add nothing, and removal of the primary supplier.
 */
using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class PodmiotyTests
    {
        /// <summary>
        /// Adds a subject to the database with an optional NIP and sets its full signature. That
        /// signature is the symbol the import cells refer to.
        /// </summary>
        static Podmiot Podmiot(Uchwyt sfera, string sygnatura, string nip = null)
        {
            var podmiot = sfera.Baza.Dodaj(new Podmiot { NIP = nip });
            podmiot.Sygnatura.PelnaSygnatura = sygnatura;
            return podmiot;
        }

        [Fact]
        public void ProducentDostawcyIOdbiorcy_ZapisaniWTowarze()
        {
            var sfera = Polacz();
            var producent = Podmiot(sfera, "PROD");
            var podstawowy = Podmiot(sfera, "DOST", "1111111111");
            var hurtownia = Podmiot(sfera, "HURT");
            sfera.Baza.Dodaj(new JakoscDostawy { Nazwa = "Dobra" });
            var asor = NowyTowar(sfera);
            // Lookups are expected to be lenient. "prod" finds PROD, and the hyphenated
            // "111-111-11-11" finds the subject whose NIP is 1111111111. "12.50 zł" is read as
            // 12.50, "15" as a discount of 0.15 of type PUpust, and "dobra" matches the delivery
            // quality "Dobra".
            var w = Wiersz("Symbol", "T1", "Nazwa", "Koszulka", "Producent-SymbolPodmiotu", "prod", "Producent-SymbolUKontrahenta", "P-01",
                "DostawcaPodstawowy-SymbolPodmiotu", "111-111-11-11", "DostawcaPodstawowy-SymbolUKontrahenta", "D-01",
                "DostawcaPodstawowy-CenaDeklarowanaNetto", "9.99", "Dostawca-SymbolPodmiotu", "HURT", "Dostawca-SymbolUKontrahenta", "H-1",
                "Dostawca-CenaDeklarowanaNetto", "12.50 zł", "Dostawca-Rabat", "15", "Dostawca-Ocena", "dobra",
                "Odbiorca-SymbolPodmiotu", "HURT", "Odbiorca-NazwaUKontrahenta", "Koszulka w sklepie", "Odbiorca-Rabat", "15");

            var bledy = Kolumny(ref asor, w);
            var dostawcy = Wyszukiwacz.Dodaj_DodajDostawce(ref asor, w.Dane, w.Schemat);
            var odbiorcy = Wyszukiwacz.Dodaj_DodajOdbiorce(ref asor, w.Dane, w.Schemat);
            Zapisz(asor);

            // The three error strings are joined with +, so a null from any of them counts as
            // empty.
            BezBledow(bledy + dostawcy.Bledy + odbiorcy.Bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Same(producent, t.Producent().Podmiot);
            Assert.Equal("P-01", t.Producent().Symbol);
            Assert.Same(podstawowy, t.PodstawowyDostawca.Podmiot);
            Assert.Equal("D-01", t.PodstawowyDostawca.Symbol);
            Assert.Equal(9.99m, t.PodstawowyDostawca.CenaDeklarowana);
            var hurt = t.Dostawcy().Single(d => d.Podmiot == hurtownia);
            Assert.Equal("H-1", hurt.Symbol);
            // No name cell was given for this supplier, so Nazwa stays null. CenaBrutto is false
            // because the price came from a Netto column.
            Assert.Null(hurt.Nazwa);
            Assert.Equal(12.50m, hurt.CenaDeklarowana);
            Assert.False(hurt.CenaBrutto);
            Assert.Equal(0.15m, hurt.RabatDeklarowany);
            Assert.Equal((byte)EProducenciDostawcyOdbiorcyRodzajRabatu.PUpust, hurt.RodzajDeklarowanegoRabatu);
            Assert.Equal("Dobra", hurt.JakoscDostawy.Nazwa);
            var odb = t.DaneAsortymentuDlaPodmiotow.Single(d => d.Rola == 4);
            Assert.Same(hurtownia, odb.Podmiot);
            Assert.Equal("Koszulka w sklepie", odb.Nazwa);
            Assert.Equal(0.15m, odb.RabatDeklarowany);
        }

        [Theory]
        [InlineData("Dostawca")]
        [InlineData("Odbiorca")]
        public void NieliczbowaCenaTerminIRabat_ZglaszajaBladIZostawiajaWartosci(string rola)
        {
            var sfera = Polacz();
            var hurtownia = Podmiot(sfera, "HURT");
            var asor = NowyTowar(sfera);
            // The delegate gives both methods one type, so the same theory runs against suppliers
            // and receivers.
            var dodaj = rola == "Dostawca" ? (Dodawanie)Wyszukiwacz.Dodaj_DodajDostawce : Wyszukiwacz.Dodaj_DodajOdbiorce;
            // The first row sets valid values: price 10, lead time 3, and "0,2" with a Polish
            // decimal comma read as a discount of 0.2.
            var w = Wiersz(rola + "-SymbolPodmiotu", "HURT", rola + "-CenaDeklarowanaNetto", "10", rola + "-TerminRealizacji", "3", rola + "-Rabat", "0,2");
            BezBledow(dodaj(ref asor, w.Dane, w.Schemat).Bledy);

            // The second row's non-numeric price, "3 dni" and "x" each produce their own error.
            // The assertions expect the values from the first row to remain on the entry.
            w = Wiersz(rola + "-SymbolPodmiotu", "HURT", rola + "-CenaDeklarowanaNetto", "dziesięć", rola + "-TerminRealizacji", "3 dni", rola + "-Rabat", "x");
            var bledy = dodaj(ref asor, w.Dane, w.Schemat).Bledy;

            Assert.Contains("Błąd przy odczycie " + rola + "-CenaDeklarowanaNetto", bledy);
            Assert.Contains("Błąd przy odczycie " + rola + "-TerminRealizacji", bledy);
            Assert.Contains("Błąd przy odczycie " + rola + "-Rabat", bledy);
            var wpis = asor.Dane.DaneAsortymentuDlaPodmiotow.Single(d => d.Podmiot == hurtownia);
            Assert.Equal(10m, wpis.CenaDeklarowana);
            Assert.Equal(3, wpis.SredniCzasDostawy);
            Assert.Equal(0.2m, wpis.RabatDeklarowany);
        }

        /// <summary>
        /// Matches the signature of Dodaj_DodajDostawce and Dodaj_DodajOdbiorce, including the ref
        /// item parameter.
        /// </summary>
        delegate WynikOperacji Dodawanie(ref IAsortyment asor, System.Data.DataRow dTableRow, System.Collections.Generic.List<DGVRow> schemat);

        [Fact]
        public void NieznanyPodmiot_ZglaszaBladINicNieDodaje()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            // Every role names the unknown subject NIKT. The producer and primary supplier errors
            // come back in the Kolumny text. The supplier error text is asserted exactly,
            // including its trailing newline, and the receiver text only by prefix and symbol.
            var w = Wiersz("Producent-SymbolPodmiotu", "NIKT", "DostawcaPodstawowy-SymbolPodmiotu", "NIKT",
                "Dostawca-SymbolPodmiotu", "NIKT", "Odbiorca-SymbolPodmiotu", "NIKT");

            var bledy = Kolumny(ref asor, w);
            var dostawcy = Wyszukiwacz.Dodaj_DodajDostawce(ref asor, w.Dane, w.Schemat);
            var odbiorcy = Wyszukiwacz.Dodaj_DodajOdbiorce(ref asor, w.Dane, w.Schemat);

            Assert.Contains("Nie znaleziono takiego producenta w bazie nexo (NIKT)", bledy);
            Assert.Contains("nie znaleziono takiego dostawcy w bazie (NIKT)", bledy);
            Assert.Equal("Błąd przy ustawianiu Dostawcy: Nie można ustawić Dostawcy NIKT, ponieważ podmiot o takim symbolu nie istnieje\n", dostawcy.Bledy);
            Assert.StartsWith("Błąd przy ustawianiu Odbiorcy: ", odbiorcy.Bledy);
            Assert.Contains("NIKT", odbiorcy.Bledy);
            Assert.Empty(asor.Dane.DaneAsortymentuDlaPodmiotow);
        }

        /// <summary>
        /// An empty supplier symbol alone is expected to pass silently. Adding a SymbolUKontrahenta
        /// cell makes it an error, since there is no supplier to attach that symbol to.
        /// </summary>
        [Theory]
        [InlineData(null, false)]
        [InlineData("H-1", true)]
        public void PustySymbolDostawcy_BladTylkoGdyPodanoSymbolUKontrahenta(string symbolUKontrahenta, bool blad)
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            var w = symbolUKontrahenta == null
                ? Wiersz("Nazwa", "Koszulka", "Dostawca-SymbolPodmiotu", "")
                : Wiersz("Nazwa", "Koszulka", "Dostawca-SymbolPodmiotu", "", "Dostawca-SymbolUKontrahenta", symbolUKontrahenta);

            var wynik = Wyszukiwacz.Dodaj_DodajDostawce(ref asor, w.Dane, w.Schemat);

            if (blad)
                Assert.Contains("Aby ustawić symbol u dostawcy", wynik.Bledy);
            else
                BezBledow(wynik.Bledy);
        }

        [Fact]
        public void DostawcaPodstawowyUsun_UsuwaDostawceBezBledu()
        {
            var sfera = Polacz();
            var dostawca = Podmiot(sfera, "DOST");
            var asor = NowyTowar(sfera);
            BezBledow(Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "DostawcaPodstawowy-SymbolPodmiotu", "DOST"));
            Zapisz(asor);
            Assert.Same(dostawca, Odczytaj(sfera, "T1").PodstawowyDostawca.Podmiot);

            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Aktualizacja;
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");
            // "1" in the Usuń column removes the primary supplier on update. Both the stored
            // supplier list and the in-memory Podstawowy are then expected to be empty.
            var bledy = Kolumny(ref asor, "DostawcaPodstawowy-Usuń", "1");
            Zapisz(asor);

            BezBledow(bledy);
            Assert.Empty(Odczytaj(sfera, "T1").Dostawcy());
            Assert.Null(asor.Dostawcy.Podstawowy);
        }
    }
}

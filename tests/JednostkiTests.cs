/*
 * Checks that unit-of-measure columns of a spreadsheet row reach the saved item: the base unit
 * with its barcodes, gross mass and PLU code, the sales unit, and an additional unit with its
 * conversion factor. It also covers how a new primary barcode is handled on update depending on
 * the search key, clearing a barcode with "NULL", and falling back when a unit cannot be added.
 * Each test connects through Polacz, prepares an item with NowyTowar, and feeds cells through
 * Kolumny, which sends each column to Wyszukiwacz.ZnajdzCeche. It then saves with Zapisz and reads
 * the stored item back by symbol.
 */
using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class JednostkiTests
    {
        [Fact]
        public void JednostkiMiaryIKodyKreskowe_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            // The cells mix number formats on purpose. The primary barcode is in exponent form
            // with a Polish decimal comma, and the assertions expect the plain 13 digits
            // "5901234123457". The mass uses a dot, and "1.5" is expected to become 1.5m.
            var w = Wiersz("Symbol", "T1", "Nazwa", "Koszulka", "JednostkaMiaryPodstawowa", "kg",
                "JednostkaMiaryPodstawowa-KodKreskowy", "5,901234123457E+12", "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy", "2000000000017",
                "JednostkaMiaryPodstawowa-MasaBrutto", "1.5", "JednostkaMiaryPodstawowa-KodPLU", "12", "Jednostka Sprzedaży", "szt.",
                "DodatkowaJednostkaMiary", "karton", "DodatkowaJednostkaMiary-Przelicznik", "12",
                "DodatkowaJednostkaMiary-DoJednostki", "kg", "DodatkowaJednostkaMiary-KodKreskowy", "15901234123454");

            // The per-column pass runs and is saved first. The additional unit then goes through
            // Dodaj_DodatkowaJm, which takes the whole row and schema. Its DoJednostki cell names
            // "kg", the base unit set in that first pass.
            var bledy = Kolumny(ref asor, w);
            Zapisz(asor);
            var dodatkowa = Wyszukiwacz.Dodaj_DodatkowaJm(ref asor, w.Dane, w.Schemat);
            Zapisz(asor);

            BezBledow(bledy);
            BezBledow(dodatkowa.Bledy);
            var t = Odczytaj(sfera, "T1");
            var podstawowa = t.PodstawowaJednostkaMiaryAsortymentu;
            Assert.Equal("kg", podstawowa.JednostkaMiary.Symbol);
            Assert.Equal("5901234123457", podstawowa.PodstawowyKodKreskowy.Kod);
            // The order is asserted too: the primary code comes first in KodyKreskowe, followed by
            // the additional code.
            Assert.Equal(new[] { "5901234123457", "2000000000017" }, podstawowa.KodyKreskowe.Select(k => k.Kod));
            Assert.Equal(1.5m, podstawowa.Masa);
            Assert.Equal(12, podstawowa.KodPLU);
            Assert.Equal("szt.", t.JednostkaSprzedazy.JednostkaMiary.Symbol);
            var karton = t.JednostkiMiar.Single(j => j.JednostkaMiary.Symbol == "karton");
            // A Przelicznik cell of "12" is stored as LiczbaJednostkiNadrzednej 12 on the karton
            // unit, with kg as its subordinate unit.
            Assert.Equal(12m, karton.PrzelicznikJednostkiPodrzednej.Single().LiczbaJednostkiNadrzednej);
            Assert.Equal("kg", karton.PrzelicznikJednostkiPodrzednej.Single().JednostkaPodrzedna.Symbol);
            Assert.Equal("15901234123454", karton.PodstawowyKodKreskowy.Kod);
        }

        [Fact]
        public void KodKreskowyPodstawowy_PrzyKluczuKodKreskowy_ZapisanyTylkoWNowymTowarze()
        {
            var sfera = Polacz();
            // With barcode as the search key, the barcode column identifies the item, so changing
            // it on update is expected to be ignored.
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.AktualizacjaIImport;
            WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.KodKreskowy;
            var asor = NowyTowar(sfera);

            BezBledow(Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "JednostkaMiaryPodstawowa-KodKreskowy", "5901234123457"));
            Zapisz(asor);
            Assert.Equal("5901234123457", Odczytaj(sfera, "T1").PodstawowaJednostkaMiaryAsortymentu.PodstawowyKodKreskowy.Kod);

            // The item is reloaded and marked as an update. The new code 2000000000017 is then
            // expected to leave the stored primary barcode at 5901234123457.
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");
            Kolumny(ref asor, "JednostkaMiaryPodstawowa-KodKreskowy", "2000000000017");
            Zapisz(asor);
            Assert.Equal("5901234123457", Odczytaj(sfera, "T1").PodstawowaJednostkaMiaryAsortymentu.PodstawowyKodKreskowy.Kod);

            // Switching the key to Symbol lets the same update replace the primary barcode with
            // 2000000000017.
            WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Symbol;
            Kolumny(ref asor, "JednostkaMiaryPodstawowa-KodKreskowy", "2000000000017");
            Zapisz(asor);
            Assert.Equal("2000000000017", Odczytaj(sfera, "T1").PodstawowaJednostkaMiaryAsortymentu.PodstawowyKodKreskowy.Kod);
        }

        [Fact]
        public void KodKreskowyPodstawowyNull_UsuwaKodPodstawowy_APonownieNicNieRobi()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            // A non-numeric code such as "ABC123" is accepted as a primary barcode without errors.
            BezBledow(Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "JednostkaMiaryPodstawowa-KodKreskowy", "ABC123",
                "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy", "2000000000017"));
            Zapisz(asor);

            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");
            // "NULL" is applied twice. The first call removes the primary barcode, and the second
            // finds nothing to remove and still reports no error. The additional code
            // 2000000000017 survives both.
            BezBledow(Kolumny(ref asor, "JednostkaMiaryPodstawowa-KodKreskowy", "NULL"));
            BezBledow(Kolumny(ref asor, "JednostkaMiaryPodstawowa-KodKreskowy", "NULL"));
            Zapisz(asor);

            var podstawowa = Odczytaj(sfera, "T1").PodstawowaJednostkaMiaryAsortymentu;
            Assert.Null(podstawowa.PodstawowyKodKreskowy);
            Assert.Equal(new[] { "2000000000017" }, podstawowa.KodyKreskowe.Select(k => k.Kod));
        }

        /// <summary>
        /// The first case, a new item in import mode, expects "szt." when the requested unit fails.
        /// The second, a saved item in update mode, expects to keep the template unit "kg".
        /// </summary>
        [Theory]
        [InlineData(ERodzajOperacji.Import, ERodzajDokonywanejOperacji.Dodawanie, "szt.")]
        [InlineData(ERodzajOperacji.Aktualizacja, ERodzajDokonywanejOperacji.Aktualizacja, "kg")]
        public void JednostkaPodstawowa_NieudaneDodanieJednostki_SztukaTylkoDlaNowegoTowaru(ERodzajOperacji rodzaj, ERodzajDokonywanejOperacji operacja, string oczekiwana)
        {
            var sfera = Polacz();
            WyszukiwaczUstawienia.RodzajOperacji = rodzaj;
            // The template's base unit is set to kg, so an item saved before the failing call
            // already has kg.
            sfera.Baza.SzablonTowar.JednostkaMiary = sfera.Baza.Dodaj(new JednostkaMiary { Symbol = "kg", Nazwa = "kilogram" });
            // The "op" unit exists but is in the recycle bin, which makes adding it as the base
            // unit fail with "Nie udało się dodać JednostkaMiaryPodstawowa".
            sfera.Baza.Dodaj(new JednostkaMiary { Symbol = "op", Nazwa = "opakowanie", IsInRecycleBin = true });
            var asor = NowyTowar(sfera);
            Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka");
            // Only the update case saves and reloads the item, so the failing unit is applied to a
            // stored item rather than a new one.
            if (operacja == ERodzajDokonywanejOperacji.Aktualizacja)
            {
                Zapisz(asor);
                asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");
                WyszukiwaczUstawienia.RealizowanaOperacja = operacja;
            }

            var bledy = Kolumny(ref asor, "JednostkaMiaryPodstawowa", "op");
            Zapisz(asor);

            Assert.Contains("Nie udało się dodać JednostkaMiaryPodstawowa", bledy);
            Assert.Equal(oczekiwana, Odczytaj(sfera, "T1").PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary.Symbol);
        }

        /// <summary>
        /// A blank (single space) unit cell makes Dodaj_DodatkowaJm return null even though a
        /// factor is given. An unknown DoJednostki returns an error, and the item keeps only its
        /// base unit.
        /// </summary>
        [Fact]
        public void DodatkowaJm_BezKolumnyJednostkiNic_ANieznanaDoJednostkiToBlad()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            var bezJednostki = Wiersz("DodatkowaJednostkaMiary", " ", "DodatkowaJednostkaMiary-Przelicznik", "12");
            var nieznanaDoJednostki = Wiersz("DodatkowaJednostkaMiary", "karton", "DodatkowaJednostkaMiary-DoJednostki", "paleta");

            Assert.Null(Wyszukiwacz.Dodaj_DodatkowaJm(ref asor, bezJednostki.Dane, bezJednostki.Schemat));
            var wynik = Wyszukiwacz.Dodaj_DodatkowaJm(ref asor, nieznanaDoJednostki.Dane, nieznanaDoJednostki.Schemat);

            Assert.Contains("Nie znaleziono jednostki \"paleta\"", wynik.Bledy);
            Assert.Single(asor.Dane.JednostkiMiar);
        }
    }
}

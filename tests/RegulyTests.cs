/*
 * Checks validation rules applied while ZnajdzCeche reads single cells. Some cases throw: values
 * that are too long without shortening, empty Symbol or Nazwa, and unknown units. Parse failures
 * and unknown references are instead returned as error text. Further tests cover update settings
 * that keep the stored symbol or name, and how GetBoolValue reads yes/no cells.
 */
using System;
using InsERT.Moria.Asortymenty;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class RegulyTests
    {
        [Fact]
        public void ZaDlugiSymbolINazwa_RzucajaBezSkracania_ASkracaneZeSkracajNazwy()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);
            // A 70-character symbol and a 300-character name are both over the limits. Without
            // SkracajNazwy each throws a SystemException. With it, they are cut to 64 and 255
            // characters, and the item is stored under the shortened symbol.
            var symbol = new string('S', 70);
            var nazwa = new string('N', 300);

            Assert.Contains("Za długi Symbol", Assert.Throws<SystemException>(() => Wyszukiwacz.ZnajdzCeche("Symbol", symbol, ref asor)).Message);
            Assert.Contains("Za długa Nazwa", Assert.Throws<SystemException>(() => Wyszukiwacz.ZnajdzCeche("Nazwa", nazwa, ref asor)).Message);
            WyszukiwaczUstawienia.SkracajNazwy = true;
            var bledy = Kolumny(ref asor, "Symbol", symbol, "Nazwa", nazwa);
            Zapisz(asor);

            BezBledow(bledy);
            Assert.Equal(nazwa.Substring(0, 255), Odczytaj(sfera, symbol.Substring(0, 64)).Nazwa);
        }

        [Theory]
        [InlineData("Symbol", "", "Puste pole Symbol")]
        [InlineData("Nazwa", "", "Puste pole Nazwa")]
        [InlineData("Jednostka Sprzedaży", "paleta", "Jednostka Sprzedaży - jednostka nie istnieje")]
        [InlineData("Jednostka Zakupu", "paleta", "Jednostka Zakupu - jednostka nie istnieje")]
        [InlineData("Jednostka Porównawcza", "paleta", "Jednostka Porównawcza - jednostka nie istnieje")]
        public void PustaLubNieznanaWartoscPolaKluczowego_Rzuca(string pole, string wartosc, string blad)
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            // In these cases the call throws rather than returning error text, so the test only
            // checks the exception message.
            var wyjatek = Assert.ThrowsAny<Exception>(() => Wyszukiwacz.ZnajdzCeche(pole, wartosc, ref asor));

            Assert.Contains(blad, wyjatek.Message);
        }

        [Theory]
        [InlineData("Cena Ewidencyjna", "dwanaście", "Błąd przy odczycie ceny ewidencyjnej")]
        [InlineData("JednostkaMiaryPodstawowa-KodPLU", "12a", "Błąd przy odczycie JednostkaMiaryPodstawowa-KodPLU")]
        [InlineData("JednostkaMiaryPodstawowa-MasaBrutto", "ciężki", "Błąd przy odczycie JednostkaMiaryPodstawowa-MasaBrutto")]
        [InlineData("Jednostka Sprzedaży Ilość", "kilka", "Błąd przy odczycie JednostkaSprzedazyIlosc")]
        [InlineData("Domyślny termin ważności (ilość dni)", "30.5", "Błąd przy odczycie Kontrola terminu ważności")]
        [InlineData("Domyślny średni czas dostawy dla dostawcy", "5.5", "5.5 nie jest liczbą całkowitą")]
        [InlineData("StanMinimalny", "dużo", "Nie można było odczytać wartości dla pola StanMinimalny")]
        [InlineData("Składnik-Dodaj", "S1", "nie jest kompletem")]
        public void WartoscNieLiczbowaLubNiepasujaca_BladWWyniku(string pole, string wartosc, string blad)
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            Assert.Contains(blad, Kolumny(ref asor, pole, wartosc));
        }

        [Theory]
        [InlineData("Stawka Vat Sprzedaży", "7", "Nie znaleziono stawki VAT \"7\"")]
        [InlineData("Cena Ewidencyjna Waluta", "XYZ", "Nie znaleziono takiej waluty (XYZ)")]
        [InlineData("Minimalna marża", "99%", "Nie znaleziono minimalnej marży o nazwie lub wartości: 99%")]
        [InlineData("Zamiennik", "BRAK", "brak takiego towaru (BRAK)")]
        [InlineData("Flaga-Nadaj", "Wyprzedaż", "Brak w nexo flagi o nazwie: Wyprzedaż")]
        [InlineData("Flaga-NadajKomentarz", "do końca maja", "nie ustawiono flagi")]
        [InlineData("Flaga-Usuń", "1", "Flaga-Usuń jest pomijana przy imporcie")]
        [InlineData("Producent-SymbolUKontrahenta", "P-01", "Najpierw zdefiniuj producenta")]
        [InlineData("DostawcaPodstawowy-NazwaUKontrahenta", "Koszulka", "Najpierw zdefiniuj dostawcę")]
        [InlineData("INTRASTAT-Domyślny kraj pochodzenia", "XX", "Nie znaleziono kraju o kodzie lub nazwie: XX")]
        [InlineData("INTRASTAT-Jm uzupełniająca", "kg", "Asortyment nie ma przypisanej j.m.: kg")]
        [InlineData("JednostkaMiaryPodstawowa-MasaBruttoJm", "funt", "nie istnieje jednostka masy o symbolu funt")]
        [InlineData("Grupa JPK", "GTU14", "Nierozpoznana wartość pola")]
        [InlineData("Sposób rozbicia na partie", "co tydzień", "Nierozpoznany sposób rozbicia")]
        [InlineData("Zdjęcie", "nie-ma-takiego.png", "Nie znaleziono takiego pliku")]
        [InlineData("Zdjęcie Główne", "opis.txt", "Nierozpoznany format pliku")]
        public void NieznanaWartosc_BladWWyniku(string pole, string wartosc, string blad)
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            Assert.Contains(blad, Kolumny(ref asor, pole, wartosc));
        }

        [Fact]
        public void Aktualizacja_PoleKluczaINieAktualizujNazwy_ZostawiajaDaneTowaru()
        {
            var sfera = Polacz();
            ZapisanyTowar(sfera, "T1", "Koszulka");
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.Aktualizacja;
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            WyszukiwaczUstawienia.NieAktualizujNazwy = true;
            var asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");

            // On update with NieAktualizujNazwy, the item keeps symbol T1 and name "Koszulka". The
            // only text returned is the exact notice that the name was not changed.
            var bledy = Kolumny(ref asor, "Symbol", "T2", "Nazwa", "Bluza");
            Zapisz(asor);

            Assert.Equal("\nTowar istniał w bazie - nie zmieniono nazwy zgodnie z ustawieniem\n", bledy);
            Assert.Equal("Koszulka", Odczytaj(sfera, "T1").Nazwa);

            // With Nazwa as the search key and name updating allowed again, the symbol changes to
            // T2. The name still stays "Koszulka", because the key field is not overwritten.
            WyszukiwaczUstawienia.KluczWyszukiwania = EKluczWyszukiwania.Nazwa;
            WyszukiwaczUstawienia.NieAktualizujNazwy = false;
            Kolumny(ref asor, "Symbol", "T2", "Nazwa", "Bluza");
            Zapisz(asor);

            Assert.Equal("Koszulka", Odczytaj(sfera, "T2").Nazwa);
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        [InlineData("", null)]
        public void GetBoolValue_RozpoznajeTakINie(string wartosc, bool? oczekiwana)
        {
            // "1" gives true, "0" false, and an empty cell null.
            Assert.Equal(oczekiwana, Wyszukiwacz.GetBoolValue(wartosc, true));
        }

        [Fact]
        public void GetBoolValue_NieznanaWartosc_BladTylkoGdyZglaszany()
        {
            // For an unrecognised value the second argument decides the outcome. With false it
            // returns null, and with true it throws an Exception reporting an invalid value.
            Assert.Null(Wyszukiwacz.GetBoolValue("może", false));
            Assert.Contains("Nieprawidłowa wartość", Assert.Throws<Exception>(() => Wyszukiwacz.GetBoolValue("może", true)).Message);
        }
    }
}

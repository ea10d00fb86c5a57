/*
 * Checks the simple numbered custom fields and the advanced custom fields. PolaczZPolamiAdv
 * defines five advanced fields of different kinds and loads them into
 * WyszukiwaczUstawienia.PolaAdv before any item is made. Cells named "Pole Adv - <name>" are then
 * expected to store typed values or dictionary keys in WartosciPolAdv, keyed by the item. Bad
 * values and unknown field names are expected to report errors and write nothing.
 */
using System;
using InsERT.Moria.Magazyny;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Sfera;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class PolaWlasneTests
    {
        /// <summary>
        /// The key of the single SQL-dictionary entry. It is created once per run and compared
        /// against the stored value.
        /// </summary>
        static readonly Guid Dostawa = Guid.NewGuid();

        /// <summary>
        /// The five fields cover text, integer, a custom dictionary with entry 7 "Lato", an SQL
        /// scalar dictionary keyed by Dostawa, and a system dictionary over the database's
        /// warehouses.
        /// </summary>
        static Uchwyt PolaczZPolamiAdv()
        {
            var sfera = Polacz();
            sfera.Baza.Dodaj(new ZaawansowanePoleWlasne { Nazwa = "Kolor", Typ = TypSkalarnyZaawansowanegoPolaWlasnego.Tekst });
            sfera.Baza.Dodaj(new ZaawansowanePoleWlasne { Nazwa = "Sztuk w paczce", Typ = TypSkalarnyZaawansowanegoPolaWlasnego.LiczbaCalkowita });
            sfera.Baza.Dodaj(new ZaawansowanePoleWlasne
            {
                Nazwa = "Sezon",
                RodzajSlownika = RodzajSlownikowegoZrodlaDanych.SlownikWlasny,
                Slownik = new ZrodloSlownika<int, PozycjaSlownikaWlasnego> { Pozycje = { new PozycjaSlownikaWlasnego { Id = 7, Wartosc = "Lato" } } }
            });
            sfera.Baza.Dodaj(new ZaawansowanePoleWlasne
            {
                Nazwa = "Sposób dostawy",
                RodzajSlownika = RodzajSlownikowegoZrodlaDanych.SlownikSqlSkalarny,
                Slownik = new ZrodloSlownika<Guid, ElementSlownikowegoZrodlaDanych<Guid>> { Pozycje = { new ElementSlownikowegoZrodlaDanych<Guid> { Klucz = Dostawa, Wartosc = "Kurier" } } }
            });
            sfera.Baza.Dodaj(new ZaawansowanePoleWlasne
            {
                Nazwa = "Magazyn wysyłki",
                RodzajSlownika = RodzajSlownikowegoZrodlaDanych.SystemowySlownikzSubiekta,
                Slownik = new ZrodloSystemowe<Magazyn>(() => sfera.Baza.Tabela<Magazyn>())
            });
            // PolaAdv is loaded here, after Polacz. Polacz sets PolaAdv to null, so loading it
            // earlier would be lost.
            sfera.PodajObiektTypu<IZaawansowanePolaWlasne>().SprobujPobracZaawansowanePolaWlasne<Asortyment>(out WyszukiwaczUstawienia.PolaAdv);
            return sfera;
        }

        [Fact]
        public void PolaWlasneProsteIZaawansowane_ZapisaneWTowarze()
        {
            var sfera = PolaczZPolamiAdv();
            var asor = NowyTowar(sfera);

            // "Pole Własne 8" is set twice, and the second value " NULL " (with surrounding
            // spaces) clears it. The dictionary cells are given in lower case: "lato" should store
            // 7, "kurier" the Dostawa key, and "mag" the Id of warehouse MAG.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Pole Własne 1", "bawełna", "Pole Własne 8", "stare",
                "Pole Własne 8", " NULL ", "Pole Adv - Kolor", "czerwony", "Pole Adv - Sztuk w paczce", "6",
                "Pole Adv - Sezon", "lato", "Pole Adv - Magazyn wysyłki", "mag", "Pole Adv - Sposób dostawy", "kurier");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Equal("bawełna", t.PolaWlasne.PoleWlasne1);
            Assert.Null(t.PolaWlasne.PoleWlasne8);
            var adv = sfera.Baza.WartosciPolAdv[t];
            Assert.Equal("czerwony", adv["Kolor"]);
            Assert.Equal(6, adv["Sztuk w paczce"]);
            Assert.Equal(7, adv["Sezon"]);
            Assert.Equal(Dostawa, adv["Sposób dostawy"]);
            Assert.Equal(sfera.PodajObiektTypu<IMagazyny>().Znajdz("MAG").Dane.Id, adv["Magazyn wysyłki"]);
        }

        /// <summary>
        /// The three failures are a value missing from a custom dictionary, "2,5" for an integer
        /// field, and a field name that was never defined.
        /// </summary>
        [Theory]
        [InlineData("Pole Adv - Sezon", "zima", "Nie znaleziono w słowniku pola własnego wartości \"zima\"")]
        [InlineData("Pole Adv - Sztuk w paczce", "2,5", "przyjmuje liczbę całkowitą")]
        [InlineData("Pole Adv - Rozmiar", "XL", "Nie udało się wczytać pola zaawansowanego Rozmiar")]
        public void PoleAdv_ZlaWartosc_ZglaszaBladINicNieZapisuje(string pole, string wartosc, string blad)
        {
            var sfera = PolaczZPolamiAdv();
            var asor = NowyTowar(sfera);

            var bledy = Kolumny(ref asor, pole, wartosc);

            Assert.Contains("Błąd przy ustawianiu " + pole + ": ", bledy);
            Assert.Contains(blad, bledy);
            // A failed value must not leave any entry for the item in WartosciPolAdv.
            Assert.False(sfera.Baza.WartosciPolAdv.ContainsKey(asor.Dane));
        }
    }
}

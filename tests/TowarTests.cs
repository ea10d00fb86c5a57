/*
 * xUnit tests that fill a product record from pairs of column name and text value, as one imported
 * sheet row would, then save it and read it back through the connected session to check each
 * mapped property. Each test opens its own connection and builds or loads the product on it. Some
 * tests first set the static WyszukiwaczUstawienia options, and those options must be set before
 * Kolumny or ZnajdzCeche runs, because they decide whether a column applies.
 */
using System;
using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.Intrastat;
using InsERT.Moria.ModelDanych;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class TowarTests
    {
        [Fact]
        public void DanePodstawowe_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            // The two Nazwa append columns wrap the base name, giving "Nowa Koszulka XL". The
            // verbatim Opis holds a literal backslash-r-backslash-n, and the test expects it to
            // come back as Environment.NewLine with "!" appended. Aktywny "nie" is why the lookup
            // below searches Nieaktywne().
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Nazwa-DopiszPo", " XL", "Nazwa-DopiszPrzed", "Nowa ",
                "Opis", @"a\r\nb", "Opis-DopiszPo", "!", "Uwagi", "uwaga", "Strona WWW", "http://sklep.pl/t1",
                "Pełna Charakterystyka", "pełna", "Grupa", "Odzież", "Aktywny", "nie");
            Zapisz(asor);

            BezBledow(bledy);
            var t = sfera.PodajObiektTypu<IAsortymenty>().Dane.Nieaktywne().Single(a => a.Symbol == "T1");
            Assert.Equal("Nowa Koszulka XL", t.Nazwa);
            Assert.Equal("a" + Environment.NewLine + "b!", t.Opis);
            Assert.Equal("uwaga", t.Uwagi);
            Assert.Equal("http://sklep.pl/t1", t.StronaWWW);
            Assert.Equal("pełna", t.PelnaCharakterystyka);
            Assert.Equal("Odzież", t.Grupa.Nazwa);
            // A group name not yet in the database is expected to be created and saved as well.
            Assert.NotNull(sfera.PodajObiektTypu<IGrupyAsortymentu>().Znajdz("Odzież"));
        }

        [Fact]
        public void PodatkiIKasaFiskalna_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            // Rates are accepted as "8%" or as the fraction "0.05" and both resolve to a VAT rate
            // by symbol. Booleans are accepted as "tak", "1" or "TRUE", and word labels such as
            // "podlega" or "Wylicz rabat" map onto the enum values asserted below.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Stawka Vat Sprzedaży", "8%", "Stawka Vat Zakupu", "0.05",
                "PKWiU", "14.14.30", "Obrót Marża", "tak", "Odwrotne Obciążenie", "podlega", "Podzielona Płatność", "1",
                "Kod CN", "6109", "Grupa JPK", "gtu 05", "OtwartaCenaNaKasieFiskalnej", "1",
                "PrzeznaczonyDoWażeniaNaWadze", "TRUE", "Przy Zmianie Wartości Pozycji", "Wylicz rabat");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Equal("8", t.StawkaVatSprzedaz.Symbol);
            Assert.Equal("5", t.StawkaVatKupno.Symbol);
            Assert.Equal("14.14.30", t.PKWiU);
            Assert.True(t.PodlegaObrotowiVATMarza);
            Assert.Equal((byte)EOdwrotneObciazenieAsortymentu.ZastosujBezLimitu, t.PodlegaOdwrotnemuObciazeniu);
            Assert.Equal((byte)EPodzielonaPlatnosc.Podlega, t.PodlegaPodzielonejPlatnosci);
            Assert.Equal("6109", t.KodCN);
            Assert.Equal(16, t.GrupaAsortymentuJpkVat);
            Assert.True(t.OtwartaCena);
            Assert.True(t.PrzeznaczonyDoWazenia);
            Assert.Equal((byte)WyliczenieZWartosci.Rabat, t.WyliczenieZWartosci);
        }

        [Fact]
        public void PowiazaniaZInnymiTowarami_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var zamiennik = ZapisanyTowar(sfera, "Z1");
            ZapisanyTowar(sfera, "P1");
            ZapisanyTowar(sfera, "R1");
            sfera.Baza.Dodaj(new MinimalnaMarza { Nazwa = "Marża 15", Procent = 0.15m });
            var asor = NowyTowar(sfera);

            // Related products are found by symbol without regard to case ("z1" finds Z1). The
            // margin text "15%" matches the stored MinimalnaMarza whose Procent is 0.15.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Zamiennik", "z1", "Asortyment Powiązany", "P1",
                "Usługa Recyklingowa", "R1", "Dział Sprzedaży", "ODZ", "Minimalna marża", "15%");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Equal(new[] { zamiennik }, t.Zamienniki);
            Assert.Equal("P1", t.AsortymentPowiazany.Symbol);
            Assert.Equal("R1", t.UslugaRec.Symbol);
            // No department was added beforehand, yet the test expects exactly one with symbol
            // ODZ.
            Assert.Equal("ODZ", t.DzialySprzedazy.Single().Symbol);
            Assert.Equal("Marża 15", t.MinimalnaMarza.Nazwa);
        }

        [Fact]
        public void Flagi_NadanaZKomentarzem_AUsunietaPrzyAktualizacjiIImporcie()
        {
            var sfera = Polacz();
            sfera.Baza.Dodaj(new FlagaWlasna { Nazwa = "Promocja" });
            var asor = NowyTowar(sfera);

            // "promocja" finds the flag "Promocja" regardless of case, and the comment column is
            // stored in the flag header description.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Flaga-Nadaj", "promocja", "Flaga-NadajKomentarz", "do końca maja");
            Zapisz(asor);

            BezBledow(bledy);
            Assert.Equal("Promocja", Odczytaj(sfera, "T1").FlagaWlasna.Nazwa);
            Assert.Equal("do końca maja", Odczytaj(sfera, "T1").FlagHeader.Description);

            // Flag removal is tried only after switching to update mode and loading the saved T1,
            // so this part covers an existing product rather than a new one.
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.AktualizacjaIImport;
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            asor = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T1");
            BezBledow(Kolumny(ref asor, "Flaga-Usuń", "tak"));
            Zapisz(asor);
            Assert.Null(Odczytaj(sfera, "T1").FlagaWlasna);
        }

        [Fact]
        public void UsunTowar_WAktualizacjiIImporcie_TylkoDlaAktualizowanegoTowaru()
        {
            var sfera = Polacz();
            WyszukiwaczUstawienia.RodzajOperacji = ERodzajOperacji.AktualizacjaIImport;
            var asor = NowyTowar(sfera);
            // At this point RodzajOperacji is AktualizacjaIImport but RealizowanaOperacja has not
            // yet been set to Aktualizacja here, so deletion is refused with a message instead of
            // being flagged.
            Assert.Contains("pomijana przy imporcie", Wyszukiwacz.ZnajdzCeche("Usuń Towar", "1", ref asor).Bledy);

            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Aktualizacja;
            // Once the current operation is an update, the same column marks the product for
            // deletion through CzyUsunac.
            Assert.True(Wyszukiwacz.ZnajdzCeche("Usuń Towar", "1", ref asor).CzyUsunac);
        }

        [Fact]
        public void Cechy_DodaneIUsuniete()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            // Columns apply in order: two features are added, then "NOWOŚĆ" removes Nowość
            // regardless of case, leaving only Eko on the product.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Cecha", "Nowość", "Cecha", "Eko", "Cecha-Usuń", "NOWOŚĆ");
            Zapisz(asor);

            BezBledow(bledy);
            Assert.Equal("Eko", Odczytaj(sfera, "T1").Cechy.Single().Nazwa);
            // Removing the feature from the product keeps the feature itself in the database.
            Assert.NotNull(sfera.PodajObiektTypu<ICechyAsortymentu>().Znajdz("Nowość"));
        }

        [Fact]
        public void StanyMinimalnyIOptymalny_DlaWybranegoMagazynu()
        {
            var sfera = Polacz();
            var sklep = sfera.Baza.Dodaj(new Magazyn { Symbol = "M2", Nazwa = "Sklep" });
            var asor = NowyTowar(sfera);
            var w = Wiersz("Symbol", "T1", "Nazwa", "Koszulka", "StanDlaMagazynu", "Sklep", "StanMinimalny", "5", "StanOptymalny", "20,5");

            // The warehouse must be fixed from the whole row before the columns are applied, so
            // that the minimum and optimal stock values go to "Sklep". The comma in "20,5" is read
            // as a decimal separator.
            Wyszukiwacz.UstalWybranyMagazynStanow(w.Dane, w.Schemat);
            var bledy = Kolumny(ref asor, w);
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Equal(5m, t.StanyMinimalne.Single(s => s.Key == sklep).Value);
            Assert.Equal(20.5m, t.StanyOptymalne.Single(s => s.Key == sklep).Value);
        }

        [Fact]
        public void SklepInternetowyAukcjeISprzedazMobilna_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "DoSklepuInternetowego", "0",
                "DoSklepuInternetowego-EAN", "5901234123457", "DoSklepuInternetowego-BLOZ7", "1234567",
                "DoSerwisuAukcyjnego", "tak", "DoSprzedażyMobilnej", "1");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.True(t.SklepInternetowy);
            Assert.True(t.SerwisAukcyjny);
            Assert.True(t.SprzedazMobilna);
            // The EAN and BLOZ7 columns are stored as comparison-site attributes, EAN under type 2
            // and BLOZ7 under type 5.
            Assert.Equal("5901234123457", t.AtrybutyPorownywarekInternetowych.Single(a => a.Typ == 2).Wartosc);
            Assert.Equal("1234567", t.AtrybutyPorownywarekInternetowych.Single(a => a.Typ == 5).Wartosc);
        }

        [Fact]
        public void Intrastat_ZapisanyWTowarze()
        {
            var sfera = Polacz();
            sfera.Baza.Dodaj(new Panstwo { Nazwa = "Niemcy", KodPanstwaUE = "DE" });
            var asor = NowyTowar(sfera);

            // The country "de" is matched by its EU code, "sztuka" resolves to the unit with
            // symbol "szt.", and "ewidencyjna" selects the built-in record-price function.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "INTRASTAT-Uwzględniaj", "tak",
                "INTRASTAT-Domyślny kraj pochodzenia", "de", "INTRASTAT-Jm uzupełniająca", "sztuka",
                "INTRASTAT-Wartość statystyczna", "ewidencyjna", "INTRASTAT-Opis do deklaracji", "Koszulki bawełniane");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.True(t.UwzglednianyWIntrastacie);
            Assert.Equal("Niemcy", t.DomyslnePanstwoPochodzenia.Nazwa);
            Assert.Equal(1, t.SposobPobieraniaPanstwaPochodzenia);
            Assert.Equal("szt.", t.UzupelniajacaJednostkaMiaryAsortymentu.JednostkaMiary.Symbol);
            Assert.Same(WbudowaneFunkcjeWyliczaniaCenyStatystycznej.CenaEwidencyjna, t.FunkcjaWyliczaniaCenyStatystycznej);
            Assert.Equal("Koszulki bawełniane", t.OpisDoIntrastatu);
            Assert.Equal(0, t.SposobPobieraniaOpisuDoIntrastatu);
        }

        [Fact]
        public void PartieITerminyWaznosci_ZapisaneWTowarze()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Sposób rozbicia na partie", "Na jedną partię",
                "Unikalność kodu dostawy", "Unikalny w całej kartotece", "Przy braku kodu dostaw", "Blokuj",
                "Domyślny termin ważności (ilość dni)", "30", "Przy braku terminu ważności", "ostrzegaj");
            Zapisz(asor);

            BezBledow(bledy);
            var t = Odczytaj(sfera, "T1");
            Assert.Equal((byte)SposobRozbiciaNaPartie.NaJednaPartie, t.SposobRozbiciaNaPartie);
            Assert.Equal((byte)SprawdzajUnikalnoscNumeruPartii.WalidujWCalosci, t.SprawdzajUnikalnoscNumerowPartii);
            Assert.Equal((byte)WymagajNumeruPartii.Blokuj, t.WymagajNumeruPartii);
            Assert.True(t.TerminWaznosciKontrola);
            Assert.Equal(30, t.TerminWaznosciLiczbaDni);
            Assert.Equal((byte)WymagajTerminuWaznosciPartii.Ostrzegaj, t.WymagajTerminuWaznosciPartii);
        }
    }
}

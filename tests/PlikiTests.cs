/*
 * Checks image and attachment columns whose cells hold local file paths. Each test instance gets
 * its own temporary directory. Plik writes the given bytes to a file there and returns its path
 * for use as a cell value, and Dispose deletes the directory with its contents after the test. The
 * attachment test also covers when attachments may be added and how one attachment is shared
 * between items.
 */
using System;
using System.IO;
using System.Linq;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class PlikiTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named directory per instance keeps the files of different tests apart.
        /// </summary>
        readonly string katalog = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        string Plik(string nazwa, params byte[] zawartosc)
        {
            var sciezka = Path.Combine(katalog, nazwa);
            File.WriteAllBytes(sciezka, zawartosc);
            return sciezka;
        }

        public void Dispose()
        {
            Directory.Delete(katalog, true);
        }

        [Fact]
        public void Zdjecia_ZPlikuLokalnego_OstatnieGlowne()
        {
            var sfera = Polacz();
            var asor = NowyTowar(sfera);

            // The plain image is given first and the main image second, with an upper-case ".JPG"
            // extension. The assertions expect both kept in that order, with only the second
            // marked Podstawowe.
            var bledy = Kolumny(ref asor, "Symbol", "T1", "Nazwa", "Koszulka", "Zdjęcie", Plik("x.png", 1, 2, 3),
                "Zdjęcie Główne", Plik("przod.JPG", 4, 5));
            Zapisz(asor);

            BezBledow(bledy);
            var zdjecia = Odczytaj(sfera, "T1").Zdjecia;
            Assert.Equal(new byte[] { 1, 2, 3 }, zdjecia[0].Zawartosc);
            Assert.Equal(new byte[] { 4, 5 }, zdjecia[1].Zawartosc);
            Assert.Equal(new[] { false, true }, zdjecia.Select(z => z.Podstawowe));
        }

        [Fact]
        public void Zalacznik_TylkoDlaZapisanegoTowaru_ZNazwaOpisemIKategoria()
        {
            var sfera = Polacz();
            sfera.Baza.Dodaj(new KategoriaElementuBibliotekiDokumentow { Nazwa = "Instrukcje" });
            // The category cell "instrukcje" is expected to match the stored category "Instrukcje"
            // despite the different case.
            var w = Wiersz("Symbol", "T1", "Nazwa", "Koszulka", "Załącznik-Link", Plik("instrukcja.pdf", 9, 8),
                "Załącznik-Nazwa", "Instrukcja prania", "Załącznik-Opis", "PDF", "Załącznik-Kategoria", "instrukcje");
            var asor = NowyTowar(sfera);
            Kolumny(ref asor, w);

            // Applied before the first save, the attachment is refused with an error. After
            // saving, the same row succeeds.
            var przedZapisem = Wyszukiwacz.Dodaj_DodajZalacznik(ref asor, w.Dane, w.Schemat);
            Zapisz(asor);
            var poZapisie = Wyszukiwacz.Dodaj_DodajZalacznik(ref asor, w.Dane, w.Schemat);
            Zapisz(asor);
            // The same row is then applied to a second saved item, T2. The assertion at the end
            // expects both items to point to the very same Zalacznik object rather than a copy.
            ZapisanyTowar(sfera, "T2");
            var drugi = sfera.PodajObiektTypu<IAsortymenty>().Znajdz("T2");
            BezBledow(Wyszukiwacz.Dodaj_DodajZalacznik(ref drugi, w.Dane, w.Schemat).Bledy);

            Assert.Contains("Załączniki można dodać tylko podczas aktualizacji towaru", przedZapisem.Bledy);
            BezBledow(poZapisie.Bledy);
            var zalacznik = Odczytaj(sfera, "T1").BibliotekaZalacznikow.Single().Zalacznik;
            Assert.Equal("Instrukcja prania", zalacznik.Nazwa);
            Assert.Equal("PDF", zalacznik.Opis);
            Assert.Equal("Instrukcje", zalacznik.Kategoria.Nazwa);
            Assert.Equal(new byte[] { 9, 8 }, zalacznik.Zawartosc);
            Assert.Same(zalacznik, Odczytaj(sfera, "T2").BibliotekaZalacznikow.Single().Zalacznik);
        }
    }
}

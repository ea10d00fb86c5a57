using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;
using InsERT.Mox.Product;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Nexo_Import_Towarow_XLS.Tests
{
    /// <summary>One spreadsheet row and its mapping: column i holds Wartosci[i] and is mapped to Pola[i].</summary>
    class Wiersz
    {
        public DataRow Dane;
        public List<DGVRow> Schemat;
        public string[] Pola, Wartosci;
    }

    static class Pomocnik
    {
        /// <summary>Connects to a fresh database as UruchomSfere does and hands it over as the workers do.</summary>
        public static Uchwyt Polacz()
        {
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("pl-PL");
            var sfera = new MenedzerPolaczen().Polacz(DanePolaczenia.Jawne("(local)", Guid.NewGuid().ToString()), ProductId.Subiekt);
            Assert.True(sfera.SprawdzHaslo("Szef", "szef"));
            Assert.True(sfera.ZalogujOperatora("Szef", "szef"));
            foreach (var p in typeof(WyszukiwaczUstawienia).GetProperties(BindingFlags.Public | BindingFlags.Static))
                p.SetValue(null, p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null);
            WyszukiwaczUstawienia.PolaAdv = null;
            Rozszerzenia.bledy = null;
            Wyszukiwacz.Ustaw(sfera);
            var bezMagazynu = Wiersz("StanDlaMagazynu", "");
            Wyszukiwacz.UstalWybranyMagazynStanow(bezMagazynu.Dane, bezMagazynu.Schemat);
            return sfera;
        }

        /// <summary>A new item prepared as DodajTowar prepares it.</summary>
        public static IAsortyment NowyTowar(Uchwyt sfera, bool komplet = false)
        {
            var asor = sfera.PodajObiektTypu<IAsortymenty>().Utworz();
            var rodzaje = sfera.PodajObiektTypu<IRodzajeAsortymentu>().DaneDomyslne;
            var szablony = sfera.PodajObiektTypu<ISzablonyAsortymentu>().DaneDomyslne;
            WyszukiwaczUstawienia.RealizowanaOperacja = ERodzajDokonywanejOperacji.Dodawanie;
            asor.Dane.Rodzaj = komplet ? rodzaje.Komplet : rodzaje.Towar;
            asor.WypelnijNaPodstawieSzablonu(komplet ? szablony.Komplet : szablony.Towar);
            return asor;
        }

        /// <summary>A saved item with this symbol and name, made through the program's Symbol and Nazwa fields.</summary>
        public static Asortyment ZapisanyTowar(Uchwyt sfera, string symbol, string nazwa = "Towar")
        {
            var asor = NowyTowar(sfera);
            Kolumny(ref asor, Wiersz("Symbol", symbol, "Nazwa", nazwa));
            Zapisz(asor);
            return asor.Dane;
        }

        /// <summary>Builds a row from pairs: field name, cell text, field name, cell text, ...</summary>
        public static Wiersz Wiersz(params string[] poleIWartosc)
        {
            var tabela = new DataTable();
            var w = new Wiersz
            {
                Pola = poleIWartosc.Where((_, i) => i % 2 == 0).ToArray(),
                Wartosci = poleIWartosc.Where((_, i) => i % 2 == 1).ToArray(),
                Schemat = new List<DGVRow>()
            };
            for (int i = 0; i < w.Pola.Length; i++)
            {
                tabela.Columns.Add("k" + i);
                w.Schemat.Add(new DGVRow { ColExcel = "k" + i, Index = i, schemat = new SchematRow { WybranePole = w.Pola[i] } });
            }
            w.Dane = tabela.Rows.Add(w.Wartosci);
            return w;
        }

        /// <summary>Every column of the row through ZnajdzCeche, errors gathered as DodajTowar gathers them.</summary>
        public static string Kolumny(ref IAsortyment asor, Wiersz w)
        {
            var wynik = new WynikOperacji();
            for (int i = 0; i < w.Pola.Length; i++)
                wynik.DodajBledyPodOperacji(Wyszukiwacz.ZnajdzCeche(w.Pola[i], w.Wartosci[i], ref asor));
            return wynik.Bledy;
        }

        public static string Kolumny(ref IAsortyment asor, params string[] poleIWartosc)
        {
            return Kolumny(ref asor, Wiersz(poleIWartosc));
        }

        public static void Zapisz(IAsortyment asor)
        {
            Assert.True(asor.Zapisz(), string.Join("; ", asor.Bledy));
        }

        /// <summary>The stored item, read back through the manager.</summary>
        public static Asortyment Odczytaj(Uchwyt sfera, string symbol)
        {
            return sfera.PodajObiektTypu<IAsortymenty>().Dane.Wszystkie().Single(a => a.Symbol == symbol);
        }

        public static void BezBledow(string bledy)
        {
            Assert.True(string.IsNullOrEmpty(bledy), bledy);
        }
    }
}

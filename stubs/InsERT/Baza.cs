// Stand-in for the ERP's database: one in-memory database per server and database name within
// the process, filled on creation with the default entries that the program reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;

namespace InsERT.Moria.Sfera
{
    internal class Baza
    {
        static readonly Dictionary<string, Baza> bazy = new Dictionary<string, Baza>(StringComparer.OrdinalIgnoreCase);

        internal readonly string Nazwa;
        internal const string LoginOperatora = "Szef";
        internal const string HasloOperatora = "szef";
        readonly Dictionary<Type, IList> tabele = new Dictionary<Type, IList>();
        int ostatnieId;

        /// <summary>The advanced custom fields' values, per entity and field name.</summary>
        internal readonly Dictionary<object, Dictionary<string, object>> WartosciPolAdv = new Dictionary<object, Dictionary<string, object>>();

        internal readonly RodzajAsortymentu Towar, Usluga, Opakowanie, Komplet;
        internal readonly SzablonAsortymentu SzablonTowar, SzablonUsluga, SzablonOpakowanie, SzablonKomplet;
        internal readonly JednostkaMiary Sztuka;
        internal readonly StawkaVat Stawka23;

        Baza(string nazwa)
        {
            Nazwa = nazwa;
            Towar = Dodaj(new RodzajAsortymentu { Kod = 1 });
            Usluga = Dodaj(new RodzajAsortymentu { Kod = 2 });
            Opakowanie = Dodaj(new RodzajAsortymentu { Kod = 4 });
            Komplet = Dodaj(new RodzajAsortymentu { Kod = 8 });
            Sztuka = Dodaj(new JednostkaMiary { Symbol = "szt.", Nazwa = "sztuka" });
            Stawka23 = Dodaj(new StawkaVat { Symbol = "23", Nazwa = "23%" });
            Dodaj(new StawkaVat { Symbol = "8", Nazwa = "8%" });
            Dodaj(new StawkaVat { Symbol = "5", Nazwa = "5%" });
            Dodaj(new StawkaVat { Symbol = "0", Nazwa = "0%" });
            Dodaj(new StawkaVat { Symbol = "zw", Nazwa = "zwolniona" });
            SzablonTowar = Dodaj(new SzablonAsortymentu { JednostkaMiary = Sztuka, StawkaVat = Stawka23 });
            SzablonUsluga = Dodaj(new SzablonAsortymentu { JednostkaMiary = Sztuka, StawkaVat = Stawka23 });
            SzablonOpakowanie = Dodaj(new SzablonAsortymentu { JednostkaMiary = Sztuka, StawkaVat = Stawka23 });
            SzablonKomplet = Dodaj(new SzablonAsortymentu { JednostkaMiary = Sztuka, StawkaVat = Stawka23 });
            var pln = Dodaj(new Waluta { Symbol = "PLN", Nazwa = "złoty polski", PrecyzjaCeny = 2 });
            Dodaj(new Cennik { Tytul = "Podstawowy", Waluta = pln });
            Dodaj(new Magazyn { Symbol = "MAG", Nazwa = "Magazyn główny" });
            var mojaFirma = Dodaj(new Podmiot { NIP = "1234567890", NIPUE = "PL1234567890", MojaFirma = true });
            mojaFirma.Sygnatura.PelnaSygnatura = "MOJA FIRMA";
        }

        internal static Baza Pobierz(string serwer, string nazwa)
        {
            lock (bazy)
            {
                Baza baza;
                if (!bazy.TryGetValue(serwer + "\\" + nazwa, out baza))
                    bazy[serwer + "\\" + nazwa] = baza = new Baza(nazwa);
                return baza;
            }
        }

        internal List<T> Tabela<T>()
        {
            return (List<T>)Tabela(typeof(T));
        }

        IList Tabela(Type typ)
        {
            IList tabela;
            if (!tabele.TryGetValue(typ, out tabela))
                tabele[typ] = tabela = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(typ));
            return tabela;
        }

        /// <summary>Stores an entity without checking it (the default entries, and data that a test arranges).</summary>
        internal T Dodaj<T>(T encja)
        {
            var e = (IEncja)encja;
            if (e.Id == 0)
                e.Id = ++ostatnieId;
            var tabela = Tabela(encja.GetType());
            if (!tabela.Contains(encja))
                tabela.Add(encja);
            return encja;
        }

        /// <summary>The reasons why the entity can't be saved: an empty Symbol or Nazwa, or a symbol another entity holds.</summary>
        internal List<string> Waliduj(object encja)
        {
            var bledy = new List<string>();
            foreach (var nazwaPola in new[] { "Symbol", "Nazwa" })
            {
                var pole = encja.GetType().GetProperty(nazwaPola);
                if (pole != null && pole.PropertyType == typeof(string) && string.IsNullOrEmpty((string)pole.GetValue(encja)))
                    bledy.Add("Pole " + nazwaPola + " nie może być puste.");
            }
            var symbol = encja.GetType().GetProperty("Symbol");
            if (symbol != null && symbol.PropertyType == typeof(string))
            {
                var wartosc = (string)symbol.GetValue(encja);
                if (!string.IsNullOrEmpty(wartosc) && Tabela(encja.GetType()).Cast<object>().Any(e => e != encja && string.Equals((string)symbol.GetValue(e), wartosc, StringComparison.OrdinalIgnoreCase)))
                    bledy.Add("Symbol \"" + wartosc + "\" jest już zajęty.");
            }
            return bledy;
        }

        internal void Zapisz(object encja)
        {
            Dodaj(encja);
            switch (encja)
            {
                case Asortyment asortyment:
                    foreach (var jednostka in asortyment.JednostkiMiar.Where(j => j.Id == 0))
                        jednostka.Id = ++ostatnieId;
                    foreach (var model in Tabela<Model>().Where(m => m != asortyment.Model))
                        model.Asortymenty.Remove(asortyment);
                    asortyment.Model?.Asortymenty.Add(asortyment);
                    break;
                case CechaAsortymentu cecha:
                    foreach (var wlasciwosc in cecha.Wlasciwosci)
                        wlasciwosc.CechyAsortymentu.Add(cecha);
                    break;
                case Wlasciwosc wlasciwosc:
                    foreach (var cecha in wlasciwosc.CechyAsortymentu)
                        cecha.Wlasciwosci.Add(wlasciwosc);
                    break;
                case PozycjaCennika pozycja:
                    OdswiezPozycjeCennika(pozycja.Asortyment);
                    break;
                case Zalacznik _:
                    foreach (var asortyment in Tabela<Asortyment>())
                        OdswiezZalaczniki(asortyment);
                    break;
            }
        }

        internal void Usun(object encja)
        {
            Tabela(encja.GetType()).Remove(encja);
            WartosciPolAdv.Remove(encja);
            switch (encja)
            {
                case Asortyment asortyment:
                    Tabela<PozycjaCennika>().RemoveAll(p => p.Asortyment == asortyment);
                    foreach (var model in Tabela<Model>())
                        model.Asortymenty.Remove(asortyment);
                    foreach (var zalacznik in Tabela<Zalacznik>())
                        zalacznik.Powiazania.Remove(asortyment);
                    break;
                case PozycjaCennika pozycja:
                    OdswiezPozycjeCennika(pozycja.Asortyment);
                    break;
            }
        }

        void OdswiezPozycjeCennika(Asortyment asortyment)
        {
            if (asortyment == null)
                return;
            var pozycje = new Zbior<PozycjaCennika>();
            foreach (var pozycja in Tabela<PozycjaCennika>().Where(p => p.Asortyment == asortyment))
                pozycje.Add(pozycja);
            asortyment.PozycjeCennika = pozycje;
        }

        void OdswiezZalaczniki(Asortyment asortyment)
        {
            var powiazania = new Zbior<PowiazanieZalacznika>();
            foreach (var zalacznik in Tabela<Zalacznik>().Where(z => z.Powiazania.Contains(asortyment)))
                powiazania.Add(new PowiazanieZalacznika { Zalacznik = zalacznik });
            asortyment.BibliotekaZalacznikow = powiazania;
        }
    }
}

// Stand-in for the ERP's SDK (InsERT.Moria.PolaWlasne2): custom fields. The advanced fields'
// definitions and dictionaries live in the in-memory database; the values set through the
// accessor are kept there per entity.
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Sfera;

namespace InsERT.Moria.PolaWlasne2
{
    public interface IProstePolaWlasne
    {
    }

    public interface IZaawansowanePolaWlasne
    {
        /// <summary>The advanced fields defined for entities of type T; false when there are none.</summary>
        bool SprobujPobracZaawansowanePolaWlasne<T>(out IEnumerable<IZaawansowanePoleWlasne> pola);
    }

    public interface IZaawansowanePoleWlasne
    {
        string Nazwa { get; }
        TypSkalarnyZaawansowanegoPolaWlasnego Typ { get; }
        bool JestReferencjaDoSlownika { get; }
        RodzajSlownikowegoZrodlaDanych RodzajSlownika { get; }
        ISlownikoweZrodloDanych PobierzDefinicjeSlownika();
    }

    public interface ISlownikoweZrodloDanych
    {
        Type TypKlucza { get; }
        Type TypEncji { get; }
    }

    public interface ISlownikoweZrodloDanych<TKlucz> : ISlownikoweZrodloDanych
    {
    }

    public interface ISlownikoweZrodloDanych<TKlucz, TEncja> : ISlownikoweZrodloDanych<TKlucz>
    {
        IQueryable<TEncja> UtworzZapytanieLinqTypowane();
    }

    public class ElementSlownikowegoZrodlaDanych<TKlucz>
    {
        public TKlucz Klucz { get; internal set; }
        public string Wartosc { get; internal set; }
        internal bool Aktywna = true;
    }

    public class PozycjaSlownikaWlasnego
    {
        public int Id { get; internal set; }
        public string Wartosc { get; internal set; }
        public bool Aktywna { get; internal set; } = true;
    }

    public enum TypSkalarnyZaawansowanegoPolaWlasnego
    {
        Tekst,
        Znakowe255Znakow,
        Data,
        LiczbaCalkowita,
        LiczbaRzeczywista,
        WartoscLogiczna
    }

    public enum RodzajSlownikowegoZrodlaDanych
    {
        Ogolny,
        SlownikWlasny,
        SlownikSqlSkalarny,
        SystemowySlownikzSubiekta,
        Walutowe,
        Zlozona
    }

    public interface IPolaWlasneAdv2Accessor
    {
        void UstawWartoscTypuTekst(string pole, string wartosc);
        void UstawWartoscTypuData(string pole, DateTime? wartosc);
        void UstawWartoscTypuLiczbaCalkowita(string pole, int? wartosc);
        void UstawWartoscTypuLiczbaRzeczywista(string pole, decimal? wartosc);
        void UstawWartoscTypuLogicznego(string pole, bool? wartosc);
        IEnumerable<ElementSlownikowegoZrodlaDanych<int>> PobierzWartosciTypuSlownikWlasny(string pole, bool tylkoAktywne);
        void UstawWartoscTypuSlownikWlasny(string pole, int? klucz);
        IEnumerable<ElementSlownikowegoZrodlaDanych<int>> PobierzWartosciTypuSlownikWlasnySqlByInt(string pole, bool tylkoAktywne);
        void UstawWartoscTypuSlownikWlasnySqlByInt(string pole, int? klucz);
        IEnumerable<ElementSlownikowegoZrodlaDanych<Guid>> PobierzWartosciTypuSlownikWlasnySqlByGuid(string pole, bool tylkoAktywne);
        void UstawWartoscTypuSlownikWlasnySqlByGuid(string pole, Guid? klucz);
        IEnumerable<Waluta> PobierzWartosciTypuSlownikSystemowyWalut(string pole);
        void UstawWartoscTypuSlownikSystemowyWalut(string pole, int? id);
        IEnumerable<Magazyn> PobierzWartosciTypuSlownikSystemowyMagazynow(string pole);
        void UstawWartoscTypuSlownikSystemowyMagazynow(string pole, int? id);
        IEnumerable<RachunekBankowy> PobierzWartosciTypuSlownikSystemowyRachunkowBankowych(string pole);
        void UstawWartoscTypuSlownikSystemowyRachunkowBankowych(string pole, int? id);
    }

    /// <summary>An advanced custom field's definition, stored in the database.</summary>
    internal class ZaawansowanePoleWlasne : IZaawansowanePoleWlasne, IEncja
    {
        int IEncja.Id { get; set; }
        internal Type TypObiektu = typeof(Asortyment);
        public string Nazwa { get; set; }
        public TypSkalarnyZaawansowanegoPolaWlasnego Typ { get; set; }
        public RodzajSlownikowegoZrodlaDanych RodzajSlownika { get; set; }
        /// <summary>The field's dictionary, or null for a field that holds a plain value.</summary>
        internal ISlownikoweZrodloDanych Slownik;
        public bool JestReferencjaDoSlownika => Slownik != null;

        public ISlownikoweZrodloDanych PobierzDefinicjeSlownika()
        {
            return Slownik;
        }
    }

    /// <summary>A dictionary whose entries are kept in a list (an own dictionary, or the rows an SQL dictionary gives).</summary>
    internal class ZrodloSlownika<TKlucz, TEncja> : ISlownikoweZrodloDanych<TKlucz, TEncja>
    {
        internal readonly List<TEncja> Pozycje = new List<TEncja>();
        public Type TypKlucza => typeof(TKlucz);
        public Type TypEncji => typeof(TEncja);

        public IQueryable<TEncja> UtworzZapytanieLinqTypowane()
        {
            return new Zapytanie<TEncja>(Pozycje);
        }
    }

    /// <summary>A dictionary over one of the database's own tables (currencies, warehouses, bank accounts).</summary>
    internal class ZrodloSystemowe<TEncja> : ISlownikoweZrodloDanych<int, TEncja>
    {
        readonly Func<IEnumerable<TEncja>> pozycje;
        internal ZrodloSystemowe(Func<IEnumerable<TEncja>> pozycje)
        {
            this.pozycje = pozycje;
        }
        public Type TypKlucza => typeof(int);
        public Type TypEncji => typeof(TEncja);

        public IQueryable<TEncja> UtworzZapytanieLinqTypowane()
        {
            return new Zapytanie<TEncja>(pozycje());
        }
    }
}

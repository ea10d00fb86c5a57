// Stand-in for the ERP's SDK: the managers and business objects behind the interfaces, working on
// the in-memory database. Changes go to the entity at once; Zapisz checks it and stores it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.BibliotekaDokumentow;
using InsERT.Moria.BibliotekaZalacznikow;
using InsERT.Moria.CennikiICeny;
using InsERT.Moria.Flagi;
using InsERT.Moria.Klienci;
using InsERT.Moria.Magazyny;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Promocje;
using InsERT.Moria.Slowniki;
using InsERT.Moria.Waluty;
using InsERT.Moria.Zdjecia;
using InsERT.Mox.ObiektyBiznesowe;

namespace InsERT.Moria.Sfera
{
    internal class ObiektBiznesowy<T> : IObiektBiznesowy<T>
    {
        protected readonly Baza baza;
        readonly List<string> bledy = new List<string>();

        internal ObiektBiznesowy(Baza baza, T dane)
        {
            this.baza = baza;
            Dane = dane;
        }

        public T Dane { get; }
        public IEnumerable<string> Bledy => bledy;

        public bool Zapisz()
        {
            bledy.Clear();
            bledy.AddRange(baza.Waliduj(Dane));
            if (bledy.Count > 0)
                return false;
            baza.Zapisz(Dane);
            return true;
        }

        public void Usun()
        {
            baza.Usun(Dane);
        }

        public void WycofajZmiany()
        {
            bledy.Clear();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A manager of one table: its data, new objects, and a lookup by symbol or name.</summary>
    internal class Menedzer<TObiekt, TDane> : IMenedzer<TObiekt, TDane>, IDaneMenedzera<TDane> where TDane : class, new()
    {
        protected readonly Baza baza;
        readonly Func<TDane, TObiekt> obiekt;
        readonly Func<TDane, string> klucz;

        internal Menedzer(Baza baza, Func<TDane, string> klucz = null, Func<TDane, TObiekt> obiekt = null)
        {
            this.baza = baza;
            this.klucz = klucz;
            this.obiekt = obiekt ?? (d => (TObiekt)(object)new ObiektBiznesowy<TDane>(baza, d));
        }

        public IDaneMenedzera<TDane> Dane => this;

        public virtual IQueryable<TDane> Wszystkie()
        {
            return new Zapytanie<TDane>(baza.Tabela<TDane>());
        }

        public TObiekt Utworz()
        {
            return obiekt(new TDane());
        }

        public TObiekt Znajdz(TDane dane)
        {
            return dane == null ? default(TObiekt) : obiekt(dane);
        }

        /// <summary>The object whose symbol (or name) is the given text, ignoring case; null when there is none.</summary>
        public TObiekt Znajdz(string wartosc)
        {
            return Znajdz(ZnajdzDane(wartosc));
        }

        protected TDane ZnajdzDane(string wartosc)
        {
            return Wszystkie().FirstOrDefault(d => string.Equals(klucz(d), wartosc, StringComparison.OrdinalIgnoreCase));
        }
    }

    internal class Asortymenty : Menedzer<IAsortyment, Asortyment>, IAsortymenty, IDaneAsortymentow
    {
        internal Asortymenty(Baza baza) : base(baza, a => a.Symbol, a => new ObiektAsortymentu(baza, a)) { }

        IDaneAsortymentow IAsortymenty.Dane => this;

        public override IQueryable<Asortyment> Wszystkie()
        {
            return new Zapytanie<Asortyment>(baza.Tabela<Asortyment>().Where(a => a.Aktywny));
        }

        public IQueryable<Asortyment> Nieaktywne()
        {
            return new Zapytanie<Asortyment>(baza.Tabela<Asortyment>().Where(a => !a.Aktywny));
        }

        public Asortyment Pierwszy(Expression<Func<Asortyment, bool>> warunek)
        {
            return Wszystkie().FirstOrDefault(warunek);
        }

        public Asortyment WyszukajPoSymbolu(string symbol)
        {
            return ZnajdzDane(symbol);
        }
    }

    internal class JednostkiMiar : Menedzer<IObiektBiznesowy<JednostkaMiary>, JednostkaMiary>, IJednostkiMiar, IDaneJednostekMiar, IDaneDomyslneJednostekMiar
    {
        internal JednostkiMiar(Baza baza) : base(baza, j => j.Symbol) { }

        IDaneJednostekMiar IJednostkiMiar.Dane => this;
        public IDaneDomyslneJednostekMiar DaneDomyslne => this;
        public JednostkaMiary Sztuka => baza.Sztuka;

        public JednostkaMiary WyszukajPoSymbolu(string symbol)
        {
            return ZnajdzDane(symbol);
        }
    }

    internal class RodzajeAsortymentu : IRodzajeAsortymentu, IDaneDomyslneRodzajow
    {
        readonly Baza baza;
        internal RodzajeAsortymentu(Baza baza) { this.baza = baza; }
        public IDaneDomyslneRodzajow DaneDomyslne => this;
        public RodzajAsortymentu Towar => baza.Towar;
        public RodzajAsortymentu Usluga => baza.Usluga;
        public RodzajAsortymentu Opakowanie => baza.Opakowanie;
        public RodzajAsortymentu Komplet => baza.Komplet;
    }

    internal class SzablonyAsortymentu : ISzablonyAsortymentu, IDaneDomyslneSzablonow
    {
        readonly Baza baza;
        internal SzablonyAsortymentu(Baza baza) { this.baza = baza; }
        public IDaneDomyslneSzablonow DaneDomyslne => this;
        public SzablonAsortymentu Towar => baza.SzablonTowar;
        public SzablonAsortymentu Usluga => baza.SzablonUsluga;
        public SzablonAsortymentu Opakowanie => baza.SzablonOpakowanie;
        public SzablonAsortymentu Komplet => baza.SzablonKomplet;
    }

    internal class StawkiVat : Menedzer<IObiektBiznesowy<StawkaVat>, StawkaVat>, IStawkiVat, IDaneDomyslneStawekVat
    {
        internal StawkiVat(Baza baza) : base(baza) { }
        public IDaneDomyslneStawekVat DaneDomyslne => this;
        public StawkaVat Stawka23 => baza.Stawka23;
    }

    internal class Podmioty : Menedzer<IObiektBiznesowy<Podmiot>, Podmiot>, IPodmioty
    {
        internal Podmioty(Baza baza) : base(baza) { }

        public IObiektBiznesowy<Podmiot> ZnajdzMojaFirme()
        {
            return Znajdz(Wszystkie().FirstOrDefault(p => p.MojaFirma));
        }
    }

    internal class CechyAsortymentu : Menedzer<ICechaAsortymentu, CechaAsortymentu>, ICechyAsortymentu
    {
        internal CechyAsortymentu(Baza baza) : base(baza, c => c.Nazwa, c => new ObiektCechy(baza, c)) { }
    }

    internal class Wlasciwosci : Menedzer<IWlasciwosc, Wlasciwosc>, IWlasciwosci
    {
        internal Wlasciwosci(Baza baza) : base(baza, null, w => new ObiektWlasciwosci(baza, w)) { }
    }

    internal class Modele : Menedzer<IModel, Model>, IModele
    {
        internal Modele(Baza baza) : base(baza, null, m => new ObiektModelu(baza, m)) { }
    }

    internal class PozycjeCennika : Menedzer<IPozycjaCennika, PozycjaCennika>, IPozycjeCennika
    {
        internal PozycjeCennika(Baza baza) : base(baza, null, p => new ObiektPozycjiCennika(baza, p)) { }
    }

    internal class BibliotekaZalacznikow : Menedzer<IZalacznikWBibliotece, Zalacznik>, IBibliotekaZalacznikow
    {
        internal BibliotekaZalacznikow(Baza baza) : base(baza, null, z => new ObiektZalacznika(baza, z)) { }
    }

    internal class DzialySprzedazy : Menedzer<IObiektBiznesowy<DzialSprzedazy>, DzialSprzedazy>, IDzialySprzedazy
    {
        internal DzialySprzedazy(Baza baza) : base(baza, d => d.Symbol) { }
    }

    internal class GrupyAsortymentu : Menedzer<IObiektBiznesowy<GrupaAsortymentu>, GrupaAsortymentu>, IGrupyAsortymentu
    {
        internal GrupyAsortymentu(Baza baza) : base(baza, g => g.Nazwa) { }
    }

    internal class Magazyny : Menedzer<IObiektBiznesowy<Magazyn>, Magazyn>, IMagazyny
    {
        internal Magazyny(Baza baza) : base(baza, m => m.Symbol) { }
    }

    internal class Waluty : Menedzer<IObiektBiznesowy<Waluta>, Waluta>, IWaluty
    {
        internal Waluty(Baza baza) : base(baza, w => w.Symbol) { }
    }

    internal class JakosciDostaw : Menedzer<IObiektBiznesowy<JakoscDostawy>, JakoscDostawy>, IJakosciDostaw
    {
        internal JakosciDostaw(Baza baza) : base(baza) { }
    }

    internal class Cenniki : Menedzer<IObiektBiznesowy<Cennik>, Cennik>, ICenniki
    {
        internal Cenniki(Baza baza) : base(baza) { }
    }

    internal class Panstwa : Menedzer<IObiektBiznesowy<Panstwo>, Panstwo>, IPanstwa
    {
        internal Panstwa(Baza baza) : base(baza) { }
    }

    internal class FlagiWlasne : Menedzer<IObiektBiznesowy<FlagaWlasna>, FlagaWlasna>, IFlagiWlasne
    {
        internal FlagiWlasne(Baza baza) : base(baza) { }
    }

    internal class MinimalneMarze : Menedzer<IObiektBiznesowy<MinimalnaMarza>, MinimalnaMarza>, IMinimalneMarze
    {
        internal MinimalneMarze(Baza baza) : base(baza) { }
    }

    internal class KategorieElementuBibliotekiDokumentow : Menedzer<IObiektBiznesowy<KategoriaElementuBibliotekiDokumentow>, KategoriaElementuBibliotekiDokumentow>, IKategorieElementuBibliotekiDokumentow
    {
        internal KategorieElementuBibliotekiDokumentow(Baza baza) : base(baza) { }
    }

    internal class ProstePolaWlasne : IProstePolaWlasne
    {
    }

    internal class ZaawansowanePolaWlasne : IZaawansowanePolaWlasne
    {
        readonly Baza baza;
        internal ZaawansowanePolaWlasne(Baza baza) { this.baza = baza; }

        public bool SprobujPobracZaawansowanePolaWlasne<T>(out IEnumerable<IZaawansowanePoleWlasne> pola)
        {
            pola = baza.Tabela<ZaawansowanePoleWlasne>().Where(p => p.TypObiektu == typeof(T)).ToList();
            return pola.Any();
        }
    }

    internal class ObiektCechy : ObiektBiznesowy<CechaAsortymentu>, ICechaAsortymentu
    {
        internal ObiektCechy(Baza baza, CechaAsortymentu dane) : base(baza, dane) { }
    }

    internal class ObiektWlasciwosci : ObiektBiznesowy<Wlasciwosc>, IWlasciwosc
    {
        internal ObiektWlasciwosci(Baza baza, Wlasciwosc dane) : base(baza, dane) { }
    }

    internal class ObiektModelu : ObiektBiznesowy<Model>, IModel
    {
        internal ObiektModelu(Baza baza, Model dane) : base(baza, dane) { }

        public IGaleriaZdjecObiektu PobierzGalerieZdjec()
        {
            return new Galeria(Dane.Zdjecia);
        }
    }

    internal class ObiektPozycjiCennika : ObiektBiznesowy<PozycjaCennika>, IPozycjaCennika
    {
        internal ObiektPozycjiCennika(Baza baza, PozycjaCennika dane) : base(baza, dane) { }

        public void DodajDoCennika(Cennik cennik, Asortyment asortyment)
        {
            Dane.Cennik = cennik;
            Dane.Asortyment = asortyment;
        }
    }

    internal class ObiektZalacznika : ObiektBiznesowy<Zalacznik>, IZalacznikWBibliotece
    {
        internal ObiektZalacznika(Baza baza, Zalacznik dane) : base(baza, dane) { }

        public void Wczytaj(string sciezka)
        {
            Dane.Zawartosc = File.ReadAllBytes(sciezka);
            Dane.Nazwa = Path.GetFileNameWithoutExtension(sciezka);
        }

        public void DodajPowiazanie(Asortyment asortyment)
        {
            if (!Dane.Powiazania.Contains(asortyment))
                Dane.Powiazania.Add(asortyment);
        }

        public void UsunPowiazanie(Asortyment asortyment)
        {
            Dane.Powiazania.Remove(asortyment);
        }
    }

    internal class Galeria : IGaleriaZdjecObiektu
    {
        readonly List<Zdjecie> zdjecia;
        internal Galeria(List<Zdjecie> zdjecia) { this.zdjecia = zdjecia; }

        public void DodajZdjecie(string sciezka)
        {
            zdjecia.Add(new Zdjecie { Zawartosc = File.ReadAllBytes(sciezka) });
        }

        public void OdlaczZdjecie(IZdjecie zdjecie)
        {
            zdjecia.Remove((Zdjecie)zdjecie);
        }

        public IEnumerable<IZdjecie> PobierzZdjecia()
        {
            return zdjecia.ToList();
        }

        public void UstawJakoPodstawowe(IZdjecie zdjecie)
        {
            foreach (var z in zdjecia)
                z.Podstawowe = z == zdjecie;
        }
    }

    internal class ObiektAsortymentu : ObiektBiznesowy<Asortyment>, IAsortyment, IJednostkiMiaryAsortymentu, IZamiennikiAsortymentu
    {
        internal ObiektAsortymentu(Baza baza, Asortyment dane) : base(baza, dane)
        {
            Producent = new PodmiotyAsortymentu(dane, 1);
            Dostawcy = new PodmiotyAsortymentu(dane, 2);
            Odbiorcy = new PodmiotyAsortymentu(dane, 4);
        }

        public IJednostkiMiaryAsortymentu JednostkiMiary => this;
        public IProducentAsortymentu Producent { get; }
        public IDostawcyAsortymentu Dostawcy { get; }
        public IOdbiorcyAsortymentu Odbiorcy { get; }
        public IZamiennikiAsortymentu Zamienniki => this;

        public void Aktywuj()
        {
            Dane.Aktywny = true;
        }

        public void Deaktywuj()
        {
            Dane.Aktywny = false;
        }

        /// <summary>Gives the item the first free symbol of the form "A1", "A2", ...</summary>
        public void AutoSymbol()
        {
            var symbole = new HashSet<string>(baza.Tabela<Asortyment>().Select(a => a.Symbol), StringComparer.OrdinalIgnoreCase);
            int numer = 1;
            while (symbole.Contains("A" + numer))
                numer++;
            Dane.Symbol = "A" + numer;
        }

        public IGaleriaZdjecObiektu PobierzGalerieZdjec()
        {
            return new Galeria(Dane.Zdjecia);
        }

        public void UstawStanMinimalny(Magazyn magazyn, decimal ilosc)
        {
            Dane.StanyMinimalne[magazyn] = ilosc;
        }

        public void UstawStanOptymalny(Magazyn magazyn, decimal ilosc)
        {
            Dane.StanyOptymalne[magazyn] = ilosc;
        }

        /// <summary>A variant's name is its model's name followed by its feature values.</summary>
        public void WygenerujNazweWariantu()
        {
            if (Dane.Model != null)
                Dane.Nazwa = string.Join(" ", new[] { Dane.Model.Nazwa }.Concat(Dane.WlasciwosciAsortymentu.SelectMany(w => w.CechyAsortymentu).Select(c => c.Nazwa)));
        }

        /// <summary>A variant's description lists its properties with their feature values.</summary>
        public void WygenerujOpisWariantu()
        {
            if (Dane.Model != null)
                Dane.Opis = string.Join(", ", Dane.WlasciwosciAsortymentu.Select(w => w.Wlasciwosc.Nazwa + ": " + string.Join(" ", w.CechyAsortymentu.Select(c => c.Nazwa))));
        }

        /// <summary>Gives a new item the template's base unit and VAT rates where it has none.</summary>
        public void WypelnijNaPodstawieSzablonu(SzablonAsortymentu szablon)
        {
            if (Dane.PodstawowaJednostkaMiaryAsortymentu == null)
                DodajPodstawowaJednostkeMiary(szablon.JednostkaMiary);
            Dane.StawkaVatSprzedaz = Dane.StawkaVatSprzedaz ?? szablon.StawkaVat;
            Dane.StawkaVatKupno = Dane.StawkaVatKupno ?? szablon.StawkaVat;
        }

        public bool CzyJestZamiennikiem(Asortyment asortyment)
        {
            return Dane.Zamienniki.Contains(asortyment);
        }

        public void Dolacz(Asortyment asortyment)
        {
            if (!Dane.Zamienniki.Contains(asortyment))
                Dane.Zamienniki.Add(asortyment);
        }

        public void Odlacz(Asortyment asortyment)
        {
            Dane.Zamienniki.Remove(asortyment);
        }

        public void OdlaczWszystkie()
        {
            Dane.Zamienniki.Clear();
        }

        public JednostkaMiaryAsortymentu PobierzPodstawowaJednostkaMiary()
        {
            return Dane.PodstawowaJednostkaMiaryAsortymentu;
        }

        public void DodajPodstawowaJednostkeMiary(JednostkaMiary jednostka)
        {
            Dane.PodstawowaJednostkaMiaryAsortymentu = ZnajdzJednostkeMiary(jednostka) ?? DodajJednostkeMiary(jednostka, null, 1, 1);
        }

        public JednostkaMiaryAsortymentu ZnajdzJednostkeMiary(JednostkaMiary jednostka)
        {
            return Dane.JednostkiMiar.FirstOrDefault(j => j.JednostkaMiary == jednostka);
        }

        public JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiary doJednostki)
        {
            return DodajJednostkeMiary(jednostka, doJednostki, 1, 1);
        }

        public JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiaryAsortymentu doJednostki)
        {
            return DodajJednostkeMiary(jednostka, doJednostki.JednostkaMiary, 1, 1);
        }

        /// <summary>Adds the unit, liczbaNadrzednej of doJednostki making liczbaPodrzednej of it.</summary>
        public JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiary doJednostki, decimal liczbaPodrzednej, decimal liczbaNadrzednej)
        {
            if (ZnajdzJednostkeMiary(jednostka) != null)
                throw new InvalidOperationException("Asortyment ma już jednostkę miary " + jednostka.Symbol + ".");
            var nowa = new JednostkaMiaryAsortymentu { JednostkaMiary = jednostka };
            if (doJednostki != null)
                nowa.PrzelicznikJednostkiPodrzednej.Add(new PrzelicznikJednostki { JednostkaPodrzedna = doJednostki, LiczbaJednostkiPodrzednej = liczbaPodrzednej, LiczbaJednostkiNadrzednej = liczbaNadrzednej });
            Dane.JednostkiMiar.Add(nowa);
            return nowa;
        }

        public void UsunJednostkeMiary(JednostkaMiary jednostka)
        {
            var doUsuniecia = ZnajdzJednostkeMiary(jednostka);
            if (doUsuniecia == Dane.PodstawowaJednostkaMiaryAsortymentu)
                throw new InvalidOperationException("Nie można usunąć podstawowej jednostki miary.");
            Dane.JednostkiMiar.Remove(doUsuniecia);
        }
    }

    /// <summary>The item's entries for contractors of one role: 1 producer, 2 suppliers, 4 recipients.</summary>
    internal class PodmiotyAsortymentu : IProducentAsortymentu, IDostawcyAsortymentu, IOdbiorcyAsortymentu
    {
        readonly Asortyment asortyment;
        readonly int rola;

        internal PodmiotyAsortymentu(Asortyment asortyment, int rola)
        {
            this.asortyment = asortyment;
            this.rola = rola;
        }

        public DaneAsortymentuDlaPodmiotu Dodaj(Podmiot podmiot)
        {
            var dane = new DaneAsortymentuDlaPodmiotu { Podmiot = podmiot, Rola = rola };
            asortyment.DaneAsortymentuDlaPodmiotow.Add(dane);
            return dane;
        }

        public void Usun(Podmiot podmiot)
        {
            foreach (var dane in asortyment.DaneAsortymentuDlaPodmiotow.Where(d => d.Rola == rola && d.Podmiot.Id == podmiot.Id).ToList())
                asortyment.DaneAsortymentuDlaPodmiotow.Remove(dane);
        }

        public void Ustaw(Podmiot podmiot)
        {
            Usun();
            Dodaj(podmiot);
        }

        public void Usun()
        {
            foreach (var dane in asortyment.DaneAsortymentuDlaPodmiotow.Where(d => d.Rola == rola).ToList())
                asortyment.DaneAsortymentuDlaPodmiotow.Remove(dane);
        }

        /// <summary>The primary supplier's entry, or null once it is no longer among the item's entries.</summary>
        public DaneAsortymentuDlaPodmiotu Podstawowy
        {
            get { return asortyment.DaneAsortymentuDlaPodmiotow.Contains(asortyment.PodstawowyDostawca) ? asortyment.PodstawowyDostawca : null; }
            set { asortyment.PodstawowyDostawca = value; }
        }
    }

    /// <summary>Reads the dictionaries of an entity's advanced custom fields and keeps the values set.</summary>
    internal class DostepDoPolWlasnych : IPolaWlasneAdv2Accessor
    {
        readonly Baza baza;
        readonly object encja;

        internal DostepDoPolWlasnych(Baza baza, object encja)
        {
            this.baza = baza;
            this.encja = encja;
        }

        ZaawansowanePoleWlasne Pole(string pole)
        {
            var definicja = baza.Tabela<ZaawansowanePoleWlasne>().FirstOrDefault(p => p.Nazwa == pole && p.TypObiektu == encja.GetType());
            if (definicja == null)
                throw new ArgumentException("Nie ma pola własnego \"" + pole + "\".");
            return definicja;
        }

        void Ustaw(string pole, object wartosc)
        {
            Pole(pole);
            Dictionary<string, object> wartosci;
            if (!baza.WartosciPolAdv.TryGetValue(encja, out wartosci))
                baza.WartosciPolAdv[encja] = wartosci = new Dictionary<string, object>();
            wartosci[pole] = wartosc;
        }

        IEnumerable<TEncja> Pozycje<TKlucz, TEncja>(string pole)
        {
            return ((ISlownikoweZrodloDanych<TKlucz, TEncja>)Pole(pole).PobierzDefinicjeSlownika()).UtworzZapytanieLinqTypowane().ToList();
        }

        IEnumerable<ElementSlownikowegoZrodlaDanych<TKlucz>> Elementy<TKlucz>(string pole, bool tylkoAktywne)
        {
            return Pozycje<TKlucz, ElementSlownikowegoZrodlaDanych<TKlucz>>(pole).Where(e => e.Aktywna || !tylkoAktywne).ToList();
        }

        public void UstawWartoscTypuTekst(string pole, string wartosc) => Ustaw(pole, wartosc);
        public void UstawWartoscTypuData(string pole, DateTime? wartosc) => Ustaw(pole, wartosc);
        public void UstawWartoscTypuLiczbaCalkowita(string pole, int? wartosc) => Ustaw(pole, wartosc);
        public void UstawWartoscTypuLiczbaRzeczywista(string pole, decimal? wartosc) => Ustaw(pole, wartosc);
        public void UstawWartoscTypuLogicznego(string pole, bool? wartosc) => Ustaw(pole, wartosc);
        public void UstawWartoscTypuSlownikWlasny(string pole, int? klucz) => Ustaw(pole, klucz);
        public void UstawWartoscTypuSlownikWlasnySqlByInt(string pole, int? klucz) => Ustaw(pole, klucz);
        public void UstawWartoscTypuSlownikWlasnySqlByGuid(string pole, Guid? klucz) => Ustaw(pole, klucz);
        public void UstawWartoscTypuSlownikSystemowyWalut(string pole, int? id) => Ustaw(pole, id);
        public void UstawWartoscTypuSlownikSystemowyMagazynow(string pole, int? id) => Ustaw(pole, id);
        public void UstawWartoscTypuSlownikSystemowyRachunkowBankowych(string pole, int? id) => Ustaw(pole, id);

        public IEnumerable<ElementSlownikowegoZrodlaDanych<int>> PobierzWartosciTypuSlownikWlasny(string pole, bool tylkoAktywne)
        {
            return Pozycje<int, PozycjaSlownikaWlasnego>(pole).Where(p => p.Aktywna || !tylkoAktywne)
                .Select(p => new ElementSlownikowegoZrodlaDanych<int> { Klucz = p.Id, Wartosc = p.Wartosc }).ToList();
        }

        public IEnumerable<ElementSlownikowegoZrodlaDanych<int>> PobierzWartosciTypuSlownikWlasnySqlByInt(string pole, bool tylkoAktywne) => Elementy<int>(pole, tylkoAktywne);
        public IEnumerable<ElementSlownikowegoZrodlaDanych<Guid>> PobierzWartosciTypuSlownikWlasnySqlByGuid(string pole, bool tylkoAktywne) => Elementy<Guid>(pole, tylkoAktywne);
        public IEnumerable<Waluta> PobierzWartosciTypuSlownikSystemowyWalut(string pole) => Pozycje<int, Waluta>(pole);
        public IEnumerable<Magazyn> PobierzWartosciTypuSlownikSystemowyMagazynow(string pole) => Pozycje<int, Magazyn>(pole);
        public IEnumerable<RachunekBankowy> PobierzWartosciTypuSlownikSystemowyRachunkowBankowych(string pole) => Pozycje<int, RachunekBankowy>(pole);
    }
}

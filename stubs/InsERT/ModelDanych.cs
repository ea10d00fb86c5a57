// Stand-in for the ERP's SDK (InsERT.Moria.ModelDanych): the entities that the program reads and
// writes, with only the members it uses. Collections keep their order and ignore a second Add of
// the same object, as the ERP's entity sets do.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using InsERT.Moria.Zdjecia;

namespace InsERT.Moria.ModelDanych
{
    /// <summary>Every stored entity has an Id, given by the database on its first save.</summary>
    internal interface IEncja
    {
        int Id { get; set; }
    }

    internal class Zbior<T> : Collection<T>
    {
        protected override void InsertItem(int index, T item)
        {
            if (!Contains(item))
                base.InsertItem(index, item);
        }
    }

    public class Asortyment : IEncja
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public string Uwagi { get; set; }
        public string PelnaCharakterystyka { get; set; }
        public string StronaWWW { get; set; }
        public string PKWiU { get; set; }
        public string KodCN { get; set; }
        public bool IsInRecycleBin { get; set; }
        public RodzajAsortymentu Rodzaj { get; set; }
        public GrupaAsortymentu Grupa { get; set; }
        public Model Model { get; set; }
        public StawkaVat StawkaVatSprzedaz { get; set; }
        public StawkaVat StawkaVatKupno { get; set; }
        public bool PodlegaObrotowiVATMarza { get; set; }
        public byte PodlegaOdwrotnemuObciazeniu { get; set; }
        public byte PodlegaPodzielonejPlatnosci { get; set; }
        public int GrupaAsortymentuJpkVat { get; set; }
        public bool OtwartaCena { get; set; }
        public bool PrzeznaczonyDoWazenia { get; set; }
        public byte WyliczenieZWartosci { get; set; }
        public decimal CenaEwidencyjna { get; set; }
        public Waluta WalutaCenyEwidencyjnej { get; set; }
        public MinimalnaMarza MinimalnaMarza { get; set; }
        public Asortyment UslugaRec { get; set; }
        public Asortyment AsortymentPowiazany { get; set; }
        public int LiczbaDniDoRealizacjiDostawcy { get; set; }
        public int LiczbaDniDoRealizacjiOdbiorcy { get; set; }
        public bool StosujSymbolAsortymentuJakoDomyslnySymbolUDostawcy { get; set; }
        public byte SposobRozbiciaNaPartie { get; set; }
        public byte SprawdzajUnikalnoscNumerowPartii { get; set; }
        public byte WymagajNumeruPartii { get; set; }
        public bool TerminWaznosciKontrola { get; set; }
        public int TerminWaznosciLiczbaDni { get; set; }
        public byte WymagajTerminuWaznosciPartii { get; set; }
        public bool SklepInternetowy { get; set; }
        public bool SerwisAukcyjny { get; set; }
        public bool SprzedazMobilna { get; set; }
        public bool UwzglednianyWIntrastacie { get; set; }
        public byte SposobPobieraniaPanstwaPochodzenia { get; set; }
        public Panstwo DomyslnePanstwoPochodzenia { get; set; }
        public byte SposobPobieraniaOpisuDoIntrastatu { get; set; }
        public string OpisDoIntrastatu { get; set; }
        public FunkcjaWyliczaniaCenyStatystycznej FunkcjaWyliczaniaCenyStatystycznej { get; set; }
        public decimal DomyslnaIloscSprzedazy { get; set; }
        public decimal DomyslnaIloscZakupu { get; set; }
        public JednostkaMiaryAsortymentu PodstawowaJednostkaMiaryAsortymentu { get; internal set; }
        public JednostkaMiaryAsortymentu JednostkaSprzedazy { get; set; }
        public JednostkaMiaryAsortymentu JednostkaZakupu { get; set; }
        public JednostkaMiaryAsortymentu JednostkaPorownawcza { get; set; }
        public JednostkaMiaryAsortymentu UzupelniajacaJednostkaMiaryAsortymentu { get; set; }
        public PolaWlasneAsortymentu PolaWlasne { get; } = new PolaWlasneAsortymentu();
        public FlagHeader FlagHeader { get; private set; }

        FlagaWlasna flagaWlasna;
        /// <summary>Setting a flag opens its header (for the comment); clearing it drops both.</summary>
        public FlagaWlasna FlagaWlasna
        {
            get { return flagaWlasna; }
            set
            {
                flagaWlasna = value;
                FlagHeader = value == null ? null : FlagHeader ?? new FlagHeader();
            }
        }

        public ICollection<JednostkaMiaryAsortymentu> JednostkiMiar { get; } = new Zbior<JednostkaMiaryAsortymentu>();
        public ICollection<DaneAsortymentuDlaPodmiotu> DaneAsortymentuDlaPodmiotow { get; } = new Zbior<DaneAsortymentuDlaPodmiotu>();
        public ICollection<CechaAsortymentu> Cechy { get; } = new Zbior<CechaAsortymentu>();
        public ICollection<DzialSprzedazy> DzialySprzedazy { get; } = new Zbior<DzialSprzedazy>();
        public ICollection<SkladnikKompletu> SkladnikiKompletu { get; } = new Zbior<SkladnikKompletu>();
        public ICollection<Material> Materialy { get; } = new Zbior<Material>();
        public ICollection<AtrybutPorownywarekInternetowych> AtrybutyPorownywarekInternetowych { get; } = new Zbior<AtrybutPorownywarekInternetowych>();
        public ICollection<WlasciwoscAsortymentu> WlasciwosciAsortymentu { get; } = new Zbior<WlasciwoscAsortymentu>();
        // The database replaces these two lists rather than changing them, so a loop over them
        // survives the deletion of a price position or an attachment link.
        public ICollection<PozycjaCennika> PozycjeCennika { get; internal set; } = new Zbior<PozycjaCennika>();
        public ICollection<PowiazanieZalacznika> BibliotekaZalacznikow { get; internal set; } = new Zbior<PowiazanieZalacznika>();

        internal bool Aktywny = true;
        internal DaneAsortymentuDlaPodmiotu PodstawowyDostawca;
        internal List<Asortyment> Zamienniki = new List<Asortyment>();
        internal List<Zdjecie> Zdjecia = new List<Zdjecie>();
        internal Dictionary<Magazyn, decimal> StanyMinimalne = new Dictionary<Magazyn, decimal>();
        internal Dictionary<Magazyn, decimal> StanyOptymalne = new Dictionary<Magazyn, decimal>();

        /// <summary>The producer's entry (role 1, or 3), or null.</summary>
        public DaneAsortymentuDlaPodmiotu Producent()
        {
            return DaneAsortymentuDlaPodmiotow.FirstOrDefault(d => d.Rola == 1 || d.Rola == 3);
        }

        /// <summary>The suppliers' entries (role 2).</summary>
        public IEnumerable<DaneAsortymentuDlaPodmiotu> Dostawcy()
        {
            return DaneAsortymentuDlaPodmiotow.Where(d => d.Rola == 2);
        }

        /// <summary>The lowest sales price entry of each unit that has one.</summary>
        public IEnumerable<HistorycznaCenaAsortymentu> NajnizszeCenySprzedazy()
        {
            return JednostkiMiar.Select(j => j.NajnizszaCenaSprzedazy()).Where(h => h != null).ToList();
        }
    }

    public class AtrybutPorownywarekInternetowych
    {
        public byte Typ { get; set; }
        public string Wartosc { get; set; }
    }

    public class FlagHeader
    {
        public string Description { get; set; }
    }

    public class PolaWlasneAsortymentu
    {
        public string PoleWlasne1 { get; set; }
        public string PoleWlasne2 { get; set; }
        public string PoleWlasne3 { get; set; }
        public string PoleWlasne4 { get; set; }
        public string PoleWlasne5 { get; set; }
        public string PoleWlasne6 { get; set; }
        public string PoleWlasne7 { get; set; }
        public string PoleWlasne8 { get; set; }
    }

    public class RodzajAsortymentu : IEncja
    {
        public int Id { get; set; }
        /// <summary>The kind's code: 1 goods, 2 service, 4 packaging, 8 kit.</summary>
        internal int Kod;

        public bool CzyKomplet()
        {
            return Kod == 8;
        }

        public bool CzyOpakowanie()
        {
            return Kod == 4;
        }
    }

    /// <summary>A template that WypelnijNaPodstawieSzablonu applies to a new item.</summary>
    public class SzablonAsortymentu : IEncja
    {
        int IEncja.Id { get; set; }
        internal JednostkaMiary JednostkaMiary;
        internal StawkaVat StawkaVat;
    }

    public class FunkcjaWyliczaniaCenyStatystycznej
    {
        internal string Nazwa;
    }

    public class JednostkaMiary : IEncja
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public int Precyzja { get; set; }
        public bool IsInRecycleBin { get; set; }
        public ICollection<AliasJednostkiMiary> Aliasy { get; } = new Zbior<AliasJednostkiMiary>();
    }

    public class AliasJednostkiMiary
    {
        public string Alias { get; set; }
        public JednostkaMiary JednostkaMiary { get; set; }
    }

    public class JednostkaMiaryAsortymentu
    {
        public int Id { get; internal set; }
        public JednostkaMiary JednostkaMiary { get; set; }
        public KodKreskowy PodstawowyKodKreskowy { get; set; }
        public ICollection<KodKreskowy> KodyKreskowe { get; } = new Zbior<KodKreskowy>();
        public ICollection<PrzelicznikJednostki> PrzelicznikJednostkiPodrzednej { get; } = new Zbior<PrzelicznikJednostki>();
        public ICollection<HistorycznaCenaAsortymentu> HistoryczneCeny { get; } = new Zbior<HistorycznaCenaAsortymentu>();
        public Asortyment OpakowanieZwrotne { get; set; }
        public bool SynchronizujZUrzadzeniem { get; set; }
        public string NazwaAsortymentuDlaUrzadzeniaFiskalnego { get; set; }
        public int KodPLU { get; set; }
        public string KodPLUTekst => KodPLU.ToString();
        public decimal? Masa { get; set; }
        public decimal? MasaNetto { get; set; }
        public bool MasaNettoTakaSamaJakBrutto { get; set; }
        public JednostkaMiary JednostkaMiaryMasy { get; set; }
        public JednostkaMiary JednostkaMiaryMasyNetto { get; set; }
        public decimal? Objetosc { get; set; }
        public JednostkaMiary JednostkaMiaryObjetosci { get; set; }
        public decimal? RozmiarWysokosc { get; set; }
        public decimal? RozmiarSzerokosc { get; set; }
        public decimal? RozmiarDlugosc { get; set; }
        public JednostkaMiary JednostkaMiaryRozmiaru { get; set; }

        /// <summary>The entry with the lowest net price among this unit's sales prices, or null.</summary>
        public HistorycznaCenaAsortymentu NajnizszaCenaSprzedazy()
        {
            return HistoryczneCeny.OrderBy(h => h.CenaNetto).FirstOrDefault();
        }
    }

    public class KodKreskowy
    {
        public string Kod { get; set; }
    }

    public class PrzelicznikJednostki
    {
        /// <summary>How many of the lower unit make LiczbaJednostkiNadrzednej of this one.</summary>
        internal decimal LiczbaJednostkiPodrzednej = 1;
        internal JednostkaMiary JednostkaPodrzedna;
        public decimal LiczbaJednostkiNadrzednej { get; set; } = 1;
    }

    public class HistorycznaCenaAsortymentu
    {
        public JednostkaMiaryAsortymentu JednostkaMiary { get; set; }
        public int JednostkaMiaryId => JednostkaMiary == null ? 0 : JednostkaMiary.Id;
        public decimal CenaNetto { get; set; }
        public decimal CenaBrutto { get; set; }
        public bool CenaWpisanaRecznie { get; set; }
    }

    public class DaneAsortymentuDlaPodmiotu
    {
        public Podmiot Podmiot { get; set; }
        /// <summary>1 producer, 2 supplier, 4 recipient.</summary>
        public int Rola { get; internal set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public string Uwagi { get; set; }
        public JakoscDostawy JakoscDostawy { get; set; }
        public int? SredniCzasDostawy { get; set; }
        public decimal CenaDeklarowana { get; set; }
        public bool CenaBrutto { get; set; }
        public Waluta WalutaCenyDeklarowanej { get; set; }
        public byte? RodzajDeklarowanegoRabatu { get; set; }
        public decimal RabatDeklarowany { get; set; }
    }

    public class SkladnikKompletu
    {
        public Asortyment Skladnik { get; set; }
        public JednostkaMiaryAsortymentu JednostkaMiaryAsortymentu { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Cena { get; set; }
        public bool BlokujIlosc { get; set; }
    }

    public class Material
    {
        public Asortyment AsortymentMaterialu { get; set; }
        public JednostkaMiaryAsortymentu JednostkaMiaryAsortymentu { get; set; }
        public decimal Ilosc { get; set; }
        public decimal Cena { get; set; }
        public bool BlokujIlosc { get; set; }
    }

    public class StawkaVat : IEncja
    {
        int IEncja.Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    public class Waluta : IEncja
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public int PrecyzjaCeny { get; set; }
    }

    public class Cennik : IEncja
    {
        public int Id { get; set; }
        public string Tytul { get; set; }
        public Waluta Waluta { get; set; }
    }

    public class PozycjaCennika : IEncja
    {
        int IEncja.Id { get; set; }
        public Cennik Cennik { get; internal set; }
        public Asortyment Asortyment { get; internal set; }
        public decimal CenaNetto { get; set; }
        public decimal CenaBrutto { get; set; }
        public decimal CenaKalkulacyjna { get; set; }
        public decimal SzacowanyKoszt { get; set; }
        public decimal RabatDomyslny { get; set; }
        public decimal RabatDopuszczalny { get; set; }
        public bool CenaSztywnaNaDokumencie { get; set; }
        public decimal IloscMinAsortymentu { get; set; }
    }

    public class MinimalnaMarza : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
        public decimal Procent { get; set; }
    }

    public class DzialSprzedazy : IEncja
    {
        int IEncja.Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    public class GrupaAsortymentu : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
    }

    public class CechaAsortymentu : IEncja
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public ICollection<Wlasciwosc> Wlasciwosci { get; } = new Zbior<Wlasciwosc>();
    }

    public class Wlasciwosc : IEncja
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
        public ICollection<CechaAsortymentu> CechyAsortymentu { get; } = new Zbior<CechaAsortymentu>();
    }

    public class WlasciwoscAsortymentu
    {
        public Wlasciwosc Wlasciwosc { get; set; }
        public bool Wymagana { get; set; }
        public bool Unikalna { get; set; }
        public ICollection<CechaAsortymentu> CechyAsortymentu { get; } = new Zbior<CechaAsortymentu>();
    }

    public class WlasciwoscModelu
    {
        public Wlasciwosc Wlasciwosc { get; set; }
        public bool Wymagana { get; set; }
        public bool Unikalna { get; set; }
        public CechaAsortymentu DomyslnaCechaAsortymentu { get; set; }
    }

    public class Model : IEncja
    {
        public int Id { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public Sygnatura Sygnatura { get; } = new Sygnatura();
        public ICollection<Asortyment> Asortymenty { get; } = new Zbior<Asortyment>();
        public ICollection<WlasciwoscModelu> WlasciwosciModelu { get; } = new Zbior<WlasciwoscModelu>();
        internal List<Zdjecie> Zdjecia = new List<Zdjecie>();
    }

    public class Sygnatura
    {
        public string PelnaSygnatura { get; set; }
    }

    public class Podmiot : IEncja
    {
        public int Id { get; set; }
        public Sygnatura Sygnatura { get; } = new Sygnatura();
        public string NIP { get; set; }
        public string NIPUE { get; set; }
        public string NIPSformatowany => NIP == null || NIP.Length != 10 ? NIP : NIP.Substring(0, 3) + "-" + NIP.Substring(3, 3) + "-" + NIP.Substring(6, 2) + "-" + NIP.Substring(8, 2);
        internal bool MojaFirma;
    }

    public class JakoscDostawy : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
    }

    public class FlagaWlasna : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
    }

    public class Panstwo : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
        public string KodPanstwaUE { get; set; }
    }

    public class Magazyn : IEncja
    {
        public int Id { get; set; }
        public string Symbol { get; set; }
        public string Nazwa { get; set; }
    }

    public class RachunekBankowy : IEncja
    {
        public int Id { get; set; }
        public string Numer { get; set; }
        public string Nazwa { get; set; }
    }

    public class KategoriaElementuBibliotekiDokumentow : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
    }

    public class Zalacznik : IEncja
    {
        int IEncja.Id { get; set; }
        public string Nazwa { get; set; }
        public string Opis { get; set; }
        public KategoriaElementuBibliotekiDokumentow Kategoria { get; set; }
        internal byte[] Zawartosc;
        internal List<Asortyment> Powiazania = new List<Asortyment>();
    }

    public class PowiazanieZalacznika
    {
        public Zalacznik Zalacznik { get; internal set; }
    }

    public enum EOdwrotneObciazenieAsortymentu
    {
        NieStosuj,
        ZastosujBezLimitu,
        ZastosujZLimitem
    }

    public enum EPodzielonaPlatnosc
    {
        NiePodlega,
        Podlega
    }

    public enum WyliczenieZWartosci
    {
        Cena,
        Ilosc,
        Rabat
    }

    public enum SposobRozbiciaNaPartie
    {
        NieRozbijaj,
        NaJednaPartie,
        NaPojedynczeJednostki,
        RecznieWprowadzanePartie
    }

    public enum SprawdzajUnikalnoscNumeruPartii
    {
        BrakSprawdzania,
        WalidujWCalosci,
        WalidujWObrebieAsortymentu
    }

    public enum WymagajNumeruPartii
    {
        NieRob,
        Ostrzegaj,
        Blokuj
    }

    public enum WymagajTerminuWaznosciPartii
    {
        NieRob,
        Ostrzegaj,
        Blokuj
    }
}

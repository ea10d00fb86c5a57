// Stand-in for the ERP's SDK (InsERT.Moria.Asortymenty): the item business object, its parts and
// the managers of items and of their dictionaries, with only the members the program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Zdjecia;
using InsERT.Mox.ObiektyBiznesowe;

namespace InsERT.Moria.Asortymenty
{
    public interface IAsortyment : IObiektBiznesowy<Asortyment>
    {
        IJednostkiMiaryAsortymentu JednostkiMiary { get; }
        IProducentAsortymentu Producent { get; }
        IDostawcyAsortymentu Dostawcy { get; }
        IOdbiorcyAsortymentu Odbiorcy { get; }
        IZamiennikiAsortymentu Zamienniki { get; }
        void Aktywuj();
        void Deaktywuj();
        void AutoSymbol();
        bool CzyJestZamiennikiem(Asortyment asortyment);
        IGaleriaZdjecObiektu PobierzGalerieZdjec();
        void UstawStanMinimalny(Magazyn magazyn, decimal ilosc);
        void UstawStanOptymalny(Magazyn magazyn, decimal ilosc);
        void WygenerujNazweWariantu();
        void WygenerujOpisWariantu();
        void WypelnijNaPodstawieSzablonu(SzablonAsortymentu szablon);
    }

    public interface IJednostkiMiaryAsortymentu
    {
        JednostkaMiaryAsortymentu PobierzPodstawowaJednostkaMiary();
        void DodajPodstawowaJednostkeMiary(JednostkaMiary jednostka);
        JednostkaMiaryAsortymentu ZnajdzJednostkeMiary(JednostkaMiary jednostka);
        JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiary doJednostki);
        JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiaryAsortymentu doJednostki);
        JednostkaMiaryAsortymentu DodajJednostkeMiary(JednostkaMiary jednostka, JednostkaMiary doJednostki, decimal liczbaPodrzednej, decimal liczbaNadrzednej);
        void UsunJednostkeMiary(JednostkaMiary jednostka);
    }

    public interface IProducentAsortymentu
    {
        void Ustaw(Podmiot podmiot);
        void Usun();
    }

    public interface IDostawcyAsortymentu
    {
        DaneAsortymentuDlaPodmiotu Dodaj(Podmiot podmiot);
        void Usun(Podmiot podmiot);
        DaneAsortymentuDlaPodmiotu Podstawowy { get; set; }
    }

    public interface IOdbiorcyAsortymentu
    {
        DaneAsortymentuDlaPodmiotu Dodaj(Podmiot podmiot);
        void Usun(Podmiot podmiot);
    }

    public interface IZamiennikiAsortymentu
    {
        void Dolacz(Asortyment asortyment);
        void Odlacz(Asortyment asortyment);
        void OdlaczWszystkie();
    }

    public interface IAsortymenty : IMenedzer<IAsortyment, Asortyment>
    {
        IDaneAsortymentow Dane { get; }
        /// <summary>The active item with this symbol, or null.</summary>
        IAsortyment Znajdz(string symbol);
    }

    public interface IDaneAsortymentow : IDaneMenedzera<Asortyment>
    {
        IQueryable<Asortyment> Nieaktywne();
        Asortyment Pierwszy(Expression<Func<Asortyment, bool>> warunek);
        Asortyment WyszukajPoSymbolu(string symbol);
    }

    public interface IRodzajeAsortymentu
    {
        IDaneDomyslneRodzajow DaneDomyslne { get; }
    }

    public interface IDaneDomyslneRodzajow
    {
        RodzajAsortymentu Towar { get; }
        RodzajAsortymentu Usluga { get; }
        RodzajAsortymentu Opakowanie { get; }
        RodzajAsortymentu Komplet { get; }
    }

    public interface ISzablonyAsortymentu
    {
        IDaneDomyslneSzablonow DaneDomyslne { get; }
    }

    public interface IDaneDomyslneSzablonow
    {
        SzablonAsortymentu Towar { get; }
        SzablonAsortymentu Usluga { get; }
        SzablonAsortymentu Opakowanie { get; }
        SzablonAsortymentu Komplet { get; }
    }

    public interface IJednostkiMiar : IMenedzer<IObiektBiznesowy<JednostkaMiary>, JednostkaMiary>
    {
        IDaneJednostekMiar Dane { get; }
        IDaneDomyslneJednostekMiar DaneDomyslne { get; }
    }

    public interface IDaneJednostekMiar : IDaneMenedzera<JednostkaMiary>
    {
        JednostkaMiary WyszukajPoSymbolu(string symbol);
    }

    public interface IDaneDomyslneJednostekMiar
    {
        JednostkaMiary Sztuka { get; }
    }

    public interface ICechaAsortymentu : IObiektBiznesowy<CechaAsortymentu>
    {
    }

    public interface ICechyAsortymentu : IMenedzer<ICechaAsortymentu, CechaAsortymentu>
    {
        IDaneMenedzera<CechaAsortymentu> Dane { get; }
        ICechaAsortymentu Znajdz(string nazwa);
    }

    public interface IWlasciwosc : IObiektBiznesowy<Wlasciwosc>
    {
    }

    public interface IWlasciwosci : IMenedzer<IWlasciwosc, Wlasciwosc>
    {
        IDaneMenedzera<Wlasciwosc> Dane { get; }
    }

    public interface IModel : IObiektBiznesowy<Model>
    {
        IGaleriaZdjecObiektu PobierzGalerieZdjec();
    }

    public interface IModele : IMenedzer<IModel, Model>
    {
        IDaneMenedzera<Model> Dane { get; }
    }

    public interface IDzialySprzedazy : IMenedzer<IObiektBiznesowy<DzialSprzedazy>, DzialSprzedazy>
    {
        IObiektBiznesowy<DzialSprzedazy> Znajdz(string symbol);
    }

    public interface IGrupyAsortymentu : IMenedzer<IObiektBiznesowy<GrupaAsortymentu>, GrupaAsortymentu>
    {
        IObiektBiznesowy<GrupaAsortymentu> Znajdz(string nazwa);
    }

    public interface IJakosciDostaw
    {
        IDaneMenedzera<JakoscDostawy> Dane { get; }
    }

    /// <summary>Kinds of the declared rebate, stored as a byte: KC=1, PC=2, KW=3, PW=4.</summary>
    public enum EProducenciDostawcyOdbiorcyRodzajRabatu : byte
    {
        KUpust = 1,
        PUpust = 2,
        KWartosciowy = 3,
        PWartosciowy = 4
    }
}

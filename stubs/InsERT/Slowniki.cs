// Stand-in for the ERP's SDK: the managers of price lists, contractors, warehouses, VAT rates,
// currencies, countries, flags, margins, document categories, attachments and pictures
// (InsERT.Moria.*), with only the members the program calls.
using System.Collections.Generic;
using InsERT.Moria.ModelDanych;
using InsERT.Mox.ObiektyBiznesowe;

namespace InsERT.Moria.CennikiICeny
{
    public interface ICenniki
    {
        IDaneMenedzera<Cennik> Dane { get; }
    }

    public interface IPozycjaCennika : IObiektBiznesowy<PozycjaCennika>
    {
        void DodajDoCennika(Cennik cennik, Asortyment asortyment);
    }

    public interface IPozycjeCennika : IMenedzer<IPozycjaCennika, PozycjaCennika>
    {
        IDaneMenedzera<PozycjaCennika> Dane { get; }
    }
}

namespace InsERT.Moria.Klienci
{
    public interface IPodmioty
    {
        IDaneMenedzera<Podmiot> Dane { get; }
        IObiektBiznesowy<Podmiot> ZnajdzMojaFirme();
    }

    public interface IPanstwa
    {
        IDaneMenedzera<Panstwo> Dane { get; }
    }
}

namespace InsERT.Moria.Magazyny
{
    public interface IMagazyny
    {
        IDaneMenedzera<Magazyn> Dane { get; }
        IObiektBiznesowy<Magazyn> Znajdz(string symbol);
    }
}

namespace InsERT.Moria.Slowniki
{
    public interface IStawkiVat
    {
        IDaneMenedzera<StawkaVat> Dane { get; }
        IDaneDomyslneStawekVat DaneDomyslne { get; }
    }

    public interface IDaneDomyslneStawekVat
    {
        StawkaVat Stawka23 { get; }
    }
}

namespace InsERT.Moria.Waluty
{
    public interface IWaluty
    {
        IDaneMenedzera<Waluta> Dane { get; }
        IObiektBiznesowy<Waluta> Znajdz(string symbol);
    }
}

namespace InsERT.Moria.Intrastat
{
    public static class WbudowaneFunkcjeWyliczaniaCenyStatystycznej
    {
        public static readonly FunkcjaWyliczaniaCenyStatystycznej ZWartosciFakturowej = new FunkcjaWyliczaniaCenyStatystycznej { Nazwa = "Z wartości fakturowej" };
        public static readonly FunkcjaWyliczaniaCenyStatystycznej CenaEwidencyjna = new FunkcjaWyliczaniaCenyStatystycznej { Nazwa = "Cena ewidencyjna" };
    }
}

namespace InsERT.Moria.Flagi
{
    public interface IFlagiWlasne
    {
        IDaneMenedzera<FlagaWlasna> Dane { get; }
    }
}

namespace InsERT.Moria.Promocje
{
    public interface IMinimalneMarze
    {
        IDaneMenedzera<MinimalnaMarza> Dane { get; }
    }
}

namespace InsERT.Moria.BibliotekaDokumentow
{
    public interface IKategorieElementuBibliotekiDokumentow
    {
        IDaneMenedzera<KategoriaElementuBibliotekiDokumentow> Dane { get; }
    }
}

namespace InsERT.Moria.BibliotekaZalacznikow
{
    public interface IZalacznikWBibliotece : IObiektBiznesowy<Zalacznik>
    {
        /// <summary>Reads the file into the attachment; its name becomes the attachment's name.</summary>
        void Wczytaj(string sciezka);
        void DodajPowiazanie(Asortyment asortyment);
        void UsunPowiazanie(Asortyment asortyment);
    }

    public interface IBibliotekaZalacznikow : IMenedzer<IZalacznikWBibliotece, Zalacznik>
    {
        IDaneMenedzera<Zalacznik> Dane { get; }
    }
}

namespace InsERT.Moria.Zdjecia
{
    public interface IZdjecie
    {
    }

    public interface IGaleriaZdjecObiektu
    {
        /// <summary>Reads the picture and adds it at the end of the gallery.</summary>
        void DodajZdjecie(string sciezka);
        void OdlaczZdjecie(IZdjecie zdjecie);
        IEnumerable<IZdjecie> PobierzZdjecia();
        void UstawJakoPodstawowe(IZdjecie zdjecie);
    }

    internal class Zdjecie : IZdjecie
    {
        internal byte[] Zawartosc;
        internal bool Podstawowe;
    }
}

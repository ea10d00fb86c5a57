// Stand-in for the ERP's SDK (InsERT.Moria.Sfera): connecting gives a handle over the in-memory
// database of that server and database name; the handle hands out the managers.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.BibliotekaDokumentow;
using InsERT.Moria.BibliotekaZalacznikow;
using InsERT.Moria.CennikiICeny;
using InsERT.Moria.Flagi;
using InsERT.Moria.Klienci;
using InsERT.Moria.Magazyny;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Promocje;
using InsERT.Moria.Slowniki;
using InsERT.Moria.Waluty;
using InsERT.Mox.Product;

namespace InsERT.Moria.Sfera
{
    public class DanePolaczenia
    {
        internal string Serwer, Baza, Uzytkownik, Haslo;
        internal bool AutentykacjaWindows;

        public static DanePolaczenia Jawne(string serwer, string baza)
        {
            return Jawne(serwer, baza, true, null, null);
        }

        public static DanePolaczenia Jawne(string serwer, string baza, bool autentykacjaWindows, string uzytkownik, string haslo)
        {
            return new DanePolaczenia { Serwer = serwer, Baza = baza, AutentykacjaWindows = autentykacjaWindows, Uzytkownik = uzytkownik, Haslo = haslo };
        }
    }

    public class MenedzerPolaczen
    {
        public Uchwyt Polacz(DanePolaczenia dane, ProductId produkt)
        {
            var polaczenie = new SqlConnectionStringBuilder { DataSource = dane.Serwer, InitialCatalog = dane.Baza, IntegratedSecurity = dane.AutentykacjaWindows };
            if (!dane.AutentykacjaWindows)
            {
                polaczenie.UserID = dane.Uzytkownik;
                polaczenie.Password = dane.Haslo;
            }
            return new Uchwyt(Baza.Pobierz(dane.Serwer, dane.Baza), polaczenie.ConnectionString);
        }
    }

    public class Uchwyt : IDisposable
    {
        internal readonly Baza Baza;
        readonly string parametryPolaczenia;
        readonly Dictionary<Type, object> obiekty;

        internal Uchwyt(Baza baza, string parametryPolaczenia)
        {
            Baza = baza;
            this.parametryPolaczenia = parametryPolaczenia;
            obiekty = new Dictionary<Type, object>
            {
                [typeof(IAsortymenty)] = new Asortymenty(baza),
                [typeof(IRodzajeAsortymentu)] = new RodzajeAsortymentu(baza),
                [typeof(ISzablonyAsortymentu)] = new SzablonyAsortymentu(baza),
                [typeof(IJednostkiMiar)] = new JednostkiMiar(baza),
                [typeof(ICechyAsortymentu)] = new CechyAsortymentu(baza),
                [typeof(IWlasciwosci)] = new Wlasciwosci(baza),
                [typeof(IModele)] = new Modele(baza),
                [typeof(IDzialySprzedazy)] = new DzialySprzedazy(baza),
                [typeof(IGrupyAsortymentu)] = new GrupyAsortymentu(baza),
                [typeof(IJakosciDostaw)] = new JakosciDostaw(baza),
                [typeof(ICenniki)] = new Cenniki(baza),
                [typeof(IPozycjeCennika)] = new PozycjeCennika(baza),
                [typeof(IPodmioty)] = new Podmioty(baza),
                [typeof(IPanstwa)] = new Panstwa(baza),
                [typeof(IMagazyny)] = new Magazyny(baza),
                [typeof(IStawkiVat)] = new StawkiVat(baza),
                [typeof(IWaluty)] = new Waluty(baza),
                [typeof(IFlagiWlasne)] = new FlagiWlasne(baza),
                [typeof(IMinimalneMarze)] = new MinimalneMarze(baza),
                [typeof(IKategorieElementuBibliotekiDokumentow)] = new KategorieElementuBibliotekiDokumentow(baza),
                [typeof(IBibliotekaZalacznikow)] = new BibliotekaZalacznikow(baza),
                [typeof(IProstePolaWlasne)] = new ProstePolaWlasne(),
                [typeof(IZaawansowanePolaWlasne)] = new ZaawansowanePolaWlasne(baza),
            };
        }

        public T PodajObiektTypu<T>()
        {
            object obiekt;
            if (!obiekty.TryGetValue(typeof(T), out obiekt))
                throw new NotSupportedException("Nieznany typ obiektu: " + typeof(T).FullName);
            return (T)obiekt;
        }

        public bool SprawdzHaslo(string login, string haslo)
        {
            return login == Baza.LoginOperatora && haslo == Baza.HasloOperatora;
        }

        public bool ZalogujOperatora(string login, string haslo)
        {
            return SprawdzHaslo(login, haslo);
        }

        /// <summary>The SQL connection's data; it is never opened, as there is no SQL server behind the stand-in.</summary>
        public SqlConnection PodajPolaczenie()
        {
            return new SqlConnection(parametryPolaczenia);
        }

        public IBibliotekaZalacznikow BibliotekaZalacznikow()
        {
            return PodajObiektTypu<IBibliotekaZalacznikow>();
        }

        public IPolaWlasneAdv2Accessor UtworzPolaWlasneAdv2Accessor(object encja, bool zapisujZEncja)
        {
            return new DostepDoPolWlasnych(Baza, encja);
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Checks bundle components and models with variants. The bundle test sends "Składnik-Dodaj" and
 * "Składnik-Usuń" cells through Kolumny to a bundle item and inspects the one component left after
 * saving. The model test calls Dodaj_Model to create a model from the row, then Dodaj_DoModelu to
 * attach an already saved item as its variant.
 */
using System.Linq;
using InsERT.Moria.Asortymenty;
using Xunit;
using static Nexo_Import_Towarow_XLS.Tests.Pomocnik;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class KompletyIModeleTests
    {
        [Fact]
        public void SkladnikiKompletu_DodaneIUsuniete()
        {
            var sfera = Polacz();
            ZapisanyTowar(sfera, "S1", "Skarpety");
            ZapisanyTowar(sfera, "S2", "Czapka");
            var asor = NowyTowar(sfera, komplet: true);

            // Cells take the form symbol:quantity:unit:price. S1 is added with 2.5, S2 is added,
            // "s2" in lower case removes S2, and "s1:3" repeats S1. The assertions expect one S1
            // component with quantity 3, while price 9.99 and unit "szt." are kept from the first
            // add.
            var bledy = Kolumny(ref asor, "Symbol", "K1", "Nazwa", "Zestaw", "Składnik-Dodaj", "S1:2.5:szt.:9.99",
                "Składnik-Dodaj", "S2", "Składnik-Usuń", "s2", "Składnik-Dodaj", "s1:3");
            Zapisz(asor);

            BezBledow(bledy);
            var skladnik = Odczytaj(sfera, "K1").SkladnikiKompletu.Single();
            Assert.Equal("S1", skladnik.Skladnik.Symbol);
            Assert.Equal(3m, skladnik.Ilosc);
            Assert.Equal(9.99m, skladnik.Cena);
            Assert.Equal("szt.", skladnik.JednostkaMiaryAsortymentu.JednostkaMiary.Symbol);
        }

        [Fact]
        public void ModelIWariant_ZapisaneZCechaWariantu()
        {
            var sfera = Polacz();
            ZapisanyTowar(sfera, "K-XL", "Koszulka robocza");
            var w = Wiersz("Model-Symbol", "M1", "Model-Nazwa", "Koszulka", "Model-Opis", "bawełna",
                "Model-UstawWariant", "K-XL", "Model-CechaWariantu", "Rozmiar:XL");

            // The model is created before the variant is attached. Its status is Dodano, while the
            // variant's is Zaktualizowano because K-XL already exists.
            var model = Wyszukiwacz.Dodaj_Model(w.Dane, w.Schemat);
            var wariant = Wyszukiwacz.Dodaj_DoModelu(w.Dane, w.Schemat);

            Assert.Equal(EStatusOperacji.Dodano, model.Status);
            BezBledow(model.Bledy);
            Assert.Equal(EStatusOperacji.Zaktualizowano, wariant.Status);
            BezBledow(wariant.Bledy);
            var m = sfera.PodajObiektTypu<IModele>().Dane.Wszystkie().Single();
            Assert.Equal("M1", m.Sygnatura.PelnaSygnatura);
            Assert.Equal("Koszulka", m.Nazwa);
            Assert.Equal("bawełna", m.Opis);
            Assert.Equal("Rozmiar", m.WlasciwosciModelu.Single().Wlasciwosc.Nazwa);
            var t = Odczytaj(sfera, "K-XL");
            Assert.Same(m, t.Model);
            Assert.Equal(new[] { t }, m.Asortymenty);
            // The variant's name is expected to be the model name plus the feature value from
            // "Rozmiar:XL": "Koszulka" + " " + "XL". The part before the colon becomes the model
            // property "Rozmiar".
            Assert.Equal("Koszulka XL", t.Nazwa);
            Assert.Equal("XL", t.WlasciwosciAsortymentu.Single().CechyAsortymentu.Single().Nazwa);
        }
    }
}

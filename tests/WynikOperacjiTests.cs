/*
 * Checks that WynikOperacji.DodajBledyPodOperacji appends another result's errors after a "\n",
 * and that empty, unset or null results leave the text unchanged.
 */
using Nexo_Import_Towarow_XLS;
using Xunit;

namespace Nexo_Import_Towarow_XLS.Tests
{
    public class WynikOperacjiTests
    {
        [Fact]
        public void DodajBledyPodOperacji_DopisujeBledyPoNowejLinii_APustyWynikNicNieDodaje()
        {
            var wynik = new WynikOperacji { Bledy = "pierwszy" };

            wynik.DodajBledyPodOperacji(new WynikOperacji { Bledy = "drugi" });
            wynik.DodajBledyPodOperacji(new WynikOperacji { Bledy = "" });
            wynik.DodajBledyPodOperacji(new WynikOperacji());
            wynik.DodajBledyPodOperacji(null);

            // Only "drugi" adds text, so no trailing separator appears.
            Assert.Equal("pierwszy\ndrugi", wynik.Bledy);
        }
    }
}

/*
 * Writes one imported spreadsheet row into nexo as price-list positions and kit membership for a
 * given assortment. Both methods map each column by its index to the field chosen for it in the
 * matching `dataGridView1` item. `dTable` columns and grid items must therefore line up one to one
 * and in the same order. `DodajCeny` goes through every price list, collects parsed values for
 * that list, then updates the position matching price list, assortment and minimum quantity, or
 * creates one. `DodajDoKompletu` reads the kit columns, then adds or updates this assortment as a
 * component of the named kit and saves the kit. Both catch their exceptions and return the
 * accumulated error text, which is empty when nothing went wrong.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsERT.Moria.Sfera;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using WinForms = System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
using InsERT.Moria.CennikiICeny;
using InsERT.Mox.ObiektyBiznesowe;
using System.Data.SqlClient;
using OfficeOpenXml;
using System.Data.Common;

namespace Nexo_Import_Towarow_XLS
{
	public partial class MainWindow : Window
	{
        private string DodajCeny(Asortyment asor, List<PozycjaCennika> pozycjeCennika, DataRow dTableRow)
        {
            // Threshold for discount values: anything above 1 is taken as a percent and divided by
            // 100, while values up to 1 are kept as fractions.
            int NS = 1;
            string result = "";
            try
            {
                // The list of price lists is materialised up front. Each pass handles one price
                // list, with all values and flags below reset for it.
                foreach (var cennik in managerCenniki.Dane.Wszystkie().ToList())
                {
                    // Each value has a matching flag that is set only when its column exists and
                    // its cell parsed. Only flagged values are written later, so blank or bad
                    // cells leave the stored value untouched.
                    decimal cenaNetto = new decimal();
                    bool cenaNettoB = false;
                    decimal cenaBrutto = new decimal();
                    bool cenaBruttoB = false;
                    decimal cenaKalk = new decimal();
                    bool cenaKalkB = false;
                    // Stays null when the row has no threshold column or the cell is blank; it is
                    // defaulted to 0 before the lookup.
                    decimal? prog = null;
                    decimal cenaKoszt = new decimal();
                    bool cenaKosztB = false;
                    decimal cenaSzacKoszt = new decimal();
                    bool cenaSzacKosztB = false;
                    decimal cenaRabatDom = new decimal();
                    bool cenaRabatDomB = false;
                    decimal cenaRabatDop = new decimal();
                    bool cenaRabatDopB = false;
                    bool? cenaSztywna = null;
                    bool cenaSztywnaB = false;
                    // Every column of the row is checked against every field name for this price
                    // list. `colInd` indexes both the row's items and `dataGridView1.Items`.
                    for (int colInd = 0; colInd < dTable.Columns.Count; colInd++)
                    {
                        // Normalises the cell text, e.g. "1 234.50 PLN" becomes "1234,50". Parsing
                        // then relies on the current culture accepting a comma as the decimal
                        // separator.
                        var colText = dTableRow.ItemArray[colInd].ToString();
                        colText = colText.Replace(".", ",").Replace("PLN", "").Replace(" ", "");
                        // Column mapping names are built from the price list title, so a column is
                        // matched only when its chosen field equals "Cennik <title> Netto"
                        // exactly.
                        if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Netto"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    // Rounded to the currency's price precision, halves away from
                                    // zero, e.g. precision 2 turns 12.345 into 12.35.
                                    cenaNetto = Math.Round(wynik, cennik.Waluta.PrecyzjaCeny, MidpointRounding.AwayFromZero);
                                    cenaNettoB = true;
                                }
                                else
                                {
                                    // A parse failure only appends a message; the flag stays false
                                    // and the loop continues with the next column.
                                    result += "Błąd przy odczycie ceny " + "Cennik " + cennik.Tytul + " Netto" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Brutto"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    cenaBrutto = Math.Round(wynik, cennik.Waluta.PrecyzjaCeny, MidpointRounding.AwayFromZero);
                                    cenaBruttoB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie ceny " + "Cennik " + cennik.Tytul + " Brutto" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Podstawa kalkulacji"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    cenaKalk = Math.Round(wynik, cennik.Waluta.PrecyzjaCeny, MidpointRounding.AwayFromZero);
                                    cenaKalkB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie ceny " + "Cennik " + cennik.Tytul + " Podstawa kalkulacji" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Próg cenowy"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    // The threshold is kept unrounded because it is compared for
                                    // equality with stored minimum quantities.
                                    prog = wynik;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Próg cenowy" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Koszt"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    cenaKoszt = Math.Round(wynik, cennik.Waluta.PrecyzjaCeny, MidpointRounding.AwayFromZero);
                                    cenaKosztB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Koszt" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Szacowany koszt"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if (decimal.TryParse(colText, out decimal wynik))
                                {
                                    cenaSzacKoszt = Math.Round(wynik, cennik.Waluta.PrecyzjaCeny, MidpointRounding.AwayFromZero);
                                    cenaSzacKosztB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Szacowany koszt" + "\n";
                                }
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Rabat domyślny"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if(Decimal.TryParse(colText, out decimal val))
                                {
                                    // Rounded to 4 places, then scaled: "15" becomes 0.15, "0,15"
                                    // stays 0.15, "1" stays 1 and "1,5" becomes 0.015.
                                    cenaRabatDom = Math.Round(val, 4, MidpointRounding.AwayFromZero);
                                    cenaRabatDom = cenaRabatDom > NS ? cenaRabatDom / 100 : cenaRabatDom;
                                    cenaRabatDomB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Rabat domyślny" + "\n";
                                }
                                
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Rabat dopuszczalny"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                if(Decimal.TryParse(colText,out decimal val))
                                {
                                    cenaRabatDop = Math.Round(val, 4, MidpointRounding.AwayFromZero);
                                    cenaRabatDop = cenaRabatDop > NS ? cenaRabatDop / 100 : cenaRabatDop;
                                    cenaRabatDopB = true;
                                }
                                else
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Rabat dopuszczalny" + "\n";
                                }
                                
                            }
                        }
                        else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("Cennik " + cennik.Tytul + " Blokada zmiany ceny"))
                        {
                            if (!String.IsNullOrWhiteSpace(colText))
                            {
                                try
                                {
                                    // Parse errors from `GetBoolValue` are caught per cell and
                                    // reported. The flag is set only when a value came back.
                                    cenaSztywna = Wyszukiwacz.GetBoolValue(colText, true);
                                    cenaSztywnaB = cenaSztywna.HasValue;
                                }
                                catch (Exception ex)
                                {
                                    result += "Błąd przy odczycie " + "Cennik " + cennik.Tytul + " Blokada zmiany ceny" + ": " + ex.Message + "\n";
                                }
                            }
                        }
                    }
                    // The threshold and the price-lock columns alone do not trigger a write. A row
                    // with only those filled changes nothing for this price list.
                    if (cenaNettoB || cenaBruttoB || cenaKalkB || cenaSzacKosztB || cenaKosztB || cenaRabatDopB || cenaRabatDomB)
                    {
                        try {
                            // A missing threshold means 0, so the lookup targets the position
                            // whose minimum quantity is 0.
                            if (prog == null)
                                prog = 0;
                            // Looks for an existing position of this assortment in this price list
                            // with exactly this minimum quantity; the first match is edited.
                            var daneCennik = from x in managerPozCen.Dane.Wszystkie()
                                             where x.Cennik.Id == cennik.Id && x.Asortyment.Id == asor.Id && x.IloscMinAsortymentu == prog
                                             select x;
                            var poz = daneCennik.FirstOrDefault();
                            if (poz != null)
                            {
                                // `Znajdz` opens the found position for editing, and `using`
                                // releases it whether or not the save succeeds.
                                using (var pozCen = managerPozCen.Znajdz(poz))
                                {
                                    if (cenaKalkB)
                                        pozCen.Dane.CenaKalkulacyjna = cenaKalk;
                                    // Both "Koszt" and "Szacowany koszt" write `SzacowanyKoszt`;
                                    // when both columns are filled, the later "Szacowany koszt"
                                    // assignment is the one kept.
                                    if (cenaKosztB)
                                        pozCen.Dane.SzacowanyKoszt = cenaKoszt;
                                    if (cenaNettoB)
                                        pozCen.Dane.CenaNetto = cenaNetto;
                                    if (cenaBruttoB)
                                        pozCen.Dane.CenaBrutto = cenaBrutto;
                                    if (cenaSzacKosztB)
                                        pozCen.Dane.SzacowanyKoszt = cenaSzacKoszt;
                                    // The allowed discount is assigned before the default one, so
                                    // the check below compares against the allowed discount from
                                    // the same row when it is present. Otherwise it compares
                                    // against the stored value.
                                    if (cenaRabatDopB)
                                        pozCen.Dane.RabatDopuszczalny = cenaRabatDop;
                                    if (cenaRabatDomB)
                                    {
                                        pozCen.Dane.RabatDomyslny = cenaRabatDom;
                                        if (pozCen.Dane.RabatDomyslny > pozCen.Dane.RabatDopuszczalny)
                                        {
                                            // This exception is rewrapped below and ends up in the
                                            // outer catch. The position is released unsaved, and
                                            // the remaining price lists are not processed.
                                            throw new Exception("Podawany rabat domyślny (" + pozCen.Dane.RabatDomyslny + ") jest wyższy niż dopuszczalny (" + pozCen.Dane.RabatDopuszczalny + "). Zwiększ najpierw rabat dopuszczalny.");
                                        }
                                    }   
                                    if (cenaSztywnaB)
                                        pozCen.Dane.CenaSztywnaNaDokumencie = (bool)cenaSztywna;
                                    // A failed save does not stop the loop. `WypiszBledy` is
                                    // called, then the text from `Rozszerzenia.getBledy` is
                                    // appended and the next price list is handled.
                                    if (!pozCen.Zapisz())
                                    {
                                        pozCen.WypiszBledy();
                                        result += "Błąd zapisu ceny " + cennik.Tytul + ": " + Rozszerzenia.getBledy();

                                    }
                                }
                            }
                            else
                            {
                                using (var nowaPozCen = managerPozCen.Utworz())
                                {
                                    // The new position is attached to the price list and
                                    // assortment before its fields are set.
                                    nowaPozCen.DodajDoCennika(cennik, asor);
                                    if (cenaKalkB)
                                        nowaPozCen.Dane.CenaKalkulacyjna = cenaKalk;
                                    if (cenaKosztB)
                                        nowaPozCen.Dane.SzacowanyKoszt = cenaKoszt;
                                    if (cenaNettoB)
                                        nowaPozCen.Dane.CenaNetto = cenaNetto;
                                    if (cenaBruttoB)
                                        nowaPozCen.Dane.CenaBrutto = cenaBrutto;
                                    if (cenaSzacKosztB)
                                        nowaPozCen.Dane.SzacowanyKoszt = cenaSzacKoszt;
                                    if (cenaRabatDopB)
                                        nowaPozCen.Dane.RabatDopuszczalny = cenaRabatDop;
                                    if (cenaRabatDomB)
                                    {
                                        nowaPozCen.Dane.RabatDomyslny = cenaRabatDom;
                                        if (nowaPozCen.Dane.RabatDomyslny > nowaPozCen.Dane.RabatDopuszczalny)
                                        {
                                            throw new Exception("Podawany rabat domyślny (" + nowaPozCen.Dane.RabatDomyslny + ") jest wyższy niż dopuszczalny (" + nowaPozCen.Dane.RabatDopuszczalny + "). Zwiększ najpierw rabat dopuszczalny.");
                                        }
                                    }
                                    if (cenaSztywnaB)
                                        nowaPozCen.Dane.CenaSztywnaNaDokumencie = (bool)cenaSztywna;
                                    // Storing the threshold lets a later import with the same
                                    // threshold find and update this position instead of creating
                                    // another.
                                    nowaPozCen.Dane.IloscMinAsortymentu = (decimal)prog;
                                    if (!nowaPozCen.Zapisz())
                                    {
                                        nowaPozCen.WypiszBledy();
                                        result += "Błąd zapisu cen dla cennika " + cennik.Tytul + ": " + Rozszerzenia.getBledy();
                                    }
                                }
                            }
                        } catch (Exception e)
                        {
                            // Adds the price list title to the message and passes it to the outer
                            // catch, which turns it into returned text.
                            throw new Exception("Błąd podczas ustawiania cen dla cennika" + cennik.Tytul + ": " + e.Message);
                        }
                       
                        
                    }
                }
            } catch(Exception e)
            {
                // Any exception, including rewrapped ones, lands here. The error is returned as
                // text, and price lists after the failing one are skipped.
                result += "Błąd podczas dodawania cen: " + e.Message;
            }
            return result;
        }


        /// <summary>
        /// Reads the kit columns of the row, finds the kit by symbol, adds or updates this
        /// assortment as its component, and saves the kit. Returns error text, which stays empty
        /// when no kit symbol is given or all steps succeed.
        /// </summary>
        private string DodajDoKompletu(ref IAsortyment asor, DataRow dTableRow)
        {
            var result = "";
            // Declared outside the try so the catch can release the opened kit on any failure.
            IAsortyment kompletPoz = null;
            try
            {
                var zKomplet = "";
                // Defaults used when a column is missing: quantity 1, and cost -1, which marks "no
                // cost" because only non-negative costs are written.
                var zKompletIlosc = Decimal.One;
                var zKompletKoszt = Decimal.MinusOne;
                bool? zKompletBlokada = null;
                string zKompletJm = null;
                // Uses the same index mapping between row columns and grid items as `DodajCeny`.
                for (var colInd = 0; colInd < dTable.Columns.Count; colInd++)
                {
                    if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("zKompletu"))
                    {
                        zKomplet = dTableRow[colInd].ToString().Trim();
                    }
                    else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("zKompletu-Ilość"))
                    {
                        try
                        {
                            // `TryParse` leaves 0 in the out value on failure, so the quantity is
                            // reset to 1. The message is appended without a newline, and
                            // processing continues.
                            if (!Decimal.TryParse(dTableRow[colInd].ToString().Trim().Replace(".", ","),
                                out zKompletIlosc)) { zKompletIlosc = Decimal.One; result += "Błędna wartość pola zKompletu-Ilość - wartość nie jest liczbą"; }
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Błąd podczas odczytu wartości pola zKompletu-Ilość " + e.Message);
                        }

                    }
                    else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("zKompletu-Koszt"))
                    {
                        try
                        {
                            // On failure the cost is reset to -1, so the component price is not
                            // written.
                            if (!Decimal.TryParse(dTableRow[colInd].ToString().Trim().Replace(".", ","),
                                out zKompletKoszt)) { zKompletKoszt = Decimal.MinusOne; result += "Błędna wartość pola zKompletu-Koszt - wartość nie jest liczbą"; }
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Błąd podczas odczytu wartości pola zKompletu-Koszt " + e.Message);
                        }
                    }
                    else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("zKompletu-Blokada Ilości"))
                    {
                        try
                        {
                            // The text is lowercased before conversion. A conversion exception is
                            // rewrapped and aborts the whole method through the outer catch.
                            zKompletBlokada = Wyszukiwacz.GetBoolValue(
                                dTableRow[colInd].ToString().Trim().Replace(".", ",").ToLower(),
                                true);
                        }
                        catch (Exception e)
                        {
                            throw new Exception("Błąd podczas odczytu wartości pola zKompletu-Blokada Ilości " + e.Message);
                        }
                    }
                    else if ((dataGridView1.Items[colInd] as DGVRow).schemat.WybranePole.Equals("zKompletu-Jm"))
                    {
                        zKompletJm = dTableRow[colInd].ToString().Trim();
                    }

                }

                // With no kit symbol nothing is looked up or saved, and the method returns
                // whatever parse messages were collected.
                if (!string.IsNullOrEmpty(zKomplet))
                {
                    var kompletType = managerRodzajuAsortymentu.DaneDomyslne.Komplet;
                    // The kit is matched by symbol case-insensitively, and the first match is
                    // used.
                    var kompletDane = managerAsor.Dane.Wszystkie().Where(x => x.Symbol.ToLower() == zKomplet.ToLower()).FirstOrDefault();
                    if (kompletDane == null)
                        throw new Exception("Komplet o symbolu \"" + zKomplet + "\" nie istnieje w bazie nexo");
                    // The found assortment must be of the default kit kind, otherwise it is
                    // reported as not being a kit.
                    if (kompletDane.Rodzaj.Id != kompletType.Id)
                        throw new Exception("Asortyment \"" + zKomplet + "\" nie jest kompletem");
                    kompletPoz = managerAsor.Znajdz(kompletDane);
                    var symbolSkladnika = asor.Dane.Symbol;
                    // The existing component is matched by an exact, case-sensitive symbol
                    // comparison, unlike the kit lookup above.
                    var skladnikKompletu = (from x in kompletPoz.Dane.SkladnikiKompletu
                                            where x.Skladnik.Symbol == symbolSkladnika
                                            select x).FirstOrDefault();
                    if (skladnikKompletu == null)
                    {
                        // The new component is added to the kit's collection and then linked to
                        // this assortment's data.
                        skladnikKompletu = new SkladnikKompletu();
                        kompletPoz.Dane.SkladnikiKompletu.Add(skladnikKompletu);
                        skladnikKompletu.Skladnik = asor.Dane;
                    }
                    // Always written, so when the quantity column is absent an existing
                    // component's quantity becomes 1.
                    skladnikKompletu.Ilosc = zKompletIlosc;
                    // Only non-negative costs are stored: 0 is written, while -1 from the default,
                    // or any negative cell value, leaves the price as it was.
                    if (zKompletKoszt >= 0)
                    {
                        skladnikKompletu.Cena = zKompletKoszt;
                    }

                    if (zKompletBlokada.HasValue)
                    {
                        skladnikKompletu.BlokujIlosc = zKompletBlokada.Value;
                    }

                    if (!String.IsNullOrEmpty(zKompletJm))
                    {
                        // The unit is searched only among this assortment's own units, matching
                        // symbol or name without regard to case.
                        var jm = (from x in asor.Dane.JednostkiMiar
                                 where x.JednostkaMiary.Symbol.ToLower() == zKompletJm.ToLower() ||
                                       x.JednostkaMiary.Nazwa.ToLower() == zKompletJm.ToLower()
                                 select x).FirstOrDefault();
                        if (jm == null)
                            throw new Exception("Asortyment \""+asor.Dane.Symbol+"\" nie posiada jednostki miary: \"" + zKompletJm + "\"");
                        skladnikKompletu.JednostkaMiaryAsortymentu = jm;
                    }

                    // On success the kit is released right away. On failure the errors are
                    // gathered, the kit is released and set to null so the catch does not release
                    // it again, and the error text is thrown.
                    if (kompletPoz.Zapisz())
                        kompletPoz?.Dispose();
                    else
                    {
                        kompletPoz.WypiszBledy();
                        var errLog = Rozszerzenia.getBledy();
                        kompletPoz?.Dispose();
                        kompletPoz = null;
                        throw new Exception(errLog);
                    }

                }
            }
            catch (Exception e)
            {
                // Releases the kit when any step failed before or during saving; unsaved changes
                // are dropped with it.
                kompletPoz?.Dispose();
                result += "Błąd podczas próby dodawania do kompletu: " + e.Message;
            }

            return result;
        }
    }
}

/*
 * Applies one spreadsheet cell to an assortment item's unit-of-measure data, choosing what to
 * change by the column name passed in `parametr`. Most columns change the item's base unit entry,
 * which is fetched through `PobierzPodstawowaJednostkaMiary()`. The other columns set the sales,
 * purchase and comparison units and the default quantities. Bad input usually only appends a
 * message to `wynikOperacji.Bledy` and leaves the field unchanged. Missing sales, purchase or
 * comparison units instead throw an exception to the caller. Global settings in
 * `WyszukiwaczUstawienia` change the behaviour: whether one unit is forced on every row, whether
 * the run adds or updates items, and which key finds existing items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using InsERT.Mox.ObiektyBiznesowe;
using InsERT.Moria.ModelDanych;
using ApiNexoDodatki2;
using System.Data;
using Microsoft.Win32;
using InsERT.Moria.Asortymenty;
using System.Globalization;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        /// <summary>
        /// Called once per cell, so one row calls it many times with the same `asor`. Column names
        /// it does not know fall through the switch and change nothing. Parse and lookup failures
        /// are collected as text in `wynikOperacji.Bledy`. Only the three unit-assignment columns
        /// near the end throw.
        /// </summary>
        public static void PrzeszukajJm(string parametr, String wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "JednostkaMiaryPodstawowa":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        // The global override replaces the cell text with the configured unit. It
                        // only runs when the cell is non-empty, so empty cells still produce the
                        // empty-value message below.
                        if (WyszukiwaczUstawienia.UstawWszystkimPozycjom == true) wartosc = WyszukiwaczUstawienia.UstawJmWszystkim;
                        // The match ignores case and accepts the unit's symbol, its name or any of
                        // its aliases. Units in the recycle bin are skipped, and the first match
                        // wins. For example, a cell "SZT" matches a unit whose symbol is "szt".
                        var jm = managerJednostekMiar.Dane.Wszystkie().FirstOrDefault(x => x.IsInRecycleBin == false && (x.Symbol.ToLower() == wartosc.ToLower() || x.Nazwa.ToLower() == wartosc.ToLower() || x.Aliasy.Any(a => a.Alias.ToLower() == wartosc.ToLower())));
                        if (jm != null)
                        {
                            asor.Dane.PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary = jm;
                        }else{
                            // A unit that does not exist yet is created on the fly, with both
                            // symbol and name set to the cell text. The `using` block disposes the
                            // business object once it has been saved or has failed.
                            using (var nowyObiekt = managerJednostekMiar.Utworz()) {
                                nowyObiekt.Dane.Symbol = wartosc;
                                nowyObiekt.Dane.Nazwa = wartosc;
                                // Precision 0 gives the new unit whole-number quantities.
                                nowyObiekt.Dane.Precyzja = 0;

                                // The new unit becomes the base unit only after a successful save,
                                // so the item never points at an unsaved unit.
                                if (nowyObiekt.Zapisz() == true) {
                                    asor.Dane.PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary = nowyObiekt.Dane;
                                }else{
                                    // The error text is read from `Rozszerzenia.getBledy()` before
                                    // `Rozszerzenia.bledy` is reset at the end of this branch.
                                    // Resetting it stops these errors from being repeated in the
                                    // message for the next failing cell.
                                    nowyObiekt.WypiszBledy();
                                    wynikOperacji.Bledy += "Nie udało się dodać JednostkaMiaryPodstawowa (" + Rozszerzenia.getBledy() + ").\n";
                                    // When new items are being added, a failed save falls back to
                                    // the default "Sztuka" unit as the base unit. During updates,
                                    // the item keeps whatever base unit it already had.
                                    if(WyszukiwaczUstawienia.RealizowanaOperacja == ERodzajDokonywanejOperacji.Dodawanie)
                                        asor.JednostkiMiary.DodajPodstawowaJednostkeMiary(managerJednostekMiar.DaneDomyslne.Sztuka);
                                    Rozszerzenia.bledy = null;
                                }
                            }
                        }

                    }else{
                        // An empty cell only records a notice and leaves the base unit untouched.
                        wynikOperacji.Bledy += "Pusta wartość JednostkaMiaryPodstawowa, zostanie zdefiniowana domyslna.\n";
                    }
                    break;
                case "JednostkaMiaryPodstawowa-KodKreskowy":
                    // `&&` binds tighter than `||`. The test reads as: adding, OR (updating AND
                    // the search key is not the barcode), and in either case a non-empty value.
                    // When updating with the barcode as the search key, the primary barcode is
                    // never rewritten by this column.
                    if ((WyszukiwaczUstawienia.RealizowanaOperacja == ERodzajDokonywanejOperacji.Dodawanie || WyszukiwaczUstawienia.RealizowanaOperacja == ERodzajDokonywanejOperacji.Aktualizacja && WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.KodKreskowy) && !string.IsNullOrEmpty(wartosc))
                    {
                        // When `GetUstawNull` reports a clearing request, the primary barcode is
                        // removed from the unit's list of codes and the primary reference is
                        // cleared.
                        if (GetUstawNull(wartosc, false))
                        {
                            InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jmPMPKK = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            if (jmPMPKK != null)
                            {
                                // The code is removed from `KodyKreskowe` first and then the
                                // primary pointer is set to null. This leaves neither a dangling
                                // primary code nor an orphan entry in the list.
                                KodKreskowy usunKod = jmPMPKK.PodstawowyKodKreskowy;
                                if (usunKod != null)
                                    jmPMPKK.KodyKreskowe.Remove(usunKod);
                                jmPMPKK.PodstawowyKodKreskowy = null;
                            }
                        }
                        else
                        {
                            InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jmPMPKK = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            // Barcodes read from a spreadsheet can arrive in exponent form. Any
                            // value containing an uppercase "E" is tried as a float-style integer,
                            // so "1E+3" becomes "1000".
                            if (wartosc?.Contains("E") ?? false)
                            {
                                long v = -1;
                                // Parsing uses the current culture. On any exception, `v` stays -1
                                // and the original text is kept, so real codes that contain the
                                // letter E pass through unchanged. A negative result also keeps
                                // the original text.
                                try { v = Int64.Parse(wartosc, NumberStyles.Float); } catch (Exception) { }
                                if (v > -1)
                                    wartosc = v.ToString();
                            }

                            // With no primary barcode yet, a code already in the list that matches
                            // ignoring case is promoted. Otherwise a new code is added and made
                            // primary. No duplicate entry is created either way.
                            if (jmPMPKK.PodstawowyKodKreskowy == null)
                            {
                                var znajdzkod = jmPMPKK.KodyKreskowe.Where(x => x.Kod.ToLower() == wartosc.ToLower()).FirstOrDefault();
                                if (znajdzkod != null)
                                {
                                    jmPMPKK.PodstawowyKodKreskowy = znajdzkod;
                                }
                                else
                                {
                                    var kod = new KodKreskowy();
                                    kod.Kod = wartosc;
                                    jmPMPKK.KodyKreskowe.Add(kod);
                                    jmPMPKK.PodstawowyKodKreskowy = kod;
                                }
                            }

                            // If a primary barcode already existed, its text is overwritten in
                            // place instead of adding another code. Right after the branch above,
                            // the texts already match, so nothing changes there.
                            if (jmPMPKK.PodstawowyKodKreskowy != null)
                                if (jmPMPKK.PodstawowyKodKreskowy.Kod.ToLower() != wartosc?.ToLower())
                                {
                                    jmPMPKK.PodstawowyKodKreskowy.Kod = wartosc;
                                }
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy":
                    // The additional barcode is skipped whenever the barcode is the search key, in
                    // both add and update runs. Exponent-form values are normalised the same way
                    // as for the primary code.
                    if (WyszukiwaczUstawienia.KluczWyszukiwania != EKluczWyszukiwania.KodKreskowy && !string.IsNullOrEmpty(wartosc))
                    {
                        if (wartosc?.Contains("E") ?? false)
                        {
                            long v = -1;
                            try { v = Int64.Parse(wartosc, NumberStyles.Float); } catch (Exception) { }
                            if (v > -1)
                                wartosc = v.ToString();
                        }

                        var s = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                        // An extra code is only added when the unit already has a primary barcode
                        // and no existing code equals the value ignoring case. In every other case
                        // the cell is silently ignored, so primary-barcode columns should be
                        // handled before this one.
                        if(s.PodstawowyKodKreskowy != null && !s.KodyKreskowe.Any(x => x.Kod.ToLower() == wartosc.ToLower()))
                        {
                            var kod = new KodKreskowy();
                            kod.Kod = wartosc;
                            s.KodyKreskowe.Add(kod);
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-OpakowanieZwrotne":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        var s = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                        // A clearing request removes the returnable packaging. Otherwise the cell
                        // is treated as the symbol of another assortment item.
                        if (GetUstawNull(wartosc))
                        {
                            s.OpakowanieZwrotne = null;
                        } 
                        else
                        {
                            var opakowanie = managerAsortymentow.Dane.WyszukajPoSymbolu(wartosc);
                            if (opakowanie != null)
                            {
                                s.OpakowanieZwrotne = opakowanie;
                            }
                            else
                            {
                                // An unknown symbol only records a message, and the packaging
                                // already set stays in place.
                                wynikOperacji.Bledy += "Nie ustawiono JednostkaMiaryPodstawowa-OpakowanieZwrotne - nie znaleziono asortymentu (" + wartosc + ").\n";
                            }
                        }

                    }
                    break;

                case "JednostkaMiaryPodstawowa-WysyłajDoUF":
                    InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jmPMW = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                    // Accepts "1", "TAK" or "TRUE" as on and "0", "NIE" or "FALSE" as off. The
                    // words are compared in upper case, so "tak" also works. Unlike most cases
                    // there is no empty-value check, so an empty cell falls into the error branch.
                    if (wartosc.Equals("1") || wartosc.ToUpper().Equals("TAK") || wartosc.ToUpper().Equals("TRUE"))
                    {
                        jmPMW.SynchronizujZUrzadzeniem = true;
                    }
                    else if (wartosc.Equals("0") || wartosc.ToUpper().Equals("NIE") || wartosc.ToUpper().Equals("FALSE"))
                    {
                        jmPMW.SynchronizujZUrzadzeniem = false;
                    }
                    else
                    {
                        wynikOperacji.Bledy += "Błędna wartość pola JednostkaMiaryPodstawowaWysylajDoUF - musi być: 0/1/TAK/NIE/TRUE/FALSE;  ";
                    }
                    break;

                case "JednostkaMiaryPodstawowa-NazwaDlaUF":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        var jmPMN = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                        if (GetUstawNull(wartosc))
                        {
                            // Clearing stores an empty string rather than null for this name
                            // field.
                            jmPMN.NazwaAsortymentuDlaUrzadzeniaFiskalnego = "";
                        }
                        else
                        {
                            jmPMN.NazwaAsortymentuDlaUrzadzeniaFiskalnego = wartosc;
                        }
                    }
                    break;

                case "JednostkaMiaryPodstawowa-KodPLU":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        var jmPMP = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();

                        int kod = 0;
                        // A PLU code must be an integer in current-culture format. For example,
                        // "12.5" fails and only records a message.
                        if (Int32.TryParse(wartosc, out kod))
                        {
                            jmPMP.KodPLU = kod;
                        }
                        else
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-KodPLU.\n";
                        }
                    }
                    break;


                case "JednostkaMiaryPodstawowa-MasaBrutto":
                    if (!string.IsNullOrEmpty(wartosc))
                    {

                        if (GetUstawNull(wartosc))
                        {
                            asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().Masa = null;
                        }
                        else
                        {
                            var jmPBr = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();

                            decimal masaBrutto = 0;
                            // Dots are turned into commas before parsing with the current culture.
                            // Under a comma-decimal culture, "1.25" and "1,25" then both read as
                            // 1.25.
                            if (Decimal.TryParse(wartosc.Replace(".", ","), out masaBrutto))
                            {
                                // A brutto mass that differs from the current netto clears the
                                // flag tying netto to brutto. The flag is cleared before the mass
                                // is stored. For example, netto 2 and a cell of "2,5" set the flag
                                // to false. An equal value leaves the flag as it was.
                                if (jmPBr.MasaNetto != masaBrutto)
                                    jmPBr.MasaNettoTakaSamaJakBrutto = false;
                                jmPBr.Masa = masaBrutto;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-MasaBrutto.\n";
                            }
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-MasaNetto":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        if (GetUstawNull(wartosc))
                        {
                            asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().MasaNetto = null;
                        }
                        else
                        {
                            var jmPNe = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();

                            decimal masaNetto = 0;
                            if (Decimal.TryParse(wartosc.Replace(".", ","), out masaNetto))
                            {
                                // This mirrors the brutto case: a netto that differs from the
                                // current brutto `Masa` unties the two masses before the netto
                                // value is stored.
                                if (jmPNe.Masa != masaNetto)
                                    jmPNe.MasaNettoTakaSamaJakBrutto = false;
                                jmPNe.MasaNetto = masaNetto;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-MasaNetto.\n";
                            }
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-MasaBruttoJm":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            var jmPMBko = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            // The mass unit is resolved through `ZnajdzJm`. A null result records
                            // a message, and any exception from the lookup or the assignment is
                            // caught and recorded instead of stopping the row.
                            JednostkaMiary jmm = ZnajdzJm(wartosc);
                            if (jmm != null)
                            {
                                jmPMBko.JednostkaMiaryMasy = jmm;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy JednostkaMiaryPodstawowa-MasaBruttoJm: w nexo nie istnieje jednostka masy o symbolu " + wartosc + ".\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-MasaBruttoJm: " + ex.Message + "\n";
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-MasaNettoJm":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            var jmPMNko = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            JednostkaMiary jmm = ZnajdzJm(wartosc);
                            if (jmm != null)
                            {
                                jmPMNko.JednostkaMiaryMasyNetto = jmm;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy JednostkaMiaryPodstawowa-MasaNettoJm: w nexo nie istnieje jednostka masy o symbolu " + wartosc + ".\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-MasaNettoJm: " + ex.Message + "\n";
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-Objętość":
                    if (!string.IsNullOrEmpty(wartosc))
                    {

                        if (GetUstawNull(wartosc))
                        {
                            asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().Objetosc = null;
                        }
                        else
                        {
                            var jmPO = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();

                            decimal objetosc = 0;
                            // Unlike the mass and size columns, the volume value is parsed as-is
                            // with the current culture, without dot-to-comma replacement or
                            // trimming.
                            if (Decimal.TryParse(wartosc, out objetosc))
                            {
                                jmPO.Objetosc = objetosc;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-Objętość.\n";
                            }
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-ObjętośćJm":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            var jmPOko = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            JednostkaMiary jmo = ZnajdzJm(wartosc);
                            if (jmo != null)
                            {
                                jmPOko.JednostkaMiaryObjetosci = jmo;
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd przy JednostkaMiaryPodstawowa-ObjętośćJm: w nexo nie istnieje jednostka miary o symbolu " + wartosc + ".\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-ObjętośćJm: " + ex.Message + "\n";
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-RozmiarWys":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            // Each size dimension follows the same pattern: a clearing request
                            // sets it to null, otherwise the trimmed value is parsed with dots
                            // turned into commas. Exceptions are caught and recorded per column.
                            if (GetUstawNull(wartosc))
                            {
                                asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().RozmiarWysokosc = null;
                            }
                            else
                            {
                                var rWy = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                                decimal dRw = 0;
                                // Surrounding spaces are trimmed before parsing, so " 12.5 "
                                // becomes "12,5".
                                wartosc = wartosc.Trim();
                                wartosc = wartosc.Replace(".", ",");
                                if (Decimal.TryParse(wartosc, out dRw)) {
                                    rWy.RozmiarWysokosc = dRw;
                                } else {
                                    wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-RozmiarWys.\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-RozmiarWys: " + ex.Message + "\n";
                        }
                    }
                    break;
                case "JednostkaMiaryPodstawowa-RozmiarSzer":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (GetUstawNull(wartosc))
                            {
                                asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().RozmiarSzerokosc = null;
                            }
                            else
                            {
                                var rS = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                                decimal dRs = 0;
                                wartosc = wartosc.Trim();
                                wartosc = wartosc.Replace(".", ",");
                                if (Decimal.TryParse(wartosc, out dRs)) {
                                    rS.RozmiarSzerokosc = dRs;
                                } else {
                                    wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-RozmiarSzer.\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-RozmiarSzer: " + ex.Message + "\n";
                        }
                    }
                    break;

                case "JednostkaMiaryPodstawowa-RozmiarDł":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            if (GetUstawNull(wartosc))
                            {
                                asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary().RozmiarDlugosc = null;
                            }
                            else
                            {
                                var rD = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                                decimal dRd = 0;
                                wartosc = wartosc.Trim();
                                wartosc = wartosc.Replace(".", ",");
                                if (Decimal.TryParse(wartosc, out dRd)) {
                                    rD.RozmiarDlugosc = dRd;
                                } else {
                                    wynikOperacji.Bledy += "Błąd przy odczycie JednostkaMiaryPodstawowa-RozmiarDł.\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-RozmiarDł: " + ex.Message + "\n";
                        }
                    }
                    break;

                case "JednostkaMiaryPodstawowa-RozmiarJm":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        try
                        {
                            var jmPrj = asor.JednostkiMiary.PobierzPodstawowaJednostkaMiary();
                            // The size unit is looked up through `ZnajdzJm`, the same lookup used
                            // for the mass and volume units.
                            JednostkaMiary jmm = ZnajdzJm(wartosc);
                            if (jmm != null)
                            {
                                jmPrj.JednostkaMiaryRozmiaru = jmm;
                            }else
                            {
                                wynikOperacji.Bledy += "Błąd przy JednostkaMiaryPodstawowa-RozmiarJm: w nexo nie istnieje jednostka miary o symbolu " + wartosc + ".\n";
                            }
                        }
                        catch (Exception ex)
                        {
                            wynikOperacji.Bledy += "Błąd podczas ustawiania JednostkaMiaryPodstawowa-RozmiarJm: " + ex.Message + "\n";
                        }
                    }
                    break;

                case "Jednostka Sprzedaży":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The sales unit must match a dictionary unit by symbol. A missing unit
                        // throws, and unlike the other columns this aborts processing of the call
                        // and reaches the caller.
                        JednostkaMiary jmm = managerJednostekMiar.Dane.WyszukajPoSymbolu(wartosc); 
                        if (jmm == null) throw new Exception("Błąd podczas przypisywania Jednostka Sprzedaży - jednostka nie istnieje w słowniku nexo");
                            
                        // The item's own entry for that unit is reused if present. Otherwise it is
                        // added with the item's current base unit as the second argument. The base
                        // unit column must therefore be processed first for this to use the newly
                        // set base unit.
                        InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jms = asor.JednostkiMiary.ZnajdzJednostkeMiary(jmm);
                        if (jms == null)
                            jms = asor.JednostkiMiary.DodajJednostkeMiary(jmm, asor.Dane.PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary);
                        asor.Dane.JednostkaSprzedazy = jms;
                    }
                    break;

                case "Jednostka Sprzedaży Ilość":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The default sales quantity accepts either a dot or a comma as decimal
                        // mark by replacing dots before a current-culture parse. An unparsable
                        // value only records a message.
                        wartosc = wartosc.Replace(".", ",");

                        decimal ilosc = 0;
                        if (Decimal.TryParse(wartosc, out ilosc))
                        {
                            asor.Dane.DomyslnaIloscSprzedazy = ilosc;
                        }
                        else
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie JednostkaSprzedazyIlosc.\n";
                        }

                    }
                    break;

                case "Jednostka Zakupu":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The purchase unit follows the same rules as the sales unit: exact symbol
                        // lookup, an exception if it is missing, and reuse or addition of the
                        // item's unit entry relative to the base unit.
                        JednostkaMiary jmm = managerJednostekMiar.Dane.WyszukajPoSymbolu(wartosc);
                        if (jmm == null) throw new Exception("Błąd podczas przypisywania Jednostka Zakupu - jednostka nie istnieje w słowniku nexo");

                        InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jm = asor.JednostkiMiary.ZnajdzJednostkeMiary(jmm);
                        if (jm == null)
                            jm = asor.JednostkiMiary.DodajJednostkeMiary(jmm, asor.Dane.PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary);
                        asor.Dane.JednostkaZakupu = jm;
                    }
                    break;
                case "Jednostka Zakupu Ilość":
                    if (!String.IsNullOrEmpty(wartosc))
                    {
                        // The default purchase quantity is parsed like the sales quantity, and a
                        // failure only records a message.
                        wartosc = wartosc.Replace(".", ",");

                        decimal ilosc = 0;
                        if (Decimal.TryParse(wartosc, out ilosc))
                        {
                            asor.Dane.DomyslnaIloscZakupu = ilosc;
                        }
                        else
                        {
                            wynikOperacji.Bledy += "Błąd przy odczycie JednostkaZakupuIlosc.\n";
                        }

                    }
                    break;

                case "Jednostka Porównawcza":
                    if (!string.IsNullOrEmpty(wartosc))
                    {
                        // Unlike the sales and purchase units, the comparison unit is resolved
                        // through `ZnajdzJm`. A null result still throws, and the found unit is
                        // reused or added relative to the base unit.
                        JednostkaMiary jmm = ZnajdzJm(wartosc);
                        if (jmm == null) throw new Exception("Błąd podczas przypisywania Jednostka Porównawcza - jednostka nie istnieje w słowniku nexo");

                        InsERT.Moria.ModelDanych.JednostkaMiaryAsortymentu jm = asor.JednostkiMiary.ZnajdzJednostkeMiary(jmm);
                        if (jm == null)
                            jm = asor.JednostkiMiary.DodajJednostkeMiary(jmm, asor.Dane.PodstawowaJednostkaMiaryAsortymentu.JednostkaMiary);
                        asor.Dane.JednostkaPorownawcza = jm;
                    }
                    break;

            }
        }
    }
}

/*
 * Finds the existing product in the assortment held by managerAsor that matches one imported sheet
 * row, using a lookup key chosen by the caller. For each key, the loop scans the column mapping in
 * SchematImportu for the field name tied to that key and reads the row's cell at the same column
 * index. It then queries managerAsor.Dane for products whose matching property equals the cell
 * text. A single hit is turned into an IAsortyment through managerAsor.Znajdz. An empty cell, no
 * hit or several hits raise a SystemException whose Polish message carries the value. The Dowolne
 * key chains most other keys in a fixed order and swallows their exceptions, so it can return null
 * instead of throwing.
 */
using ApiNexoDodatki;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using OfficeOpenXml;
using InsERT;
using System.Windows.Media.Animation;
using InsERT.Moria.Sfera;
using System.Linq.Expressions;
using InsERT.Moria.Asortymenty;
using Microsoft.Win32;
using InsERT.Moria.ModelDanych;



namespace Nexo_Import_Towarow_XLS
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Returns the matched product, or null. Null comes back without any exception in two
        /// cases: no column in the schema is mapped to the key's field, or Dowolne runs out of
        /// keys. SchematImportu, dTable's columns and dTableRow.ItemArray are all indexed by the
        /// same j, so the schema needs an entry for every index below dTable.Columns.Count, and
        /// each entry describes the cell at that index.
        /// </summary>
        private IAsortyment WyszukajTowar(DataRow dTableRow, EKluczWyszukiwania kluczWyszukiwania)
        {
            // Stays null unless a branch stores a found product; the single return at the end
            // hands back whatever this holds when the switch is left.
            IAsortyment towar = null;
            // Every case except Dowolne and default works the same way. It scans columns left to
            // right and acts on the first column mapped to the key's field, then either breaks out
            // of the for loop holding a product or throws. So only that first mapped column is
            // ever examined, even if later columns carry the same field.
            switch (kluczWyszukiwania)
            {
                // Symbol matching is exact and case-sensitive (plain ==), unlike the text keys
                // further down, which lower-case both sides before comparing.
                case EKluczWyszukiwania.Symbol:
                    // If no column is mapped to "Symbol", the loop simply runs out; towar stays
                    // null and the method returns null rather than throwing.
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // string.Equals is an ordinal, whole-string comparison, so only a column
                        // mapped exactly to "Symbol" is picked, not one whose field name merely
                        // begins with it.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Symbol"))
                        {
                            // DBNull.ToString() yields an empty string, so a blank sheet cell that
                            // came through as DBNull takes the empty-field branch below.
                            string val = dTableRow.ItemArray[j].ToString();
                            // Only the exact empty string counts as missing; a cell holding just
                            // spaces passes this test and is searched for as it stands.
                            if (val != "")
                            {
                                // FirstOrDefault takes the first product with this symbol, so two
                                // products sharing a symbol do not raise a duplicate error here,
                                // unlike the other keys.
                                Asortyment asortyment = managerAsor.Dane.Wszystkie().FirstOrDefault(x => x.Symbol == val);
                                if (asortyment == null)
                                {
                                    // The second query runs only when the first found nothing.
                                    // Symbol is the only key that also consults Nieaktywne();
                                    // every other key queries Wszystkie() alone.
                                    asortyment = managerAsor.Dane.Nieaktywne().FirstOrDefault(x => x.Symbol == val);
                                }
                                if (asortyment == null)
                                {
                                    // Reached when neither collection holds a product with this
                                    // symbol.
                                    throw new System.SystemException("Nie znaleziono pozycji o takim symbolu (" + val + "); ");
                                }
                                else
                                {
                                    // Znajdz turns the Asortyment entity into the IAsortyment the
                                    // method returns; a null result here is reported with the same
                                    // not-found message as a missing symbol.
                                    towar = managerAsor.Znajdz(asortyment);
                                    if (towar != null)
                                    {
                                        // This break leaves only the for loop; the break after the
                                        // loop then leaves the switch with towar set.
                                        break;
                                    }
                                    else
                                    {
                                        throw new System.SystemException("Nie znaleziono pozycji o takim symbolu (" + val + "); ");
                                    }
                                }
                            }
                            else
                            {
                                // An empty Symbol cell fails the whole lookup at once; later
                                // columns are not tried.
                                throw new System.SystemException("Puste pole symbol; ");
                            }
                        }
                    }
                    // Leaves the switch; towar is non-null here only if the loop broke out with a
                    // product.
                    break;
                // Three different column mappings can supply the barcode. Whichever comes first in
                // column order is read, and if that cell is empty the method throws, even when
                // another barcode column in the same row has a value.
                case EKluczWyszukiwania.KodKreskowy:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Compared with ==, which for strings is the same ordinal whole-string
                        // test as Equals in the other cases.
                        if (SchematImportu[j].schemat.WybranePole == "JednostkaMiaryPodstawowa-KodKreskowy" ||
                            SchematImportu[j].schemat.WybranePole == "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy" ||
                            SchematImportu[j].schemat.WybranePole == "DodatkowaJednostkaMiary-KodKreskowy")
                        {
                            // Same cell read as in the Symbol case: the value at index j, with
                            // DBNull turned into an empty string.
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // A product matches if the value equals the primary barcode of its
                                // base unit, any extra barcode of the base unit, or the primary or
                                // any extra barcode of any unit in JednostkiMiar. The test is
                                // exact and case-sensitive. Because Where tests each product once,
                                // a product that holds the code in two places still counts as one.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PodstawowaJednostkaMiaryAsortymentu.PodstawowyKodKreskowy.Kod == val ||
                                                                                                              a.PodstawowaJednostkaMiaryAsortymentu.KodyKreskowe.Any(pjk => pjk.Kod == val) ||
                                                                                                              a.JednostkiMiar.Any(djm => djm.PodstawowyKodKreskowy.Kod == val) ||
                                                                                                              a.JednostkiMiar.Any(djm => djm.KodyKreskowe.Any(djmk => djmk.Kod == val)));
                                // The count decides the outcome: 1 fetches the product, more than
                                // 1 throws a duplicate error, and 0 leaves towar null so the check
                                // below throws not-found. For example, two distinct products both
                                // carrying code X give Count() == 2 and a message starting
                                // "Istnieje 2 pozycji".
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    // Duplicate messages end with ".\n", while not-found and
                                    // empty-field messages end with "; ".
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takim kodzie kreskowym (" + val + ").\n");
                                }
                                // This test also covers zero matches and a null from Znajdz; both
                                // end in the not-found exception.
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    // Thrown when no product carries the code, or when Znajdz
                                    // returned nothing for the single match.
                                    throw new System.SystemException("Nie znaleziono pozycji o takim kodzie kreskowym (" + val + "); ");
                                }
                            }
                            else
                            {
                                // The message names only the base-unit barcode field, even when
                                // the column read was mapped to one of the other two barcode
                                // fields.
                                throw new System.SystemException("Puste pole JednostkaMiaryPodstawowa-KodKreskowy; ");
                            }
                        }
                    }
                    // Leaves the switch after the barcode loop, with towar null only when no
                    // barcode column was mapped.
                    break;
                // Name lookup compares whole strings after lower-casing both sides with ToLower
                // (current culture), so "MŁOTEK" in the sheet matches a stored "Młotek". Nothing
                // is trimmed, so a trailing space makes the names differ.
                case EKluczWyszukiwania.Nazwa:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Only a column mapped exactly to "Nazwa" is used.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Nazwa"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Both sides are lower-cased for every product tested, so each
                                // comparison is case-insensitive but otherwise exact.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.Nazwa.ToLower() == val.ToLower());
                                // One match is fetched, several throw a duplicate error, and none
                                // falls through with towar null to the not-found branch.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    // Carries the number of products sharing the name, so the user
                                    // can see how ambiguous the value was.
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej nazwie (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej nazwie (" + val + "); ");
                                }
                            }
                            else
                            {
                                // An empty Nazwa cell stops the lookup instead of moving on to
                                // other columns.
                                throw new System.SystemException("Puste pole Nazwa; ");
                            }
                        }
                    }
                    break;
                // Producer symbol lookup reads the Symbol of a product's
                // DaneAsortymentuDlaPodmiotow entries, keeping only entries whose Rola is 1 or 3.
                case EKluczWyszukiwania.SymbolProducenta:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // The column must be mapped exactly to "Producent-SymbolUKontrahenta";
                        // supplier symbol columns are ignored by this key.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Producent-SymbolUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // A product matches when any of its qualifying entries has this
                                // symbol, ignoring case. Entries with another Rola are skipped, so
                                // the same symbol stored under Rola 2 does not match here.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Symbol.ToLower() == val.ToLower() && (pr.Rola == 1 || pr.Rola == 3)));
                                // Count is of products, not entries: one product with two matching
                                // entries still yields 1 and is fetched.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    // Thrown when several different products hold this symbol in a
                                    // Rola 1 or 3 entry.
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takim Symbolu Producenta (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takim Symbolu Producenta (" + val + "); ");
                                }
                            }
                            else
                            {
                                // The message names the field the column was mapped to, so the
                                // user knows which cell was empty.
                                throw new System.SystemException("Puste pole Producent-SymbolUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Same shape as the producer symbol lookup, but it compares the Nazwa of the
                // entries instead of their Symbol.
                case EKluczWyszukiwania.NazwaUProducenta:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Only a column mapped exactly to "Producent-NazwaUKontrahenta" is read.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Producent-NazwaUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Matches a product when any of its entries with Rola 1 or 3 has
                                // this name, compared case-insensitively over the whole string.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Nazwa.ToLower() == val.ToLower() && (pr.Rola == 1 || pr.Rola == 3)));
                                // One product is fetched, several throw, and none leads to the
                                // not-found exception below.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej Nazwie u Producenta (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej Nazwie u Producenta (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Raised for an empty cell in the producer-name column.
                                throw new System.SystemException("Puste pole Producent-NazwaUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Supplier symbol lookup accepts a column mapped either as the basic supplier or
                // as a supplier; whichever comes first in column order is read.
                case EKluczWyszukiwania.SymbolDostawcy:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Either mapping qualifies; the first matching column decides, and an
                        // empty cell there throws without looking at the other.
                        if (SchematImportu[j].schemat.WybranePole.Equals("DostawcaPodstawowy-SymbolUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("Dostawca-SymbolUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Only entries with Rola exactly 2 are considered, so a producer
                                // entry holding the same symbol does not count.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Symbol.ToLower() == val.ToLower() && pr.Rola == 2));
                                // Unique match fetched, duplicates rejected, zero matches fall
                                // through to not-found.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    // Thrown when the symbol is held in Rola 2 entries of more
                                    // than one product.
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takim Symbolu Dostawcy (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takim Symbolu Dostawcy (" + val + "); ");
                                }
                            }
                            else
                            {
                                // The message lists both supplier symbol mappings because either
                                // could have been the empty column.
                                throw new System.SystemException("Puste pole DostawcaPodstawowy-SymbolUKontrahenta lub Dostawca-SymbolUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Supplier name lookup: same column choice as the supplier symbol case, but it
                // compares entry names.
                case EKluczWyszukiwania.NazwaUDostawcy:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Accepts the basic supplier name mapping or the supplier name mapping;
                        // the first in column order is used.
                        if (SchematImportu[j].schemat.WybranePole.Equals("DostawcaPodstawowy-NazwaUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("Dostawca-NazwaUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Matches entries with Rola 2 whose Nazwa equals the cell text,
                                // ignoring case.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Nazwa.ToLower() == val.ToLower() && pr.Rola == 2));
                                // One match fetched; more than one throws below; none leaves towar
                                // null.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {

                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej Nazwie u Dostawcy (" + val + ").\n");
                                }
                                // The not-found throw below follows an else without braces and
                                // covers both zero matches and a null from Znajdz.
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej Nazwie u Dostawcy (" + val + "); ");
                            }
                            else
                            {
                                // Empty supplier name cell; the message names both possible
                                // mappings.
                                throw new System.SystemException("Puste pole DostawcaPodstawowy-NazwaUKontrahenta lub Dostawca-NazwaUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Mixed lookup accepts any of three symbol mappings (producer, basic supplier,
                // supplier) and searches entries regardless of which of them the column came from.
                case EKluczWyszukiwania.SymbolUProdDost:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Any of the three mappings qualifies, and the first one in column order
                        // is the only one read.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Producent-SymbolUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("DostawcaPodstawowy-SymbolUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("Dostawca-SymbolUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Rola <= 3 admits 1, 2 and 3, plus any value below 1. For
                                // example, if one product has "ab-1" in a Rola 1 entry and another
                                // has "AB-1" in a Rola 2 entry, the cell "Ab-1" matches both,
                                // Count() is 2, and the duplicate exception is thrown.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Symbol.ToLower() == val.ToLower() && pr.Rola <= 3));
                                // The unique-match rule is the same as for the narrower producer
                                // and supplier keys.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takim Symbolu u Producenta lub Dostawcy (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takim Symbolu u Producenta lub Dostawcy (" + val + "); ");
                                }
                            }
                            else
                            {
                                // The message lists all three symbol mappings because any of them
                                // could have been the empty column.
                                throw new System.SystemException("Puste pole Producent-SymbolUKontrahenta lub DostawcaPodstawowy-SymbolUKontrahenta lub Dostawca-SymbolUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Mixed name lookup: any of the three name mappings supplies the value, compared
                // with entry names under Rola <= 3.
                case EKluczWyszukiwania.NazwaUProdDost:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // The first column carrying any of these three mappings is the one used.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Producent-NazwaUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("DostawcaPodstawowy-NazwaUKontrahenta") ||
                            SchematImportu[j].schemat.WybranePole.Equals("Dostawca-NazwaUKontrahenta"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-name match against every entry with Rola
                                // 3 or lower.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.DaneAsortymentuDlaPodmiotow.Any(pr => pr.Nazwa.ToLower() == val.ToLower() && pr.Rola <= 3));
                                // One product fetched, several rejected, none reported as not
                                // found.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej Nazwie u Producenta lub Dostawcy (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej Nazwie u Producenta lub Dostawcy (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Raised when the chosen name column is empty.
                                throw new System.SystemException("Puste pole Producent-NazwaUKontrahenta lub DostawcaPodstawowy-NazwaUKontrahenta lub Dostawca-NazwaUKontrahenta; ");
                            }
                        }
                    }
                    break;
                // Description lookup compares the whole Opis text, lower-cased, with the cell. A
                // description that spans lines must match including its line breaks.
                case EKluczWyszukiwania.Opis:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Only a column mapped exactly to "Opis" is read.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Opis"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Exact match after lower-casing; partial text in the cell does
                                // not match a longer stored description.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.Opis.ToLower() == val.ToLower());
                                // Unique match fetched; otherwise a duplicate or not-found
                                // exception follows.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji z takim opisem (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji z takim opisem (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty description cell stops the lookup.
                                throw new System.SystemException("Puste pole Opis; ");
                            }
                        }
                    }
                    break;
                // Notes lookup works like the description lookup but on the Uwagi property.
                case EKluczWyszukiwania.Uwagi:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Only a column mapped exactly to "Uwagi" is read.
                        if (SchematImportu[j].schemat.WybranePole.Equals("Uwagi"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Whole-text, case-insensitive comparison of the product notes
                                // with the cell.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.Uwagi.ToLower() == val.ToLower());
                                // Same one, many or none decision as the other text keys.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji z takimi uwagami (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji z takimi uwagami (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty notes cell stops the lookup.
                                throw new System.SystemException("Puste pole Uwagi; ");
                            }
                        }
                    }
                    break;
                // PLU lookup reads KodPLUTekst of the base unit only; PLU codes of the other units
                // in JednostkiMiar are not searched.
                case EKluczWyszukiwania.PLU:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Compared with ==, an ordinal test of the whole field name.
                        if (SchematImportu[j].schemat.WybranePole == "JednostkaMiaryPodstawowa-KodPLU")
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Text form of the PLU code, compared ignoring case, so letters in
                                // the code match in either case.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PodstawowaJednostkaMiaryAsortymentu.KodPLUTekst.ToLower() == val.ToLower());
                                // One product fetched, several rejected, none reported as not
                                // found.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takim kodzie PLU (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takim kodzie PLU (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty PLU cell stops the lookup.
                                throw new System.SystemException("Puste pole JednostkaMiaryPodstawowa-KodPLU; ");
                            }
                        }
                    }
                    break;
                // PW1 to PW8 each compare the cell with one numbered custom field only, chosen by
                // the key.
                case EKluczWyszukiwania.PW1:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // StartsWith lets the mapped field name carry extra text after "Pole
                        // Własne 1" and still be picked.
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 1"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // The first custom field of each product is compared with the
                                // cell, ignoring case.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne1.ToLower() == val.ToLower());
                                // A unique match is fetched; more than one product with this value
                                // throws below.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW1 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW1 (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty cell in the first custom-field column.
                                throw new System.SystemException("Puste pole Pole Własne 1; ");
                            }
                        }
                    }
                    break;
                // Same as PW1 but reads and compares the second custom field.
                case EKluczWyszukiwania.PW2:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Prefix match on the mapped field name, as for PW1.
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 2"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Compares the second custom field, ignoring case.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne2.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW2 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW2 (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty cell in the second custom-field column.
                                throw new System.SystemException("Puste pole PoleWlasne2; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the third custom field.
                case EKluczWyszukiwania.PW3:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 3"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the third custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne3.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW3 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW3 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 3; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the fourth custom field.
                case EKluczWyszukiwania.PW4:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 4"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the fourth custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne4.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW4 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW4 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 4; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the fifth custom field.
                case EKluczWyszukiwania.PW5:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 5"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the fifth custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne5.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW5 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW5 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 5; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the sixth custom field.
                case EKluczWyszukiwania.PW6:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 6"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the sixth custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne6.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW6 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW6 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 6; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the seventh custom field.
                case EKluczWyszukiwania.PW7:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 7"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the seventh custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne7.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW7 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW7 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 7; ");
                            }
                        }
                    }
                    break;
                // Same pattern for the eighth custom field.
                case EKluczWyszukiwania.PW8:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne 8"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // Case-insensitive whole-value match on the eighth custom field.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne8.ToLower() == val.ToLower());
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW8 (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW8 (" + val + "); ");
                                }
                            }
                            else
                            {
                                throw new System.SystemException("Puste pole Pole Własne 8; ");
                            }
                        }
                    }
                    break;
                // The generic custom-field key reads the first column whose mapping starts with
                // "Pole Własne", which can be any of the numbered custom-field columns.
                case EKluczWyszukiwania.PW:
                    for (int j = 0; j < dTable.Columns.Count; j++)
                    {
                        // Any numbered custom-field mapping qualifies; the first such column in
                        // order is the only one read.
                        if (SchematImportu[j].schemat.WybranePole.StartsWith("Pole Własne"))
                        {
                            string val = dTableRow.ItemArray[j].ToString();
                            if (val != "")
                            {
                                // The value is compared with all eight custom fields of each
                                // product. A product with the value in both PW2 and PW5 counts
                                // once. Two products that match in different fields count as two
                                // and raise the duplicate error.
                                IEnumerable<Asortyment> asortymenty = managerAsor.Dane.Wszystkie().Where(a => a.PolaWlasne.PoleWlasne1.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne2.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne3.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne4.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne5.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne6.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne7.ToLower() == val.ToLower() ||
                                                                                                               a.PolaWlasne.PoleWlasne8.ToLower() == val.ToLower());
                                // One product fetched; several rejected; none reported as not
                                // found.
                                if (asortymenty.Count() == 1)
                                {
                                    towar = managerAsor.Znajdz(asortymenty.ElementAt(0));
                                }
                                else
                                if (asortymenty.Count() > 1)
                                {
                                    // Reports how many products hold this value in any of their
                                    // custom fields.
                                    throw new System.SystemException("Istnieje " + asortymenty.Count().ToString() + " pozycji o takiej wartości w PW (" + val + ").\n");
                                }
                                if (towar != null)
                                {
                                    break;
                                }
                                else
                                {
                                    throw new System.SystemException("Nie znaleziono pozycji o takiej wartości w PW (" + val + "); ");
                                }
                            }
                            else
                            {
                                // Empty cell in the first custom-field column.
                                throw new System.SystemException("Puste pole PoleWlasne; ");
                            }
                        }
                    }
                    break;
                // Tries other keys one after another, each through a recursive call with a
                // concrete key, so the recursion is never more than one level deep. Every
                // exception, including duplicate matches, is discarded and the next key is tried.
                // SymbolUProdDost, NazwaUProdDost and PW1 to PW8 are not part of this chain.
                case EKluczWyszukiwania.Dowolne:
                    // Symbol goes first; if no column is mapped to it, the call returns null
                    // without throwing and the chain continues.
                    try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.Symbol); } catch (Exception) { }
                    if (towar == null)
                    {
                        // Tried only when Symbol gave nothing. A barcode shared by two products
                        // throws, the exception is ignored, and the chain moves on.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.KodKreskowy); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Producer symbol is tried before supplier symbol, so a value matching
                        // under both is resolved through the producer entries.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.SymbolProducenta); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Reached when producer symbol failed, for example because its column was
                        // missing or empty.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.SymbolDostawcy); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Name-based keys for producer and supplier come after all symbol-based
                        // keys.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.NazwaUProducenta); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Supplier name is the last of the partner-entry keys tried.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.NazwaUDostawcy); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // The PLU code is tried before the product name.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.PLU); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Product name is tried only after every code and partner key failed.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.Nazwa); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Description and notes follow the name, as longer free-text fields.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.Opis); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // Tried only when the description lookup also failed.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.Uwagi); } catch (Exception) { }
                    }
                    if (towar == null)
                    {
                        // The generic custom-field search is the last attempt.
                        try { towar = WyszukajTowar(dTableRow, EKluczWyszukiwania.PW); } catch (Exception) { }
                    }
                    // After the chain towar may still be null; the method then returns null and
                    // the reasons from the individual keys are lost.
                    break;
                default:
                    // Any key without a case lands here. This throws System.Exception rather than
                    // SystemException, so a catch for SystemException alone would not take it.
                    throw new System.Exception("Nie znaleziono klucza według, którego ma być wyszukiwany towar; ");
            }
            // Returns the product found, or null when no mapped column existed for the key or
            // Dowolne found nothing.
            return towar;
        }
    }
}

// Stand-in for the third-party GenericParsing library, which isn't in the local package lists: a small
// CSV reader with the members the program uses, handing the parsing on to TextFieldParser.
using System;
using System.Data;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace GenericParsing
{
    /// <summary>
    /// Reads a delimited text file into a DataTable whose columns are all strings.
    /// </summary>
    public class GenericParserAdapter : IDisposable
    {
        private string sciezka;
        private Encoding kodowanie = Encoding.UTF8;

        public GenericParserAdapter(string path)
        {
            sciezka = path;
        }

        /// <summary>
        /// Kept for the callers; TextFieldParser manages its own buffer.
        /// </summary>
        public int MaxBufferSize { get; set; }

        /// <summary>
        /// Largest number of data rows read; 0 means no limit.
        /// </summary>
        public int MaxRows { get; set; }

        public char ColumnDelimiter { get; set; } = ',';

        /// <summary>
        /// TextFieldParser knows only '"' as a qualifier; any other qualifier is just trimmed from
        /// both ends of a field. Null means fields are never qualified.
        /// </summary>
        public char? TextQualifier { get; set; } = '"';

        public bool FirstRowHasHeader { get; set; }

        public void SetDataSource(string path, Encoding encoding)
        {
            sciezka = path;
            kodowanie = encoding;
        }

        /// <summary>
        /// Blank lines are skipped. Rows longer than the header get extra columns; shorter ones
        /// leave the missing cells DBNull.
        /// </summary>
        public DataTable GetDataTable()
        {
            DataTable tabela = new DataTable();
            using (TextFieldParser parser = new TextFieldParser(sciezka, kodowanie))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(ColumnDelimiter.ToString());
                parser.HasFieldsEnclosedInQuotes = TextQualifier == '"';
                parser.TrimWhiteSpace = false;

                bool naglowek = FirstRowHasHeader;
                while (!parser.EndOfData)
                {
                    string[] pola = parser.ReadFields();
                    if (pola == null)
                    {
                        continue;
                    }
                    for (int i = 0; i < pola.Length; i++)
                    {
                        pola[i] = BezKwalifikatora(pola[i]);
                    }

                    if (naglowek)
                    {
                        foreach (string nazwa in pola)
                        {
                            DodajKolumne(tabela, nazwa);
                        }
                        naglowek = false;
                        continue;
                    }

                    if (MaxRows > 0 && tabela.Rows.Count >= MaxRows)
                    {
                        break;
                    }
                    while (tabela.Columns.Count < pola.Length)
                    {
                        DodajKolumne(tabela, "");
                    }
                    DataRow wiersz = tabela.NewRow();
                    for (int i = 0; i < pola.Length; i++)
                    {
                        wiersz[i] = pola[i];
                    }
                    tabela.Rows.Add(wiersz);
                }
            }
            return tabela;
        }

        public void Dispose()
        {
        }

        private string BezKwalifikatora(string pole)
        {
            if (TextQualifier.HasValue && TextQualifier != '"' && pole.Length >= 2
                && pole[0] == TextQualifier && pole[pole.Length - 1] == TextQualifier)
            {
                return pole.Substring(1, pole.Length - 2);
            }
            return pole;
        }

        /// <summary>
        /// An empty name becomes ColumnN (N = the column's position); a repeated name gets 2, 3 ...
        /// appended, since DataTable rejects duplicates.
        /// </summary>
        private static void DodajKolumne(DataTable tabela, string nazwa)
        {
            if (String.IsNullOrWhiteSpace(nazwa))
            {
                nazwa = "Column" + (tabela.Columns.Count + 1);
            }
            string unikalna = nazwa;
            for (int n = 2; tabela.Columns.Contains(unikalna); n++)
            {
                unikalna = nazwa + n;
            }
            tabela.Columns.Add(unikalna, typeof(string));
        }
    }
}

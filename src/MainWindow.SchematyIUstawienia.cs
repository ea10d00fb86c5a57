/*
 * Maps each column of the loaded import file to a target field, saves and restores those mappings,
 * keeps UI choices in Settings.Default and runs a timed automatic import or update. Each grid row
 * in wiersze holds its chosen field in schemat.WybranePole. A mapping is stored as one line of
 * quoted, semicolon-separated field names and read back into wczytanySchematDT, whose first row
 * WczytajSchematNaDGV copies onto the rows by position. UI_Zaladowano stops handlers from saving
 * settings or showing messages while it is false. On each run the timer saves the mapping to a
 * temp file, reloads the file, reapplies the mapping and then queues the chosen operation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using InsERT.Moria.Sfera;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using ApiNexoDodatki;
using Nexo_Import_Towarow_XLS.Properties;
using System.Windows.Input;
using System.Text.RegularExpressions;
using InsERT;
using InsERT.Moria.ModelDanych;
using OfficeOpenXml;

namespace Nexo_Import_Towarow_XLS
{
	public partial class MainWindow : Window
	{

		/// <summary>
		/// Copies each grid row's chosen field into schemat (one entry per dTable column) and
		/// returns true if any column matches the recognition key picked in rozpoznajCombo. A plain
		/// key must match exactly, and a compound key accepts any of its supplier or producer
		/// variants. For example, "Kod kreskowy" is satisfied by a column mapped to
		/// "DodatkowaJednostkaMiary-KodKreskowy". The loop does not stop at the first match, so
		/// schemat is refreshed for every column before the result is returned.
		/// </summary>
		private bool SprawdzCzyWybranoKluczRozpoznawaniaNaSchemacie()
		{
			bool wybranoKluczRozpoznawaniaNaSchemacie = false;

			for (int i = 0; i < dTable.Columns.Count; i++)
			{
				schemat[i] = (dataGridView1.Items[i] as DGVRow).schemat.WybranePole;

				if (schemat[i].Equals(rozpoznajCombo.SelectedValue.ToString()))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}

				if (schemat[i].Equals(rozpoznajCombo.SelectedValue.ToString()))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Symbol u Producenta" && schemat[i] == "Producent-SymbolUKontrahenta")
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Symbol u Dostawcy" &&
						(schemat[i] == "DostawcaPodstawowy-SymbolUKontrahenta" || schemat[i] == "Dostawca-SymbolUKontrahenta"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Nazwa u Producenta" && schemat[i] == "Producent-NazwaUKontrahenta")
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Nazwa u Dostawcy" &&
						(schemat[i] == "DostawcaPodstawowy-NazwaUKontrahenta" || schemat[i] == "Dostawca-NazwaUKontrahenta"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Symbol u Dostawcy/Producenta" &&
					(schemat[i] == "Producent-SymbolUKontrahenta" || schemat[i] == "DostawcaPodstawowy-SymbolUKontrahenta" || schemat[i] == "Dostawca-SymbolUKontrahenta"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Nazwa u Dostawcy/Producenta" &&
					(schemat[i] == "Producent-NazwaUKontrahenta" || schemat[i] == "DostawcaPodstawowy-NazwaUKontrahenta" || schemat[i] == "Dostawca-NazwaUKontrahenta"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Kod kreskowy" &&
					(schemat[i] == "JednostkaMiaryPodstawowa-KodKreskowy" || schemat[i] == "DodatkowaJednostkaMiary-KodKreskowy" || schemat[i] == "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PLU" && (schemat[i] == "JednostkaMiaryPodstawowa-KodPLU"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "Symbol" && (schemat[i] == "Model-Symbol"))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW1" && (schemat[i].StartsWith("Pole Własne 1")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW2" && (schemat[i].StartsWith("Pole Własne 2")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW3" && (schemat[i].StartsWith("Pole Własne 3")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW4" && (schemat[i].StartsWith("Pole Własne 4")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW5" && (schemat[i].StartsWith("Pole Własne 5")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW6" && (schemat[i].StartsWith("Pole Własne 6")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW7" && (schemat[i].StartsWith("Pole Własne 7")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW8" && (schemat[i].StartsWith("Pole Własne 8")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if (rozpoznajCombo.SelectedValue.ToString() == "PW dowolne" && (schemat[i].StartsWith("Pole Własne ")))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
				else if ((rozpoznajCombo.SelectedValue.ToString() == "Dowolne" &&
					(schemat[i] == "Symbol" || schemat[i] == "Nazwa" || schemat[i] == "JednostkaMiaryPodstawowa-KodKreskowy" || schemat[i] == "DodatkowaJednostkaMiary-KodKreskowy" ||
					schemat[i] == "JednostkaMiaryPodstawowa-KodKreskowyDodatkowy" || schemat[i] == "Producent-SymbolUKontrahenta" || schemat[i] == "DostawcaPodstawowy-SymbolUKontrahenta" ||
					 schemat[i] == "Opis" || schemat[i] == "Uwagi" || schemat[i] == "JednostkaMiaryPodstawowa-KodPLU" || schemat[i].StartsWith("Pole Własne "))))
				{
					wybranoKluczRozpoznawaniaNaSchemacie = true;
				}
			}

			return wybranoKluczRozpoznawaniaNaSchemacie;
		}

		/// <summary>
		/// Restores the saved UI state. Web mode is applied only when its flag is set, so otherwise
		/// the controls keep their initial disk-mode state. An exception skips all later steps,
		/// because the whole body shares one catch.
		/// </summary>
		private void UI_WczytajUstawienia()
		{
			try
			{
				if (Settings.Default.UI_TypAdresWww == true)
				{
					radioAdresWww.IsChecked = true;
					przegladajButton.Content = "Pobierz";
					sciezkaTextBox.IsReadOnly = false;
					this.labelPodRadioButtons.Content = "Wpisz adres www:";
					sciezkaTextBox.Text = Settings.Default.UI_AdresWww;
				}

				skrocNazwyCheckBox.IsChecked = Settings.Default.UI_AutomatycznieSkracaj;

				string wybraneRozpoznawanieWgNazwyPola = Settings.Default.UI_RozpoznajWgNazwaPola;

				// Selects the combo item whose text equals the saved text. If nothing matches, the
				// current selection is left as it is.
				foreach (var comboItem in rozpoznajCombo.Items)
				{
					if(comboItem.ToString() == wybraneRozpoznawanieWgNazwyPola)
					{
						rozpoznajCombo.SelectedItem = comboItem;
					}
				}

				// The operation type is stored as 1 to 3 and shown as combo index 0 to 2. Any
				// other stored value leaves the combo unchanged.
				int rodzajOperacji;
				rodzajOperacji = Settings.Default.UI_TimerRodzajOperacji;

				if(rodzajOperacji == 1)
				{
					comboBoxRodzajAutoOperacji.SelectedIndex = 0;
				}
				else if(rodzajOperacji == 2)
				{
					comboBoxRodzajAutoOperacji.SelectedIndex = 1;
				}
				else if (rodzajOperacji == 3)
				{
					comboBoxRodzajAutoOperacji.SelectedIndex = 2;
				}

				textBoxPowtarzajAutoCo.Text = Settings.Default.UI_TimerCo.ToString();

			}
			catch(Exception) { }
		}

		/// <summary>
		/// Writes the current UI state back to Settings.Default. The UI_Zaladowano guard keeps
		/// handlers that fire while the window is still filling its controls from overwriting the
		/// stored values.
		/// </summary>
		private void UI_ZapiszUstawienia()
		{
			if (UI_Zaladowano == true)
			{
				try
				{
					Settings.Default.UI_TypAdresWww = (bool)radioAdresWww.IsChecked;

					// The address is stored only in web mode, so switching to disk keeps the last
					// web address for the next start.
					if (radioAdresWww.IsChecked == true)
					{
						Settings.Default.UI_AdresWww = sciezkaTextBox.Text;
					}

					Settings.Default.UI_AutomatycznieSkracaj = (bool)skrocNazwyCheckBox.IsChecked;

					// If nothing is selected, this throws and the outer catch skips Save, so none
					// of the changes are stored.
					Settings.Default.UI_RozpoznajWgNazwaPola = rozpoznajCombo.SelectedItem.ToString();

					if(comboBoxRodzajAutoOperacji.SelectedIndex == 0)
					{
						Settings.Default.UI_TimerRodzajOperacji = 1;
					}
					else if(comboBoxRodzajAutoOperacji.SelectedIndex == 1)
					{
						Settings.Default.UI_TimerRodzajOperacji = 2;
					}
					else if (comboBoxRodzajAutoOperacji.SelectedIndex == 2)
					{
						Settings.Default.UI_TimerRodzajOperacji = 3;
					}

					// A non-numeric interval keeps the previously stored value, while the other
					// settings are still saved.
					try
					{
						Settings.Default.UI_TimerCo = int.Parse(textBoxPowtarzajAutoCo.Text);
					}
					catch
					{
						;
					}					

					Settings.Default.Save();
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Each of these three handlers hands a fixed address to the shell, which opens it with the
		/// default browser or mail program.
		/// </summary>
		private void Strona_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.dostawca.example");
		}

		private void Email_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start("mailto:info@dostawca.example?subject=W sprawie programu Subiekt Nexo Import XLS - Towary");
		}

		private void Kup_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.dostawca.example/realizacje/programy/subiekt_nexo_import_xls.html");
		}		

		/// <summary>
		/// Opens the URI carried by the clicked hyperlink and marks the event handled. Any failure
		/// is shown to the user instead of being thrown.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
				e.Handled = true;
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		}		

		private void zapiszSchematButton_Click(object sender, RoutedEventArgs e)
		{
			// Each selected field is quoted and followed by ';', for example "Symbol";"Nazwa";,
			// and the last ';' is then removed, so at least one row is needed.
			if (wiersze == null || wiersze.Count == 0)
			{
				System.Windows.MessageBox.Show("Musisz wczytać plik, który chcesz importować");
				return;
			}
			string zapisanySchemat = "";
			for (int i = 0; i < wiersze.Count(); i++)
			{
				zapisanySchemat += ("\"" + wiersze.ElementAt(i).schemat.WybranePole + "\";");
			}
			zapisanySchemat = zapisanySchemat.Remove(zapisanySchemat.Length - 1);

			var sfd = new Microsoft.Win32.SaveFileDialog();
			sfd.Filter = "Pliki schematów|*.impsch";
			sfd.Title = "Zapisz schemat importu";
			// The suggested file name includes the name of the loaded import file.
			sfd.FileName = "Schemat importu " + nazwaWczytanegoPliku + ".impsch";

			bool? UI_sfdShowDialog = sfd.ShowDialog();

			// ShowDialog returns false or null when the dialog is cancelled, and then nothing is
			// written.
			if (UI_sfdShowDialog != null && (bool)UI_sfdShowDialog)
			{
				try
				{
					File.WriteAllText(sfd.FileName, zapisanySchemat);
				}
				catch (Exception ex)
				{
					System.Windows.MessageBox.Show(ex.Message);
				}
			}
		}

		/// <summary>
		/// Builds the same one-line mapping as the save button and parses it back into
		/// wczytanySchematDT. This lets the timer path reapply the mapping after
		/// wczytajButton_Click rebuilds the grid. The flag is set again at the end even if the
		/// write fails, in which case wczytanySchematDT keeps its previous value.
		/// </summary>
		private void ZapiszSchematLokalnie()
		{
			ZapisanoSchematLokalnie = false;

			string zapisanySchemat = "";
			for (int i = 0; i < wiersze.Count(); i++)
			{
				zapisanySchemat += ("\"" + wiersze.ElementAt(i).schemat.WybranePole + "\";");
			}
			zapisanySchemat = zapisanySchemat.Remove(zapisanySchemat.Length - 1);
			
			try
			{
				File.WriteAllText(Path.GetTempPath() + @"//schematTEMP.txt", zapisanySchemat);
				// The file has a single line, so the field names end up in row 0, which is where
				// WczytajSchematNaDGV reads them.
				wczytanySchematDT = GetDataTableFromCsv(Path.GetTempPath() + @"//schematTEMP.txt", ';', '"', "utf-8", false);
			}
			catch (Exception)
			{
				;
			}

			ZapisanoSchematLokalnie = true;
		}

		private void otworzSchematButton_Click(object sender, RoutedEventArgs e)
		{
			// A mapping can only be applied after an import file has created the grid rows.
			if (this.wiersze != null)
			{
				var ofd = new Microsoft.Win32.OpenFileDialog();
				ofd.Filter = "Plik schematu importu |*.impsch";
				ofd.FilterIndex = 1;
				ofd.RestoreDirectory = true;

				bool? UI_ofdShowDialog = ofd.ShowDialog();

				if (UI_ofdShowDialog != null && (bool)UI_ofdShowDialog)
				{
					try
					{
						if (ofd.FileName != null)
						{
							wczytanySchematDT = GetDataTableFromCsv(ofd.FileName, ';', '"', "utf-8", false);
							WczytajSchematNaDGV();
						}
					}
					catch (Exception ex)
					{
						System.Windows.MessageBox.Show(ex.Message);
					}
				}
			}
			else
			{
				System.Windows.MessageBox.Show("Musisz wczytać plik, który chcesz importować");
			}
		}		

		/// <summary>
		/// Copies row 0 of wczytanySchematDT onto the grid rows by position. If the column counts
		/// differ, the user is asked to confirm only when wyswietlajBledy is true, and the timer
		/// path passes false so the mapping is applied silently. Positions beyond either count are
		/// skipped: a 5-column mapping on a 3-column file sets only the first 3 rows.
		/// </summary>
		private void WczytajSchematNaDGV(bool wyswietlajBledy = true)
		{
			if (wczytanySchematDT != null)
			{
				int ileKolumnWSchemacie = wczytanySchematDT.Columns.Count;

				bool mozeWczytac = true;
				if (wyswietlajBledy == true && ileKolumnWSchemacie != wiersze.Count)
				{
					if (System.Windows.MessageBox.Show("Ilość kolumn w pliku importu i w pliku schematu się nie zgadza. Czy chcesz otworzyć ten schemat mimo to?",
						"Czy na pewno chcesz otworzyć?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.No)
					{
						mozeWczytac = false;
					}
				}

				if (mozeWczytac == true)
				{
					for (int i = 0; i < ileKolumnWSchemacie; i++)
					{
						if (wiersze.Count > i && wczytanySchematDT.Columns.Count > i)
						{
							this.wiersze[i].schemat.WybranePole = wczytanySchematDT.Rows[0][i].ToString();
						}
					}

					// Reassigning the same list would not rebind, so setting null first makes the
					// grid re-read the rows and show the new values.
					dataGridView1.ItemsSource = null;
					dataGridView1.ItemsSource = this.wiersze;
				}
			}
		}

		private void wyczyscSchematButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.wiersze != null)
			{
				for (int i = 0; i < wiersze.Count; i++)
				{
					// Resets every row to the first field in ComboboxLista, or to null if that
					// list is empty.
					this.wiersze[i].schemat.WybranePole = ComboboxLista.FirstOrDefault();
				}

				dataGridView1.ItemsSource = null;
				dataGridView1.ItemsSource = this.wiersze;
			}
		}

		private void labelWyslijSugestie_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Opens the suggestion window modally, passing the nip value and the add-on data from
			// UstawieniaGlobalne.
			ZglosSugestieWindow zgloszenie = new ZglosSugestieWindow(nip, UstawieniaGlobalne.Pobierz_DaneDodatku(), "");
			zgloszenie.ShowDialog();
		}

		private void labelZglosBlad_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Bug reports are refused while czyJestNowszaWersja is set.
			if(czyJestNowszaWersja == true)
			{
				System.Windows.MessageBox.Show("Przed zgłoszeniem błędu zaktualizuj program do najnowszej wersji", "Zaktualizuj program", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			try
			{
				ZglosBladWindow window = new ZglosBladWindow(nip, UstawieniaGlobalne.Pobierz_DaneDodatku(), "");
				window.ShowDialog();
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Cancels typed input that contains any character other than a digit. For example, "7" is
		/// accepted and "a" is dropped.
		/// </summary>
		private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e)
		{
			Regex regex = new Regex("[^0-9]+");
			e.Handled = regex.IsMatch(e.Text);
		}

		/// <summary>
		/// Starts the countdown once a file is loaded and mapped. In web mode the address is
		/// downloaded to a temp file first, and the timer is enabled only if the resulting path
		/// exists. The TextChanged handler also calls this method with null arguments to restart
		/// the countdown after the interval changes.
		/// </summary>
		private void checkBoxAutoOperacje_Checked(object sender, RoutedEventArgs e)
		{
			if (dTable != null && dataGridView1.Items.Count > 0)
			{
				if (UI_Zaladowano == true)
				{
					UI_ZapiszUstawienia();
					// The interval is given in minutes and stored in seconds: 15 in the box gives
					// 900; an empty box keeps the last interval.
					if (int.TryParse(textBoxPowtarzajAutoCo.Text, out int minuty))
						ustawionoSekund = minuty * 60;

					string doImportu = sciezkaTextBox.Text;

					// A failed download unchecks the box, so the timer never starts for an address
					// that cannot be reached.
					if (radioAdresWww.IsChecked == true)
					{
						try
						{
							String fileExtension = Path.GetExtension(doImportu);

							using (WebClient webClient = new WebClient())
							{
								string targetFilePath = Path.GetTempPath() + "\\imp_temp_file." + fileExtension;
								webClient.DownloadFile(new Uri(doImportu), targetFilePath);

								doImportu = targetFilePath;
							}
						}
						catch (Exception ex)
						{
							System.Windows.MessageBox.Show("Błąd podczas pobierania pliku:\n\n" + ex.Message);
							checkBoxAutoOperacje.IsChecked = false;
							return;
						}
					}

					if (File.Exists(doImportu))
					{
						// The counter is reset only when the timer is switched on, so a timer that
						// is already running keeps its progress.
						if (!timerAutoOperacji.Enabled)
						{
							timerAutoOperacji.Enabled = true;
							timerAutoOperacji_Sekund = 0;
							timerAutoOperacji.AutoReset = true;
						}
					}
					else
					{
						// The counter is incremented and, while the new value is below 2, the
						// message is shown and the counter reset to 0.
						ileWyswietlonoRazyMsgBoxZTimera++;

						if (ileWyswietlonoRazyMsgBoxZTimera < 2)
						{
							System.Windows.MessageBox.Show("Plik z podanej ścieżki nie istnieje. Wczytaj poprawny plik i zaznacz ponownie to pole.");
							ileWyswietlonoRazyMsgBoxZTimera = 0;
						}
						else
						{
							return;
						}
					}
					
				}
			}
			else
			{
				System.Windows.MessageBox.Show("Przed uruchomieniem timera należy wczytać plik i ustawić schemat wedle potrzeb.", "Wczytaj plik", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				checkBoxAutoOperacje.IsChecked = false;
			}
		}

		/// <summary>
		/// Stops the timer. Its counter is left as it is and reset to 0 the next time the Checked
		/// handler enables the timer.
		/// </summary>
		private void checkBoxAutoOperacje_Unchecked(object sender, RoutedEventArgs e)
		{
			if (UI_Zaladowano == true)
			{
				UI_ZapiszUstawienia();
				timerAutoOperacji.Enabled = false;
			}
		}

		/// <summary>
		/// Forces the interval to be at least one minute by replacing "0" with "1". That assignment
		/// raises this handler again with the new text.
		/// </summary>
		private void textBoxPowtarzajAutoCo_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (textBoxPowtarzajAutoCo.Text == "0")
			{
				textBoxPowtarzajAutoCo.Text = "1";
			}

			if (!String.IsNullOrWhiteSpace(textBoxPowtarzajAutoCo.Text))
			{
				// While auto mode is on, the timer is stopped and the Checked handler is run
				// again, so the countdown restarts from zero with the new interval.
				if (checkBoxAutoOperacje.IsChecked.Value == true)
				{
					timerAutoOperacji.Enabled = false;
					checkBoxAutoOperacje_Checked(null, null);
				}

				// Only digits reach this box, so the conversion turns minutes into seconds. For
				// example, "2" becomes 120.
				ustawionoSekund = Convert.ToInt32(textBoxPowtarzajAutoCo.Text) * 60;
			}
		}

		/// <summary>
		/// Runs on a timer thread, so UI values are read through Dispatcher.Invoke and UI work is
		/// queued with BeginInvoke. Each tick adds one to the counter, which is compared with the
		/// limit in seconds. When the limit is reached, the timer is disabled so no tick arrives
		/// while the reload and operation run.
		/// </summary>
		private void timerAutoOperacji_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			try
			{
				string wybranyRodzajOperacji = "";

				// Invoke waits for the read on the UI thread, so wybranyRodzajOperacji is set
				// before it is compared below.
				this.Dispatcher.Invoke(new Action(() =>
				{
					wybranyRodzajOperacji = comboBoxRodzajAutoOperacji.Text.ToString();
				}));

				timerAutoOperacji_Sekund++;
				if (ustawionoSekund <= timerAutoOperacji_Sekund)
				{
					timerAutoOperacji_Sekund = 0;
					timerAutoOperacji.Enabled = false;

					// The mapping must be captured from the current grid before the reload below
					// replaces the rows.
					ZapiszSchematLokalnie();
					while (ZapisanoSchematLokalnie == false)
					{
						;
					}						

					// Queued actions run on the UI thread in order: reload, reapply the saved
					// mapping, then the operation queued after this one.
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						wczytajButton_Click(null, null);
						WczytajSchematNaDGV(false);
					}));

					// The combo text must equal one of the three labels exactly. Otherwise only
					// the reload runs.
					if(wybranyRodzajOperacji == "TYLKO IMPORT")
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							importButton_Click(null, null);
						}));
					}
					else if (wybranyRodzajOperacji == "TYLKO AKTUALIZACJA")
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							updateButton_Click(null, null);
						}));
					}
					else if (wybranyRodzajOperacji == "AKTUALIZACJA I IMPORT")
					{
						this.Dispatcher.BeginInvoke(new Action(() =>
						{
							updImpButton_Click(null, null);
						}));
					}
				}

				// Shows the time left. For example, a limit of 900 with the counter at 30 gives
				// 870 seconds, shown as "0d 00g 14m 30s". After a run the counter is 0, so the
				// full interval is shown.
				var sekundy = TimeSpan.FromSeconds(ustawionoSekund - timerAutoOperacji_Sekund);
				string czas = string.Format("{0:D1}d {1:D2}g {2:D2}m {3:D2}s", sekundy.Days, sekundy.Hours, sekundy.Minutes, sekundy.Seconds);

				this.Dispatcher.BeginInvoke(new Action(() =>
				{
					labelPozostaloMinut.Content = "" + czas;
				}));
			}
			catch (Exception)
			{
				;
			}
		}

		/// <summary>
		/// Changing the sheet reloads the data from the newly selected sheet.
		/// </summary>
		private void arkuszeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			wczytajButton_Click(null, null);
		}

		/// <summary>
		/// Cancels the browser's new window and opens the browser's current status text through the
		/// shell instead.
		/// </summary>
		private void webBrowser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var browser = sender as System.Windows.Forms.WebBrowser;
			if (browser != null)
			{
				e.Cancel = true;
				Process.Start(browser.StatusText);
			}
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			wczytajButton_Click(sender, e);
		}

		/// <summary>
		/// The button's ToolTip carries its row index. That row is set to the "---" entry, but only
		/// when ComboboxLista contains one. For example, a ToolTip of "3" resets wiersze[3].
		/// </summary>
		private void dgvButtonReset_Click(object sender, RoutedEventArgs e)
		{
			if (sender is System.Windows.Controls.Button button)
			{
				if (!String.IsNullOrWhiteSpace(button?.ToolTip?.ToString()))
				{
					if (int.TryParse(button.ToolTip.ToString(), out int index) && index > -1 && index <= wiersze.Count)
					{
						string wybranePole = ComboboxLista.FirstOrDefault(x => x == "---");
						if (wybranePole != null)
						{
							wiersze[index].schemat.WybranePole = wybranePole;
							dataGridView1.ItemsSource = null;
							dataGridView1.ItemsSource = wiersze;
						}
					}
				}
			}
		}

		private void kreatorWindow_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			double ileMinus = 580;

			// Leaves 580 units for the rest of the window. For example, a window height of 900
			// gives the expander a maximum of 320.
			expanderDodatkoweOpcje.MaxHeight = this.Height - ileMinus;
		}

		/// <summary>
		/// Switching to disk mode makes the path box read-only, so the file must be chosen through
		/// the browse button.
		/// </summary>
		private void radioDysk_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (UI_Zaladowano == true)
				{
					UI_ZapiszUstawienia();
					przegladajButton.Content = "Przeglądaj";
					sciezkaTextBox.IsReadOnly = true;
					this.labelPodRadioButtons.Content = "Wczytaj plik importu:";
				}
			}
			catch (Exception) { }
		}

		private void radioAdresWww_Checked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (UI_Zaladowano == true)
				{
					UI_ZapiszUstawienia();
					przegladajButton.Content = "Pobierz";
					sciezkaTextBox.IsReadOnly = false;
					this.labelPodRadioButtons.Content = "Wpisz adres www:";
				}
			}
			catch (Exception) { }
		}

		private void sciezkaTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			//On Enter
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Enter triggers the browse or download action, passing the string "enter" as the
				// sender.
				przegladajButton_Click("enter", null);
			}
		}

		/// <summary>
		/// Reacts only to a selection the user made with the mouse that replaced a previous item.
		/// The flag is cleared first, so the programmatic changes below do not run this check
		/// again. A "StanMagazynowy" choice is reset to the first item and explained in a modal
		/// window.
		/// </summary>
		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (UI_Zaladowano == true && userKliknalComboBoxDgv == true && e.RemovedItems.Count > 0)
			{
				string staraNazwaWybranegoPola = e.RemovedItems[0].ToString(); // aby w przypadku wyboru duplikatu pola przywrócić tę nazwę

				if (sender is System.Windows.Controls.ComboBox comboBox)
				{
					try
					{
						userKliknalComboBoxDgv = false;
						string nazwaPola = comboBox.SelectedItem.ToString();
						if (nazwaPola == "StanMagazynowy")
						{
							comboBox.SelectedIndex = 0;
							System.Windows.Window form = new StanyInfoWindow() { Owner = this };
							form.ShowDialog();
						}

						// opcje multi nie powodują duplikatów
						if (!JestPolemMulti(nazwaPola))
						{
							// With UI_Zaladowano false, the selection changes made here do not
							// trigger settings saves or further messages. The flag is restored
							// once the duplicate check is done.
							UI_Zaladowano = false; // aby nie poszły 3 komunikaty
							if (!String.IsNullOrWhiteSpace(comboBox?.ToolTip?.ToString()))
							{
								if (int.TryParse(comboBox.ToolTip.ToString(), out int idx))
								{
									// The ToolTip holds the row's Index, and that row is excluded
									// so its own binding does not count as a duplicate. For
									// example, if "Nazwa" is already chosen on row 0, choosing it
									// elsewhere reports position 1 and reverts to the old field.
									int duplicateIndex = wiersze.FindIndex(x => x.schemat.WybranePole == nazwaPola && x.Index != idx);
									if (duplicateIndex > -1)
									{
										System.Windows.MessageBox.Show("To pole jest już zaznaczone na pozycji " + (duplicateIndex + 1), "Pole już wybrane", MessageBoxButton.OK, MessageBoxImage.Exclamation);
										comboBox.SelectedItem = staraNazwaWybranegoPola;
									}
								}
							}
							UI_Zaladowano = true;
						}
					}
					catch (Exception)
					{
						;
					}
				}
			}
		}

		/// <summary>
		/// Marks the next selection change as user-made, so ComboBox_SelectionChanged runs its
		/// checks.
		/// </summary>
		private void ComboBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			userKliknalComboBoxDgv = true;
		}
	}
}

/*
 * Attaches an image to an assortment item from a spreadsheet cell value. The value is either an
 * http or https address, which is downloaded to a temporary file, or a local file path, and in the
 * "Zdjęcie Główne" case the image is then marked as the primary one. Failures are appended to
 * wynikOperacji.Bledy instead of being thrown, so the import carries on. Downloaded temporary
 * paths go into the shared ZdjeciaLocalPath list. Ustaw stores a Sfera handle and resolves the
 * static manager fields from it, overwriting them on every call.
 */
using System;
using InsERT.Moria.Asortymenty;
using InsERT.Moria.ModelDanych;
using InsERT.Moria.Magazyny;
using InsERT.Moria.Klienci;
using InsERT.Moria.PolaWlasne2;
using InsERT.Moria.Slowniki;
using InsERT.Moria.Sfera;
using InsERT.Moria.Promocje;
using System.Linq;
using InsERT.Moria.Flagi;
using InsERT.Moria.Waluty;
using System.IO;
using InsERT.Moria.Zdjecia;

namespace Nexo_Import_Towarow_XLS
{
    public static partial class Wyszukiwacz
    {
        #region Szukacze
        /// <summary>
        /// parametr names the column. Any value other than the two image columns falls to default
        /// and does nothing. A null or empty wartosc skips every branch, so nothing is added and no
        /// error is recorded.
        /// </summary>
        public static void PrzeszukajZdjecia(string parametr, string wartosc, ref IAsortyment asor, WynikOperacji wynikOperacji)
        {
            switch (parametr)
            {
                case "Zdjęcie":
                    {
                        #region WartoscZdjecia

                        if (!string.IsNullOrEmpty(wartosc) && (wartosc.ToLower().Contains("http://") || wartosc.ToLower().Contains("https://")))
                        {
                            try
                            {
                                // The address goes through PrzerobGoogleDrive before the extension
                                // checks, so those checks and the download see the rewritten
                                // address.
                                wartosc = PrzerobGoogleDrive(wartosc);

                                using (System.Net.WebClient wc = new System.Net.WebClient())
                                {
                                    var temporaryFileName = Path.GetTempPath() + Guid.NewGuid().ToString();
                                    if (wartosc.ToLower().EndsWith(".jpg"))
                                        temporaryFileName += ".jpg";
                                    if (wartosc.ToLower().EndsWith(".jpeg"))
                                        temporaryFileName += ".jpeg";
                                    if (wartosc.ToLower().EndsWith(".png"))
                                        temporaryFileName += ".png";
                                    if (wartosc.ToLower().EndsWith(".bmp"))
                                        temporaryFileName += ".bmp";
                                    // If the download throws, control jumps to the catch before
                                    // the path is recorded or added to the gallery.
                                    wc.DownloadFile(wartosc, temporaryFileName);
                                    // The temp path is kept in ZdjeciaLocalPath so the file stays
                                    // until that list is handled, even if the gallery refuses it.
                                    ZdjeciaLocalPath.Add(temporaryFileName);
                                    asor.PobierzGalerieZdjec().DodajZdjecie(temporaryFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                // This message has no trailing "\n", unlike the other messages, so
                                // the next error appended to Bledy continues on the same line.
                                wynikOperacji.Bledy += String.Concat("Błąd pobierania Zdjęcia: ", ex.Message);
                            }
                        }
                        else if (!string.IsNullOrEmpty(wartosc) && (wartosc.ToLower().Contains(".jpg") || wartosc.ToLower().Contains(".png") || wartosc.ToLower().Contains(".jpeg") || wartosc.ToLower().Contains(".bmp") || wartosc.ToLower().Contains(".gif")))
                        {
                            // The branch above only needs an image extension somewhere in the
                            // text, so "C:\a.png.old" passes it. File.Exists then decides whether
                            // the path is used, and the local file is added directly without being
                            // copied or recorded in ZdjeciaLocalPath.
                            if (File.Exists(wartosc))
                            {
                                try
                                {
                                    asor.PobierzGalerieZdjec().DodajZdjecie(wartosc);
                                }
                                catch (Exception ex)
                                {
                                    wynikOperacji.Bledy += String.Concat("Błąd dodawania Zdjęcia: ", ex.Message);
                                }
                            }
                            else
                            {
                                wynikOperacji.Bledy += "Błąd importu Zdjęcia: Nie znaleziono takiego pliku.\n";
                                // Returning ends the whole method. Nothing follows the switch, so
                                // this has the same effect as break.
                                return;
                            }
                        }
                        else if (!string.IsNullOrEmpty(wartosc))
                        {
                            // A non-empty value that is neither an address nor a name with a known
                            // extension, such as "foto1", only records this error.
                            wynikOperacji.Bledy += "Błąd importu Zdjęcia: Nierozpoznany format pliku.\n";
                        }
                        #endregion
                        break;
                    }
                case "Zdjęcie Główne":
                    {
                        #region ZdjecieGlowne

                        // As in the "Zdjęcie" case, this check ignores letter case.
                        if (!string.IsNullOrEmpty(wartosc) && (wartosc.ToLower().Contains("http://") || wartosc.ToLower().Contains("https://")))
                        {
                            try
                            {
                                wartosc = PrzerobGoogleDrive(wartosc);

                                using (System.Net.WebClient wc = new System.Net.WebClient())
                                {
                                    var temporaryFileName = Path.GetTempPath() + Guid.NewGuid().ToString();
                                    if (wartosc.ToLower().EndsWith(".jpg"))
                                        temporaryFileName += ".jpg";
                                    else if (wartosc.ToLower().EndsWith(".jpeg"))
                                        temporaryFileName += ".jpeg";
                                    else if (wartosc.ToLower().EndsWith(".png"))
                                        temporaryFileName += ".png";
                                    else if (wartosc.ToLower().EndsWith(".bmp"))
                                        temporaryFileName += ".bmp";
                                    else
                                        temporaryFileName += ".jpg";

                                    wc.DownloadFile(wartosc, temporaryFileName);
                                    // Recorded at once, so the file is cleaned up even if the
                                    // gallery calls below fail.
                                    ZdjeciaLocalPath.Add(temporaryFileName);

                                    var galeria = asor.PobierzGalerieZdjec();
                                    galeria.DodajZdjecie(temporaryFileName);
                                    // The last image returned by PobierzZdjecia is taken to be the
                                    // one just added and is made the primary image. If the gallery
                                    // returns no images, nothing is marked and no error is
                                    // recorded.
                                    IZdjecie item = galeria.PobierzZdjecia().LastOrDefault();
                                    if (item != null)
                                        galeria.UstawJakoPodstawowe(item);
                                }
                            }
                            catch (Exception ex)
                            {
                                wynikOperacji.Bledy += String.Concat("Błąd dodawania Zdjęcia Głównego: ", ex.Message);
                            }
                        }
                        else if (!string.IsNullOrEmpty(wartosc) && (wartosc.ToLower().Contains(".jpg") || wartosc.ToLower().Contains(".png") || wartosc.ToLower().Contains(".jpeg") || wartosc.ToLower().Contains(".bmp") || wartosc.ToLower().Contains(".gif")))
                        {
                            if (File.Exists(wartosc))
                            {
                                try
                                {
                                    var galeria = asor.PobierzGalerieZdjec();
                                    galeria.DodajZdjecie(wartosc);
                                    // The same last-image rule as in the download branch applies
                                    // to a local file.
                                    IZdjecie item = galeria.PobierzZdjecia().LastOrDefault();
                                    if (item != null)
                                        galeria.UstawJakoPodstawowe(item);

                                }
                                catch (Exception ex)
                                {
                                    wynikOperacji.Bledy += String.Concat("Błąd dodawania Zdjęcia Głównego: ", ex.Message);
                                }
                            }
                            else
                            {
                                // Returns early as in the "Zdjęcie" case, with this case's own
                                // message prefix.
                                wynikOperacji.Bledy += "Błąd dodawania Zdjęcia Głównego: Nie znaleziono takiego pliku.\n";
                                return;
                            }
                        }
                        else if (!string.IsNullOrEmpty(wartosc))
                        {
                            wynikOperacji.Bledy += "Błąd dodawania Zdjęcia Głównego: Nierozpoznany format pliku.\n";
                        }
                        break;
                        #endregion zdjecieglowne
                    }
                default:
                    break;
            }
        }
        #endregion szukacze
        /// <summary>
        /// Replaces the static sfera handle and every manager field below with objects resolved
        /// from sferaUchwyt. A second call rebinds all of them to the new handle.
        /// </summary>
        public static void Ustaw(Uchwyt sferaUchwyt)
        {
            sfera = sferaUchwyt;

            // Each PodajObiektTypu call asks the Sfera handle for the object that implements the
            // requested interface and stores it in the matching static field.
            managerStawkiSp = sfera.PodajObiektTypu<IStawkiVat>();
            managerJednostekMiar = sfera.PodajObiektTypu<IJednostkiMiar>();
            managerAsortymentow = sfera.PodajObiektTypu<IAsortymenty>();
            walutyManager = sfera.PodajObiektTypu<IWaluty>();
            minimalneMarzeManager = sfera.PodajObiektTypu<IMinimalneMarze>();
            managerDzialySprzedazy = sfera.PodajObiektTypu<IDzialySprzedazy>();
            managerGrupy = sfera.PodajObiektTypu<IGrupyAsortymentu>();
            managerCechy = sfera.PodajObiektTypu<ICechyAsortymentu>();
            podmiotyManager = sfera.PodajObiektTypu<IPodmioty>();
            jakosciDostaw = sfera.PodajObiektTypu<IJakosciDostaw>();
            
            modeleManager = sfera.PodajObiektTypu<IModele>();
            wlasciwosciManager = sfera.PodajObiektTypu<IWlasciwosci>();
            flagiManager = sfera.PodajObiektTypu<IFlagiWlasne>();
            polaWlasneManager = sfera.PodajObiektTypu<IProstePolaWlasne>();
            panstwaManager = sfera.PodajObiektTypu<IPanstwa>();
        }
    }
}

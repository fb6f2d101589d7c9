/*
 * Builds a visitor form from the configuration's Formulaires entry for the requested type, with
 * one label and one text box per field, and appends each submission to a CSV file. The constructor
 * picks the form and its icon by the type's slot. Window_Loaded closes the window when no form was
 * found, and BouttonEnregistrer_Click checks required fields, writes the line, thanks the visitor
 * and closes. An on-screen keyboard follows the focused box when AfficherClavier is set and is
 * closed with this window. Clicks and activity stamp utilisateur_actif in the application
 * properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelleFen
{
    /// <summary>
    /// Formulaire visiteur d'une oeuvre : Reservation, Contact, Sondage ou Achat
    /// </summary>
    public partial class frmFormulaire : Window
    {
        /// <summary>
        /// Formulaire affiché, null si la langue n'en a pas de ce type
        /// </summary>
        private Config.Formulaire _formulaire;
        /// <summary>
        /// Zones de saisie, dans l'ordre des champs du formulaire
        /// </summary>
        private List<TextBox> _saisies = new List<TextBox>();
        /// <summary>
        /// One keyboard window per form, created up front and reused for every field; it targets
        /// whichever box last got the focus.
        /// </summary>
        private frmClavier _frmClavier = new frmClavier();

        public frmFormulaire(string typeFormulaire)
        {
            InitializeComponent();
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                Config config = (Config)Application.Current.Properties["config"];
                bouttonEnregistrer.Content = Messages.ENREGISTRER;
                bouttonAnnuler.Content = Messages.ANNULER;

                // Formulaires holds Reservation, Contact, Sondage and Achat at slots 0 to 3, and
                // form n takes icon Icones[n - 1].
                int n = Array.IndexOf(new string[] { "Reservation", "Contact", "Sondage", "Achat" }, typeFormulaire);
                // For "Contact", n is 1, so slot 1 of Formulaires and Icones[1] are used. The
                // null-conditional index gives null when the language has no Formulaires at all,
                // which Window_Loaded then reports.
                _formulaire = config.Configuration.Formulaires?[n];
                imgIcone.Source = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[n].Chemin) as ImageSource;
                if (_formulaire == null)
                {
                    return;
                }
                textTitre.Text = _formulaire.Titre;
                // A form with no Champs shows only its title, and _saisies stays empty, so saving
                // writes just the date.
                foreach (Config.Champ champ in _formulaire.Champs ?? new Config.Champ[0])
                {
                    spChamps.Children.Add(new Label { Content = champ.Libelle + (champ.Obligatoire ? " *" : "") });
                    TextBox saisie = new TextBox { Margin = new Thickness(5, 0, 5, 10), FontSize = 16 };
                    // The lambda captures this iteration's saisie, so each box hands itself to the
                    // keyboard. AfficherClavier is read at focus time, not when the form is built.
                    saisie.GotFocus += (sss, eee) => { if (config.Configuration.AfficherClavier) _frmClavier.Show(saisie, false); };
                    spChamps.Children.Add(saisie);
                    _saisies.Add(saisie);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmFormulaire : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sans formulaire pour cette langue, on le dit et on ferme
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // _formulaire is also still null when the constructor threw before assigning it,
                // so that case closes too.
                if (_formulaire == null)
                {
                    MsgBox msgbox = new MsgBox();
                    msgbox.OK_ANNULER = false;
                    msgbox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgbox.TITRE = Messages.EXCLAMATION;
                    msgbox.MESSAGE = Messages.VEUILLEZ_CONFIGUREZ;
                    msgbox.ShowDialog();
                    msgbox.Close();
                    // Closing here, after the message, is why a form-less window is never left
                    // open.
                    Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmFormulaire : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Les réponses s'ajoutent, une ligne par envoi, à %APPDATA%\PelleFen\&lt;TypeFormulaire&gt;.csv
        /// </summary>
        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MsgBox msgbox = new MsgBox();
                msgbox.OK_ANNULER = false;
                // _saisies was filled in the same order as Champs, so index i names the same field
                // in both lists. The first empty required field gets the focus, and nothing is
                // written.
                for (int i = 0; i < _saisies.Count; i++)
                {
                    if (_formulaire.Champs[i].Obligatoire && _saisies[i].Text.Trim().Length == 0)
                    {
                        msgbox.IMAGE_SOURCE = "/Images/pixabay-warning-sign-30915_640.png";
                        msgbox.TITRE = Messages.CHAMP_OBLIGATOIRE;
                        msgbox.MESSAGE = _formulaire.Champs[i].Libelle;
                        msgbox.ShowDialog();
                        msgbox.Close();
                        _saisies[i].Focus();
                        return;
                    }
                }

                // Date then values, each quoted, separated by semicolons.
                IEnumerable<string> valeurs = new string[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }.Concat(_saisies.Select(s => s.Text));
                // Each value is quoted and inner quotes are doubled, so a field typed as 5"x is
                // written as "5""x". Semicolons inside values stay inside the quotes.
                string ligne = string.Join(";", valeurs.Select(v => "\"" + v.Replace("\"", "\"\"") + "\"")) + "\r\n";
                // The PelleFen folder under AppData must already exist. If it does not, the
                // exception goes to the catch and no line is written.
                string fichier = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelleFen", _formulaire.TypeFormulaire + ".csv");
                File.AppendAllText(fichier, ligne, Encoding.UTF8);

                msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-ok-1976099_640.png";
                msgbox.TITRE = _formulaire.Titre;
                msgbox.MESSAGE = Messages.MERCI;
                msgbox.ShowDialog();
                msgbox.Close();
                // The form closes only after a successful write; on an error the visitor keeps the
                // entries.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmFormulaire : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BouttonAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmFormulaire : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chaque toucher compte comme activité du visiteur
        /// </summary>
        private void Window_Activite(object sender, InputEventArgs e)
        {
            // This handler only records the time; it never blocks or consumes the input.
            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Needed even if the keyboard was never shown, and therefore has no owner, because the
            // keyboard's own close button only hides it.
            _frmClavier.Close();
        }
    }
}

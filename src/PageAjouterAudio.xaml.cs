/*
 * Lets an operator attach, play or remove the audio file of the artwork selected in a list, from a
 * page hosted in a frame. The constructor fills the name box and the player from the selected
 * Oeuvre. BtnChoisirAudio_Click only records a file to copy or to delete, and
 * BouttonEnregistrer_Click applies both on disk, updates the Oeuvre and writes its Audio key to
 * the book's <ouvrage>_oeuvres.ini before hiding the frame. _ecouter decides whether that same
 * button plays or saves, and a one-second timer shows the playback time.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace PelleFen
{
    /// <summary>
    /// Ajout, écoute et suppression du fichier audio d'une oeuvre
    /// </summary>
    public partial class PageAjouterAudio : Page
    {
        /// <summary>
        /// Frame that hosts this page; hiding it is how the page closes.
        /// </summary>
        private Frame _frame;
        /// <summary>
        /// List whose selected Oeuvre is edited; its other items are checked before a file is
        /// deleted.
        /// </summary>
        private ListBox _listbox;
        /// <summary>
        /// Set by the choose/remove button and acted on only at save; they stay null until then,
        /// which File.Exists treats as no file.
        /// </summary>
        private string _ouvrage, fichier_a_copier, fichier_a_supprimer;
        /// <summary>
        /// Zero-based page index, written as page + 1 in the ini section name.
        /// </summary>
        private int _numeroPage;
        public Config config;
        /// <summary>
        /// Books root folder, replaced by CheminOuvrages from the configuration in the constructor.
        /// </summary>
        private string PelleFen = System.IO.Path.Combine("C:\\", "PelleFen");
        /// <summary>
        /// _audioModifie means the name box changed after loading; _ecouter means the next click of
        /// the save button plays instead of saving.
        /// </summary>
        private bool _audioModifie, _ecouter;

        public PageAjouterAudio(Frame frame, string ouvrage, int numeroPage, ref ListBox listbox)
        {
            InitializeComponent();
            try
            {
                ArabicCheckBox.IsChecked = System.Windows.Application.Current.Properties["Langue"].ToString() == "ar";
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                    FlowDirection = FlowDirection.RightToLeft;
                config = (Config)System.Windows.Application.Current.Properties["config"];
                PelleFen = config.Configuration.CheminOuvrages;
                tbTitreInfoBulle.Text = Messages.AJOUTER_AUDIO;
                LabelChoisirAudio.Content = Messages.CHOISIR;
                LabelEnregistrer.Content = Messages.FERMER;
                LabelNom.Content = Messages.NOM + " :";

                this._frame = frame;
                this._listbox = listbox;
                this._ouvrage = ouvrage;
                this._numeroPage = numeroPage;
                if (listbox.SelectedItem != null)
                {
                    var Oeuvre = listbox.SelectedItem as Oeuvre;
                    // Audio holds a path relative to the books folder; only its file name is
                    // shown, and an empty name means the artwork has no audio yet.
                    textboxNom.Text = Path.GetFileName(Oeuvre.Audio);
                    if (textboxNom.Text.Length > 0)
                    {
                        tbTitreInfoBulle.Text = Messages.MODIFIER_AUDIO;
                        LabelChoisirAudio.Content = Messages.SUPPRIMER;
                        LabelEnregistrer.Content = Messages.ECOUTEZ;
                        // The player is loaded only when the file is there; otherwise the button
                        // still reads Listen, but _ecouter stays false and the first click saves.
                        if (File.Exists(Path.Combine(PelleFen, Oeuvre.Audio)))
                        {
                            mediaPlayer.Source = new Uri(Path.Combine(PelleFen, Oeuvre.Audio));
                            _ecouter = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterAudio : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void TextboxNom_TextChanged(object sender, TextChangedEventArgs e)
        {
            _audioModifie = true;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The name set in the constructor raised TextChanged: only later edits count.
                _audioModifie = false;
                // Ticks every second to refresh the position label while the page is shown.
                DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(1) };
                timer.Tick += timer_Tick;
                timer.Start();
                // Stopped when the frame moves on to another page; a new load starts a new one.
                Unloaded += (ss, ee) => timer.Stop();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterAudio : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnChoisirAudio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // supprimer
                if (textboxNom.Text.Length > 0)
                {
                    _ecouter = false;
                    LabelChoisirAudio.Content = Messages.CHOISIR;
                    LabelEnregistrer.Content = Messages.ENREGISTRER;
                    // Deleted once the page is closed; clearing the box marks the audio changed.
                    fichier_a_supprimer = Path.Combine(PelleFen, _ouvrage + "_oeuvres", textboxNom.Text);
                    textboxNom.Text = "";
                    // Stopped and closed so the player releases the file before it is deleted at
                    // save.
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                }
                else // choisir
                {
                    OpenFileDialog openFileDlg = new OpenFileDialog();
                    openFileDlg.Filter = "Audio Files(*.MP3;*.WAV;*.WMA;*.M4A;*.AAC;*.AIF;*.AIFF;*.MID;*.MIDI)" +
                    "|*.MP3;*.WAV;*.WMA;*.M4A;*.AAC;*.AIF;*.AIFF;*.MID;*.MIDI" +
                    "|All files (*.*)|*.*";
                    openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // Opens in the folder of the last chosen file, shared between pages through
                    // dossier_en_cours, else in the user's documents folder.
                    if (App.Current.Properties["dossier_en_cours"] != null && App.Current.Properties["dossier_en_cours"].ToString() != String.Empty)
                        openFileDlg.InitialDirectory = App.Current.Properties["dossier_en_cours"].ToString();

                    if (openFileDlg.ShowDialog() == true)
                    {
                        // Only an existing file becomes the one to copy; its name is shown either
                        // way.
                        if (File.Exists(openFileDlg.FileName))
                        {
                            mediaPlayer.Source = new Uri(openFileDlg.FileName);
                            LabelChoisirAudio.Content = Messages.SUPPRIMER;
                            LabelEnregistrer.Content = Messages.ECOUTEZ;
                            _ecouter = true;
                            fichier_a_copier = openFileDlg.FileName;
                        }
                        textboxNom.Text = Path.GetFileName(openFileDlg.FileName);
                        App.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(openFileDlg.FileName);
                    }
                }
                textboxNom.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterAudio : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // NaturalDuration has no TimeSpan until the media is opened, so nothing is shown
                // before then; 75 s into a 200 s file shows "01:15 / 03:20".
                if (mediaPlayer.Source != null && mediaPlayer.NaturalDuration.HasTimeSpan)
                    LabelTime.Content = String.Format("{0} / {1}", mediaPlayer.Position.ToString(@"mm\:ss"), mediaPlayer.NaturalDuration.TimeSpan.ToString(@"mm\:ss"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterAudio : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first click plays the audio; the next one saves and closes.
                if (_ecouter)
                {
                    mediaPlayer.Play();
                    // After playing, the button reads Save if the name changed since loading,
                    // otherwise Close, and the next click takes the save path.
                    LabelEnregistrer.Content = _audioModifie ? Messages.ENREGISTRER : Messages.FERMER;
                    _ecouter = false;
                    return;
                }
                // Stopped and closed before any file is deleted or overwritten.
                mediaPlayer.Stop();
                mediaPlayer.Close();

                if (File.Exists(fichier_a_supprimer))
                {
                    // Kept while another artwork of the list uses a file of that name.
                    bool existe = false;
                    // Bare file names are compared, so another artwork whose Audio has the same
                    // name keeps the file even if its folder differs.
                    foreach (Oeuvre item in _listbox.Items)
                    {
                        if (item != _listbox.SelectedItem && Path.GetFileName(fichier_a_supprimer) == Path.GetFileName(item.Audio))
                            existe = true;
                    }
                    if (!existe)
                        File.Delete(fichier_a_supprimer);
                }
                string chemin = "", nomFichier = "";
                // With no chosen file, chemin stays empty and nothing is copied.
                if (File.Exists(fichier_a_copier))
                {
                    nomFichier = Path.GetFileName(fichier_a_copier);
                    // Copied under its own name into <CheminOuvrages>\<ouvrage>_oeuvres; a chosen
                    // song.mp3 for book Livre lands in Livre_oeuvres\song.mp3.
                    chemin = Path.Combine(PelleFen, _ouvrage + "_oeuvres", nomFichier);
                    // A failed copy is reported by the catch below, and the link is left as it was.
                    if (fichier_a_copier != chemin)
                        File.Copy(fichier_a_copier, chemin, true);
                }
                // Saves when the name was edited, a removal included, or a file now sits at
                // chemin; File.Exists("") is false, so with nothing copied only _audioModifie
                // counts. Otherwise the Oeuvre and the ini stay as they were and the page just
                // closes.
                if (_audioModifie || File.Exists(chemin))
                {
                    var oeuvre = _listbox.SelectedItem as Oeuvre;
                    // Stored relative to the books folder, as "<ouvrage>_oeuvres\name"; empty when
                    // no file was copied.
                    oeuvre.Audio = File.Exists(chemin) ? Path.Combine(_ouvrage + "_oeuvres", nomFichier) : "";
                    // Redraws the list items so the new Audio value shows.
                    _listbox.Items.Refresh();
                    // Section "<ouvrage> <page, two digits><letter>": Numero 1 gives 'a'.
                    char lettre = (char)(oeuvre.Numero + 96);
                    // The ini is read again, changed in one key and rewritten whole, so its other
                    // sections and keys are kept.
                    IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                    // For book Livre, page index 2 and Numero 3, the key goes in section "Livre
                    // 03c".
                    ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + lettre.ToString(), @"Audio", oeuvre.Audio);
                    ini.Save();
                }
                _frame.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterAudio : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

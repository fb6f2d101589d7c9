/*
 * Lets the user attach, replace, preview or remove the video of the artwork selected in a list
 * box. The video file is kept in the work's "_oeuvres" folder under the configured root, and its
 * link is stored in the work's INI file. If the selected Oeuvre already has a video, the
 * constructor loads it into the player and switches the buttons to delete and view. The choose
 * button either picks a file or marks the current one for deletion, but nothing on disk changes
 * until the second button saves. Two flags pass state between handlers: _voir makes that button's
 * next press play the video, and _videoModifiee decides whether the list item and INI entry are
 * rewritten.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;

namespace PelleFen
{
    public partial class PageAjouterVideo : Page
    {
        private Frame _frame;
        private ListBox _listbox;
        /// <summary>
        /// fichier_a_copier is the picked source file and fichier_a_supprimer a file in the
        /// "_oeuvres" folder; both are only recorded here and acted on when saving.
        /// </summary>
        private string _ouvrage, _nouvelleVideo, fichier_a_copier, fichier_a_supprimer;
        private int _numeroPage;
        public Config config;
        /// <summary>
        /// Default root, replaced in the constructor by the configured works path.
        /// </summary>
        private string PelleFen = System.IO.Path.Combine("C:\\", "PelleFen");
        /// <summary>
        /// _voir true means the save button will play rather than save; _videoModifiee true means
        /// the link must be rewritten on save.
        /// </summary>
        private bool _videoModifiee, _voir;

        public PageAjouterVideo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the localized labels, then switches to edit mode when the selected Oeuvre already
        /// names a video.
        /// </summary>
        public PageAjouterVideo(Frame frame, string ouvrage, int numeroPage, ref ListBox listbox)
        {
            InitializeComponent();
            try
            {
                var language = System.Windows.Application.Current.Properties["Langue"].ToString();
                ArabicCheckBox.IsChecked = language == "ar" ? true : false;
                // Layout direction follows the thread's UI culture, separately from the "Langue"
                // property used for the checkbox.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                    FlowDirection = FlowDirection.RightToLeft;
                config = (Config)System.Windows.Application.Current.Properties["config"];
                PelleFen = config.Configuration.CheminOuvrages;
                tbTitreInfoBulle.Text = Messages.AJOUTER_VIDEO;
                LabelChoisirVideo.Content = Messages.CHOISIR;
                LabelEnregistrer.Content = Messages.FERMER;
                LabelNom.Content = Messages.NOM + " :";

                this._frame = frame;
                this._listbox = listbox;
                this._ouvrage = ouvrage;
                this._numeroPage = numeroPage;
                if (listbox.SelectedItem != null)
                {
                    var Oeuvre = listbox.SelectedItem as Oeuvre;
                    // Only the file name is shown, although Oeuvre.Video holds a path relative to
                    // the root.
                    textboxNom.Text = Path.GetFileName(Oeuvre.Video);
                    if (textboxNom.Text.Length > 0)
                    {
                        tbTitreInfoBulle.Text = Messages.MODIFIER_VIDEO;
                        LabelChoisirVideo.Content = Messages.SUPPRIMER;
                        LabelEnregistrer.Content = Messages.VOIR;
                        // The label switch happens even if the file is missing, but the player is
                        // loaded and viewing enabled only when the file exists.
                        if (File.Exists(Path.Combine(PelleFen, Oeuvre.Video)))
                        {
                            this.mediaPlayer.Source = new Uri(Path.Combine(PelleFen, Oeuvre.Video));
                            // The clip is loaded but left paused; playback starts from
                            // BouttonEnregistrer_Click.
                            mediaPlayer.Pause();
                            image.Visibility = Visibility.Hidden;
                            _voir = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Each handler uses its own caption number, 01 to 05, so a message box shows where
                // the error came from.
                MessageBox.Show(ex.Message, "PageAjouterVideo : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        ~PageAjouterVideo()
        {
            // Finaliser
        }

        private void TextboxNom_TextChanged(object sender, TextChangedEventArgs e)
        {
            _videoModifiee = true;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clears any flag raised while the constructor filled the name box, so only
                // changes made after the page is shown count.
                _videoModifiee = false;
                DispatcherTimer timer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                timer.Tick += timer_Tick;
                timer.Start();
                // Stopped when the frame moves on to another page; a new load starts a new one.
                Unloaded += (ss, ee) => timer.Stop();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterVideo : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The button means "delete" while the name box has text, and "choose" when it is empty.
        /// </summary>
        private void BtnChoisirVideo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // supprimer
                if (textboxNom.Text.Length > 0)
                {
                    _videoModifiee = false;
                    _voir = false;
                    LabelChoisirVideo.Content = Messages.CHOISIR;
                    LabelEnregistrer.Content = Messages.ENREGISTRER;

                    // Only the path is recorded here; the file is deleted when the save button
                    // runs, after the player releases it.
                    fichier_a_supprimer = Path.Combine(PelleFen, _ouvrage + "_oeuvres", textboxNom.Text);
                    textboxNom.Text = "";
                    image.Visibility = Visibility.Visible;
                    mediaPlayer.Stop();
                    mediaPlayer.Close();
                }
                else // choisir
                {
                    OpenFileDialog openFileDlg = new OpenFileDialog();
                    // Two filter entries: known video extensions, then all files.
                    openFileDlg.Filter = "Video Files(*.ASF;*.AVI;*.DIVX;*.M1V;*.M2T;*.M2TS;*.M2V;*.MOD;*.MOV;*.MP4;*.MPA;*.MPE;*.MPEG;*.MPG;*.MTS;*.TS;*.TTS;*.VOB;*.WM;*.WMV)" +
                    "|*.ASF;*.AVI;*.DIVX;*.M1V;*.M2T;*.M2TS;*.M2V;*.MOD;*.MOV;*.MP4;*.MPA;*.MPE;*.MPEG;*.MPG;*.MTS;*.TS;*.TTS;*.VOB;*.WM;*.WMV;" +
                    "|All files (*.*)|*.*";
                    openFileDlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    // The last folder used is kept in the application properties, so the next
                    // dialog, on this or another page, opens there.
                    if (App.Current.Properties["dossier_en_cours"] != null && App.Current.Properties["dossier_en_cours"].ToString() != String.Empty)
                        openFileDlg.InitialDirectory = App.Current.Properties["dossier_en_cours"].ToString();

                    bool? result = openFileDlg.ShowDialog();
                    if (result == true)
                    {
                        if (File.Exists(openFileDlg.FileName))
                        {
                            this.mediaPlayer.Source = new Uri(openFileDlg.FileName);
                            mediaPlayer.Pause();
                            LabelChoisirVideo.Content = Messages.SUPPRIMER;
                            LabelEnregistrer.Content = Messages.VOIR;
                            _videoModifiee = true;
                            _voir = true;
                            fichier_a_copier = openFileDlg.FileName;
                        }
                        textboxNom.Text = Path.GetFileName(openFileDlg.FileName);
                        _nouvelleVideo = openFileDlg.FileName;
                        App.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(_nouvelleVideo);
                    }
                }
                textboxNom.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterVideo : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }       

        /// <summary>
        /// Runs every second; for example, at 75 s into a 200 s clip it shows "01:15 / 03:20".
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (mediaPlayer.Source != null)
                {
                    // NaturalDuration has no TimeSpan until the media has opened, so nothing is
                    // shown before then.
                    if (mediaPlayer.NaturalDuration.HasTimeSpan)
                        LabelTime.Content = String.Format("{0} / {1}",
                       mediaPlayer.Position.ToString(@"mm\:ss"), mediaPlayer.NaturalDuration.TimeSpan.ToString(@"mm\:ss"));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterVideo : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Two-stage button: while _voir is set, a press only plays the video; the next press saves
        /// and hides the frame.
        /// </summary>
        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_voir)
                {
                    mediaPlayer.Play();
                    image.Visibility = Visibility.Hidden;
                    // After playback starts, the label offers saving only if something changed,
                    // otherwise closing.
                    LabelEnregistrer.Content = _videoModifiee ? Messages.ENREGISTRER : Messages.FERMER;
                    textboxNom.Focus();
                    _voir = false;
                }
                else
                {
                    // The player is stopped and closed first so it releases the file before it is
                    // deleted or overwritten.
                    mediaPlayer.Stop();
                    mediaPlayer.Close();

                    if (File.Exists(fichier_a_supprimer))
                    {
                        bool existe = false;
                        // Other list items may point to a file with the same name; in that case
                        // the file is kept. The reference check skips the item being edited.
                        foreach (Oeuvre item in _listbox.Items)
                        {
                            if (item != _listbox.SelectedItem)
                                if (Path.GetFileName(fichier_a_supprimer) == Path.GetFileName(item.Video))
                                    existe = true;
                        }
                        if (!existe)
                            File.Delete(fichier_a_supprimer);
                    }
                    // Left empty when nothing is copied; File.Exists on an empty path is false, so
                    // the link is cleared below.
                    string chemin = "", nomFichier = "";
                    if (File.Exists(fichier_a_copier))
                    {
                        nomFichier = Path.GetFileName(fichier_a_copier);
                        chemin = Path.Combine(PelleFen, _ouvrage + "_oeuvres", nomFichier);
                        // This avoids copying a file onto itself when it was picked from the
                        // artwork folder. A failed copy is reported by the catch below, and the
                        // link is left as it was.
                        if (fichier_a_copier != chemin)
                            File.Copy(fichier_a_copier, chemin, true);
                    };
                    if (_videoModifiee)
                    {
                        var oeuvre = _listbox.SelectedItem as Oeuvre;
                        if (File.Exists(chemin))
                            oeuvre.Video = Path.Combine(_ouvrage + "_oeuvres", nomFichier);
                        else oeuvre.Video = "";
                        _listbox.Items.Refresh();
                        // Numero is mapped to a letter by adding 96, so 1 gives 'a'. With ouvrage
                        // "B", _numeroPage 2 and Numero 3, the INI section is "B 03c".
                        char lettre = (char)(oeuvre.Numero + 96);
                        IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                        ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + lettre.ToString(), @"Video", File.Exists(chemin) ? Path.Combine(_ouvrage + "_oeuvres", nomFichier) : "");
                        ini.Save();
                    }
                    else
                    {
                        // With no recorded change, the INI entry is rewritten only when a copied
                        // file exists, and the list item is left as it is.
                        if (File.Exists(chemin))
                        {
                            char lettre = (char)((_listbox.SelectedItem as Oeuvre).Numero + 96);
                            IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                            ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + lettre.ToString(), @"Video", Path.Combine(_ouvrage + "_oeuvres", nomFichier));
                            ini.Save();
                        }
                    }
                    // The page stays in the frame; closing means hiding the host frame.
                    _frame.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterVideo : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

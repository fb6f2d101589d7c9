/*
 * Edits the title and cover image of a work whose settings live in an INI file in the configured
 * works folder. The constructor copies the caller's title TextBlock, which keeps the raw title in
 * its Tag with tabs as line breaks, and the caller's cover Image into the page, and wires up the
 * on-screen keyboard. Choosing an image only previews it and remembers its path. Once the page has
 * loaded, editing the title or picking an image relabels the close button as save. The close
 * button always writes the title, copies any chosen image as the work's "_mini" cover, and pushes
 * the results back into the caller's controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading;

namespace PelleFen
{
    /// <summary>
    /// Logique d'interaction pour PageModifierOuvrage.xaml
    /// </summary>
    public partial class PageModifierOuvrage : Page
    {
        private Frame _frame;
        private String _ouvrage;
        /// <summary>
        /// Null until a picture is chosen. File.Exists(null) returns false, so saving then skips
        /// the image step.
        /// </summary>
        private String _nouvelleImage;
        System.Windows.Controls.TextBlock _txtTitre;
        Image _image;
        /// <summary>
        /// Replaced by the configured works folder in the constructor. The default remains only if
        /// something fails before then.
        /// </summary>
        String PelleFen = Path.Combine(@"C:\", "PelleFen");
        /// <summary>
        /// Set on Loaded, so the TextChanged raised when the constructor fills the title box does
        /// not switch the button to save.
        /// </summary>
        bool _loaded;

        public Config config;

        public PageModifierOuvrage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ref parameters are never reassigned. Only the controls they point to are stored and
        /// later changed on save.
        /// </summary>
        public PageModifierOuvrage(Frame frame, String ouvrage, ref TextBlock txtTitre, ref Image image)
        {
            PelleFen = Path.Combine(@"C:\", "PelleFen");
            InitializeComponent();
            try
            {
                var langue = Application.Current.Properties["Langue"].ToString();
                ArabicCheckBox.IsChecked = langue == "ar";

                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }

                config = (Config)Application.Current.Properties["config"];
                PelleFen = config.Configuration.CheminOuvrages;

                tbTitreInfoBulle.Text = Messages.MODIFIER_OUVRAGE;
                LabelTitre.Content = Messages.TITRE + " :";
                LabelImageCouverture.Content = Messages.IMAGE_COUVERTURE + " :";
                LabelModifierImage.Content = Messages.CHOISIR;
                LabelFermerOuvrage.Content = Messages.FERMER;

                _frame = frame;
                _ouvrage = ouvrage;
                _image = image;
                _txtTitre = txtTitre;
                // The stored title uses tabs as line separators. They become CRLF for the
                // multi-line box, the reverse of what the save code does.
                textboxTitre.Text = txtTitre.Tag.ToString().Replace("\t", "\r\n");
                imageCouverture.Source = _image.Source;
                var _frmClavier = new frmClavier();
                // One keyboard window per page. The AfficherClavier setting is checked on each
                // focus, not once.
                textboxTitre.GotFocus += (sss, eee) =>
                {
                    if (config.Configuration.AfficherClavier) { _frmClavier.Show(ref textboxTitre); }
                };
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageModifierOuvrage : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void BtnModifierImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Filter = "Image Files(*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF)|*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF|All files (*.*)|*.*";
                dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The dialog opens in the last folder a picture was taken from, falling back to
                // the Documents folder.
                if (Application.Current.Properties["dossier_en_cours"] != null && Application.Current.Properties["dossier_en_cours"].ToString() != String.Empty)
                {
                    dlg.InitialDirectory = Application.Current.Properties["dossier_en_cours"].ToString();
                }
                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    if (System.IO.File.Exists(dlg.FileName))
                    {
                        Application.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(dlg.FileName);

                        var source = new BitmapImage();
                        source.BeginInit();
                        // OnLoad reads the whole image during EndInit, so no stream to the file
                        // stays open.
                        source.CacheOption = BitmapCacheOption.OnLoad;
                        source.UriSource = new Uri(dlg.FileName);
                        source.EndInit();

                        // For example, a 1920 × 1040 work area gives limits of 640 × 346, so an
                        // 800 × 600 picture triggers the confirmation.
                        if (source.Width > SystemParameters.WorkArea.Width / 3 || source.Height > SystemParameters.WorkArea.Height / 3)
                        {
                            System.Media.SystemSounds.Question.Play();
                            var msgbox = new MsgBox()
                            {
                                OK_ANNULER = true,
                                IMAGE_SOURCE = "/Images/pixabay-question-mark-460864_640.png",
                                TITRE = Messages.QUESTION,
                                MESSAGE = String.Format(Messages.QUESTION_TAILLE, Math.Floor(SystemParameters.WorkArea.Width / 3) + " * " + Math.Floor(SystemParameters.WorkArea.Height / 3), Math.Floor(source.Width) + " * " + Math.Floor(source.Height))
                            };
                            if (msgbox.ShowDialog() == false)
                            {
                                // On cancel, neither the remembered path nor the preview nor the
                                // button label changes.
                                return;
                            }
                        }
                        _nouvelleImage = dlg.FileName;
                        imageCouverture.Source = source;
                    }
                    else
                    {
                        // If the chosen file no longer exists, the preview shows the packaged
                        // default image, but nothing is remembered for saving.
                        imageCouverture.Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                    }
                    LabelFermerOuvrage.Content = Messages.ENREGISTRER;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageModifierOuvrage : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void TextboxTitre_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (_loaded)
                {
                    LabelFermerOuvrage.Content = Messages.ENREGISTRER;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageModifierOuvrage : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            _loaded = true;
        }

        private void BtnFermerOuvrage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _frame.Visibility = Visibility.Hidden;
                // For the work "abc", the file is "<works folder>\abc.ini".
                var iniFile = new IniFile(Path.Combine(PelleFen, _ouvrage + ".ini"));
                // CR becomes tab and LF is dropped, so "A\r\nB" is stored as "A\tB".
                iniFile.SetValue("Infos ouvrage", "Titre", textboxTitre.Text.Replace("\r", "\t").Replace("\n", ""));
                if (System.IO.File.Exists(_nouvelleImage))
                {
                    string extension = System.IO.Path.GetExtension(_nouvelleImage);
                    // For example, "D:\img\photo.PNG" for the work "abc" becomes "<works
                    // folder>\abc_oeuvres\abc_mini.PNG", keeping the picture's extension.
                    var cheminMini = Path.Combine(PelleFen, _ouvrage + "_oeuvres", _ouvrage + "_mini" + extension);
                    // This skips copying a file onto itself, which File.Copy rejects with an
                    // exception.
                    if (_nouvelleImage != cheminMini)
                    {
                        System.IO.File.Copy(_nouvelleImage, cheminMini, true);
                    }
                    var source = new BitmapImage();
                    source.BeginInit();
                    source.CacheOption = BitmapCacheOption.OnLoad;
                    // The caller's image is loaded from the chosen file, not from the copy.
                    source.UriSource = new Uri(_nouvelleImage);
                    source.EndInit();
                    _image.Source = source;
                    // The INI file stores the cover path relative to the works folder.
                    iniFile.SetValue("Infos ouvrage", "Image", Path.Combine(_ouvrage + "_oeuvres", _ouvrage + "_mini" + extension));
                }
                iniFile.Save();

                // An empty title is shown as the "untitled" message, while the Tag keeps the empty
                // raw value.
                _txtTitre.Text = textboxTitre.Text == "" ? Messages.SANS_TITRE : textboxTitre.Text;
                _txtTitre.Tag = textboxTitre.Text.Replace("\r", "\t").Replace("\n", "");
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageModifierOuvrage : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

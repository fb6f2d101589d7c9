/*
 * A WPF page adds a new work entry to a host ListBox, or edits the selected one, for a given book
 * and page. The constructor fills the fields and localized labels, and picking an image or typing
 * in a text box sets _oeuvreModifiee and turns the button label from close to save. The save
 * handler copies the chosen image into the book's "_oeuvres" folder under the configured root. It
 * then updates or appends the Oeuvre item, writes the same values to the book's INI file and hides
 * the host frame. _nouvelleImage carries the picked file from the image dialog to the save
 * handler.
 */
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PelleFen
{
    /// <summary>
    /// Logique d'interaction pour PageAjouterOeuvre.xaml
    /// </summary>
    public partial class PageAjouterOeuvre : Page
    {
        private Frame _frame;
        private Image _image;
        private ListBox _listbox;
        private string _ouvrage;
        private string _nouvelleImage;
        private int _numeroPage;
        private string PelleFen = Path.Combine("C:\\", "PelleFen");
        public Config config;
        /// <summary>
        /// True once the user picks an image or edits a field; the save handler only rewrites an
        /// existing entry when it is set.
        /// </summary>
        private bool _oeuvreModifiee;
        /// <summary>
        /// Chooses add mode (append a new entry) over edit mode (rewrite the selected entry).
        /// </summary>
        private bool _ajouter;

        public PageAjouterOeuvre()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The host frame, list and preview image are kept so the save handler can hide the frame
        /// and update the host's list and picture. In edit mode the fields start from the list's
        /// selected item.
        /// </summary>
        public PageAjouterOeuvre(bool ajouter, Frame frame, string ouvrage, int numeroPage, ref ListBox listbox, ref Image imageOeuvre)
        {
            PelleFen = Path.Combine("C:\\", "PelleFen");

            InitializeComponent();

            try
            {
                string langue = Application.Current.Properties["Langue"].ToString();
                // The Arabic check box follows the "Langue" application property, while the flow
                // direction below follows the current UI culture.
                ArabicCheckBox.IsChecked = langue == "ar" ? true : false;

                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar") FlowDirection = FlowDirection.RightToLeft;

                config = (Config)Application.Current.Properties["config"];

                PelleFen = config.Configuration.CheminOuvrages;

                tbTitreInfoBulle.Text = Messages.AJOUTER_OEUVRE;
                LabelNom.Content = Messages.NOM + " :";
                RadioDescription.Content = Messages.DESCRIPTION;
                RadioTitre.Content = Messages.TITRE;
                LabelImage.Content = Messages.IMAGE + " :";
                LabelChoisirImage.Content = Messages.CHOISIR;
                LabelEnregistrer.Content = Messages.ENREGISTRER;

                _frame = frame;
                _listbox = listbox;
                _image = imageOeuvre;
                _ouvrage = ouvrage;
                _numeroPage = numeroPage;
                _ajouter = ajouter;
                // Edit mode needs a selected item; with no selection, or in add mode, the fields
                // stay empty.
                if (listbox.SelectedItem != null && !ajouter)
                {
                    tbTitreInfoBulle.Text = Messages.MODIFIER_OEUVRE;
                    var oeuvre = listbox.SelectedItem as Oeuvre;
                    textboxNom.Text = oeuvre.Nom;
                    textboxDescription.Text = oeuvre.Description;
                    textboxTitre.Text = oeuvre.Titre;
                    if (File.Exists(oeuvre.Image))
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        // OnLoad reads the whole file at EndInit, so the bitmap does not depend on
                        // the file after loading.
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.UriSource = new Uri(oeuvre.Image);
                        bitmap.EndInit();
                        image.Source = bitmap;
                    }
                }

                // The button shows "close" until a change sets it back to "save".
                LabelEnregistrer.Content = Messages.FERMER;
                // A single on-screen keyboard instance is shared by the three text boxes. The
                // AfficherClavier setting is read at each focus, so changing it takes effect
                // without rebuilding the page.
                var _frmClavier = new frmClavier();
                textboxNom.GotFocus += (sss, eee) => { if (config.Configuration.AfficherClavier) _frmClavier.Show(textboxNom, false); };
                textboxDescription.GotFocus += (sss, eee) => { if (config.Configuration.AfficherClavier) _frmClavier.Show(textboxDescription, false); };
                textboxTitre.GotFocus += (sss, eee) => { if (config.Configuration.AfficherClavier) _frmClavier.Show(textboxTitre, false); };
            }
            catch (Exception ex)
            {
                // Each handler reports errors with its own numbered caption so the failing step
                // can be told apart.
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 01", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void BtnChoisirImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Image Files(*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF)|*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF|All files (*.*)|*.*";
                // Starts in the user's documents folder unless a folder was remembered from an
                // earlier pick.
                openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                //Se placer dans le dossier en cours
                if (Application.Current.Properties["dossier_en_cours"] != null && Application.Current.Properties["dossier_en_cours"].ToString() != string.Empty)
                    openFileDialog.InitialDirectory = Application.Current.Properties["dossier_en_cours"].ToString();

                if (openFileDialog.ShowDialog() == true)
                {
                    //ouverture de l'image si elle existe
                    if (File.Exists(openFileDialog.FileName))
                    {
                        var bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.CacheOption = BitmapCacheOption.OnLoad;
                        bitmap.UriSource = new Uri(openFileDialog.FileName);
                        bitmap.EndInit();
                        image.Source = bitmap;
                        LabelEnregistrer.Content = Messages.ENREGISTRER;
                        _oeuvreModifiee = true;
                    }
                    else
                    {
                        // A picked path that no longer exists shows the built-in placeholder and
                        // does not mark the entry as changed.
                        image.Source = new BitmapImage(new Uri("pack://application:,,,/Images/book-3510326_640.jpg"));
                    }
                    // Stored even if the file is missing; the save handler checks File.Exists
                    // before using it.
                    _nouvelleImage = openFileDialog.FileName;
                    // Remembers the folder so the next dialog opens there.
                    Application.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(_nouvelleImage);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 02", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void TextboxNom_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LabelEnregistrer.Content = Messages.ENREGISTRER;
                _oeuvreModifiee = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 03", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void TextboxDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LabelEnregistrer.Content = Messages.ENREGISTRER;
                _oeuvreModifiee = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 04", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void TextboxTitre_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                LabelEnregistrer.Content = Messages.ENREGISTRER;
                _oeuvreModifiee = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 06", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void RadioTitre_Unchecked(object sender, RoutedEventArgs e)
        {
            textboxTitre.Visibility = Visibility.Hidden;
        }

        private void RadioTitre_Checked(object sender, RoutedEventArgs e)
        {
            textboxTitre.Visibility = Visibility.Visible;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the flag once the page has loaded, so only edits made after loading count as
            // changes.
            _oeuvreModifiee = false;
        }

        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // These stay empty unless a picked image exists; later checks on nomFichier and
                // cheminCompletImage rely on that.
                string cheminCompletImage = "";
                string nomFichier = "";

                if (File.Exists(_nouvelleImage))
                {
                    nomFichier = Path.GetFileName(_nouvelleImage);
                    cheminCompletImage = Path.Combine(PelleFen, _ouvrage + "_oeuvres", nomFichier);
                    // Skips the copy when the picked file is already the destination, so a file is
                    // never copied onto itself; otherwise an existing file of that name is
                    // overwritten.
                    if (_nouvelleImage != cheminCompletImage)
                        File.Copy(_nouvelleImage, cheminCompletImage, true);
                }

                // Edit mode with no change writes nothing and just closes the frame.
                if (_oeuvreModifiee && !_ajouter)
                {
                    var oeuvre = _listbox.SelectedItem as Oeuvre;
                    if (File.Exists(_nouvelleImage))
                    {
                        try
                        {
                            // The old image is deleted only when the new one has a different path.
                            // Any failure while deleting is ignored, so the save goes on.
                            if (cheminCompletImage != oeuvre.Image && File.Exists(oeuvre.Image))
                                File.Delete(oeuvre.Image);
                        }
                        catch { }

                        oeuvre.Image = cheminCompletImage;

                        if (File.Exists(cheminCompletImage))
                        {
                            var bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.UriSource = new Uri(cheminCompletImage);
                            bitmap.EndInit();
                            _image.Source = bitmap;
                            // Both the host's picture and this page's preview are updated.
                            image.Source = bitmap;
                        }
                        else
                        {
                            _image.Source = new BitmapImage(new Uri("pack://application:,,,/Images/book-3510326_640.jpg"));
                            image.Source = new BitmapImage(new Uri("pack://application:,,,/Images/book-3510326_640.jpg"));
                        }
                    }
                    oeuvre.Nom = textboxNom.Text;
                    // "\r" becomes a space and "\n" is dropped, so "a\r\nb" is stored as "a b" and
                    // the value stays on one INI line.
                    oeuvre.Titre = textboxTitre.Text.Replace("\r", " ").Replace("\n", "");
                    oeuvre.Description = textboxDescription.Text.Replace("\r", " ").Replace("\n", "");

                    // Refreshes the list items so the edited entry is redrawn.
                    _listbox.Items.Refresh();

                    // Letter from the 1-based item number: Numero 1 gives 'a' (97) and Numero 3
                    // gives 'c'.
                    char carac = (char)(oeuvre.Numero - 1 + 97);

                    //Mise a jour de ini
                    IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                    // Section name is book, space, 1-based page with two digits, then the letter.
                    // For _numeroPage 2 and Numero 3 that is "<ouvrage> 03c".
                    ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Nom", textboxNom.Text);
                    ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Titre", textboxTitre.Text.Replace("\r", " ").Replace("\n", ""));
                    ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Description", textboxDescription.Text.Replace("\r", " ").Replace("\n", ""));
                    // The Image key is only rewritten when a new image was copied; it holds a path
                    // relative to the root, not the full path kept in oeuvre.Image.
                    if (File.Exists(cheminCompletImage) && nomFichier != string.Empty) ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Image", Path.Combine(_ouvrage + "_oeuvres", nomFichier));
                    ini.Save();
                }
                else if (_ajouter)
                {
                    // An entry is added only if an image was copied or at least one text field is
                    // non-empty; otherwise nothing is saved and the frame still closes.
                    if (File.Exists(cheminCompletImage) || textboxTitre.Text != "" || textboxDescription.Text != "" || textboxNom.Text != "")
                    {
                        char carac = (char)(_listbox.Items.Count + 97);
                        IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                        ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Nom", textboxNom.Text);
                        ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Titre", textboxTitre.Text.Replace("\r", " ").Replace("\n", ""));
                        ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Description", textboxDescription.Text.Replace("\r", " ").Replace("\n", ""));
                        if (nomFichier != string.Empty) ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + carac, "Image", Path.Combine(_ouvrage + "_oeuvres", nomFichier));
                        ini.Save();

                        // Adding to the list's source collection makes the new entry appear in the
                        // list.
                        var collection = _listbox.Items.SourceCollection as ObservableCollection<Oeuvre>;
                        collection.Add(new Oeuvre
                        {
                            Numero = collection.Count + 1,
                            Nom = textboxNom.Text,
                            Image = cheminCompletImage,
                            Titre = textboxTitre.Text.Replace("\r", " ").Replace("\n", ""),
                            Description = textboxDescription.Text.Replace("\r", " ").Replace("\n", "")
                        });

                        if (File.Exists(cheminCompletImage))
                        {
                            var bitmap = new BitmapImage();
                            bitmap.BeginInit();
                            bitmap.CacheOption = BitmapCacheOption.OnLoad;
                            bitmap.UriSource = new Uri(cheminCompletImage);
                            bitmap.EndInit();
                            _image.Source = bitmap;
                        }
                        else
                        {
                            _image.Source = new BitmapImage(new Uri("pack://application:,,,/Images/book-3510326_640.jpg"));
                        }
                    }
                }

                // Reached after every branch that does not throw, so the page closes whether or
                // not anything was saved; on an exception the frame stays visible.
                _frame.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageAjouterOeuvre : 05", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}

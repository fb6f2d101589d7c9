/*
 * Lets the user edit the books kept under the PelleFen folder. Each book is a "<name>_oeuvres"
 * folder with two .ini files beside it. The constructor builds one tile per book, and a tile's
 * click loads that book's pages and artworks into observable collections bound to two list boxes.
 * The handlers then reorder, add, replace or delete pages and artworks in memory, and set two
 * flags that show the save button and trigger the prompts on switching book, closing or leaving.
 * Saving rebuilds both .ini files from the collections and then deletes the image files queued in
 * fichiersASupprimer. listBoxPages.Tag holds the open book's name, which most handlers read, and
 * the child pages opened in frame get the book name, the page index and the list box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelleFen
{
    public partial class PageConfOuvrages : Page
    {
        /// <summary>
        /// Read from the application properties in the constructor; only its CheminOuvrages value
        /// is used here, to set PelleFen.
        /// </summary>
        public Config config;
        /// <summary>
        /// Root folder of all books: .ini files, book folders and images sit under it, and every
        /// path stored in the .ini files is relative to it.
        /// </summary>
        public static string PelleFen = Path.Combine(@"C:\", "PelleFen");
        /// <summary>
        /// Pages of the open book in display order. Their position in this list, not their Numero,
        /// decides the page numbers written on save.
        /// </summary>
        private ObservableCollection<oPage> collectionPages = new ObservableCollection<oPage>();
        /// <summary>
        /// After a page is selected, this is the same collection object as that page's Oeuvres, so
        /// moving or removing an artwork here changes the page directly.
        /// </summary>
        private ObservableCollection<Oeuvre> collectionOeuvres = new ObservableCollection<Oeuvre>();
        /// <summary>
        /// Full paths of images dropped by a page or artwork deletion or a page image replacement.
        /// The files are deleted only after a save; switching book clears the list without deleting
        /// anything.
        /// </summary>
        private Collection<string> fichiersASupprimer = new Collection<string>();

        /// <summary>
        /// Name of the book last opened by a tile, handed to MainWindow.ChargerOuvrage by the close
        /// button; stays "" when no book was ever opened.
        /// </summary>
        private string _dossier = "";

        /// <summary>
        /// Set by any page add, move, replace or delete; cleared by opening a book, by a completed
        /// save, or by the close button.
        /// </summary>
        private bool listePagesModifiee;

        /// <summary>
        /// Set by artwork moves and deletions in this page; together with listePagesModifiee it
        /// decides whether the unsaved-changes prompt appears.
        /// </summary>
        private bool listeOeuvresModifiee;

        /// <summary>
        /// Every prompt assigns a new MsgBox here before configuring and showing it.
        /// </summary>
        private MsgBox msgBox;

        /// <summary>
        /// Host window: its Closing event is hooked in the constructor and the close button closes
        /// it.
        /// </summary>
        private Window _win;

        /// <summary>
        /// Tab control of the host window; a cancelled close selects its first tab.
        /// </summary>
        private TabControl _tab;

        /// <summary>
        /// Sets localized texts, picks the artwork list template, builds the book tiles, opens the
        /// last tile's book and hooks the window's Closing event. Any exception thrown during this
        /// setup is reported with code 01.
        /// </summary>
        public PageConfOuvrages(Window win, TabControl tab)
        {
            InitializeComponent();
            try
            {
                // Properties["Langue"] must already be set; a missing entry throws on ToString and
                // ends the setup in the catch below.
                string langue = System.Windows.Application.Current.Properties["Langue"].ToString();
                ArabicCheckBox.IsChecked = langue == "ar" ? true : false;
                // Layout direction follows the thread's UI culture, which can differ from the
                // "Langue" property that drives the checkbox above.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }
                // The cast throws if "config" holds something other than a Config, and the setup
                // stops there.
                config = (Config)System.Windows.Application.Current.Properties["config"];
                // PelleFen is static, so the path from the configuration replaces the default for
                // every later use, including in other instances.
                PelleFen = config.Configuration.CheminOuvrages;

                // All visible texts and tooltips come from Messages.
                LabelOuvrages.Content = Messages.OUVRAGES;
                LabelPages.Content = Messages.PAGES;
                LabelOeuvres.Content = Messages.OEUVRES;
                bouttonMonter.ToolTip = Messages.MONTER;
                bouttonDescendre.ToolTip = Messages.DESCENDRE;
                bouttonModifierPage.ToolTip = Messages.MODIFIER;
                bouttonSupprimerPage.ToolTip = Messages.SUPPRIMER;
                bouttonMonterOeuvre.ToolTip = Messages.MONTER;
                bouttonDescendreOeuvre.ToolTip = Messages.DESCENDRE;
                bouttonModifierOeuvre.ToolTip = Messages.MODIFIER;
                bouttonSupprimerOeuvre.ToolTip = Messages.SUPPRIMER;
                btnAjouterOuvrage.ToolTip = Messages.AJOUTER_OUVRAGE;
                btnAjouterPage.ToolTip = Messages.AJOUTER_PAGE;
                btnAjouterOeuvre.ToolTip = Messages.AJOUTER_OEUVRE;
                bouttonAjouterAudio.ToolTip = Messages.AJOUTER_AUDIO;
                bouttonAjouterVideo.ToolTip = Messages.AJOUTER_VIDEO;
                bouttonAjouterFormulaire.ToolTip = Messages.AJOUTER_FORMULAIRE;
                TextActiverMode.Text = Messages.ACTIVER_MODE;
                LabelEnregistrer.Content = Messages.ENREGISTRER;
                LabelFermer.Content = Messages.FERMER;

                // Only Arabic, French and Spanish have their own artwork template; any other UI
                // language gets the English one.
                switch (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower().Substring(0, 2))
                {
                    case "ar":
                        listBoxOeuvres.ItemTemplate = Resources["ArabeListBoxTemplate"] as DataTemplate;
                        break;
                    case "fr":
                        listBoxOeuvres.ItemTemplate = Resources["FrancaisListBoxTemplate"] as DataTemplate;
                        break;
                    case "es":
                        listBoxOeuvres.ItemTemplate = Resources["EspagnolListBoxTemplate"] as DataTemplate;
                        break;
                    default:
                        listBoxOeuvres.ItemTemplate = Resources["AnglaisListBoxTemplate"] as DataTemplate;
                        break;
                }

                _win = win;
                _tab = tab;

                // When the folder is missing, no tile is built and no book is opened, but the
                // Closing handler below is still attached.
                if (Directory.Exists(PelleFen))
                {
                    // Declared outside the loop so that after it ends this holds the button of the
                    // last tile built, or null when there was none.
                    Button button = null;

                    // A book exists only as a subfolder whose name ends in "_oeuvres"; tiles
                    // follow the order GetDirectories returns.
                    string[] listeDossiers = Directory.GetDirectories(PelleFen, "*_oeuvres");

                    foreach (string ledossier in listeDossiers)
                    {
                        string ouvrage = new DirectoryInfo(ledossier).Name;
                        // Cuts the 8-character "_oeuvres" suffix to get the book name, for example
                        // "Book1_oeuvres" becomes "Book1", whose files are "Book1.ini" and
                        // "Book1_oeuvres.ini" in PelleFen.
                        ouvrage = ouvrage.Substring(0, ouvrage.Length - 8);

                        // Section "Infos ouvrage" of the book's .ini holds its title and the cover
                        // path relative to PelleFen.
                        IniFile fichierIni = new IniFile(Path.Combine(PelleFen, ouvrage + ".ini"));
                        string sTitre = fichierIni.GetValue("Infos ouvrage", "Titre");
                        string sImage = fichierIni.GetValue("Infos ouvrage", "Image");
                        sImage = Path.Combine(PelleFen, sImage);

                        Image image = new Image();
                        if (System.IO.File.Exists(sImage))
                        {
                            // OnLoad reads the whole image during EndInit and releases the file,
                            // so the cover file can later be overwritten or deleted while it is
                            // shown.
                            System.Windows.Media.Imaging.BitmapImage bmpImage = new System.Windows.Media.Imaging.BitmapImage();
                            bmpImage.BeginInit();
                            bmpImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            bmpImage.UriSource = new Uri(sImage);
                            bmpImage.EndInit();
                            image.Source = bmpImage;
                        }
                        else
                        {
                            // A cover that is missing on disk is replaced by an image from the
                            // application resources.
                            image.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                        }

                        image.Stretch = System.Windows.Media.Stretch.Fill;
                        image.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                        button = new Button
                        {
                            Content = image
                        };
                        // Opens this tile's book. ouvrage, sTitre and sImage are declared inside
                        // the loop, so each tile's handler keeps its own book. The handler resets
                        // the state, rebuilds collectionPages from the two .ini files and binds
                        // it. Errors are reported with code 02.
                        button.Click += delegate (object ss, RoutedEventArgs ee)
                        {
                            try
                            {
                                // With unsaved edits, the book switch goes on only when the dialog
                                // does not return false.
                                if (listePagesModifiee || listeOeuvresModifiee)
                                {
                                    SystemSounds.Question.Play();
                                    msgBox = new MsgBox();
                                    msgBox.OK_ANNULER = true;
                                    msgBox.IMAGE_SOURCE = "/Images/pixabay-question-mark-460864_640.png";
                                    msgBox.TITRE = Messages.SURS_QUESTION;
                                    msgBox.MESSAGE = Messages.VOUS_ALLEZ_PERDRE_MODIFICATIONS;
                                    if (msgBox.ShowDialog() == false)
                                    {
                                        return;
                                    }
                                }

                                // Dropping the queued deletions without running them keeps image
                                // files of abandoned edits on disk.
                                collectionPages.Clear();
                                collectionOeuvres.Clear();
                                fichiersASupprimer.Clear();
                                listePagesModifiee = false;
                                listeOeuvresModifiee = false;
                                bouttonEnregistrer.Visibility = Visibility.Hidden;
                                labelCopyRight.Visibility = Visibility.Visible;
                                // Element 0 is the book name read by the add, modify, audio,
                                // video, form and save handlers; elements 1 and 2 hold the title
                                // and full cover path.
                                listBoxPages.Tag = new Collection<string>
                                    {
                                        ouvrage,
                                        sTitre,
                                        sImage
                                    };
                                // The open book, which the close button loads into the main window.
                                _dossier = ouvrage;
                                // Keys of section "Pages ouvrage" are page numbers, and each value
                                // is that page's image path relative to PelleFen.
                                IniFile fichierIniOuvrage = new IniFile(Path.Combine(PelleFen, ouvrage + ".ini"));
                                ICollection ic = fichierIniOuvrage.GetSection("Pages ouvrage");
                                string[] listePages = new string[ic.Count];
                                ic.CopyTo(listePages, 0);
                                // Page keys must be whole numbers; any other key throws here and
                                // the catch reports it with code 02, after the collections were
                                // already cleared.
                                int[] numerosPages = Array.ConvertAll(listePages, z => int.Parse(z));
                                // Numeric sort keeps page 10 after page 9, which a sort of the key
                                // strings would not.
                                Array.Sort(numerosPages);
                                string sImagePage = "";
                                // For each page number, every section of the artwork file is
                                // scanned and the sections whose page number matches are collected
                                // into that page's list.
                                foreach (int x in numerosPages)
                                {
                                    ObservableCollection<Oeuvre> listeOeuvres = new ObservableCollection<Oeuvre>();
                                    listeOeuvresModifiee = false;
                                    int iNumero = 0;
                                    // The artwork file is opened again for each page.
                                    IniFile fichierIniOeuvres = new IniFile(Path.Combine(PelleFen, ouvrage + "_oeuvres.ini"));
                                    ICollection ilOeuvres = fichierIniOeuvres.GetSections().Keys;
                                    string[] listeOeuvres2 = new string[ilOeuvres.Count];
                                    ilOeuvres.CopyTo(listeOeuvres2, 0);
                                    // Sorting by section name puts "Book1 03a" before "Book1 03b",
                                    // so artworks come out in their saved letter order.
                                    foreach (string oeuvre in listeOeuvres2.OrderBy(o => o))
                                    {
                                        int i;
                                        string NumeroString = "";
                                        // Keeps the text from the last space on, space included; a
                                        // section name without any space makes Substring throw,
                                        // which ends the load in the catch.
                                        string oeuvre1 = oeuvre.Substring(oeuvre.LastIndexOf(" "));
                                        // Only digit characters are kept. For example, " 03b"
                                        // gives "03", which parses to page 3.
                                        for (int n = 0; n < oeuvre1.Length; n++)
                                        {
                                            if (int.TryParse(oeuvre1[n].ToString(), out i))
                                            {
                                                NumeroString += i.ToString();
                                            }
                                        }
                                        // With no digits at all, i stays 0 and the section matches
                                        // no page from 1 up.
                                        int.TryParse(NumeroString, out i);
                                        if (x == i)
                                        {
                                            // Artworks of a page are numbered 1, 2, 3 in the
                                            // sorted section order, whatever their letters.
                                            iNumero++;
                                            string sNom = fichierIniOeuvres.GetValue(oeuvre, "Nom");
                                            string sTitreOeuvre = fichierIniOeuvres.GetValue(oeuvre, "Titre");
                                            string sDescription = fichierIniOeuvres.GetValue(oeuvre, "Description");
                                            string sImageOeuvre = fichierIniOeuvres.GetValue(oeuvre, "Image");
                                            string sAudio = fichierIniOeuvres.GetValue(oeuvre, "Audio");
                                            string sVideo = fichierIniOeuvres.GetValue(oeuvre, "Video");
                                            // A missing or non-numeric Formulaire value gives 0,
                                            // which shows no form icon.
                                            int.TryParse(fichierIniOeuvres.GetValue(oeuvre, "Formulaire"), out int iFormulaire);
                                            // Stored paths are relative to PelleFen. Path.Combine
                                            // returns the second part unchanged when it is already
                                            // rooted.
                                            sImageOeuvre = Path.Combine(PelleFen, sImageOeuvre);
                                            // Audio and Video are kept exactly as stored, without
                                            // being joined to PelleFen.
                                            listeOeuvres.Add(new Oeuvre { Numero = iNumero, Nom = sNom, Titre = sTitreOeuvre, Description = sDescription, Image = sImageOeuvre, Audio = sAudio, Video = sVideo, Formulaire = iFormulaire });
                                        }
                                    }
                                    // The page image value is looked up again with the sorted
                                    // number as key.
                                    sImagePage = fichierIniOuvrage.GetValue("Pages ouvrage", x.ToString());
                                    sImagePage = Path.Combine(PelleFen, sImagePage);
                                    collectionPages.Add(new oPage { Numero = x, Image = sImagePage, Oeuvres = listeOeuvres });
                                }

                                // Binding with Image as display member makes each page show its
                                // full image path.
                                listBoxPages.ItemsSource = collectionPages;
                                listBoxPages.DisplayMemberPath = "Image";
                                // Selecting index 0 raises ListBoxPages_SelectionChanged, which
                                // shows the first page's image and binds its artworks.
                                listBoxPages.SelectedIndex = 0;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "PageConfOuvrages : 02", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        };

                        // Each tile adds, in this order, the book name, the cover button, the
                        // title, an edit button and a 25 by 25 spacer to spOuvrages.
                        TextBlock txtNumero = new TextBlock
                        {
                            TextWrapping = TextWrapping.NoWrap,
                            Text = ouvrage,
                            FontWeight = System.Windows.FontWeights.Bold,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            FontSize = 14
                        };

                        spOuvrages.Children.Add(txtNumero);
                        spOuvrages.Children.Add(button);

                        // An empty title shows SANS_TITRE. A tab in the title is shown as a line
                        // break, while Tag keeps the raw title.
                        TextBlock txtTitre = new TextBlock
                        {
                            TextWrapping = TextWrapping.WrapWithOverflow,
                            Text = (sTitre == "") ? Messages.SANS_TITRE : sTitre.Replace("\t", "\r\n"),
                            Tag = sTitre,
                            HorizontalAlignment = HorizontalAlignment.Center
                        };

                        spOuvrages.Children.Add(txtTitre);

                        WrapPanel wp = new WrapPanel
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Orientation = Orientation.Vertical
                        };

                        Label label = new Label
                        {
                            Content = Messages.MODIFIER,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Foreground = Brushes.DarkTurquoise,
                            Style = Resources["Style2"] as Style
                        };
                        wp.Children.Add(label);

                        // Opens PageModifierOuvrage in the frame for this book, handing it this
                        // tile's title block and cover image by ref; errors are reported with code
                        // 03.
                        Button button1 = new Button
                        {
                            Margin = new Thickness(5),
                            Style = Resources["FlatButtonStyle"] as Style,
                            Content = wp,
                            MaxWidth = 100
                        };

                        button1.Click += delegate (object ss, RoutedEventArgs ee)
                        {
                            try
                            {
                                frame.Visibility = Visibility.Visible;
                                frame.Navigate(new PageModifierOuvrage(frame, ouvrage, ref txtTitre, ref image));
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "PageConfOuvrages : 03", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        };

                        spOuvrages.Children.Add(button1);

                        System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle
                        {
                            Width = 25,
                            Height = 25
                        };
                        spOuvrages.Children.Add(rectangle);
                    }

                    // Clicking the last tile from code opens the last book listed. The flags are
                    // still false here, so no prompt appears, and nothing happens when no tile
                    // exists.
                    button?.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, this));
                }

                // On every close of the host window, the unsaved-changes dialog appears only when
                // a flag is set. Refusing cancels the close and switches to the first tab; errors
                // are reported with code 04.
                win.Closing += delegate (object ss, System.ComponentModel.CancelEventArgs ee)
                 {
                     try
                     {
                         SystemSounds.Question.Play();
                         msgBox = new MsgBox();
                         msgBox.OK_ANNULER = true;
                         msgBox.IMAGE_SOURCE = "/Images/pixabay-question-mark-460864_640.png";
                         msgBox.TITRE = Messages.SURS_QUESTION;
                         msgBox.MESSAGE = Messages.VOUS_ALLEZ_PERDRE_MODIFICATIONS;
                         // The MsgBox is built before this test, so it is created even when
                         // nothing is unsaved and it is never shown.
                         if (listePagesModifiee || listeOeuvresModifiee)
                         {
                             if (msgBox.ShowDialog() == false)
                             {
                                 ee.Cancel = true;
                                 _tab.SelectedIndex = 0;
                             }
                         }
                     }
                     catch (Exception ex)
                     {
                         MessageBox.Show(ex.Message, "PageConfOuvrages : 04", MessageBoxButton.OK, MessageBoxImage.Error);
                     }
                 };
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        ~PageConfOuvrages() { }

        /// <summary>
        /// Dims and blurs the configuration window, shows PageInfoBulle in a borderless transparent
        /// modal window, then restores everything. Errors are reported with code 05.
        /// </summary>
        private void BtnAjouterOuvrage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The configuration window must be open; if none is found, the next line throws
                // and the catch reports it.
                Window wFenetreConfig = System.Windows.Application.Current.Windows.OfType<frmConfiguration>().FirstOrDefault();
                wFenetreConfig.Opacity = 0.3;

                // Create a blur effect to apply to the Window.
                System.Windows.Media.Effects.BlurEffect objBlur = new System.Windows.Media.Effects.BlurEffect();

                // Apply the blur effect to the Window.
                wFenetreConfig.Effect = objBlur;

                // The frame must sit directly in a Grid, because it is taken out of that Grid and
                // later put back into it.
                Grid pContainer = (Grid)frame.Parent;

                // Remove the Page from the existing Container
                pContainer.Children.Remove(frame);

                // A WPF element can have only one parent, so the frame is removed from its Grid
                // before becoming the popup's content.
                Window wFenetreInfoBulle = new Window
                {
                    Owner = wFenetreConfig,
                    ShowInTaskbar = false,
                    // Make the window's background color transparent
                    Background = Brushes.Transparent,
                    AllowsTransparency = true,
                    WindowStyle = WindowStyle.None,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true,
                    Content = frame
                };
                // The frame may be hidden at this point, so it is made visible before navigating.
                frame.Visibility = Visibility.Visible;
                frame.Navigate(new PageInfoBulle(frame, Messages.OUVRAGES.ToLower()));
                wFenetreInfoBulle.ShowDialog();

                // Clearing Content detaches the frame from the popup; adding it back to the Grid
                // while it still had a parent would throw.
                wFenetreInfoBulle.Content = null;
                wFenetreInfoBulle.Close();
                pContainer.Children.Add(frame);

                // Remove the blur effect from the Window.
                wFenetreConfig.Opacity = 1;
                wFenetreConfig.Effect = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Adds a page from an image file the user picks. The file is copied into the book's folder
        /// and the new page is appended at the end with an empty artwork list. Errors are reported
        /// with code 06.
        /// </summary>
        private void BtnAjouterPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Tag is null until a book has been opened from a tile.
                if (listBoxPages.Tag == null)
                {
                    SystemSounds.Exclamation.Play();
                    msgBox = new MsgBox();
                    msgBox.OK_ANNULER = false;
                    msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgBox.TITRE = Messages.EXCLAMATION;
                    msgBox.MESSAGE = Messages.VEUILLEZ_SEL_OUVRAGE;
                    if (msgBox.ShowDialog() == true)
                    {
                        return;
                    }
                }
                // Book name, used as the destination folder PelleFen\<book>.
                string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);

                // The dialog starts in the user's documents folder, or in the folder of the last
                // file picked when one was remembered.
                Microsoft.Win32.OpenFileDialog fe = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "Image Files(*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF)|*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF|All files (*.*)|*.*",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                };
                if (System.Windows.Application.Current.Properties["dossier_en_cours"] != null && System.Windows.Application.Current.Properties["dossier_en_cours"].ToString() != string.Empty)
                {
                    fe.InitialDirectory = System.Windows.Application.Current.Properties["dossier_en_cours"].ToString();
                }
                if (fe.ShowDialog() == true)
                {
                    // A picked file that does not exist skips the add, but its folder is still
                    // remembered below.
                    if (System.IO.File.Exists(fe.FileName))
                    {
                        // For example, picking "D:\scans\p1.jpg" for book "Book1" gives
                        // "<PelleFen>\Book1\p1.jpg".
                        string destination = Path.Combine(PelleFen, dossier, Path.GetFileName(fe.FileName));
                        // Two pages cannot share a destination path, so a file whose name matches
                        // an existing page image is refused with a message. Equals compares the
                        // paths case-sensitively.
                        if (collectionPages.Where(oPage => oPage.Image.Equals(destination)).ToList().Count == 0)
                        {
                            listePagesModifiee = true;
                            bouttonEnregistrer.Visibility = Visibility.Visible;
                            labelCopyRight.Visibility = Visibility.Hidden;

                            // Copying a file onto itself throws, so the copy is skipped when the
                            // user picked the file already in place. Any other file of that name
                            // in the folder is overwritten.
                            if (fe.FileName != destination)
                            {
                                File.Copy(fe.FileName, destination, true);
                            }
                            System.Windows.Media.Imaging.BitmapImage objBitmapImage =
                                new System.Windows.Media.Imaging.BitmapImage();
                            objBitmapImage.BeginInit();
                            objBitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            objBitmapImage.UriSource = new Uri(destination);
                            objBitmapImage.EndInit();

                            imagePage.Source = objBitmapImage;
                            // Numero is set to Count + 1 before the add; on save the position in
                            // the list decides the number anyway.
                            collectionPages.Add(new oPage { Numero = collectionPages.Count + 1, Image = destination, Oeuvres = new ObservableCollection<Oeuvre>() });
                        }
                        else
                        {
                            SystemSounds.Exclamation.Play();
                            msgBox = new MsgBox();
                            msgBox.OK_ANNULER = false;
                            msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                            msgBox.TITRE = Messages.EXCLAMATION;
                            msgBox.MESSAGE = Messages.PAGE_INEXISTANTE;
                            msgBox.ShowDialog();
                        }
                    }
                    System.Windows.Application.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(fe.FileName);
                }
                // Selects the last page, the new one after a successful add, which raises the page
                // selection handler. This also runs when the dialog was cancelled.
                listBoxPages.SelectedIndex = listBoxPages.Items.Count - 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 06", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens PageAjouterOeuvre in the frame in add mode (true), with the book name, the
        /// selected page index, the artwork list box and the artwork preview. Errors are reported
        /// with code 07.
        /// </summary>
        private void BtnAjouterOeuvre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a selected page, the handler stops only when the warning dialog returns
                // true.
                if (listBoxPages.SelectedIndex == -1)
                {
                    SystemSounds.Exclamation.Play();
                    msgBox = new MsgBox();
                    msgBox.OK_ANNULER = false;
                    msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgBox.TITRE = Messages.EXCLAMATION;
                    msgBox.MESSAGE = Messages.VEUILLEZ_SEL_PAGE;
                    if (msgBox.ShowDialog() == true)
                    {
                        return;
                    }
                }
                frame.Visibility = Visibility.Visible;
                string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);
                frame.Navigate(new PageAjouterOeuvre(true, frame, dossier, listBoxPages.SelectedIndex, ref listBoxOeuvres, ref imageOeuvre));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 07", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks for up to two confirmations, loads the open book into the main window and closes
        /// the host window. Errors are reported with code 08.
        /// </summary>
        private void BtnFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SystemSounds.Beep.Play();
                msgBox = new MsgBox();
                msgBox.OK_ANNULER = true;
                msgBox.IMAGE_SOURCE = "/Images/pixabay-warning-sign-30915_640.png";
                msgBox.TITRE = Messages.MODE_VISITEUR_ACTIVE;
                msgBox.MESSAGE = Messages.MODE_VISITEUR_ATTENTION;
                // The visitor-mode warning appears only when the validation checkbox is ticked;
                // refusing it keeps the page open.
                if (checkboxValiderConfiguration.IsChecked == true)
                {
                    if (msgBox.ShowDialog() == false)
                    {
                        return;
                    }
                }

                SystemSounds.Question.Play();
                msgBox = new MsgBox();
                msgBox.OK_ANNULER = true;
                msgBox.IMAGE_SOURCE = "/Images/pixabay-question-mark-460864_640.png";
                msgBox.TITRE = Messages.SURS_QUESTION;
                msgBox.MESSAGE = Messages.VOUS_ALLEZ_PERDRE_MODIFICATIONS;
                // The unsaved-changes question is shown only when a flag is set; refusing it keeps
                // the page open.
                if (listePagesModifiee || listeOeuvresModifiee)
                {
                    if (msgBox.ShowDialog() == false)
                    {
                        return;
                    }
                }

                // _dossier is "" when no book was opened from a tile.
                MainWindow.ChargerOuvrage(_dossier);
                // The edits were given up above, so the closing prompt must not ask again.
                listePagesModifiee = false;
                listeOeuvresModifiee = false;
                _win.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 08", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnAgrandir_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnReduire_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Opens a fixed web address with Process.Start; a failure is reported with code 09.
        /// </summary>
        private void LabelCopyRight_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("https://www.maker-site.example/");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 09", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Toggling the checkbox only shows the save button; the state is written to every book's
        /// .ini by the save handler.
        /// </summary>
        private void CheckboxValiderConfiguration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bouttonEnregistrer.Visibility = Visibility.Visible;
                labelCopyRight.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 10", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Moves the selected page one place later. Nothing happens with no selection or on the
        /// last page. For example, index 1 of 3 pages is removed and reinserted at 2. Errors are
        /// reported with code 11.
        /// </summary>
        private void BouttonDescendre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPage oPage = listBoxPages.SelectedItem as oPage;
                int index = collectionPages.IndexOf(oPage);
                if ((index > -1) && (index < collectionPages.Count - 1))
                {
                    // Numero is not changed here; the save renumbers pages by position.
                    collectionPages.Remove(oPage);
                    collectionPages.Insert(index + 1, oPage);
                    // Removing the item clears the list box selection, so it is set again to keep
                    // the moved page selected.
                    listBoxPages.SelectedItem = oPage;
                    listePagesModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 11", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Moves the selected page one place earlier. The index &gt; 0 test also excludes -1 (no
        /// selection), so the first page and an empty selection do nothing. Errors are reported
        /// with code 12.
        /// </summary>
        private void BouttonMonter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPage oPage = listBoxPages.SelectedItem as oPage;
                int index = collectionPages.IndexOf(oPage);
                if ((index > -1) && (index > 0))
                {
                    collectionPages.Remove(oPage);
                    collectionPages.Insert(index - 1, oPage);
                    listBoxPages.SelectedItem = oPage;
                    listePagesModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 12", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes the selected page, together with its artworks, from the list and queues its
        /// image file for deletion at the next save. Errors are reported with code 13.
        /// </summary>
        private void BouttonSupprimerPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPage oPage = listBoxPages.SelectedItem as oPage;

                if (collectionPages.IndexOf(oPage) > -1)
                {
                    // The preview is cleared before removal; the selection handler does not touch
                    // it when the selection becomes empty.
                    imagePage.Source = null;
                    listePagesModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                    oPage val = listBoxPages.SelectedItem as oPage;
                    // Only the page image is queued here; the images of the page's artworks are
                    // not added.
                    fichiersASupprimer.Add(val.Image);
                    collectionPages.Remove(val);
                    // Selecting the first page again refreshes the page preview and rebinds its
                    // artworks.
                    listBoxPages.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 13", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Replaces the selected page's image with a file the user picks. The file is copied into
        /// the book folder as on add, and the old image is queued for deletion. Errors are reported
        /// with code 14.
        /// </summary>
        private void BouttonModifierPage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                oPage oPage = listBoxPages.SelectedItem as oPage;

                // Without a selected page, IndexOf(null) is -1 and nothing happens.
                if (collectionPages.IndexOf(oPage) > -1)
                {
                    Microsoft.Win32.OpenFileDialog fe = new Microsoft.Win32.OpenFileDialog
                    {
                        Filter = "Image Files(*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF)|*.BMP;*.JPG;*.JPEG;*.PNG;*.TIF;*.GIF|All files (*.*)|*.*",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                    };
                    if (System.Windows.Application.Current.Properties["dossier_en_cours"] != null && System.Windows.Application.Current.Properties["dossier_en_cours"].ToString() != string.Empty)
                    {
                        fe.InitialDirectory = System.Windows.Application.Current.Properties["dossier_en_cours"].ToString();
                    }
                    if (fe.ShowDialog() == true)
                    {
                        if (System.IO.File.Exists(fe.FileName))
                        {
                            listePagesModifiee = true;
                            bouttonEnregistrer.Visibility = Visibility.Visible;
                            labelCopyRight.Visibility = Visibility.Hidden;
                            // Book name from Tag element 0; the new file goes to PelleFen\<book>
                            // like an added page.
                            string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);
                            string destination = Path.Combine(PelleFen, dossier, Path.GetFileName(fe.FileName));

                            // Copying a file onto itself throws, so the copy is skipped when the
                            // picked file is already at the destination.
                            if (fe.FileName != destination)
                            {
                                File.Copy(fe.FileName, destination, true);
                            }

                            System.Windows.Media.Imaging.BitmapImage objBitmapImage =
                                new System.Windows.Media.Imaging.BitmapImage();
                            objBitmapImage.BeginInit();
                            objBitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                            objBitmapImage.UriSource = new Uri(destination);
                            objBitmapImage.EndInit();
                            imagePage.Source = objBitmapImage;

                            oPage modif = listBoxPages.SelectedItem as oPage;
                            // The old image is only queued here; the file is deleted when the book
                            // is saved. Nothing is queued when the new file landed on the same
                            // path and has just overwritten it.
                            if (modif.Image != destination)
                            {
                                fichiersASupprimer.Add(modif.Image);
                            }
                            modif.Image = destination;
                            // Refresh re-reads the items, so the list shows the new Image path as
                            // its display text.
                            listBoxPages.Items.Refresh();
                        }
                        System.Windows.Application.Current.Properties["dossier_en_cours"] = Path.GetDirectoryName(fe.FileName);
                    }
                }
            }
            catch (System.IO.IOException)
            {
                // An IOException, such as copying over a file that another process keeps open, is
                // shown as IMAGE_UTILISEE instead of the generic error box.
                SystemSounds.Asterisk.Play();
                msgBox = new MsgBox();
                msgBox.OK_ANNULER = false;
                msgBox.IMAGE_SOURCE = "/Images/pixabay-warning-sign-30915_640.png";
                msgBox.TITRE = Messages.ERREUR;
                msgBox.MESSAGE = Messages.IMAGE_UTILISEE;
                msgBox.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 14", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the selected page's image and binds its artworks. When the selection becomes
        /// empty, only the artwork preview is cleared and collectionOeuvres keeps the previous
        /// page's list. Errors are reported with code 15.
        /// </summary>
        private void ListBoxPages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The artwork preview is cleared on every page change, so no artwork image from
                // another page stays shown.
                imageOeuvre.Source = null;
                if (listBoxPages.SelectedItem != null)
                {
                    oPage val = listBoxPages.SelectedItem as oPage;

                    string path = val.Image;
                    if (System.IO.File.Exists(path))
                    {
                        System.Windows.Media.Imaging.BitmapImage objBitmapImage =
                            new System.Windows.Media.Imaging.BitmapImage();
                        objBitmapImage.BeginInit();
                        objBitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        objBitmapImage.UriSource = new Uri(path);
                        objBitmapImage.EndInit();

                        imagePage.Source = objBitmapImage;
                    }
                    else
                    {
                        imagePage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                    }
                    btnAjouterOeuvre.Visibility = Visibility.Visible;

                    // Points collectionOeuvres at this page's own collection, so the artwork move
                    // and delete handlers edit this page.
                    collectionOeuvres = val.Oeuvres;

                    listBoxOeuvres.ItemsSource = collectionOeuvres;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 15", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Moves the selected artwork one place later within its page, like the page move. Errors
        /// are reported with code 16.
        /// </summary>
        private void BouttonDescendreOeuvre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Oeuvre oeuvre = (Oeuvre)listBoxOeuvres.SelectedItem;
                int index = collectionOeuvres.IndexOf(oeuvre);
                if ((index > -1) && (index < collectionOeuvres.Count - 1))
                {
                    collectionOeuvres.Remove(oeuvre);
                    collectionOeuvres.Insert(index + 1, oeuvre);
                    listBoxOeuvres.SelectedItem = oeuvre;
                    listeOeuvresModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                    // The modify and delete artwork buttons stay hidden after a move until a save
                    // shows them again.
                    bouttonModifierOeuvre.Visibility = Visibility.Hidden;
                    bouttonSupprimerOeuvre.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 16", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Moves the selected artwork one place earlier; index &gt; 0 also rules out no selection.
        /// Errors are reported with code 17.
        /// </summary>
        private void BouttonMonterOeuvre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Oeuvre oeuvre = (Oeuvre)listBoxOeuvres.SelectedItem;
                int index = collectionOeuvres.IndexOf(oeuvre);
                if ((index > -1) && (index > 0))
                {
                    collectionOeuvres.Remove(oeuvre);
                    collectionOeuvres.Insert(index - 1, oeuvre);
                    listBoxOeuvres.SelectedItem = oeuvre;
                    listeOeuvresModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                    bouttonModifierOeuvre.Visibility = Visibility.Hidden;
                    bouttonSupprimerOeuvre.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 17", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes the selected artwork, queues its image for deletion at save and renumbers the
        /// rest from 1. Errors are reported with code 18.
        /// </summary>
        private void BouttonSupprimerOeuvre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imageOeuvre.Source = null;
                Oeuvre oeuvre = (Oeuvre)listBoxOeuvres.SelectedItem;

                if (collectionOeuvres.IndexOf(oeuvre) > -1)
                {
                    listeOeuvresModifiee = true;
                    bouttonEnregistrer.Visibility = Visibility.Visible;
                    labelCopyRight.Visibility = Visibility.Hidden;
                    Oeuvre val = listBoxOeuvres.SelectedItem as Oeuvre;
                    // For an artwork without an image, this path is the PelleFen folder itself.
                    // Deleting it at save fails, and the empty catch there ignores the failure.
                    fichiersASupprimer.Add(val.Image);
                    collectionOeuvres.Remove(val);
                    listBoxOeuvres.SelectedIndex = 0;
                    // Renumbers by position. For example, artworks numbered 1, 2 and 3 with 2
                    // removed become 1 and 2.
                    int i = 0;
                    foreach (Oeuvre o in collectionOeuvres)
                    {
                        i += 1;
                        o.Numero = i;
                    }
                    listBoxOeuvres.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 18", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens PageAjouterOeuvre in edit mode (false) for the selected page when an artwork is
        /// selected; errors are reported with code 19.
        /// </summary>
        private void BouttonModifierOeuvre_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Oeuvre oeuvre = (Oeuvre)listBoxOeuvres.SelectedItem;

                if (collectionOeuvres.IndexOf(oeuvre) > -1)
                {
                    string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);

                    frame.Visibility = Visibility.Visible;
                    frame.Navigate(new PageAjouterOeuvre(false, frame, dossier, listBoxPages.SelectedIndex, ref listBoxOeuvres, ref imageOeuvre));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 19", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the selected artwork's image, or the resource fallback image, and an icon for its
        /// form type. Errors are reported with code 20.
        /// </summary>
        private void ListBoxOeuvres_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The form icon is cleared first, so a Formulaire value other than 1 to 4, such as
                // 0, leaves no icon.
                pictoFormulaire.Source = null;
                if (listBoxOeuvres.SelectedItem != null)
                {
                    Oeuvre val = listBoxOeuvres.SelectedItem as Oeuvre;

                    string path = val.Image;
                    if (System.IO.File.Exists(path))
                    {
                        System.Windows.Media.Imaging.BitmapImage objBitmapImage =
                            new System.Windows.Media.Imaging.BitmapImage();
                        objBitmapImage.BeginInit();
                        objBitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                        objBitmapImage.UriSource = new Uri(path);
                        objBitmapImage.EndInit();

                        imageOeuvre.Source = objBitmapImage;
                    }
                    else
                    {
                        imageOeuvre.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                    }

                    switch (val.Formulaire)
                    {
                        case 1:
                            pictoFormulaire.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/pixabay-calendar-316814_640.png"));
                            break;
                        case 2:
                            pictoFormulaire.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/pixabay-contact-us-1908763_640.png"));
                            break;
                        case 3:
                            pictoFormulaire.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/pixabay-ballot-box-32384_640.png"));
                            break;
                        case 4:
                            pictoFormulaire.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/pixabay-credit-card-1369111_640.png"));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 20", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Hides the save button. If anything changed, it rebuilds both .ini files from the
        /// collections and deletes the queued files. It then shows the artwork buttons again, asks
        /// for the visitor-mode confirmation if the checkbox is ticked, and writes the
        /// configuration state to every book. Errors are reported with code 21.
        /// </summary>
        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hidden before any work, so a save that throws leaves the save button hidden
                // while the flags stay set.
                bouttonEnregistrer.Visibility = Visibility.Hidden;
                labelCopyRight.Visibility = Visibility.Visible;

                // With no page or artwork change, for example after only ticking the checkbox, the
                // files are not rewritten and the handler goes straight to the configuration
                // state.
                if (listePagesModifiee || listeOeuvresModifiee)
                {
                    // Remplacement des anciens fichiers ini
                    Collection<string> infosModifications = listBoxPages.Tag as Collection<string>;
                    // Tag element 0, the open book's name; the saved file names are built from it.
                    string dossier = infosModifications.ElementAt(0);
                    string fichierOuvrage = Path.Combine(PelleFen, dossier + ".ini");
                    string fichierOeuvres = Path.Combine(PelleFen, dossier + "_oeuvres.ini");
                    // Title and cover are read from the file itself, which PageModifierOuvrage may
                    // have rewritten since the book was opened.
                    IniFile ancienIni = new IniFile(fichierOuvrage);
                    string titreOuvrage = ancienIni.GetValue("Infos ouvrage", "Titre");
                    string imageOuvrage = ancienIni.GetValue("Infos ouvrage", "Image");
                    // The new files are built under a .tmp name, cleared first, so they hold only
                    // what the in-memory collections contain. They replace the old files once both
                    // are written; if anything throws before, the old files stay and the catch
                    // below reports it. File.Delete does nothing when a file is already missing.
                    File.Delete(fichierOuvrage + ".tmp");
                    File.Delete(fichierOeuvres + ".tmp");
                    // Values are written to the .tmp files through these objects and reach disk on
                    // Save below.
                    IniFile oPageIni = new IniFile(fichierOuvrage + ".tmp");
                    IniFile oOeuvreIni = new IniFile(fichierOeuvres + ".tmp");
                    oPageIni.SetValue("Infos ouvrage", "Image", imageOuvrage);
                    oPageIni.SetValue("Infos ouvrage", "Titre", titreOuvrage);
                    int iPage = 0;
                    // Pages are saved in the list's current order.
                    foreach (oPage oPage in collectionPages)
                    {
                        iPage += 1;
                        // Pages are renumbered 1..n by list position, so a reorder is saved as new
                        // keys. A stored path is made relative by cutting the length of PelleFen
                        // plus one separator. This only works while every Image path starts with
                        // PelleFen followed by a separator. For example, with PelleFen
                        // "C:\PelleFen", "C:\PelleFen\Book1\p1.jpg" is stored as "Book1\p1.jpg",
                        // which is the inverse of the Path.Combine done at load.
                        oPageIni.SetValue("Pages ouvrage", iPage.ToString(), oPage.Image.Substring(PelleFen.Length + 1));
                        int iOeuvre = 0;
                        foreach (Oeuvre oOeuvre in oPage.Oeuvres)
                        {
                            // iOeuvre counts from 0 on each page, so the letter restarts at 'a'
                            // and each artwork's Numero is reset to its position from 1.
                            char lettre = (Char)(iOeuvre + 97);
                            oOeuvre.Numero = iOeuvre + 1;
                            // Section names take the form "<book> <page as two digits><letter>".
                            // The letter starts at 97 ('a') and follows the artwork's position on
                            // the page. For example, book "Book1", third page, second artwork
                            // gives "Book1 03b". The loader reads the digits after the last space
                            // back as the page number, so this format and the parser in the book
                            // button handler must change together. From the 27th artwork on a
                            // page, the letter runs past 'z' into '{' and beyond.
                            // An artwork without an image holds "" or the books folder itself,
                            // and is saved with an empty Image.
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Image", oOeuvre.Image.StartsWith(PelleFen + "\\") ? oOeuvre.Image.Substring(PelleFen.Length + 1) : "");
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Nom", oOeuvre.Nom);
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Titre", oOeuvre.Titre);
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Description", oOeuvre.Description);
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Audio", oOeuvre.Audio);
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Video", oOeuvre.Video);
                            oOeuvreIni.SetValue(dossier + " " + iPage.ToString("D2") + lettre, "Formulaire", oOeuvre.Formulaire.ToString());
                            iOeuvre += 1;
                        }
                        // Redraws the artwork list so the rewritten Numero values appear.
                        listBoxOeuvres.Items.Refresh();
                    }
                    // Both files are fully written before either one replaces the old .ini.
                    oPageIni.Save();
                    oOeuvreIni.Save();
                    // Overwrite is allowed because the old .ini files still exist at this point.
                    File.Copy(fichierOuvrage + ".tmp", fichierOuvrage, true);
                    File.Copy(fichierOeuvres + ".tmp", fichierOeuvres, true);
                    File.Delete(fichierOuvrage + ".tmp");
                    File.Delete(fichierOeuvres + ".tmp");
                    // Only a complete write counts as saved; after a failure the page still
                    // prompts on leave.
                    listePagesModifiee = false;
                    listeOeuvresModifiee = false;

                    // Effacement des fichiers non utilisés
                    foreach (string fichier in fichiersASupprimer)
                    {
                        try
                        {
                            // A queued file that cannot be deleted, for example because it is in
                            // use, is left on disk and the loop goes on.
                            File.Delete(fichier);
                        }
                        catch {; }
                    }
                    // The queue is emptied even for files whose deletion failed.
                    fichiersASupprimer.Clear();
                }

                // Shows again the artwork buttons hidden by artwork moves.
                bouttonModifierOeuvre.Visibility = Visibility.Visible;
                bouttonSupprimerOeuvre.Visibility = Visibility.Visible;

                SystemSounds.Question.Play();
                msgBox = new MsgBox();
                msgBox.OK_ANNULER = true;
                msgBox.IMAGE_SOURCE = "/Images/pixabay-warning-sign-30915_640.png";
                msgBox.TITRE = Messages.SURS_QUESTION;
                msgBox.MESSAGE = Messages.MODE_VISITEUR_ATTENTION;
                // Refusing the visitor-mode warning skips only the state write below; the .ini
                // files were already saved.
                if (checkboxValiderConfiguration.IsChecked == true)
                {
                    if (msgBox.ShowDialog() == false)
                    {
                        return;
                    }
                }

                // The flag goes into the .ini of every book found under PelleFen, not only the
                // open one.
                string[] listeDossiers = Directory.GetDirectories(PelleFen, "*_oeuvres");
                foreach (string ledossier in listeDossiers)
                {
                    string ouvrage = new DirectoryInfo(ledossier).Name;
                    ouvrage = ouvrage.Substring(0, ouvrage.Length - 8);
                    IniFile fichierIni = new IniFile(Path.Combine(PelleFen, ouvrage + ".ini"));
                    // "terminée" when the checkbox is ticked, "en cours" otherwise, written and
                    // saved for each book.
                    fichierIni.SetValue("Infos ouvrage", "Configuration", (checkboxValiderConfiguration.IsChecked == true) ? "terminée" : "en cours");
                    fichierIni.Save();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 21", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A double-click on an artwork acts like the modify button; errors are reported with code
        /// 22.
        /// </summary>
        private void ListBoxOeuvres_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // null sender and args are fine because the modify handler reads neither.
                BouttonModifierOeuvre_Click(null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 22", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens PageAjouterAudio for the selected page. Without a selected artwork, the handler
        /// stops only when the warning dialog returns true. Errors are reported with code 23.
        /// </summary>
        private void BouttonAjouterAudio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listBoxOeuvres.SelectedIndex == -1)
                {
                    SystemSounds.Exclamation.Play();
                    msgBox = new MsgBox();
                    msgBox.OK_ANNULER = false;
                    msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgBox.TITRE = Messages.EXCLAMATION;
                    msgBox.MESSAGE = Messages.VEUILLEZ_SEL_OEUVRE;
                    if (msgBox.ShowDialog() == true)
                    {
                        return;
                    }
                }
                frame.Visibility = Visibility.Visible;
                string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);
                // The page is passed by its index in listBoxPages and the artwork list box by ref.
                frame.Navigate(new PageAjouterAudio(frame, dossier, listBoxPages.SelectedIndex, ref listBoxOeuvres));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 23", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as the audio handler but opens PageAjouterVideo; errors are reported with code 24.
        /// </summary>
        private void BouttonAjouterVideo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listBoxOeuvres.SelectedIndex == -1)
                {
                    SystemSounds.Exclamation.Play();
                    msgBox = new MsgBox();
                    msgBox.OK_ANNULER = false;
                    msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgBox.TITRE = Messages.EXCLAMATION;
                    msgBox.MESSAGE = Messages.VEUILLEZ_SEL_OEUVRE;
                    if (msgBox.ShowDialog() == true)
                    {
                        return;
                    }
                }
                frame.Visibility = Visibility.Visible;
                string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);
                frame.Navigate(new PageAjouterVideo(frame, dossier, listBoxPages.SelectedIndex, ref listBoxOeuvres));

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 24", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same as the audio handler but opens PageChoixFormulaire, which also receives the tab
        /// control; errors are reported with code 25.
        /// </summary>
        private void BouttonAjouterFormulaire_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (listBoxOeuvres.SelectedIndex == -1)
                {
                    SystemSounds.Exclamation.Play();
                    msgBox = new MsgBox();
                    msgBox.OK_ANNULER = false;
                    msgBox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                    msgBox.TITRE = Messages.EXCLAMATION;
                    msgBox.MESSAGE = Messages.VEUILLEZ_SEL_OEUVRE;
                    if (msgBox.ShowDialog() == true)
                    {
                        return;
                    }
                }
                frame.Visibility = Visibility.Visible;
                string dossier = (listBoxPages.Tag as Collection<string>).ElementAt(0);
                frame.Navigate(new PageChoixFormulaire(_tab, frame, dossier, listBoxPages.SelectedIndex, ref listBoxOeuvres));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageConfOuvrages : 25", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

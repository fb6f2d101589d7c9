/*
 * Builds the start screen from the books folder: each <name>_oeuvres folder yields a cover button
 * whose title and image come from <name>.ini. Choosing a book, or the slideshow timer firing after
 * PresentationDelai seconds without input, hands the book to the owning MainWindow and closes this
 * window. Shared application properties record whether the slideshow or a visitor opened the book
 * and when the screen was last touched. The static counter makes successive home screens cycle
 * through the books.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PelleFen
{
    /// <summary>
    /// Écran d'accueil : choix d'un ouvrage, ou présentation automatique sans visiteur
    /// </summary>
    public partial class frmAccueil : Window
    {
        /// <summary>
        /// Indiqué par MainWindow : accueil affiché avec une configuration ouverte
        /// </summary>
        public bool ACTUALISER { get; set; }
        /// <summary>
        /// Configuration générale de l'application
        /// </summary>
        private Config config;
        /// <summary>
        /// Ouvrages listés, dans l'ordre de l'écran
        /// </summary>
        private List<string> _ouvrages = new List<string>();
        /// <summary>
        /// Rang du prochain ouvrage de la présentation, gardé d'un écran d'accueil à l'autre
        /// </summary>
        private static int _ouvragePresentation = 0;
        /// <summary>
        /// Délai sans visiteur avant la présentation, relancé à chaque toucher
        /// </summary>
        private DispatcherTimer _timerPresentation = new DispatcherTimer();

        public frmAccueil()
        {
            InitializeComponent();
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                config = (Config)Application.Current.Properties["config"];
                string PelleFen = config.Configuration.CheminOuvrages;
                // ColorConverter accepts colour names or #hex strings; an invalid one throws, and
                // the catch below shows the error with no books listed.
                Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Menu.arriere_plan_couleur));
                Brush couleurTitre = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Menu.titre_couleur));
                textAucunOuvrage.Foreground = couleurTitre;

                // One book per X_oeuvres folder, as the books tab lists them.
                if (Directory.Exists(PelleFen))
                {
                    // Only direct subfolders matching *_oeuvres are read, in the order
                    // Directory.GetDirectories returns them.
                    foreach (string ledossier in Directory.GetDirectories(PelleFen, "*_oeuvres"))
                    {
                        string ouvrage = new DirectoryInfo(ledossier).Name;
                        // Drops the 8 characters of "_oeuvres": folder Livre_oeuvres gives book
                        // Livre, whose settings are in Livre.ini.
                        ouvrage = ouvrage.Substring(0, ouvrage.Length - 8);

                        // A missing ini file or key gives "" from GetValue.
                        IniFile fichierIni = new IniFile(Path.Combine(PelleFen, ouvrage + ".ini"));
                        string sTitre = fichierIni.GetValue("Infos ouvrage", "Titre");
                        // With no Image key the path is just the books folder, which File.Exists
                        // rejects, so the default cover is used.
                        string sImage = Path.Combine(PelleFen, fichierIni.GetValue("Infos ouvrage", "Image"));

                        BitmapImage couverture;
                        if (File.Exists(sImage))
                        {
                            couverture = new BitmapImage();
                            couverture.BeginInit();
                            // OnLoad decodes the whole file at EndInit, so the cover file is not
                            // kept open.
                            couverture.CacheOption = BitmapCacheOption.OnLoad;
                            couverture.UriSource = new Uri(sImage);
                            couverture.EndInit();
                        }
                        else
                        {
                            couverture = new BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                        }

                        StackPanel sp = new StackPanel { Width = 240, Margin = new Thickness(20) };
                        sp.Children.Add(new Image { Source = couverture, Height = 300, Stretch = Stretch.Uniform });
                        // Tabs in a stored title stand for line breaks and are turned back into
                        // them here.
                        sp.Children.Add(new TextBlock
                        {
                            Text = (sTitre == "") ? Messages.SANS_TITRE : sTitre.Replace("\t", "\r\n"),
                            TextWrapping = TextWrapping.Wrap,
                            TextAlignment = TextAlignment.Center,
                            Foreground = couleurTitre,
                            FontFamily = new FontFamily(config.Configuration.Menu.titre_fonte),
                            FontSize = config.Configuration.Menu.titre_taille,
                            Margin = new Thickness(0, 10, 0, 0)
                        });
                        Button button = new Button { Content = sp, Background = Brushes.Transparent, BorderThickness = new Thickness(0) };
                        // ouvrage is declared inside the loop, so each button opens its own book.
                        button.Click += (ss, ee) =>
                        {
                            try
                            {
                                // Marks the book as opened by a visitor rather than by the
                                // slideshow.
                                Application.Current.Properties["presentation_en_cours"] = false;
                                Ouvrir(ouvrage);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, "frmAccueil : 02", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        };
                        wpOuvrages.Children.Add(button);
                        _ouvrages.Add(ouvrage);
                    }
                }

                // With no book the slideshow timer never starts, so the tick handler never divides
                // by a zero count.
                if (_ouvrages.Count == 0)
                {
                    textAucunOuvrage.Text = Messages.AUCUN_OUVRAGES;
                    textAucunOuvrage.Visibility = Visibility.Visible;
                }
                else if (config.Configuration.PresentationDelai > 0)
                {
                    // 0 means no slideshow.
                    _timerPresentation.Interval = TimeSpan.FromSeconds(config.Configuration.PresentationDelai);
                    _timerPresentation.Tick += new EventHandler(timerPresentation_Tick);
                    _timerPresentation.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmAccueil : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chargement de l'ouvrage dans la fenêtre principale, puis fermeture de l'accueil
        /// </summary>
        private void Ouvrir(string ouvrage)
        {
            // Owner has to be the MainWindow; the book is loaded first, the main window reloads
            // next and the home screen closes last.
            MainWindow.ChargerOuvrage(ouvrage);
            // Menu, frame, delays, first page and popup round of the main window.
            ((MainWindow)Owner).RechargerConfiguration();
            // Closing runs Window_Closed, which stops the slideshow timer.
            Close();
        }

        /// <summary>
        /// Personne n'a touché l'écran : présentation de l'ouvrage suivant
        /// </summary>
        private void timerPresentation_Tick(object sender, EventArgs e)
        {
            try
            {
                // Set before the book opens, so the flag is already in place when the main window
                // loads it.
                Application.Current.Properties["presentation_en_cours"] = true;
                // With three books the counter 0, 1, 2, 3 picks books 0, 1, 2, 0; being static, it
                // continues on the next home screen.
                string ouvrage = _ouvrages[_ouvragePresentation % _ouvrages.Count];
                _ouvragePresentation++;
                Ouvrir(ouvrage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmAccueil : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Activité du visiteur : le délai de la présentation repart de zéro
        /// </summary>
        private void Window_Activite(object sender, InputEventArgs e)
        {
            try
            {
                // Time of the last touch, shared with the other windows through the application
                // properties.
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                // Restarted only while running; Stop then Start makes the full PresentationDelai
                // count again from now.
                if (_timerPresentation.IsEnabled)
                {
                    _timerPresentation.Stop();
                    _timerPresentation.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmAccueil : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopped so a closed home screen can no longer open a book.
            _timerPresentation.Stop();
        }
    }
}

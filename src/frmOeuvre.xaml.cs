using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PelleFen {
    public partial class frmOeuvre : Window {
        /// <summary>
        /// Both storyboards come from the window resources. _hideWin.Completed is wired to
        /// HideWin_Close, so the close animation always ends with the window closing.
        /// </summary>
        private Storyboard _showWin;
        private Storyboard _hideWin;
        /// <summary>
        /// Last pointer position relative to this window, written by MouseMove. MouseDown reads it
        /// to tell whether a click fell outside the frame, and values below 0 or beyond
        /// Width/Height mean outside.
        /// </summary>
        private double _posX, _posY;
        private Config config;
        /// <summary>
        /// Child dialogs are held only while they are open. The zoom window is also closed from
        /// Window_Closing if it is still set.
        /// </summary>
        private frmZoom frmZoom;
        private frmFormulaire frmFormulaire;
        /// <summary>
        /// The entry being shown. It is kept so that the zoom dialog can receive the same object.
        /// </summary>
        private MainWindow.Picto _picto;
        /// <summary>
        /// Root folder against which the media paths are combined. The constructor replaces this
        /// initial value with config.Configuration.CheminOuvrages.
        /// </summary>
        private String _PelleFen = Path.Combine("C:\\", "PelleFen");
        /// <summary>
        /// _lectureEnCours is true while media is playing and drives the level bar. _videoEnCours
        /// is set when Play runs in video mode or after a slider drag. It decides whether
        /// showVideoPlayer reveals mediaPlayer and whether DragCompleted waits.
        /// </summary>
        private bool _lectureEnCours, _videoEnCours;
        /// <summary>
        /// Media paths relative to _PelleFen, copied from the Picto. An empty path means there is
        /// no media of that kind.
        /// </summary>
        private string cheminFichierAudio, cheminFichierVideo;

        /// <summary>
        /// Null hides the form button. Otherwise it is a 1-based number that selects both the icon
        /// slot Icones[n - 1] and the title passed to frmFormulaire.
        /// </summary>
        private Nullable<int> numeroFormulaire;
        /// <summary>
        /// Refresh timer for the time label, the slider and the level bar. The show* methods start
        /// it, and the hide* methods, a slider drag and closing stop it.
        /// </summary>
        private DispatcherTimer _timerAudioVideo = new DispatcherTimer();
        /// <summary>
        /// Seeded from the hash of a fresh Guid, so each window gets its own sequence. It only
        /// feeds random values from 0 to 99 to progressAudioBarre.
        /// </summary>
        private Random _randomAudio = new Random(Guid.NewGuid().GetHashCode());

        /// <summary>
        /// Builds the XAML only. Config, the storyboards and the Picto stay unset; the Picto
        /// overload is the one that prepares the window for its handlers.
        /// </summary>
        public frmOeuvre() {
            InitializeComponent();
        }

        /// <summary>
        /// The whole setup runs inside one try block. A missing config entry, a color string that
        /// cannot be parsed or an icon index out of range stops setup at that point and shows the
        /// "frmOeuvre : 01" message box.
        /// </summary>
        public frmOeuvre(MainWindow.Picto Picto) {
            InitializeComponent();
            try {
                //affichage de droite à gauche en présence d'une langue sémitique
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar") {
                    // An Arabic UI culture mirrors the whole layout. The same culture test also
                    // changes how the image shadow direction is computed further down.
                    this.FlowDirection = FlowDirection.RightToLeft;
                }

                //alimentation du picto_sélectionné
                _picto = Picto;
                this.Title = Picto.Nom;
                imgOeuvre.Source = Picto.Image;
                cheminFichierAudio = Picto.Audio;
                cheminFichierVideo = Picto.Video;
                numeroFormulaire = Picto.Formulaire;
                // Panels start out hidden, and the kind of hiding matters. btnVideo_Click tests
                // progression for Collapsed and btnAudio_Click tests progressAudioBarre for
                // Hidden, so these initial values make the first click open a player.
                mediaPlayerBoutons.Visibility = System.Windows.Visibility.Collapsed;
                mediaPlayer.Visibility = System.Windows.Visibility.Collapsed;
                progression.Visibility = System.Windows.Visibility.Collapsed;
                progressAudioBarre.Visibility = System.Windows.Visibility.Hidden;

                //lecture des specs de configuration
                config = (Config)Application.Current.Properties["config"];
                // From here on, media paths resolve against the configured root folder.
                _PelleFen = config.Configuration.CheminOuvrages;

                // A path that starts with a backslash is relative to the application's
                // Images\Boutons folder. For example "\fermer.png" becomes BaseDirectory +
                // "Images\Boutons\fermer.png". If the file does not exist, the image defined in
                // XAML stays.
                String fichier = config.Configuration.Oeuvre.bouton_fermer_image;
                if (fichier.StartsWith("\\")) {
                    fichier = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images\\Boutons" + fichier);
                }
                if (File.Exists(fichier)) {
                    imgFermer.Source = new BitmapImage(new Uri(fichier, UriKind.Absolute));
                }
                // The standard toolbar button style gives the five buttons a flat look before
                // their icons are applied.
                btnFermer.Style = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                btnZoom.Style = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                btnAudio.Style = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                btnVideo.Style = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                btnFormulaire.Style = this.FindResource(ToolBar.ButtonStyleKey) as Style;

                // When any click closes the preview, the close button is redundant and is hidden.
                // Hidden keeps its space in the layout.
                btnFermer.Visibility = config.Configuration.FermerApercuParClique ? Visibility.Hidden : Visibility.Visible;
                btnZoom.Visibility = config.Configuration.AutoriserZoomOeuvre ? Visibility.Visible : Visibility.Hidden;

                // ColorConverter accepts color names or hex strings such as "#FF202020". An
                // invalid string throws and ends the constructor's setup in the catch block.
                Color couleur_de_fond = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.cadre_couleur);
                Color couleur_cadre_fond = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.cadre_fond);
                Color couleur_titre_avant = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.titre_couleur);
                Color couleur_titre_fond = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.titre_fond);
                Color couleur_description_avant = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.description_couleur);
                Color couleur_description_fond1 = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.description_fond1);
                Color couleur_description_fond2 = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.description_fond2);
                Color couleur_cadre_bordure = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.couleur_bordure);

                Color couleur_player_panel = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.lecteur_couleur);
                Color couleur_player_time = (Color)ColorConverter.ConvertFromString(config.Configuration.Oeuvre.lecteur_temps_couleur);

                // Fixed icon slots: 4 audio, 5 video, 6 zoom, 7 form, 8 slider, 9 play, 10 pause,
                // 11 stop and 12 full screen. The form icons themselves sit in slots 0 to 3.
                ImageSource imgSourceAudio = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[4].Chemin) as ImageSource;
                ImageSource imgSourceVideo = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[5].Chemin) as ImageSource;
                ImageSource imgSourceZoom = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[6].Chemin) as ImageSource;
                ImageSource imgSourceFormulaire = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[7].Chemin) as ImageSource;
                ImageSource imgSourceSlider = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[8].Chemin) as ImageSource;
                ImageSource imgSourcePlay = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[9].Chemin) as ImageSource;
                ImageSource imgSourcePause = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[10].Chemin) as ImageSource;
                ImageSource imgSourceStop = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[11].Chemin) as ImageSource;
                ImageSource imgSourceFull = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[12].Chemin) as ImageSource;

                ImageBrush imgBrushAudio = new ImageBrush(imgSourceAudio);
                ImageBrush imgBrushVideo = new ImageBrush(imgSourceVideo);
                ImageBrush imgBrushZoom = new ImageBrush(imgSourceZoom);
                ImageBrush imgBrushFormulaire = new ImageBrush(imgSourceFormulaire);
                ImageBrush imgBrushSlider = new ImageBrush(imgSourceSlider);
                ImageBrush imgBrushPlay = new ImageBrush(imgSourcePlay);
                ImageBrush imgBrushPause = new ImageBrush(imgSourcePause);
                ImageBrush imgBrushStop = new ImageBrush(imgSourceStop);
                ImageBrush imgBrushFull = new ImageBrush(imgSourceFull);

                // Each slot's Couleur chooses how its icon is drawn. Transparent shows the image
                // unchanged in the button's Image child. Any other color fills the button
                // background with that color and uses the image as an OpacityMask, so the icon
                // appears as a single-color shape.
                SolidColorBrush colorBrushAudio = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[4].Couleur));
                SolidColorBrush colorBrushVideo = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[5].Couleur));
                SolidColorBrush colorBrushZoom = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[6].Couleur));
                SolidColorBrush colorBrushFormulaire = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[7].Couleur));
                SolidColorBrush colorBrushSlider = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[8].Couleur));
                SolidColorBrush colorBrushPlay = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[9].Couleur));
                SolidColorBrush colorBrushPause = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[10].Couleur));
                SolidColorBrush colorBrushStop = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[11].Couleur));
                SolidColorBrush colorBrushFull = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[12].Couleur));

                //initialisation des boutons zoom, audio et vidéo + formulaire
                if (numeroFormulaire == null) {
                    btnFormulaire.Visibility = System.Windows.Visibility.Collapsed;
                } else {
                    // Form number n uses slot n - 1. For example, numeroFormulaire 2 takes
                    // Icones[1], and btnFormulaire_Click opens the "Contact" title.
                    ImageSource imgSource = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[(int)numeroFormulaire - 1].Chemin) as ImageSource;
                    ImageBrush imgBrush = new ImageBrush(imgSource);
                    SolidColorBrush colorBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(config.Configuration.Icones[(int)numeroFormulaire - 1].Couleur));
                    if (colorBrush.Color == Colors.Transparent) {
                        btnFormulaireImage.Source = imgSource;
                    } else {
                        btnFormulaire.Background = colorBrush;
                        btnFormulaire.OpacityMask = imgBrush;
                    }
                }
                // An empty or whitespace-only path collapses the button, so no player can be
                // opened for that kind of media.
                if (cheminFichierAudio.Trim().Length == 0) {
                    btnAudio.Visibility = System.Windows.Visibility.Collapsed;
                } else {
                    if (colorBrushAudio.Color == Colors.Transparent) {
                        btnAudioImage.Source = imgSourceAudio;
                    } else {
                        btnAudio.Background = colorBrushAudio;
                        btnAudio.OpacityMask = imgBrushAudio;
                    }
                }
                if (cheminFichierVideo.Trim().Length == 0) {
                    btnVideo.Visibility = System.Windows.Visibility.Collapsed;
                } else {
                    if (colorBrushVideo.Color == Colors.Transparent) {
                        btnVideoImage.Source = imgSourceVideo;
                    } else {
                        btnVideo.Background = colorBrushVideo;
                        btnVideo.OpacityMask = imgBrushVideo;
                    }
                }
                if (colorBrushZoom.Color == Colors.Transparent) {
                    btnZoomImage.Source = imgSourceZoom;
                } else {
                    btnZoom.Background = colorBrushZoom;
                    btnZoom.OpacityMask = imgBrushZoom;
                }

                //initialisation des boutons du lecteur video
                if (colorBrushPlay.Color == Colors.Transparent) {
                    BtnPlayImage.Source = imgSourcePlay;
                } else {
                    BtnPlay.Background = colorBrushPlay;
                    BtnPlay.OpacityMask = imgBrushPlay;
                }
                if (colorBrushPause.Color == Colors.Transparent) {
                    BtnPauseImage.Source = imgSourcePause;
                } else {
                    BtnPause.Background = colorBrushPause;
                    BtnPause.OpacityMask = imgBrushPause;
                }
                if (colorBrushStop.Color == Colors.Transparent) {
                    BtnStopImage.Source = imgSourceStop;
                } else {
                    BtnStop.Background = colorBrushStop;
                    BtnStop.OpacityMask = imgBrushStop;
                }
                if (colorBrushFull.Color == Colors.Transparent) {
                    BtnFullImage.Source = imgSourceFull;
                } else {
                    BtnFull.Background = colorBrushFull;
                    BtnFull.OpacityMask = imgBrushFull;
                }


                //initialisation du picto_affiché                        
                this.bordure.BorderThickness = new Thickness(config.Configuration.Oeuvre.cadre_largeur);
                this.bordure.BorderBrush = new SolidColorBrush(couleur_de_fond);
                this.fenetre.Background = new SolidColorBrush(couleur_cadre_fond);
                // A transparent inner background gets no border. Otherwise fenetre gets 2 px on
                // its right and bottom edges only.
                this.fenetre.BorderThickness = couleur_cadre_fond == Colors.Transparent ? new Thickness(0) : new Thickness(0, 0, 2, 2);
                this.txtTitre1.Foreground = new SolidColorBrush(couleur_titre_avant);
                this.txtTitre1.FontSize = config.Configuration.Oeuvre.titre_taille;
                this.txtTitre1.FontFamily = new FontFamily(config.Configuration.Oeuvre.titre_fonte);
                this.txtTitre1.FontWeight = FontWeights.Bold;
                this.txtTitre2.Foreground = new SolidColorBrush(couleur_titre_avant);
                this.txtTitre2.FontSize = config.Configuration.Oeuvre.titre_taille;
                this.txtTitre2.FontFamily = new FontFamily(config.Configuration.Oeuvre.titre_fonte);
                this.txtTitre2.FontWeight = FontWeights.Bold;
                txtDescription.Foreground = new SolidColorBrush(couleur_description_avant);
                txtDescription.Background = Brushes.Transparent;
                fondstart.Color = couleur_description_fond1;
                fondstop.Color = couleur_description_fond2;
                txtDescription.FontSize = config.Configuration.Oeuvre.description_taille;
                txtDescription.FontFamily = new FontFamily(config.Configuration.Oeuvre.description_fonte);
                // The window may not grow beyond the full virtual desktop, which spans all
                // monitors.
                this.MaxHeight = SystemParameters.VirtualScreenHeight;
                this.MaxWidth = SystemParameters.VirtualScreenWidth;
                // Side-by-side layout for a portrait image. The desktop width minus the frame
                // width minus 46 is split into two thirds for the image and one third for the
                // description, less its border on both sides and 20. For example, width 1920,
                // frame 10 and border 2 give 1864, so the image gets 1242.7 and the description
                // 621.3 - 4 - 20 = 597.3. In this branch image_largeur caps the height instead.
                if (config.Configuration.TexteCoteACote && Picto.Image.Height > Picto.Image.Width) {
                    imgOeuvre.MaxWidth = (SystemParameters.VirtualScreenWidth - config.Configuration.Oeuvre.cadre_largeur - 46) / 3 * 2;
                    lblDescription.MaxWidth = (SystemParameters.VirtualScreenWidth - config.Configuration.Oeuvre.cadre_largeur - 46) / 3 - (config.Configuration.Oeuvre.largeur_bordure * 2) - 20;
                    imgOeuvre.MaxHeight = config.Configuration.Oeuvre.image_largeur;
                    lblDescription.MaxHeight = imgOeuvre.MaxHeight * 0.9;
                    // With the text beside the image, the close button moves to the top-left
                    // corner and overlaps the frame by 9 px.
                    btnFermer.HorizontalAlignment = HorizontalAlignment.Left;
                    btnFermer.Margin = new Thickness(-9, -9, 0, 0);
                } else {
                    // Stacked layout, with the same two-thirds/one-third split applied to height.
                    // The measured title height is also subtracted. For example, height 1080,
                    // title 40, frame 10 and border 2 give 984, so the image gets 656 and the
                    // description 328 - 4 - 20 = 304.
                    imgOeuvre.MaxHeight = (SystemParameters.VirtualScreenHeight - txtTitre2.ActualHeight - config.Configuration.Oeuvre.cadre_largeur - 46) / 3 * 2;
                    lblDescription.MaxHeight = (SystemParameters.VirtualScreenHeight - txtTitre2.ActualHeight - config.Configuration.Oeuvre.cadre_largeur - 46) / 3 - (config.Configuration.Oeuvre.largeur_bordure * 2) - 20;
                    imgOeuvre.MaxWidth = config.Configuration.Oeuvre.image_largeur;
                    lblDescription.MaxWidth = config.Configuration.Oeuvre.description_largeur;
                }


                // Description box border. Its shadow comes later from ombre_bordure.
                this.lblDescription.BorderThickness = new Thickness(config.Configuration.Oeuvre.largeur_bordure);
                this.lblDescription.BorderBrush = new SolidColorBrush(couleur_cadre_bordure);
                mediaPlayerBoutons.Background = new SolidColorBrush(couleur_player_panel);
                this.LabelTime.Foreground = new SolidColorBrush(couleur_player_time);

                // An empty name leaves both titles without text. The ImageApresTitre block right
                // after this assigns both title visibilities anyway.
                if (Picto.Nom.Length > 0) {
                    txtTitre1.Text = Picto.Nom;
                    txtTitre2.Text = Picto.Nom;
                } else {
                    txtTitre1.Visibility = System.Windows.Visibility.Collapsed;
                    txtTitre2.Visibility = System.Windows.Visibility.Hidden;
                }
                // ImageApresTitre shows txtTitre1 and hides txtTitre2; otherwise the reverse.
                // Hidden keeps its space, while Collapsed does not.
                if (config.Configuration.ImageApresTitre) {
                    txtTitre1.Visibility = Visibility.Visible;
                    txtTitre2.Visibility = Visibility.Hidden;
                } else {
                    txtTitre1.Visibility = Visibility.Collapsed;
                    txtTitre2.Visibility = Visibility.Visible;
                }
                // With no description, the whole description box is collapsed.
                if (Picto.Description.Length > 0) {
                    txtDescription.Text = Picto.Description;
                } else {
                    lblDescription.Visibility = System.Windows.Visibility.Collapsed;
                }
                //côte à côte pour image verticale
                if (config.Configuration.TexteCoteACote && Picto.Image.Height > Picto.Image.Width) {
                    spOrientation.Orientation = Orientation.Horizontal;
                    txtTitre1.Visibility = Visibility.Collapsed;
                    txtTitre2.Visibility = Visibility.Visible;
                }

                //ombre sur l'image de l'oeuvre
                int index;
                index = config.Configuration.Oeuvre.image_ombre;
                if (index > 0) {
                    // The image shadow works on a Clone of the resource effect, so its changes do
                    // not touch the stored resource.
                    DropShadowEffect dropshadow = ((DropShadowEffect)(this.Resources["dropShadow" + index.ToString()])).Clone();
                    dropshadow.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    // Under an Arabic UI the configured direction is used as is. Otherwise it
                    // becomes 180 - Direction; for example, 45 becomes 135, the horizontal mirror.
                    if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar") {
                        dropshadow.Direction = config.Configuration.Ombres[index - 1].Direction;
                    } else {
                        dropshadow.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    }
                    dropshadow.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    imgOeuvre.Effect = dropshadow;
                }

                //ombre sur le titre de l'oeuvre
                index = config.Configuration.Oeuvre.titre_ombre;
                if (index > 0) {
                    // Both title effects are read from the same resource key and set to identical
                    // values. Unlike the image shadow, no Clone is taken here, and the direction
                    // is always mirrored, even under an Arabic UI.
                    DropShadowEffect dropshadow1 = (DropShadowEffect)(this.Resources["dropShadow" + index.ToString()]);
                    DropShadowEffect dropshadow2 = (DropShadowEffect)(this.Resources["dropShadow" + index.ToString()]);
                    dropshadow1.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow1.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    dropshadow1.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    dropshadow1.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow1.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    dropshadow2.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow2.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    dropshadow2.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    dropshadow2.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow2.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    txtTitre1.Effect = dropshadow1;
                    txtTitre2.Effect = dropshadow2;
                } else {
                    // Without a title shadow, the titles get a solid background of titre_fond
                    // instead.
                    txtTitre1.Background = new SolidColorBrush(couleur_titre_fond);
                    txtTitre2.Background = new SolidColorBrush(couleur_titre_fond);
                }

                //ombre sur la description de l'oeuvre
                index = config.Configuration.Oeuvre.description_ombre;
                // Description text shadow, built the same way as the title shadows.
                if (index > 0) {
                    DropShadowEffect dropshadow1 = (DropShadowEffect)(this.Resources["dropShadow" + index.ToString()]);
                    dropshadow1.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow1.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    dropshadow1.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    dropshadow1.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow1.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    this.txtDescription.Effect = dropshadow1;
                }

                //ombre sur la bordure de l'oeuvre
                index = config.Configuration.Oeuvre.ombre_bordure;
                // ombre_bordure puts its shadow on the description box, lblDescription, not on the
                // outer frame.
                if (index > 0) {
                    DropShadowEffect dropshadow1 = (DropShadowEffect)(this.Resources["dropShadow" + index.ToString()]);
                    dropshadow1.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow1.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    dropshadow1.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    dropshadow1.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow1.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    this.lblDescription.Effect = dropshadow1;
                }

                //ombre sur la bordure externe de l'oeuvre
                index = config.Configuration.Oeuvre.cadre_ombre;
                // cadre_ombre puts its shadow on the inner panel fenetre.
                if (index > 0) {
                    DropShadowEffect dropshadow1 = (DropShadowEffect)(this.Resources["dropShadow" + index.ToString()]);
                    dropshadow1.ShadowDepth = config.Configuration.Ombres[index - 1].Distance;
                    dropshadow1.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[index - 1].Couleur);
                    dropshadow1.Direction = 180 - config.Configuration.Ombres[index - 1].Direction;
                    dropshadow1.BlurRadius = config.Configuration.Ombres[index - 1].Flou;
                    dropshadow1.Opacity = config.Configuration.Ombres[index - 1].Opacite;
                    this.fenetre.Effect = dropshadow1;
                }

                //Animation d'ouverture de la fenetre
                _showWin = this.Resources["showWin"] as Storyboard;
                _hideWin = this.Resources["hideWin"] as Storyboard;
                _hideWin.Completed += new EventHandler(HideWin_Close);
                this.BeginStoryboard(_showWin);

                // The refresh timer is configured here but kept stopped until a player is shown.
                _timerAudioVideo.Tick += new EventHandler(timerAudioVideo_Tick);
                _timerAudioVideo.Interval = TimeSpan.FromMilliseconds(100);
                _timerAudioVideo.Stop();

                // Afficher opens the video player if there is a video, otherwise the audio player,
                // by raising the button's click through its toggle handler. Jouer does the same
                // and then clicks Play; showVideoPlayer and showAudioPlayer also raise Play in
                // Jouer mode, so Play runs again here. Aucun does nothing at this point, and
                // Window_ContentRendered handles it.
                switch (config.Configuration.Lecteur) {
                    case Lecteur.Afficher:
                        if (cheminFichierVideo != string.Empty) {
                            btnVideo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                        } else if (cheminFichierAudio != string.Empty) {
                            btnAudio.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                        }
                        break;
                    case Lecteur.Jouer:
                        if (cheminFichierVideo != string.Empty) {
                            btnVideo.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                        } else if (cheminFichierAudio != string.Empty) {
                            btnAudio.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                        }
                        if (cheminFichierVideo != string.Empty || cheminFichierAudio != string.Empty) {
                            BtnPlay.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
                        }
                        break;
                }
            } catch (Exception ex) {
                // The number after "frmOeuvre :" identifies which handler failed. Each handler in
                // this window uses its own number.
                MessageBox.Show(ex.Message, "frmOeuvre : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        ~frmOeuvre() {
        }

        //mode standard de fermeture de l'Oeuvre
        private void BtnFermer_Click(object sender, RoutedEventArgs e) {
            try {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                Application.Current.Properties["presentation_en_cours"] = false;
                this.BeginStoryboard(_hideWin);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //mode standard de fermeture de l'Oeuvre
        private void HideWin_Close(object sender, EventArgs e) {
            // Reached only through _hideWin.Completed, so every path that starts the storyboard
            // ends here.
            this.Close();
        }

        //recadrage de la fenetre et capture de la souris à l'activation
        private void OeuvreWindow_Activated(object sender, EventArgs e) {
            try {
                if (this.Top < 0) {
                    this.Top = 0;
                }
                Mouse.Capture(this, CaptureMode.SubTree);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //bouger la fenetre
        private void OeuvreWindow_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                Application.Current.Properties["presentation_en_cours"] = false;
                if (config.Configuration.FermerApercuParClique) {
                    this.BeginStoryboard(_hideWin);
                } else {
                    //Clique hors cadre
                    if (_posX < 0 || _posX > this.Width || _posY < 0 || _posY > this.Height) {
                        double _top = this.Top;
                        double _left = this.Left;
                        this.Top = this.Top + 5;
                        this.Left = this.Left + 5;
                        Thread.Sleep(150);
                        this.Top = _top;
                        this.Left = _left;
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stores the pointer position for MouseDown. Because of the capture, the stored value can
        /// be negative or larger than the window size.
        /// </summary>
        private void OeuvreWindow_MouseMove(object sender, MouseEventArgs e) {
            try {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                Point pos = e.GetPosition(this);
                _posX = pos.X;
                _posY = pos.Y;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Runs once the content is first drawn. When RedemarrerMinuit is on and more than 24 hours
        /// have passed since MainWindow.date_demarrage, it starts a new copy of this executable and
        /// exits the current process with code 0.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e) {
            try {
                //plus d'un jour depuis le démarrage : redémarrage de l'application
                if (DateTime.Now > MainWindow.date_demarrage.AddDays(1) && config.Configuration.RedemarrerMinuit) {
                    System.Diagnostics.Process.Start(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    Environment.Exit(0);
                }
                // Auto-close delay in presentation mode: 3 s for a picture alone, 9 s when a
                // player was opened below.
                int temporisation = 3000; //ms
                //affichage automatique du lecteur vidéo ou audio
                if (config.Configuration.Lecteur == Lecteur.Jouer || config.Configuration.Lecteur == Lecteur.Aucun) {
                    if (cheminFichierVideo != string.Empty) {
                        showVideoPlayer();
                        temporisation = 9000;
                    }
                    if (cheminFichierAudio != string.Empty) {
                        showAudioPlayer();
                        temporisation = 9000;
                    }
                }
                // Only a running presentation gets the auto-close timer. A new timer is created on
                // each call and stored in _timer.
                if ((Boolean)Application.Current.Properties["presentation_en_cours"] == true) {
                    _timer = new System.Windows.Threading.DispatcherTimer();
                    _timer.Interval = TimeSpan.FromMilliseconds(temporisation);
                    _timer.Tick += new EventHandler(timer_Tick);
                    _timer.Start();
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 06", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stays null outside presentation mode, which is why Window_Closing checks it before
        /// detaching.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timer;

        //Fermeture en mode automatique de l'Oeuvre (temporisation)
        private void timer_Tick(object sender, EventArgs e) {
            this.BeginStoryboard(_hideWin);
            _timer.Stop();
        }

        /// <summary>
        /// Detaches the media and stops playback, stops both timers and removes their handlers.
        /// Removing a newly created EventHandler works because delegates compare equal by target
        /// and method. Any open zoom window is closed as well.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            try {
                mediaPlayer.Source = null;
                mediaPlayer.Close();
                _timerAudioVideo.Stop();
                _timerAudioVideo.Tick -= new EventHandler(timerAudioVideo_Tick);
                if (_timer != null) {
                    _timer.Tick -= new EventHandler(timer_Tick);
                    _timer.Stop();
                }
                _hideWin.Completed -= new EventHandler(HideWin_Close);
                if (this.frmZoom != null) {
                    this.frmZoom.Close();
                    this.frmZoom = null;
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 07", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        //affichage du formulaire d'accueil
        private void btnFormulaire_Click(object sender, RoutedEventArgs e) {
            try {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                string[] titre = new string[] { "Reservation", "Contact", "Sondage", "Achat" };
                this.frmFormulaire = new frmFormulaire(titre[(int)numeroFormulaire - 1]);
                this.frmFormulaire.Owner = this;
                this.frmFormulaire.ShowDialog();
                if (this.frmFormulaire != null) {
                    this.frmFormulaire.Close();
                    this.frmFormulaire = null;
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 08", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens a modal zoom window on the same entry. This window stays owner of it until it is
        /// closed.
        /// </summary>
        private void BtnZoom_Click(object sender, RoutedEventArgs e) {
            try {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                this.frmZoom = new frmZoom(_picto);
                this.frmZoom.Owner = this;
                this.frmZoom.ShowDialog();
                if (this.frmZoom != null) {
                    this.frmZoom.Close();
                    this.frmZoom = null;
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 09", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Updates only when a source is loaded and its duration is known. For example, position 75
        /// s of a 200 s clip shows "01:15 / 03:20". The slider value is in milliseconds, and while
        /// playing, the level bar gets a random 0 to 99 every 100 ms.
        /// </summary>
        private void timerAudioVideo_Tick(object sender, EventArgs e) {
            // Updating the Label which displays the current second
            try {
                if (mediaPlayer.Source != null) {
                    if (mediaPlayer.NaturalDuration.HasTimeSpan) {
                        LabelTime.Content = String.Format("{0} / {1}", mediaPlayer.Position.ToString(@"mm\:ss"), mediaPlayer.NaturalDuration.TimeSpan.ToString(@"mm\:ss"));
                        // Making the timeline slider ticker move as the duration of the media is playing
                        timelineSlider.Value = mediaPlayer.Position.TotalMilliseconds;
                        if (_lectureEnCours) {
                            progressAudioBarre.Value = _randomAudio.Next(100);
                        }
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 10", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The slider range becomes the clip length in milliseconds, so slider values map directly
        /// to playback positions.
        /// </summary>
        private void mediaPlayer_MediaOpened(object sender, RoutedEventArgs e) {
            try {
                // getting the value of the timelineSlider maximum value from the total time of the media using timespan.TotalMilliseconds
                timelineSlider.Maximum = mediaPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 11", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes itself before releasing the media, so this release runs once per subscription.
        /// </summary>
        private void mediaPlayer_Unloaded(object sender, System.Windows.RoutedEventArgs e) {
            try {
                mediaPlayer.Unloaded -= new RoutedEventHandler(mediaPlayer_Unloaded);
                mediaPlayer.Source = null;
                mediaPlayer.Close();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 12", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rewinds to 0, plays muted for 30 ms and stops, then restores the sound; this is the same
        /// sequence showVideoPlayer runs. It also ends the playing state and hides the level bar.
        /// </summary>
        private void BtnStop_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                mediaPlayer.Position = new TimeSpan(0, 0, 0, 0, 0);
                mediaPlayer.IsMuted = true;
                mediaPlayer.Play();
                Thread.Sleep(30);
                mediaPlayer.Stop();
                mediaPlayer.IsMuted = false;
                _lectureEnCours = false;
                progressAudioBarre.Visibility = Visibility.Hidden;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 13", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Pausing keeps the position. Clearing _lectureEnCours stops the random level bar updates.
        /// </summary>
        private void BtnPause_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                mediaPlayer.Pause();
                _lectureEnCours = false;
                progressAudioBarre.Visibility = Visibility.Hidden;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 14", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The progression bar tells the mode: Collapsed means audio, so the level bar appears;
        /// otherwise it is video, and _videoEnCours is set. The media element is made visible in
        /// both modes.
        /// </summary>
        private void BtnPlay_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                mediaPlayer.Play();
                mediaPlayer.Visibility = Visibility.Visible;
                if (progression.Visibility == System.Windows.Visibility.Collapsed) {
                    progressAudioBarre.Visibility = Visibility.Visible;
                } else {
                    _videoEnCours = true;
                }
                _lectureEnCours = true;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 15", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens a borderless, maximized modal window whose background is a VisualBrush of
        /// mediaPlayer, so it mirrors the live video at screen size. Any mouse click on it closes
        /// it.
        /// </summary>
        private void BtnFull_Click(object sender, System.Windows.RoutedEventArgs e) {
            Window darkwindow = null;

            try {
                darkwindow = new Window();
                darkwindow.Background = System.Windows.Media.Brushes.Black;
                darkwindow.WindowStyle = WindowStyle.None;
                darkwindow.WindowState = WindowState.Maximized;
                darkwindow.Background = new System.Windows.Media.VisualBrush(mediaPlayer);
                darkwindow.MouseDown += ((ss, ee) => { darkwindow.Close(); });
                darkwindow.Owner = this;
                darkwindow.ShowDialog();
                darkwindow.Close();
                darkwindow = null;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 16", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stops the refresh timer so its ticks do not overwrite the slider during a drag. With the
        /// timer off, ValueChanged updates the label instead, and playback pauses.
        /// </summary>
        private void timelineSlider_DragStarted(object sender, DragStartedEventArgs e) {
            try {
                _timerAudioVideo.Stop();
                mediaPlayer.Pause();
                _lectureEnCours = false;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 17", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Converts the slider's millisecond value to a TimeSpan, resumes playback and seeks. For
        /// example, 90500 gives 00:01:30.5. When _videoEnCours is false, it waits 300 ms before
        /// restarting the timer. Afterwards both flags are true in either mode.
        /// </summary>
        private void timelineSlider_DragCompleted(object sender, DragCompletedEventArgs e) {
            try {
                int sliderValue = (int)timelineSlider.Value;
                TimeSpan ts = new TimeSpan(0, 0, 0, 0, sliderValue);
                mediaPlayer.Play();
                mediaPlayer.Position = ts;
                if (!_videoEnCours) {
                    Thread.Sleep(300);
                }
                _timerAudioVideo.Start();
                mediaPlayer.Visibility = Visibility.Visible;
                _lectureEnCours = true;
                _videoEnCours = true;
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 18", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Updates the label only while the refresh timer is stopped, which is during a drag. For
        /// example, NewValue 90500 shows "01:30" against the full duration.
        /// </summary>
        private void timelineSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            try {
                if (!_timerAudioVideo.IsEnabled) {
                    if (mediaPlayer.NaturalDuration.HasTimeSpan)
                        // Displaying the correct time as the media's position is changed by the user
                        // By dragging the position slider
                        {
                            TimeSpan ts = new TimeSpan(0, 0, 0, 0, (int)e.NewValue);
                            LabelTime.Content =
                                string.Format("{0} / {1}", ts.ToString(@"mm\:ss"),
                                              mediaPlayer.NaturalDuration.TimeSpan.ToString(@"mm\:ss"));
                        }
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 19", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads the audio file from the root folder. Path.Combine drops the root if
        /// cheminFichierAudio is itself rooted. The video surface, the full-screen button and the
        /// level bar stay hidden until Play is pressed, and Jouer mode starts playback right away.
        /// </summary>
        private void showAudioPlayer() {
            _videoEnCours = false;
            _timerAudioVideo.Start();
            mediaPlayer.Source = new Uri(Path.Combine(_PelleFen, cheminFichierAudio));
            mediaPlayer.Visibility = Visibility.Hidden;
            mediaPlayer.Stop();
            mediaPlayerBoutons.Visibility = Visibility.Visible;
            progressAudioBarre.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Hidden;
            if (config.Configuration.Lecteur == Lecteur.Jouer && cheminFichierAudio != string.Empty) {
                BtnPlay.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
            }
        }

        /// <summary>
        /// Leaves both progression and the level bar in their "off" states, which the toggle
        /// handlers test when they run next.
        /// </summary>
        private void hideAudioPlayer() {
            _videoEnCours = false;
            mediaPlayer.Visibility = Visibility.Hidden;
            mediaPlayer.Stop();
            mediaPlayerBoutons.Visibility = Visibility.Collapsed;
            progression.Visibility = System.Windows.Visibility.Collapsed;
            progressAudioBarre.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Hidden;
            _timerAudioVideo.Stop();
        }

        /// <summary>
        /// Loads the video and runs the muted 30 ms play/stop at position 0. The surface becomes
        /// visible only if video playback has already happened in this window. A visible
        /// progression bar marks video mode for BtnPlay_Click and btnVideo_Click.
        /// </summary>
        private void showVideoPlayer() {
            _timerAudioVideo.Start();
            mediaPlayer.Source = new Uri(Path.Combine(_PelleFen, cheminFichierVideo));
            mediaPlayer.Position = new TimeSpan(0, 0, 0, 0, 0);
            mediaPlayer.IsMuted = true;
            mediaPlayer.Play();
            Thread.Sleep(30);
            mediaPlayer.Stop();
            mediaPlayer.IsMuted = false;
            if (_videoEnCours) {
                mediaPlayer.Visibility = Visibility.Visible;
            }
            mediaPlayerBoutons.Visibility = Visibility.Visible;
            progression.Visibility = System.Windows.Visibility.Visible;
            progressAudioBarre.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Visible;
            if (config.Configuration.Lecteur == Lecteur.Jouer && cheminFichierVideo != string.Empty) {
                BtnPlay.RaiseEvent(new RoutedEventArgs(Button.ClickEvent, this));
            }
        }

        /// <summary>
        /// Collapses the player panel and marks video mode off through progression. The full-screen
        /// button is left visible, but it sits in the collapsed panel.
        /// </summary>
        private void hideVideoPlayer() {
            mediaPlayer.Visibility = Visibility.Hidden;
            mediaPlayer.Stop();
            mediaPlayerBoutons.Visibility = Visibility.Collapsed;
            progression.Visibility = System.Windows.Visibility.Collapsed;
            progressAudioBarre.Visibility = Visibility.Hidden;
            BtnFull.Visibility = Visibility.Visible;
            _timerAudioVideo.Stop();
        }

        /// <summary>
        /// Toggles on the level bar: Hidden opens the audio player after closing the video one, and
        /// Visible closes it. The bar is also Hidden while audio is loaded but not playing, so a
        /// click in that state reloads the audio player instead of hiding it.
        /// </summary>
        private void btnAudio_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (progressAudioBarre.Visibility == System.Windows.Visibility.Hidden) {
                    hideVideoPlayer();
                    showAudioPlayer();
                } else {
                    hideAudioPlayer();
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 20", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Toggles on progression: Collapsed means video is off, so the audio player is closed and
        /// the video player opened; otherwise the video player is closed.
        /// </summary>
        private void btnVideo_Click(object sender, System.Windows.RoutedEventArgs e) {
            try {
                if (progression.Visibility == System.Windows.Visibility.Collapsed) {
                    hideAudioPlayer();
                    showVideoPlayer();
                } else {
                    hideVideoPlayer();
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "frmOeuvre : 21", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

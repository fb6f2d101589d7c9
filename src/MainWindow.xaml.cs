using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;
using System.Xml.Serialization;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace PelleFen
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Structure des images avec leurs caractéristiques
        /// </summary>
        public struct Picto
        {
            /// <summary>
            /// Numéro du picto
            /// </summary>
            public int Numero { get; set; }
            /// <summary>
            /// Nom du picto
            /// </summary>
            public string Nom { get; set; }
            /// <summary>
            /// Image du picto
            /// </summary>
            public BitmapImage Image { get; set; }
            /// <summary>
            /// Titre affichable du picto
            /// </summary>
            public string Titre { get; set; }
            /// <summary>
            /// Description affichable du picto
            /// </summary>
            public string Description { get; set; }
            /// <summary>
            /// Audio associé au picto
            /// </summary>
            public string Audio { get; set; }
            /// <summary>
            /// Vidéo associée au picto
            /// </summary>
            public string Video { get; set; }
            /// <summary>
            /// Numéro du formulaire associé au picto
            /// </summary>
            public int? Formulaire { get; set; }
        }
        /// <summary>
        /// Chemin physique ou se trouvent les ouvrages pour les pellefen
        /// </summary>
        public static string PelleFen = Path.Combine(@"C:\", "PelleFen");
        /// <summary>
        /// Nom de l'ouvrage courant
        /// </summary>
        public static string nompages = "**";
        /// <summary>
        /// Liste des images des pages contenues dans l'ouvrage courant
        /// </summary>
        public static List<BitmapImage> pages = new List<BitmapImage>();
        /// <summary>
        /// Liste des pictos (oeuvres) de l'ouvrage courant
        /// </summary>
        public static List<Picto> pictos = new List<Picto>();
        public long TotalMemory = 0;
        public long PrivateMemorySize64 = 0;
        /// <summary>
        /// Délai de la présentation
        /// </summary>
        protected int _delaiPresentation = 0;
        /// <summary>
        /// Secondes écoulées avant l'affichage des popups des oeuvres
        /// </summary>
        protected int _timerPopupOeuvreSecondes = 0;
        /// <summary>
        /// Secondes écoulées avant le retour à l'écran d'accueil
        /// </summary>
        protected int _timerAccueilSecondes = 0;
        /// <summary>
        /// Secondes écoulées en mode présentation
        /// </summary>
        protected int _timerPresentationSecondes = 0;

        /// <summary>
        /// Point de départ du mouvement souris/doigt
        /// </summary>
        protected Point _glisseStart1;
        /// <summary>
        /// Point de départ du mouvement souris/doigt
        /// </summary>
        protected Point _glisseStart2;
        /// <summary>
        /// Si l'utilisateur glisse dans la liste des images (true, false)
        /// </summary>
        protected bool _caGlisse = false;

        /// <summary>
        /// Page actuellement consultée (ouvrage)
        /// </summary>
        protected int imageIndex = 0;
        /// <summary>
        /// Vignette actuellement consultée (photo)
        /// </summary>
        protected int oeuvreIndex = 0;

        /// <summary>
        /// Date de démarrage du programme pour recyclage à minuit si besoin
        /// </summary>
        public static DateTime date_demarrage;
        /// <summary>
        /// Configuration générale de l'application et des ouvrages
        /// </summary>
        public Config config = null;
        /// <summary>
        /// Formulaire de gestion des paramètres de l'application
        /// </summary>
        private frmConfiguration frmConfiguration = null;
        /// <summary>
        /// Welcome dialog, non-null only while it is shown modally. ShowDialog keeps pumping the
        /// dispatcher, so both timers still tick while it is open, and they test this field for
        /// null so they neither open popups nor open a second welcome dialog on top of it.
        /// </summary>
        private frmAccueil frmAccueil = null;
        /// <summary>
        /// Artwork popup currently shown modally by the popup timer. The inactivity timer may close
        /// it and set the field to null while ShowDialog is still waiting, which is why the popup
        /// code checks for null before closing it.
        /// </summary>
        private frmOeuvre frmOeuvre = null;
        /// <summary>
        /// Popup d'oeuvre fermé par le retour à l'accueil (true, false)
        /// </summary>
        protected bool _fermeeParForce = false;
        /// <summary>
        /// Configuration en cours (true, false)
        /// </summary>
        private bool _configuration_en_cours = false;
        /// <summary>
        /// Son joué au changement de page
        /// </summary>
        protected SoundPlayer _SoundPlayer = null;
        /// <summary>
        /// Fenêtre au premier plan (true, false)
        /// </summary>
        private bool thisTopmost = true;
        /// <summary>
        /// Délai en secondes avant l'affichage des popups des oeuvres
        /// </summary>
        protected int _delaiPopupOeuvre = 3;
        /// <summary>
        /// Seconds of inactivity that, added to _delaiPopupOeuvre, bring the welcome dialog back.
        /// The constructor replaces the default of 15 with AccueilDelai from the configuration.
        /// </summary>
        protected int _delaiEcranAccueil = 15;


        /// <summary>
        /// Timer pour l'affichage des popups des oeuvres
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerPopupOeuvre = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Timer pour le retour à l'écran d'accueil
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _timerAccueil = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Constructeur
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Everything below runs inside one try block: any exception is shown in a "MainWindow
            // : 01" box and the rest of the setup is skipped, but the window is still created with
            // whatever state was set up to that point.
            try
            {
                string s_theme, langue;
                RegistryKey s_key;

                // Midnight of the start day, not the start time. Example: a start at 14:00 on day
                // D stores D 00:00, so a configured restart happens at the first tick after D+1
                // 00:00, about ten hours later.
                date_demarrage = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                // Set before any handler runs because several handlers unbox this entry with
                // (bool), which throws when the entry is missing.
                Application.Current.Properties["presentation_en_cours"] = false;

                // Both timers fire once a second, so their counters count seconds. Neither is
                // started here: the welcome timer starts in Window_Loaded and the popup timer
                // starts on each navigation.
                _timerAccueil.Tick += new EventHandler(timerEcranAccueil_Tick);
                _timerAccueil.Interval = new TimeSpan(0, 0, 1);
                _timerPopupOeuvre.Tick += new EventHandler(timerPopupOeuvre_Tick);
                _timerPopupOeuvre.Interval = new TimeSpan(0, 0, 1);

                s_theme = "";
                // The key is opened writable under HKEY_CURRENT_USER; when it does not exist, the
                // theme stays empty and the language comes from the UI culture, e.g. "fr-FR" gives
                // "fr".
                RegistryKey key = Registry.CurrentUser;
                s_key = key.OpenSubKey("Software\\PelleFen", true);
                if (s_key != null)
                {
                    // Missing values fall back to a built-in theme name and to the UI culture's
                    // two-letter language code in lower case.
                    s_theme = Convert.ToString(s_key.GetValue("Theme", "Beni Norvotro"));
                    langue = Convert.ToString(s_key.GetValue("Langue", System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower()));

                    s_key.Close();
                    s_key.Dispose();
                }
                else
                {
                    langue = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                }
                key.Close();
                key.Dispose();

                // Other windows read the theme and the language from these application properties.
                Application.Current.Properties["config_theme"] = s_theme;
                Application.Current.Properties["Langue"] = langue;

                // The per-user PelleFen folder under AppData must exist, because the code below
                // lists its files and looks there for PelleFen.xml, License.xml and Son1.wav.
                string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                if (!Directory.Exists(Path.Combine(appdata, "PelleFen")))
                {
                    Directory.CreateDirectory(Path.Combine(appdata, "PelleFen"));
                }

                // s_theme is reused as a file path here: the user's own PelleFen.xml wins,
                // otherwise the theme XML shipped beside the executable is loaded.
                s_theme = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "PelleFen", "PelleFen.xml");
                if (!File.Exists(s_theme))
                {
                    s_theme = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Beni Norvotro.xml");
                }
                // The same Config object is shared through the "config" property, so changes made
                // to it here, such as the default forms and icons, are visible to every window
                // that reads that property.
                config = new Config(s_theme);
                Application.Current.Properties["config"] = config;

                // An unknown language code makes GetCultureInfo throw CultureNotFoundException,
                // which lands in the outer catch and skips the rest of the setup.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(langue);
                // Arabic switches the layout to right to left; RechargerConfiguration repeats this
                // test when the settings change.
                if (langue == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }

                // Chargement de formulaires_exemples.xml => attention à l'ordre des formulaires
                if (config.Configuration.Formulaires == null)
                {
                    // Example forms are read only when the configuration has none, from the file
                    // next to the executable; if that file is absent, Formulaires stays null.
                    string formu = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Formulaires_exemples.xml");
                    if (File.Exists(formu))
                    {
                        // Four slots in a fixed order: Reservation at index 0, Contact at 1,
                        // Sondage at 2 and Achat at 3, matching the order of icons 0 to 3 below; a
                        // type missing from the file leaves a null in its slot.
                        Config.Formulaire form1 = null;
                        Config.Formulaire form2 = null;
                        Config.Formulaire form3 = null;
                        Config.Formulaire form4 = null;

                        // One serializer serves all four nodes; XmlNodeReader lets it read just
                        // the selected subtree instead of the whole document.
                        XmlSerializer serializer = new XmlSerializer(typeof(Config.Formulaire));

                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.Load(formu);
                        // The XPath takes the language code as an element name under Langues and
                        // picks the Formulaire whose TypeFormulaire child equals the given type;
                        // SelectSingleNode returns the first match or null.
                        XmlNode node = xmlDoc.SelectSingleNode("descendant::Langues/" + langue + "/Formulaires/Formulaire[TypeFormulaire='Reservation']");
                        if (node != null)
                        {
                            form1 = serializer.Deserialize(new XmlNodeReader(node)) as Config.Formulaire;
                        }
                        node = xmlDoc.SelectSingleNode("descendant::Langues/" + langue + "/Formulaires/Formulaire[TypeFormulaire='Contact']");
                        if (node != null)
                        {
                            form2 = serializer.Deserialize(new XmlNodeReader(node)) as Config.Formulaire;
                        }
                        node = xmlDoc.SelectSingleNode("descendant::Langues/" + langue + "/Formulaires/Formulaire[TypeFormulaire='Sondage']");
                        if (node != null)
                        {
                            form3 = serializer.Deserialize(new XmlNodeReader(node)) as Config.Formulaire;
                        }
                        node = xmlDoc.SelectSingleNode("descendant::Langues/" + langue + "/Formulaires/Formulaire[TypeFormulaire='Achat']");
                        if (node != null)
                        {
                            form4 = serializer.Deserialize(new XmlNodeReader(node)) as Config.Formulaire;
                        }

                        // Array containing items, accessible by index
                        config.Configuration.Formulaires = new Config.Formulaire[4] { form1, form2, form3, form4 };

                        Application.Current.Properties["config"] = config;
                    }
                }

                // Valeur par défaut des icônes
                if (string.IsNullOrEmpty(config.Configuration.Icones[0].Chemin)) { config.Configuration.Icones[0].Chemin = @"Images/Icônes/13/btn-reserver.png"; }
                // Thirteen icon slots are filled by index, and the image names show the slot
                // order: 0 reserve, 1 contact, 2 questionnaire, 3 buy, 4 audio, 5 video, 6 zoom, 7
                // zoom out, 8 close, 9 play, 10 pause, 11 stop and 12 full. Icones needs at least
                // 13 entries, otherwise the outer catch ends the setup.
                if (string.IsNullOrEmpty(config.Configuration.Icones[1].Chemin)) { config.Configuration.Icones[1].Chemin = @"Images/Icônes/13/btn-contacter.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[2].Chemin)) { config.Configuration.Icones[2].Chemin = @"Images/Icônes/13/btn-questionnaire.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[3].Chemin)) { config.Configuration.Icones[3].Chemin = @"Images/Icônes/13/btn-acheter.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[4].Chemin)) { config.Configuration.Icones[4].Chemin = @"Images/Icônes/13/btn-audio.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[5].Chemin)) { config.Configuration.Icones[5].Chemin = @"Images/Icônes/13/btn-video.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[6].Chemin)) { config.Configuration.Icones[6].Chemin = @"Images/Icônes/13/btn-zoom.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[7].Chemin)) { config.Configuration.Icones[7].Chemin = @"Images/btn-zoom-out.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[8].Chemin)) { config.Configuration.Icones[8].Chemin = @"Images/Boutons/pixabay-close-150192_640.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[9].Chemin)) { config.Configuration.Icones[9].Chemin = @"Images/Icônes/13/btn-play.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[10].Chemin)) { config.Configuration.Icones[10].Chemin = @"Images/Icônes/13/btn-pause.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[11].Chemin)) { config.Configuration.Icones[11].Chemin = @"Images/Icônes/13/btn-stop.png"; }
                if (string.IsNullOrEmpty(config.Configuration.Icones[12].Chemin)) { config.Configuration.Icones[12].Chemin = @"Images/Icônes/13/btn-full.png"; }
                // Any icon without a colour gets Colors.Transparent, whose string form is
                // "#00FFFFFF", so later colour parsing always finds a value.
                if (string.IsNullOrEmpty(config.Configuration.Icones[0].Couleur)) { config.Configuration.Icones[0].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[1].Couleur)) { config.Configuration.Icones[1].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[2].Couleur)) { config.Configuration.Icones[2].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[3].Couleur)) { config.Configuration.Icones[3].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[4].Couleur)) { config.Configuration.Icones[4].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[5].Couleur)) { config.Configuration.Icones[5].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[6].Couleur)) { config.Configuration.Icones[6].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[7].Couleur)) { config.Configuration.Icones[7].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[8].Couleur)) { config.Configuration.Icones[8].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[9].Couleur)) { config.Configuration.Icones[9].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[10].Couleur)) { config.Configuration.Icones[10].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[11].Couleur)) { config.Configuration.Icones[11].Couleur = Colors.Transparent.ToString(); }
                if (string.IsNullOrEmpty(config.Configuration.Icones[12].Couleur)) { config.Configuration.Icones[12].Couleur = Colors.Transparent.ToString(); }


                // Vérification des délais
                if (config.Configuration.AccueilDelai == 0 || config.Configuration.OeuvresDelai == 0)
                {
                    // Only a warning; loading goes on with the zero values. With OeuvresDelai at
                    // 0, the popup counter is incremented before it is compared and never equals
                    // 0, so no popup opens.
                    MessageBox.Show("AccueilDelai ou OeuvresDelai = 0 !!!", "MainWindow : 00", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // The three delays are copied into fields; RechargerConfiguration copies them
                // again after the settings change.
                _delaiEcranAccueil = config.Configuration.AccueilDelai;
                _delaiPopupOeuvre = config.Configuration.OeuvresDelai;
                _delaiPresentation = config.Configuration.PresentationDelai;
                // From here on, PelleFen is the configured books folder.
                PelleFen = config.Configuration.CheminOuvrages;

                // The frame and the left text start empty until a page is shown.
                MainFrame.Content = "";
                TextLeftPanel.Text = "";

                // Both buttons take WPF's built-in toolbar button style, which gives them a flat
                // look.
                Style myStyle = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                bouttonConfiguration.Style = myStyle;
                myStyle = this.FindResource(ToolBar.ButtonStyleKey) as Style;
                bouttonFermer.Style = myStyle;

                // nouveau becomes true only when the dated registry entry matches one of the last
                // seven days and both dt1 and dt2 fall within those seven days; it decides whether
                // the license file is checked.
                bool nouveau = false;
                // dt1 is the creation time of the executable's folder.
                DateTime dt1 = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).CreationTimeUtc;
                DateTime dt2 = DateTime.Now;
                // dt2 ends as the earliest creation time among the files listed here that the
                // programmes filter does not match, or the current time if none is earlier.
                string[] files = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelleFen"), "*.*", SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    string[] programmes = { "PelleFen.xml", "PelleFen.xml", "PelleFen.xml" };
                    FileInfo info = new FileInfo(file);
                    if (!programmes.Contains(info.Name.ToLower()))
                    {
                        DateTime dt3 = info.CreationTimeUtc;
                        if (dt2 > dt3)
                        {
                            dt2 = dt3;
                        }
                    }
                }
                Array.Clear(files, 0, files.Length);

                // Opens the SPLN key under HKEY_CURRENT_USER\Software\Classes, creating it when
                // absent; only its Item09 value is read back in this constructor.
                RegistryKey s2_key = Registry.CurrentUser;
                RegistryKey s_last_key = s2_key.OpenSubKey("Software\\Classes\\SPLN", true);
                if (s_last_key == null)
                {
                    s_last_key = s2_key.CreateSubKey("Software\\Classes\\SPLN");
                }
                s_theme = (string)s_last_key.GetValue("Item09");
                if (s_theme == null)
                {
                    // When Item09 is missing, Item01 to Item24 are all written: each holds the MD5
                    // of a short date string, with Item09 using today and the others today plus a
                    // random 0 to 99 days. s_theme keeps today's hash for the test below.
                    for (int i = 1; i <= 24; i++)
                    {
                        string s1_date;
                        if (i == 9)
                        {
                            s1_date = string.Format("{0:d}", DateTime.Now);
                        }
                        else
                        {
                            // Each iteration seeds a new Random from a fresh GUID's hash, so the
                            // random offsets differ from item to item.
                            s1_date = string.Format("{0:d}", DateTime.Now.AddDays(new Random(Guid.NewGuid().GetHashCode()).Next(100)));
                        }

                        MD5 md5 = MD5.Create();
                        byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(s1_date);
                        byte[] hash = md5.ComputeHash(inputBytes);
                        // BitConverter gives pairs of upper-case hex digits separated by dashes;
                        // once the dashes are removed, each value is 32 hex characters.
                        s1_date = BitConverter.ToString(hash).Replace("-", string.Empty);

                        // The value names are zero-padded, e.g. "Item01" to "Item24".
                        s_last_key.SetValue("Item" + i.ToString("D2"), s1_date);

                        if (i == 9)
                        {
                            s_theme = s1_date;
                        }
                        md5.Clear();
                        md5.Dispose();
                        Array.Clear(inputBytes, 0, inputBytes.Length);
                        Array.Clear(hash, 0, hash.Length);
                    }
                }
                s_last_key.Close();
                s2_key.Close();

                s_last_key.Dispose();
                s2_key.Dispose();

                // Item09 is compared with the hashes of today and the six previous days (i from 0
                // to 6). Example: written on day D, it still matches on D+6 but no longer on D+7.
                // The date text follows the current culture's short date format, so the same
                // format must be in effect when Item09 is written and when it is checked.
                bool trouve = false;
                for (int i = 0; i < 7; i++)
                {
                    // "{0:d}" gives the culture's short date, the same format used when Item09 was
                    // written.
                    string s1_date = string.Format("{0:d}", DateTime.Now.AddDays(-i));
                    MD5 md5 = MD5.Create();
                    byte[] inputBytes = Encoding.UTF8.GetBytes(s1_date);
                    byte[] hash = md5.ComputeHash(inputBytes);
                    s1_date = BitConverter.ToString(hash).Replace("-", string.Empty);
                    md5.Clear();
                    md5.Dispose();
                    Array.Clear(inputBytes, 0, inputBytes.Length);
                    Array.Clear(hash, 0, hash.Length);

                    if (s_theme == s1_date)
                    {
                        trouve = true;
                        break;
                    }
                }

                // A match alone is not enough: the executable folder and the oldest AppData file
                // must also be under seven days old.
                if (trouve)
                {
                    // dt1 and dt2 are UTC times compared with local DateTime.Now values.
                    if (dt1 >= DateTime.Now.AddDays(-7) && dt2 >= DateTime.Now.AddDays(-7))
                    {
                        nouveau = true;
                    }
                }
                // When the dated check does not apply, License.xml in the per-user AppData
                // PelleFen folder must carry an XML digital signature that verifies with the
                // embedded RSA public key.
                if (!nouveau)
                {
                    bool erreur = true;
                    s_theme = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    // s_theme is reused once more, now as the license path.
                    s_theme = Path.Combine(s_theme, "PelleFen", "License.xml");
                    string s_publicKey = "<RSAKeyValue><Modulus>phJscXyOy9bByw9KWNPAYn8zm3A4X45EeCqhTaabt9hyZ8q2wD8r8qaxcRds351CwjyuT5sA+BI6G5b3Kb9SZD87pKSEeaT6bTW69e+ZYJfQrPKibHbLKuviY7AZ/jHBxU1/F5VMNc5QdfEI6wCFgtkO4+6X4n0WLgvIxLkS20s=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                    // erreur is never set to false, so the loop ends only by the break on a valid
                    // signature or by Environment.Exit when the user cancels; after each
                    // configuration dialog, the file is checked again.
                    while (erreur)
                    {
                        if (File.Exists(s_theme))
                        {
                            try
                            {
                                // A missing file skips straight to the message box below.
                                XmlDocument document = new XmlDocument();
                                // Malformed XML, or a Signature element that is not a valid signature,
                                // throws; the catch below treats the file as invalid.
                                document.Load(s_theme);
                                SignedXml signedXml = new SignedXml(document);
                                // Only the first element named Signature in the XML digital
                                // signature namespace is used; the XmlNodeList indexer gives null
                                // when there is none.
                                XmlNode node = document.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
                                if (node != null)
                                {
                                    // The public key is imported from its XML form and released
                                    // right after the check.
                                    var rsa = System.Security.Cryptography.RSA.Create();
                                    rsa.FromXmlString(s_publicKey);
                                    signedXml.LoadXml((XmlElement)node);
                                    // CheckSignature verifies the signature value against the key
                                    // and the digests of the signed references against the
                                    // document.
                                    bool valid = signedXml.CheckSignature(rsa);
                                    rsa.Clear();
                                    rsa.Dispose();
                                    if (valid)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        erreur = true;
                                    }
                                }
                                else
                                {
                                    erreur = true;
                                }
                            }
                            catch (Exception ex) when (ex is XmlException || ex is CryptographicException)
                            {
                                erreur = true;
                            }
                        }
                        // Reached when the file is missing, unsigned or invalid: OK opens the
                        // configuration and loops to recheck, while Cancel ends the process.
                        SystemSounds.Asterisk.Play();
                        MsgBox msgbox = new MsgBox();
                        msgbox.OK_ANNULER = true;
                        msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-false-2061131_640.png";
                        msgbox.TITRE = Messages.CONFIGURATION_INCORRECTE;
                        msgbox.MESSAGE = Messages.LICENSE_INVALIDE;
                        // ShowDialog returns true for OK; any other result, null included, takes
                        // the exit branch.
                        bool? result = msgbox.ShowDialog();
                        if (result == true)
                        {
                            // The same sequence opens the configuration in every place: set the
                            // flag that pauses the timers, clear Topmost, create the form with a
                            // number, cap its width, show it modally, then restore Topmost and the
                            // flag.
                            _configuration_en_cours = true;
                            Topmost = false;
                            frmConfiguration = new frmConfiguration(4);
                            // The configuration window is narrowed to the screen's work area when
                            // it would be wider.
                            if (frmConfiguration.Width >= SystemParameters.WorkArea.Width)
                            {
                                frmConfiguration.Width = SystemParameters.WorkArea.Width;
                            }
                            frmConfiguration.ShowDialog();
                            frmConfiguration.Close();
                            frmConfiguration = null;
                            Topmost = thisTopmost;
                            _configuration_en_cours = false;
                            msgbox.Close();
                        }
                        else
                        {
                            // Exit code 1 ends the process from inside the constructor, before the
                            // window is shown.
                            System.Environment.Exit(1);
                        }
                    }
                }

                // On regarde s'il y a au moins un dossier _oeuvres car c'est qu'on a déjà créé des .ini
                if (Directory.Exists(PelleFen) && Directory.GetDirectories(PelleFen, "*_oeuvres").Count() > 0)
                {
                    // ####### Dossiers
                    bool anomalies = false;
                    // Each book is a folder X and a folder X_oeuvres, with X.ini and X_oeuvres.ini
                    // beside them in PelleFen. Any missing part sets anomalies.
                    foreach (string Ouvrage in Directory.GetDirectories(PelleFen, "*_oeuvres"))
                    {
                        // Nom du dossier principal
                        string s_ouvr = new DirectoryInfo(Ouvrage).Name;
                        // Removes the eight characters of "_oeuvres", e.g. "Livre_oeuvres" gives
                        // "Livre".
                        s_ouvr = s_ouvr.Substring(0, s_ouvr.Length - 8);

                        if (!Directory.Exists(Path.Combine(PelleFen, s_ouvr)))
                        {
                            anomalies = true;
                        }
                        if (!File.Exists(Path.Combine(PelleFen, s_ouvr + ".ini")))
                        {
                            anomalies = true;
                        }
                        if (!File.Exists(Path.Combine(PelleFen, s_ouvr + "_oeuvres.ini")))
                        {
                            anomalies = true;
                        }
                    }

                    // Also flags a folder count that is not exactly twice the _oeuvres count.
                    // Example: 3 _oeuvres folders and 7 folders in all gives 6 ≠ 7, so any extra
                    // or missing folder triggers the warning. The message only informs; startup
                    // continues.
                    if (anomalies || (Directory.GetDirectories(PelleFen, "*_oeuvres").Count() * 2) != Directory.GetDirectories(PelleFen).Count())
                    {
                        SystemSounds.Asterisk.Play();
                        MsgBox msgbox = new MsgBox();
                        msgbox.OK_ANNULER = false;
                        msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-false-2061131_640.png";
                        msgbox.TITRE = Messages.CONFIGURATION_INCORRECTE;// Ouvrages habituels sans fichier .ini
                        msgbox.MESSAGE = string.Format(Messages.CONFIGURATION_INCORRECTE_MESSAGE, PelleFen);
                        bool? result = msgbox.ShowDialog();
                        msgbox.Close();
                    }

                    // The configuration and close buttons are hidden by default and shown again
                    // only if some book is not yet finished.
                    bool termine = true;
                    bouttonConfiguration.Visibility = Visibility.Hidden;
                    bouttonFermer.Visibility = Visibility.Hidden;

                    foreach (string Ouvrage in Directory.GetDirectories(PelleFen, "*_oeuvres"))
                    {
                        string s_ouvr = new DirectoryInfo(Ouvrage).Name;
                        s_ouvr = s_ouvr.Substring(0, s_ouvr.Length - 8);
                        // A book counts as finished when the "Configuration" key of its "Infos
                        // ouvrage" section reads "terminée" in any letter case; the first
                        // unfinished book ends the scan.
                        IniFile ini = new IniFile(Path.Combine(PelleFen, s_ouvr + ".ini"));

                        if (ini.GetValue("Infos ouvrage", "Configuration").ToLower() != "terminée")
                        {
                            termine = false;
                            break;
                        }
                    }

                    // Unfinished books bring back both buttons, explain the situation and offer
                    // the configuration in mode 1.
                    if (!termine)
                    {
                        bouttonConfiguration.Visibility = Visibility.Visible;
                        bouttonFermer.Visibility = Visibility.Visible;


                        SystemSounds.Beep.Play();
                        MsgBox msgbox = new MsgBox();
                        msgbox.OK_ANNULER = false;
                        msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-ok-1976099_640.png";
                        msgbox.TITRE = Messages.CONFIGURATION_TERMINEE;
                        msgbox.MESSAGE = Messages.CONFIGURATION_TERMINEE_MESSAGE;
                        bool? result = msgbox.ShowDialog();
                        if (result == true)
                        {
                            _configuration_en_cours = true;
                            Topmost = false;
                            frmConfiguration = new frmConfiguration(1);
                            if (frmConfiguration.Width >= SystemParameters.WorkArea.Width)
                            {
                                frmConfiguration.Width = SystemParameters.WorkArea.Width;
                            }
                            frmConfiguration.ShowDialog();
                            frmConfiguration.Close();
                            frmConfiguration = null;
                            Topmost = thisTopmost;
                            _configuration_en_cours = false;
                        }
                        msgbox.Close();

                        // The version panel is collapsed while configuration is still pending.
                        wpVersion.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // When every book is finished, the version panel is offset by the frame
                        // border thickness.
                        wpVersion.Margin = new Thickness(config.Configuration.Menu.cadre_epaisseur);
                    }
                }
                else
                {
                    // First-time branch: each OK only checks again, so the user must create the
                    // books folder while the box is open; Cancel ends the process.
                    while (!Directory.Exists(PelleFen))
                    {
                        SystemSounds.Asterisk.Play();
                        MsgBox msgbox = new MsgBox();
                        msgbox.OK_ANNULER = true;
                        msgbox.IMAGE_SOURCE = "/Images/pixabay-sign-36071_640.png";
                        msgbox.TITRE = Messages.CONFIGURATION_INCORRECTE;
                        msgbox.MESSAGE = string.Format(Messages.CONFIGURATION_INCORRECTE_MESSAGE2, PelleFen);
                        bool? result = msgbox.ShowDialog();
                        if (result == false)
                        {
                            System.Environment.Exit(1);
                        }
                        msgbox.Close();
                    }
                    string[] exts;
                    // The outer loop runs until one full pass finds at least one image file in
                    // every subfolder of the books folder.
                    while (true)
                    {
                        // Waits until the books folder holds at least one subfolder, rechecking
                        // after each OK.
                        while (Directory.GetDirectories(PelleFen).Length == 0)
                        {
                            SystemSounds.Asterisk.Play();
                            MsgBox msgbox = new MsgBox();
                            msgbox.OK_ANNULER = true;
                            msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-false-2061131_640.png";
                            msgbox.TITRE = Messages.IMAGES_INTROUVABLES;
                            msgbox.MESSAGE = string.Format(Messages.IMAGES_INTROUVABLES_MESSAGE, PelleFen);
                            bool? result = msgbox.ShowDialog();
                            if (result == false)
                            {
                                System.Environment.Exit(1);
                            }
                            msgbox.Close();
                        }

                        // Ici, il faut ne garder que les images du format jpg, png ou jpeg
                        exts = new string[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif" };
                        // bOnBoucle stays true while a folder without images sends the scan back
                        // to the start; bDossierVide is set when the folders vanished, which sends
                        // control back to the wait for subfolders.
                        bool bOnBoucle = true;
                        bool bDossierVide = false;
                        while (bOnBoucle)
                        {
                            bool bPasExtension = false;
                            List<string> Ouvrages = Directory.GetDirectories(PelleFen).ToList();
                            for (int z = 0; z < Ouvrages.Count; z++)
                            {
                                string Ouvrage = Ouvrages[z];

                                string[] Dossiers = Directory.GetFiles(Ouvrage);
                                // The file list is taken once, so the condition never changes
                                // inside this loop; both branches leave it, so it runs at most
                                // once per folder. Extensions are matched on the lower-cased path.
                                while (Dossiers.Where(@file => exts.Any(@file.ToLower().EndsWith)).ToList().Count == 0)
                                {
                                    SystemSounds.Asterisk.Play();
                                    MsgBox msgbox = new MsgBox();
                                    msgbox.OK_ANNULER = true;
                                    msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-false-2061131_640.png";
                                    msgbox.TITRE = Messages.DOSSIER_OUVRAGE_VIDE;
                                    msgbox.MESSAGE = string.Format(Messages.DOSSIER_OUVRAGE_VIDE_MESSAGE, Ouvrage);
                                    bool? result = msgbox.ShowDialog();
                                    if (result == false)
                                    {
                                        System.Environment.Exit(1);
                                    }
                                    else
                                    {
                                        msgbox.Close();
                                        bPasExtension = true;
                                        break;
                                    }
                                }
                                Array.Clear(Dossiers, 0, Dossiers.Length);

                                if (bPasExtension == true)
                                {
                                    break;
                                }
                            }
                            // An empty folder list can come up after the wait if the subfolders
                            // were removed meanwhile.
                            if (Ouvrages.Count == 0)
                            {
                                Ouvrages.Clear();
                                bDossierVide = true;
                                break;
                            }

                            // A pass with no empty folder ends the scan.
                            if (bPasExtension == false)
                            {
                                bOnBoucle = false;
                            }
                            Ouvrages.Clear();
                        }
                        // Breaks out of while (true) unless the folders vanished, in which case
                        // the wait for subfolders runs again.
                        if (!bDossierVide)
                        {
                            break;
                        }
                    }

                    // Déclaration des fichiers .ini obligatoire pour utilisation ultérieure
                    List<string> listDirectoryes = Directory.GetDirectories(PelleFen).ToList();
                    // The list is taken before the loop, so the X_oeuvres folders created inside
                    // it are not visited.
                    foreach (string Ouvrage in listDirectoryes)
                    {
                        if (!Ouvrage.EndsWith("_oeuvres"))
                        {
                            int Numeropage = 1;
                            // X.ini is written beside folder X, e.g. "C:\PelleFen\Livre.ini". It
                            // gets no "Configuration" key, so the finished test treats the book as
                            // unfinished until that key reads "terminée".
                            IniFile iniouvrage = new IniFile(Ouvrage + ".ini");
                            // Empty cover image and a default title until the book is configured.
                            iniouvrage.SetValue("Infos ouvrage", "Image", "");
                            iniouvrage.SetValue("Infos ouvrage", "Titre", Messages.SANS_TITRE);

                            // Name relative to PelleFen: "C:\PelleFen\Livre" gives "Livre". This
                            // relies on the folder paths starting with PelleFen followed by one
                            // separator.
                            string s_ouvr = Ouvrage.Substring(PelleFen.Length + 1);
                            string directory = Path.Combine(PelleFen, s_ouvr + "_oeuvres");
                            // Creating the X_oeuvres folder gives this book the layout that the
                            // other branch checks on the next start.
                            Directory.CreateDirectory(directory);

                            // X_oeuvres.ini is saved with no sections so that the file exists.
                            IniFile inioeuvres = new IniFile(Path.Combine(PelleFen, s_ouvr + "_oeuvres.ini"));

                            string[] Dossiers = Directory.GetFiles(Ouvrage);
                            // Files are ordered by name as text, not as numbers: "p10.jpg" comes
                            // before "p2.jpg", so it becomes the earlier page. Pages are numbered
                            // from 1 in this order, and only files with an image extension, in any
                            // letter case, get a number.
                            foreach (string fichier in Dossiers.OrderBy(f => f).ToList())
                            {
                                if (exts.Any(x => fichier.EndsWith(x, StringComparison.OrdinalIgnoreCase)))
                                {
                                    // Stored relative to PelleFen, e.g. "Livre\p1.jpg".
                                    iniouvrage.SetValue("Pages ouvrage", Numeropage.ToString(), fichier.Substring(PelleFen.Length + 1));
                                    Numeropage++;
                                }
                            }
                            Array.Clear(Dossiers, 0, Dossiers.Length);

                            // Save writes the collected values to disk; nothing is written before
                            // this point.
                            inioeuvres.Save();
                            iniouvrage.Save();
                        }
                    }
                    // End Liste des fichiers de l'ouvrage

                    Array.Clear(exts, 0, exts.Length);

                    // After the folders are prepared, the user may open the configuration in mode
                    // 1.
                    SystemSounds.Beep.Play();
                    MsgBox msgbox2 = new MsgBox();
                    msgbox2.OK_ANNULER = false;
                    msgbox2.IMAGE_SOURCE = "/Images/Boutons/pixabay-ok-1976099_640.png";
                    msgbox2.TITRE = Messages.CONFIGURATION_TERMINEE;
                    msgbox2.MESSAGE = Messages.CONFIGURATION_TERMINEE_MESSAGE;
                    bool? result2 = msgbox2.ShowDialog();
                    if (result2 == true)
                    {
                        _configuration_en_cours = true;
                        Topmost = false;
                        frmConfiguration = new frmConfiguration(1);

                        if (frmConfiguration.Width >= SystemParameters.WorkArea.Width)
                        {
                            frmConfiguration.Width = SystemParameters.WorkArea.Width;
                        }
                        frmConfiguration.ShowDialog();
                        frmConfiguration.Close();
                        frmConfiguration = null;
                        Topmost = thisTopmost;
                        _configuration_en_cours = false;
                    }
                    msgbox2.Close();
                }

                // The player exists only when JouerUnSon is set, and every Play call in this
                // window checks the same flag first.
                if (config.Configuration.JouerUnSon)
                {
                    _SoundPlayer = new SoundPlayer();
                    // A Son1.wav in the per-user PelleFen folder replaces the default page05.wav
                    // sound.
                    if (File.Exists(Path.Combine(appdata, "PelleFen", "Son1.wav")))
                    {
                        _SoundPlayer.SoundLocation = Path.Combine(appdata, "PelleFen", "Son1.wav");
                    }
                    else
                    {
                        _SoundPlayer.SoundLocation = "page05.wav";
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Shows the error text with a tag that names this method; the window still opens.
                MessageBox.Show(ex.Message, "MainWindow : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Destructeur
        /// </summary>
        ~MainWindow()
        {
        }
        /// <summary>
        /// Intialisation de la fenêtre
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any exception, such as an arriere_plan_motif above the number of textures, shows
            // "MainWindow : 02" and skips the welcome dialog, the timer start and the first page.
            try
            {
                // ##### FRAMECADRE
                Color couleur = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.arriere_plan_couleur);
                // The background is either a built-in texture or a configured image file, or a
                // plain colour when the chosen file is missing.
                string sCheminFichier;

                string[] s_files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\Textures"), "*.png", SearchOption.TopDirectoryOnly);
                Array.Sort(s_files);
                // arriere_plan_motif is 1-based into the textures sorted by name: 3 picks the
                // third file; 0 or less uses arriere_plan_image instead.
                if (s_files != null && config.Configuration.Menu.arriere_plan_motif > 0)
                {
                    sCheminFichier = Convert.ToString(s_files[(config.Configuration.Menu.arriere_plan_motif) - 1]);
                }
                else
                {
                    sCheminFichier = Convert.ToString(config.Configuration.Menu.arriere_plan_image);
                }
                Array.Clear(s_files, 0, s_files.Length);

                string image = "";
                // A value starting with a backslash is relative to the executable's Images folder,
                // e.g. "\Fonds\a.png" gives BaseDirectory\Images\Fonds\a.png; any other value is
                // used as it is and must be an absolute path for new Uri.
                if (sCheminFichier.StartsWith(@"\"))
                {
                    image = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images" + sCheminFichier);
                }
                else
                {
                    image = sCheminFichier;
                }

                if (System.IO.File.Exists(image))
                {

                    // Create a new BitmapImage.
                    BitmapImage fondF = new BitmapImage();

                    // Begin initialization.
                    fondF.BeginInit();

                    // Set properties.
                    fondF.CacheOption = BitmapCacheOption.OnLoad;
                    // OnLoad decodes the whole file at EndInit, so the image file is not kept open
                    // afterwards.
                    fondF.UriSource = new Uri(image);

                    // End initialization.
                    fondF.EndInit();

                    // Show in UI via Image Source
                    ImageBrush imageBrush = new ImageBrush(fondF);
                    // Without options, the image is drawn at its own size from the top-left
                    // corner; centring changes only the horizontal alignment.
                    imageBrush.Stretch = Stretch.None;
                    imageBrush.AlignmentX = AlignmentX.Left;
                    imageBrush.AlignmentY = AlignmentY.Top;
                    if (config.Configuration.Menu.arriere_plan_centrer == true)
                    {
                        imageBrush.AlignmentX = AlignmentX.Center;
                    }
                    if (config.Configuration.Menu.arriere_plan_etirer == true)
                    {
                        imageBrush.Stretch = Stretch.Fill;
                    }
                    // This test comes after the stretch test, so UniformToFill wins when both
                    // options are set.
                    if (config.Configuration.Menu.arriere_plan_remplire == true)
                    {
                        imageBrush.Stretch = Stretch.UniformToFill;
                    }
                    // Textures always tile; each tile's size equals the image size in
                    // device-independent units, e.g. a 64 by 64 texture repeats in 64 by 64 cells
                    // from the top-left corner.
                    if (config.Configuration.Menu.arriere_plan_repeter == true || config.Configuration.Menu.arriere_plan_motif > 0)
                    {
                        imageBrush.TileMode = TileMode.Tile;
                        imageBrush.ViewportUnits = BrushMappingMode.Absolute;
                        imageBrush.Viewport = new Rect(0, 0, imageBrush.ImageSource.Width, imageBrush.ImageSource.Height);
                    }
                    MainFrame.Background = imageBrush;

                }
                else
                {
                    // No image file: the frame is painted with arriere_plan_couleur.
                    MainFrame.Background = new SolidColorBrush(couleur);
                }
                
                // ##### FRAMECADRE
                frmAccueil = new frmAccueil();
                frmAccueil.Owner = this;
                frmAccueil.ACTUALISER = frmConfiguration == null ? false : true;
                frmAccueil.ShowDialog();
                frmAccueil.Close();
                frmAccueil = null;

                // The activity time is stored before the welcome timer starts, because its tick
                // unboxes this property as DateTime and measures inactivity from it.
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                _timerAccueil.Start();

                // With no pages the frame stays empty and imageIndex stays 0.
                if (pages.Count > 0)
                {
                    MainFrame.Navigate(new Page1(pages[0]));

                    if (config.Configuration.JouerUnSon)
                    {
                        _SoundPlayer.Play();
                    }
                }

                // The menu is built only when the book has artworks.
                if (pictos.Count > 0)
                {
                    ChargerMenu();
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Début d'un mouvement souris/doigt sur la fenêtre
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A press anywhere stops the presentation, records where a horizontal swipe
                // starts, marks activity and restarts the popup countdown.
                Application.Current.Properties["presentation_en_cours"] = false;
                _glisseStart1 = e.GetPosition(this);

                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                _timerPopupOeuvreSecondes = 0;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Glissement horizontal souris/doigt : page précédente ou suivante
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

                // Swipes count only while the left button is held; distances are in
                // device-independent units relative to the window.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point MousePoint = e.GetPosition(this);
                    // on glisse vers la gauche
                    bool bGlisse = false;
                    // Moving more than 300 units to the right shows the previous page. Example: a
                    // press at X=500 and a move to X=820 gives 820 > 800.
                    if (_glisseStart1 != default(Point) && MousePoint.X > _glisseStart1.X + 300)
                    {
                        // On the first page the index stays 0, and page 0 is shown again with its
                        // sound.
                        if (imageIndex > 0)
                        {
                            imageIndex -= 1;
                        }
                        // Guards against an empty page list, where nothing is shown.
                        if (pages.Count > imageIndex)
                        {
                            MainFrame.Navigate(new Page1(pages[imageIndex]));

                            // Playing a Wave File at a Specified Location (Asynchronous)
							if (config.Configuration.JouerUnSon)
							{
								_SoundPlayer.Play();
							}
                        }
                        // Resetting the start to (0,0) disarms both swipe tests until the next
                        // press, so one press gives at most one page turn; a press exactly at
                        // (0,0) cannot start a swipe.
                        _glisseStart1 = default(Point);

                        bGlisse = true;
                    }

                    // On glisse vers la droite
                    if (_glisseStart1 != default(Point) && MousePoint.X < _glisseStart1.X - 300)
                    {
                        // Moving more than 300 units to the left shows the next page, stopping at
                        // the last page; with no pages the index stays 0.
                        if (imageIndex < (pages.Count - 1))
                        {
                            imageIndex += 1;
                        }
                        if (pages.Count > imageIndex)
                        {
                            MainFrame.Navigate(new Page1(pages[imageIndex]));

                            // Playing a Wave File at a Specified Location (Asynchronous)
							if (config.Configuration.JouerUnSon)
							{
								_SoundPlayer.Play();
							}
                        }
                        _glisseStart1 = default(Point);

                        bGlisse = true;
                    }
                    // After a turn, the menu scrolls so that the first entry of the new page is at
                    // the top, and the popups of that page open after the delay.
                    if (bGlisse)
                    {
                        // on recherche le StackPanel qui contient la même image
                        foreach (Object ctrl in VerticalPanel.Children)
                        {
                            // C'est bien un panel et pas un autre contrôle
                            if (ctrl.GetType() == typeof(StackPanel))
                            {
                                StackPanel StkP = (StackPanel)ctrl;
                                // Menu tags hold page number plus 0.01 per artwork, so the floor
                                // gives the page: Tag 3.02 belongs to page 3, which is imageIndex
                                // 2.
                                if (Math.Floor(Convert.ToDecimal(StkP.Tag)) == (imageIndex + 1))
                                {
                                    // The entry's top edge within the menu panel becomes the
                                    // scroll offset.
                                    Point position = StkP.TransformToAncestor(VerticalPanel).Transform(new Point(0, 0));
                                    svViewer.ScrollToVerticalOffset(position.Y);
                                    break;
                                }
                                StkP = null;
                            }
                        }
                        // The countdown starts from 0, so the popups of the new page open after
                        // _delaiPopupOeuvre seconds.
                        _timerPopupOeuvreSecondes = 0;
                        _timerPopupOeuvre.Start();
                    }
                }
                // Every mouse move on the window is marked handled, whether or not the button is
                // down.
                e.Handled = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Début d'un mouvement souris/doigt dans le menu
        /// </summary>
        private void VerticalPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Preview events tunnel, so this runs before the menu buttons see the press; the
                // start point is taken relative to the window.
                _glisseStart2 = e.GetPosition(this);
                // Arms one vertical scroll step and also enables the button Click code, which acts
                // only while this flag is true; a drag past the threshold clears it, so the
                // release does not count as a click.
                _caGlisse = true;

                _timerPopupOeuvreSecondes = 0;

                Application.Current.Properties["presentation_en_cours"] = false;
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Glissement vertical souris/doigt : défilement du menu
        /// </summary>
        private void VerticalPanel_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

                // Vertical drags move the menu by one screen per press, once past 100 units.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point MousePoint = e.GetPosition(this);
                    if (_caGlisse)
                    {
                        // on glisse vers le bas
                        if (MousePoint.Y > _glisseStart2.Y + 100)
                        {
                            // Disarms further steps and clicks until the next press.
                            _caGlisse = false;
                            foreach (Object ctrl in VerticalPanel.Children)
                            {
                                // C'est bien un panel et pas un autre contrôle
                                if (ctrl.GetType() == typeof(StackPanel))
                                {
                                    StackPanel StkP = (StackPanel)ctrl;
                                    Point position = StkP.TransformToAncestor(VerticalPanel).Transform(new Point(0, 0));
                                    // Finds the first entry whose bottom lies below the current
                                    // offset, i.e. the topmost entry still at least partly
                                    // visible.
                                    if ((position.Y + StkP.ActualHeight) > svViewer.VerticalOffset)
                                    {
                                        // Scrolls up so that this entry ends at the bottom of the
                                        // viewport. Example: offset 600, entry top 600, height 250
                                        // and viewport 800 give 600 - 800 + 250 = 50.
                                        svViewer.ScrollToVerticalOffset(position.Y - svViewer.ActualHeight + StkP.ActualHeight);
                                        // Returning here skips the e.Handled assignment at the
                                        // end.
                                        return;
                                    }
                                    StkP = null;
                                }
                            }
                        }
                    }

                    if (_caGlisse)
                    {
                        // on glisse vers le haut
                        if (MousePoint.Y < _glisseStart2.Y - 100)
                        {
                            // Dragging up moves the menu forward by one screen.
                            _caGlisse = false;
                            foreach (Object ctrl in VerticalPanel.Children)
                            {
                                // C'est bien un panel et pas un autre contrôle
                                if (ctrl.GetType() == typeof(StackPanel))
                                {
                                    StackPanel StkP = (StackPanel)ctrl;
                                    Point position = StkP.TransformToAncestor(VerticalPanel).Transform(new Point(0, 0));
                                    // Finds the first entry that extends past the bottom of the
                                    // viewport.
                                    if ((position.Y + StkP.ActualHeight) > svViewer.ActualHeight + svViewer.VerticalOffset)
                                    {
                                        // That entry becomes the top one. Example: offset 0,
                                        // viewport 800 and entries 250 high at tops 0, 250, 500
                                        // and 750: the entry at 750 ends at 1000 > 800, so the new
                                        // offset is 750.
                                        svViewer.ScrollToVerticalOffset(position.Y);
                                        return;
                                    }
                                    StkP = null;
                                }
                            }
                        }
                    }
                }

                // Reached only when no scroll step happened.
                e.Handled = true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 06", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Affichage des popups des oeuvres de la page courante
        /// </summary>
        private void timerPopupOeuvre_Tick(object sender, EventArgs e)
        {
            try
            {
                // Counts ticks as seconds; a round of popups runs when the count reaches the
                // delay, and the count then restarts from 0.
                _timerPopupOeuvreSecondes++;
                // Equality, not greater-than: the count must hit the delay exactly, which holds as
                // long as the delay is at least 1.
                if (_timerPopupOeuvreSecondes == _delaiPopupOeuvre)
                {
                    _timerPopupOeuvreSecondes = 0;

                    // While the configuration or a message box is open, this round is dropped but
                    // the timer keeps running, so the next try comes one full delay later.
                    if (_configuration_en_cours)
                    {
                        return;
                    }

                    // A missing entry casts to null, which is not true, so popups go ahead.
                    if ((bool?)Application.Current.Properties["msgbox_en_cours"] == true)
                    {
                        return;
                    }

                    // The loops work on a copy, so they don't depend on the list staying unchanged
                    // while modal popups run inside them.
                    Picto[] Pictogramme = pictos.ToArray();
                    // The inactivity timer sets this flag when it closes a popup; the rest of the
                    // round is then skipped.
                    _fermeeParForce = false;
                    // Numeroselection is the 1-based position of an artwork within a run of
                    // consecutive pictos that share one page number, counted the same way as the
                    // menu's tag fraction, so oeuvreIndex and Numeroselection name the same
                    // artwork.
                    int Numeroselection = 0;
                    int Numero = 0;
                    foreach (Picto Picto in Pictogramme)
                    {
                        if (_fermeeParForce == false)
                        {
                            if (frmAccueil == null)
                            {
                                // Only artworks of the current page (page number = imageIndex + 1)
                                // are counted and shown in this first pass.
                                if (Picto.Numero == (imageIndex + 1))
                                {
                                    // The count restarts whenever the page number changes, so
                                    // same-page artworks must be adjacent in the list.
                                    if (Numero != Picto.Numero)
                                    {
                                        Numero = Picto.Numero;
                                        Numeroselection = 1;
                                    }
                                    else
                                    {
                                        Numeroselection++;
                                    }

                                    // oeuvreIndex 0 means the page was reached by swipe,
                                    // presentation or first display: every artwork of the page is
                                    // shown, one modal popup after the other.
                                    if (oeuvreIndex == 0)
                                    {
                                        // on va détailler juste celle qui est à l'emplacement de la fenètre mais pas les voisines !!!
                                        Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                        frmOeuvre = new frmOeuvre(Picto);
                                        frmOeuvre.Owner = this;
                                        frmOeuvre.ShowDialog();
                                        // After a forced close the activity time is not refreshed,
                                        // so the inactivity timing is left unchanged.
                                        if (_fermeeParForce == false)
                                        {
                                            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                        }
                                        // The inactivity timer may already have closed and cleared
                                        // the popup during ShowDialog.
                                        if (frmOeuvre != null)
                                        {
                                            frmOeuvre.Close();
                                            frmOeuvre = null;
                                        }
                                    }
                                    else
                                    {
                                        // A menu click set oeuvreIndex to the clicked artwork's
                                        // position; only that artwork is shown in this pass.
                                        if (oeuvreIndex == Numeroselection)
                                        {
                                            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                            frmOeuvre = new frmOeuvre(Picto);
                                            frmOeuvre.Owner = this;
                                            frmOeuvre.ShowDialog();
                                            if (_fermeeParForce == false)
                                            {
                                                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                            }
                                            if (frmOeuvre != null)
                                            {
                                                frmOeuvre.Close();
                                                frmOeuvre = null;
                                            }
                                            // The selected artwork is shown once, so the scan
                                            // stops there.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // On affiche les autres popup.. Images photos de la même page > si Config.Montrer = Page
                    if (oeuvreIndex > 0 && _fermeeParForce == false && frmAccueil == null)
                    {
                        // After a menu selection, the second pass depends on Montrer: Page adds
                        // the other artworks of the same page, Ouvrage adds every other artwork of
                        // the book, and any other value adds nothing.
                        if (Montrer.Ouvrage == config.Configuration.Montrer || Montrer.Page == config.Configuration.Montrer)
                        {
                            Numeroselection = 0;
                            Numero = 0;
                            foreach (Picto Picto in Pictogramme)
                            {
                                // Counting here runs over all artworks, again restarting at each
                                // change of page number.
                                if (Numero != Picto.Numero)
                                {
                                    Numero = Picto.Numero;
                                    Numeroselection = 1;
                                }
                                else
                                {
                                    Numeroselection++;
                                }
                                // As in the first pass, a forced close ends the rest of the round.
                                if (_fermeeParForce == false && (Picto.Numero == imageIndex + 1 || Montrer.Ouvrage == config.Configuration.Montrer))
                                {
                                    // Skips only the selected artwork, which the first pass
                                    // already showed.
                                    if (oeuvreIndex != Numeroselection || Picto.Numero != imageIndex + 1)
                                    {
                                        Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                        frmOeuvre = new frmOeuvre(Picto);
                                        frmOeuvre.Owner = this;
                                        frmOeuvre.ShowDialog();
                                        if (_fermeeParForce == false)
                                        {
                                            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                                        }
                                        if (frmOeuvre != null)
                                        {
                                            frmOeuvre.Close();
                                            frmOeuvre = null;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    Array.Clear(Pictogramme, 0, Pictogramme.Length);
                    Pictogramme = null;
                    // The next round starts without a selection, so it would show the whole page.
                    oeuvreIndex = 0;
                    // After a normal round the timer stops, which also lets the presentation step
                    // advance; after a forced close it keeps running.
                    if (_fermeeParForce == false)
                    {
                        _timerPopupOeuvre.Stop();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 07", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Retour à l'écran d'accueil après inactivité et avancement de la présentation
        /// </summary>
        private void timerEcranAccueil_Tick(object sender, EventArgs e)
        {
            try
            {
                // Redémarrage si on reste en fonctionnement plus d'un jour
                if (DateTime.Now > date_demarrage.AddDays(1) && config.Configuration.RedemarrerMinuit == true)
                {
                    // Starts a new instance from the executing assembly's file, then ends this one
                    // with code 0.
                    System.Diagnostics.Process.Start(Assembly.GetExecutingAssembly().Location);
                    Environment.Exit(0);
                }

                // Counts seconds since the last return to the welcome dialog; the real inactivity
                // test below runs only once this count passes both delays added together.
                _timerAccueilSecondes++;
                // Example: 15 and 3 give 18, so from the 19th tick the elapsed time since the last
                // activity is checked every second until it exceeds 18 seconds.
                if (_timerAccueilSecondes > (_delaiEcranAccueil + _delaiPopupOeuvre))
                {
                    bool? msgboxEnCours = (bool?)Application.Current.Properties["msgbox_en_cours"];
                    // Window_Loaded stores this DateTime before it starts the timer; the unboxing
                    // would throw without it.
                    DateTime date1 = (DateTime)Application.Current.Properties["utilisateur_actif"];
                    double ecoule = DateTime.Now.Subtract(date1).TotalSeconds;
                    // Returns only when no message box is shown, the configuration is closed, the
                    // user has been idle long enough and the welcome dialog is not already open.
                    if (msgboxEnCours != true && !_configuration_en_cours && ecoule > (_delaiEcranAccueil + _delaiPopupOeuvre) && frmAccueil == null)
                    {
                        // A visible popup is closed and flagged as forced, so the popup round that
                        // opened it skips its remaining artworks.
                        if (frmOeuvre != null)
                        {
                            if (frmOeuvre.Visibility == Visibility.Visible)
                            {
                                _fermeeParForce = true;
                                frmOeuvre.Close();
                                frmOeuvre = null;
                            }
                        }

                        // on vide la liste de contrôles de hotspot et on charge la page iex
                        VerticalPanel.Children.Clear();
                        // Blanks the frame; this method does not rebuild the menu it has just
                        // cleared.
                        MainFrame.Navigate("");

                        // Modal again; the timer keeps ticking meanwhile, and the frmAccueil test
                        // above prevents a second copy.
                        frmAccueil = new frmAccueil();
                        frmAccueil.Owner = this;
                        frmAccueil.ACTUALISER = frmConfiguration == null ? false : true;
                        frmAccueil.ShowDialog();
                        frmAccueil.Close();
                        frmAccueil = null;

                        // With a presentation started, the index is -1 so that the presentation
                        // step's increment lands on the first page; otherwise it is 0.
                        if ((bool)Application.Current.Properties["presentation_en_cours"])
                        {
                            // SAUF SI L'AUTO start
                            imageIndex = -1;
                        }
                        else
                        {
                            imageIndex = 0;
                        }

                        // Restarts both the activity time and the seconds count, so the next
                        // return needs a new full period of inactivity.
                        Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                        _timerAccueilSecondes = 0;
                    }
                }

                // One presentation step runs only when the previous page's popup round has
                // finished (popup timer stopped), pages exist and the last page is not yet
                // reached; the presentation stops at the last page.
                if ((bool)Application.Current.Properties["presentation_en_cours"] && _timerPopupOeuvre.IsEnabled == false && pages.Count > 0 && imageIndex < (pages.Count - 1))
                {
                    // ici on passe à la slide suivante
                    imageIndex += 1;

                    // Pages are shown in order, one page per finished popup round.
                    MainFrame.Navigate(new Page1(pages[imageIndex]));

                    // Playing a Wave File at a Specified Location (Asynchronous)
					if (config.Configuration.JouerUnSon)
					{
						_SoundPlayer.Play();
					}

                    // on recherche le StackPanel qui contient la même image
                    foreach (Object ctrl in VerticalPanel.Children)
                    {
                        // C'est bien un panel et pas un autre contrôle
                        if (ctrl.GetType() == typeof(StackPanel))
                        {
                            StackPanel StkP = (StackPanel)ctrl;
                            // Same menu sync as a swipe: the first entry of the new page is
                            // scrolled to the top.
                            if (Math.Floor(Convert.ToDecimal(StkP.Tag)) == (imageIndex + 1))
                            {
                                Point position = StkP.TransformToAncestor(VerticalPanel).Transform(new Point(0, 0));
                                svViewer.ScrollToVerticalOffset(position.Y);
                                StkP = null;
                                break;
                            }
                            StkP = null;
                        }
                    }
                    // Pumps the dispatcher for 3 seconds, so the page stays visible before its
                    // popups are counted down.
                    Wait(3000);

                    // The popups of the new page open after the delay; the timer stopping at the
                    // end of that round allows the next step.
                    _timerPopupOeuvreSecondes = 0;
                    _timerPopupOeuvre.Start();

                    Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 08", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rechargement de l'arrière-plan et du menu
        /// </summary>
        public void RechargerMenu()
        {
            // Takes the configuration object that the settings window may have replaced in the
            // application properties.
            config = (Config)Application.Current.Properties["config"];

            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

            // The viewer behind the menu gets the plain colour; the menu panel itself gets the
            // image or the colour below.
            Color couleur = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.arriere_plan_couleur);
            SolidColorBrush myBrush = new SolidColorBrush(couleur);
            // Uses the same background rules as Window_Loaded, applied to the menu panel instead
            // of the frame.
            svViewer.Background = myBrush;


            string sCheminFichier = "";
            string[] s2_files = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Images\Textures"), "*.png", SearchOption.TopDirectoryOnly);
            Array.Sort(s2_files);
            // arriere_plan_motif is 1-based into the textures sorted by name; a value past their
            // count throws here, and this method has no catch.
            if (s2_files != null && config.Configuration.Menu.arriere_plan_motif > 0)
            {
                sCheminFichier = Convert.ToString(s2_files[(config.Configuration.Menu.arriere_plan_motif) - 1]);
            }
            else
            {
                sCheminFichier = Convert.ToString(config.Configuration.Menu.arriere_plan_image);
            }
            Array.Clear(s2_files, 0, s2_files.Length);

            string image = "";
            // A leading backslash means a path relative to the executable's Images folder.
            if (sCheminFichier.StartsWith(@"\"))
            {
                image = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Images" + sCheminFichier);
            }
            else
            {
                image = sCheminFichier;
            }

            if (System.IO.File.Exists(image))
            {
                // Create a new BitmapImage.
                BitmapImage fondF = new BitmapImage();

                // Begin initialization.
                fondF.BeginInit();

                // Set properties.
                fondF.CacheOption = BitmapCacheOption.OnLoad;
                fondF.UriSource = new Uri(image);

                // End initialization.
                fondF.EndInit();

                // Show in UI via Image Source
                ImageBrush imageBrush = new ImageBrush(fondF);
                imageBrush.Stretch = Stretch.None;
                imageBrush.AlignmentX = AlignmentX.Left;
                imageBrush.AlignmentY = AlignmentY.Top;
                if (config.Configuration.Menu.arriere_plan_centrer == true)
                {
                    imageBrush.AlignmentX = AlignmentX.Center;
                }
                if (config.Configuration.Menu.arriere_plan_etirer == true)
                {
                    imageBrush.Stretch = Stretch.Fill;
                }
                if (config.Configuration.Menu.arriere_plan_remplire == true)
                {
                    imageBrush.Stretch = Stretch.UniformToFill;
                }
                // Textures always tile at the image's own size.
                if (config.Configuration.Menu.arriere_plan_repeter == true || config.Configuration.Menu.arriere_plan_motif > 0)
                {
                    imageBrush.TileMode = TileMode.Tile;
                    imageBrush.ViewportUnits = BrushMappingMode.Absolute;
                    imageBrush.Viewport = new Rect(0, 0, imageBrush.ImageSource.Width, imageBrush.ImageSource.Height);
                }
                // The menu panel gets the image brush; without a file, it gets the plain colour.
                VerticalPanel.Background = imageBrush;
            }
            else
            {
                VerticalPanel.Background = new SolidColorBrush(couleur);
            }            

            // The menu is rebuilt only when the book has artworks; otherwise the current entries
            // stay.
            if (pictos.Count > 0)
            {
                VerticalPanel.Children.Clear();
                ChargerMenu();
            }




            // This method only hides the configuration and close buttons, and never shows them.
            bool termine = true;
            // The buttons are hidden only when the books folder exists and every book's
            // "Configuration" key reads "terminée"; a folder with no _oeuvres subfolder also
            // counts as finished.
            if (new DirectoryInfo(PelleFen).Exists)
            {
                foreach (string Ouvrage in Directory.GetDirectories(PelleFen, "*_oeuvres"))
                {
                    // Nom du dossier principal
                    string s_ouvr = new DirectoryInfo(Ouvrage).Name;
                    s_ouvr = s_ouvr.Substring(0, s_ouvr.Length - 8);

                    IniFile ini = new IniFile(Path.Combine(PelleFen, s_ouvr + ".ini"));

                    if (ini.GetValue("Infos ouvrage", "Configuration").ToLower() != "terminée")
                    {
                        termine = false;
                        break;
                    }
                }
            }
            else
            {
                // A missing books folder keeps the buttons as they are.
                termine = false;
            }

            // Example: three books, one still unfinished, leaves both buttons visible.
            if (termine == true)
            {
                bouttonConfiguration.Visibility = Visibility.Hidden;
                bouttonFermer.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Rechargement de la configuration
        /// </summary>
        public void RechargerConfiguration()
        {
            // Rebuilds the page sound when sound is enabled, disposing of the previous player
            // first.
            if (config.Configuration.JouerUnSon)
            {
                if (_SoundPlayer != null)
                {
                    // The previous player is released before being replaced.
                    _SoundPlayer.Dispose();
                }
                _SoundPlayer = new SoundPlayer();
                string appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                if (File.Exists(Path.Combine(appdata, "PelleFen", "Son1.wav")))
                {
                    _SoundPlayer.SoundLocation = Path.Combine(appdata, "PelleFen", "Son1.wav");
                }
                else
                {
                    _SoundPlayer.SoundLocation = "page05.wav";
                }
            }



            // Reloads the configuration object from the application properties; everything below
            // uses the new values.
            config = (Config)Application.Current.Properties["config"];
            // The direction follows the current UI culture, so switching back from Arabic restores
            // left to right.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                FlowDirection = FlowDirection.LeftToRight;
            }
            // The menu width drives the left panel, the menu panel and the frame's left margin, so
            // the frame starts just right of the menu.
            LeftPanel.Width = config.Configuration.Menu.largeur;
            VerticalPanel.Width = config.Configuration.Menu.largeur;
            // #### FRAMECADRE
            MainFrame.Margin = new Thickness(config.Configuration.Menu.largeur, 0, 0, 0);
            // Frame border colour and thickness come from the menu settings.
            Color couleur = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.cadre_couleur);
            MainFrame.BorderBrush = new SolidColorBrush(couleur);
            MainFrame.BorderThickness = new Thickness(config.Configuration.Menu.cadre_epaisseur);

            // New delays apply from the next tick; PelleFen follows the configured folder, so
            // later checks use the new path.
            _delaiEcranAccueil = config.Configuration.AccueilDelai;
            _delaiPopupOeuvre = config.Configuration.OeuvresDelai;
            _delaiPresentation = config.Configuration.PresentationDelai;
            PelleFen = config.Configuration.CheminOuvrages;



            // Shows the first page and restarts the popup countdown before the menu is rebuilt.
            AfficherPremierePage();
            RechargerMenu();
        }

        /// <summary>
        /// Chargement des pages et des oeuvres d'un ouvrage dans pages et pictos
        /// </summary>
        public static void ChargerOuvrage(string ouvrage)
        {
            // The books folder of the current configuration, which the settings may have changed.
            string PelleFen = ((Config)Application.Current.Properties["config"]).Configuration.CheminOuvrages;
            // Both lists are cleared and filled again, so the previous book's pages and artworks
            // disappear even if reading fails partway.
            MainWindow.pages.Clear();
            IniFile fichierIni = new IniFile(Path.Combine(PelleFen, ouvrage + ".ini"));
            // The keys of the "Pages ouvrage" section are page numbers; their values are image
            // paths relative to the books folder.
            ICollection ic = fichierIni.GetSection("Pages ouvrage");
            string[] listePages = new string[ic.Count];
            ic.CopyTo(listePages, 0);
            // int.Parse throws on any key that is not a number, and the exception leaves this
            // method since it has no catch.
            int[] iPage = Array.ConvertAll(listePages, z => int.Parse(z));
            // Numeric sort, so keys "1", "2" and "10" give the order 1, 2, 10, unlike a text sort.
            Array.Sort(iPage);
            foreach (int numero in iPage)
            {
                // Path.Combine keeps an absolute value as it is; a relative one such as
                // "Livre\p1.jpg" is taken from the books folder.
                string imagePage = fichierIni.GetValue("Pages ouvrage", numero.ToString());
                imagePage = Path.Combine(PelleFen, imagePage);
                MainWindow.pages.Add(new System.Windows.Media.Imaging.BitmapImage(new Uri(imagePage)));
            }
            // Each section of X_oeuvres.ini describes one artwork.
            MainWindow.pictos.Clear();
            fichierIni = new IniFile(Path.Combine(PelleFen, ouvrage + "_oeuvres.ini"));
            // Sections are sorted by name as text, e.g. "Oeuvre 10" before "Oeuvre 2"; the menu
            // and the popup counter number the artworks of a page in this order.
            ICollection ilOeuvres = fichierIni.GetSections().Keys;
            string[] listeOeuvres = new string[ilOeuvres.Count];
            ilOeuvres.CopyTo(listeOeuvres, 0);
            foreach (string oeuvre in listeOeuvres.OrderBy(x => x))
            {
                int i;
                string NumeroString = "";
                // Keeps the text from the last space on, so a section name without a space makes
                // Substring(-1) throw.
                string oeuvre1 = oeuvre.Substring(oeuvre.LastIndexOf(" "));
                // Collects every digit after the last space: " 12" gives "12", and " 3a" gives
                // "3".
                for (int n = 0; n < oeuvre1.Length; n++)
                {
                    if (int.TryParse(oeuvre1[n].ToString(), out i))
                    {
                        NumeroString += i.ToString();
                    }
                }
                // With no digits, TryParse fails and Numero is 0.
                int.TryParse(NumeroString, out i);
                MainWindow.Picto picto = new MainWindow.Picto();
                picto.Numero = i;
                picto.Nom = fichierIni.GetValue(oeuvre, "Nom");
                string cheminImageOeuvre = fichierIni.GetValue(oeuvre, "Image");
                // A relative image path is taken from the books folder; an absolute one is kept.
                cheminImageOeuvre = Path.Combine(PelleFen, cheminImageOeuvre);
                // A missing image file falls back to a picture packed in the application.
                if (System.IO.File.Exists(cheminImageOeuvre))
                {
                    picto.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(cheminImageOeuvre, UriKind.Absolute));
                }
                else
                {
                    // Pack URI of an image resource built into the application.
                    picto.Image = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/book-3510326_640.jpg"));
                }
                picto.Titre = fichierIni.GetValue(oeuvre, "Titre");
                picto.Description = fichierIni.GetValue(oeuvre, "Description");
                picto.Audio = fichierIni.GetValue(oeuvre, "Audio");
                picto.Video = fichierIni.GetValue(oeuvre, "Video");
                // Absent or 0: the artwork offers no form.
                int.TryParse(fichierIni.GetValue(oeuvre, "Formulaire"), out int formulaire);
                picto.Formulaire = formulaire == 0 ? (int?)null : formulaire;
                MainWindow.pictos.Add(picto);
            }
        }

        /// <summary>
        /// Construction du menu des oeuvres
        /// </summary>
        private void ChargerMenu()
        {
            // On vide les anciens évènements des boutons avant de vider les contrôles
            if (pictos.Count > 0)
            {
                // Click handlers of the previous buttons are removed through
                // Tools.RemoveRoutedEventHandlers before the entries are dropped.
                foreach (Object ctrl in VerticalPanel.Children)
                {
                    // C'est bien un panel et pas un autre contrôle
                    if (ctrl.GetType() == typeof(StackPanel))
                    {
                        // on recupère juste les boutons
                        foreach (Button btn in ((StackPanel)ctrl).Children.OfType<Button>())
                        {
                            // et on retire l'évènement clic pour juste éviter le doublon d'appel
                            Tools.RemoveRoutedEventHandlers(btn, ButtonBase.ClickEvent);
                        }
                    }
                }

                // Empties the menu; the entries are rebuilt below in the order of pictos.
                VerticalPanel.Children.Clear();
            }

            // The rebuilt menu starts scrolled to the top.
            svViewer.ScrollToVerticalOffset(0);
            // nbrepitition counts the artworks of a run of equal page numbers, and numi holds the
            // previous page number.
            int nbrepitition = 0, numi = 0;
            foreach (Picto Picto in pictos) // pictos
            {
                string Nom = Picto.Nom;
                BitmapImage Img = Picto.Image;
                string Ntitre = Picto.Titre;
                string Ndescription = Picto.Description;

                // ### Les images sont dans un StackPanel VerticalPanel
                StackPanel Stk = new StackPanel();

                // Thumbnail at a fixed width of 230, at most 200 high and scaled uniformly.
                Image imgView = new Image();
                imgView.Source = Img;
                imgView.Stretch = Stretch.Uniform;
                imgView.Width = 230; // .5 ratio
                imgView.MaxHeight = 200;

                imgView.RenderTransformOrigin = new Point(0.5, 0.5);

                // The thumbnail is the button's content, so a click on the image raises the
                // button's Click.
                Button button = new Button();
                button.Content = imgView;
                // Borderless button style from the window's resources, drawn above its neighbours
                // by the z-index.
                var style = Resources["BouttonSansBordure"] as Style;
                button.Style = style;
                Panel.SetZIndex(button, 99);

                // The counter restarts at 1 whenever the page number changes, the same counting
                // the popup timer uses.
                if (numi == Picto.Numero)
                {
                    nbrepitition++;
                }
                else
                {
                    nbrepitition = 1;
                }
                numi = Picto.Numero;
                // Tag = page + 0.01 × position, e.g. pages 1, 1, 2 give 1.01, 1.02 and 2.01.
                // Convert.ToDecimal keeps 15 significant digits, so the sum becomes an exact
                // decimal such as 1.01. This encoding holds up to 99 artworks per page; at 100,
                // the fraction reaches the next whole number.
                button.Tag = Convert.ToDecimal(Picto.Numero + nbrepitition * 0.01);// pour les activités en interne
                Stk.Tag = Convert.ToDecimal(Picto.Numero + nbrepitition * 0.01);// pour animer les hotspot qui sont dans le menu et dans framecommon


                // The lambda captures this iteration's imgView, because the variable is declared
                // inside the loop, so each button animates its own thumbnail.
                button.Click += (ss, ee) =>
                {
                    try
                    {
                        Application.Current.Properties["presentation_en_cours"] = false;
                        Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

                        // Acts only while a press armed _caGlisse and no vertical scroll step has
                        // cleared it.
                        if (_caGlisse)
                        {
                            // on va dans la framepage
                            decimal positionsouris = (decimal)((Button)ss).Tag;
                            // The whole part of the tag is the page number (converting decimal to
                            // int drops the fraction), and the fraction times 100 is the artwork's
                            // position: 2.03 gives page 2 and position 3.
                            int imageindex = (int)Math.Abs(positionsouris);
                            // Keeps only the fraction, e.g. 0.03, before it is scaled to a
                            // position.
                            positionsouris -= imageindex;
                            positionsouris *= 100;
                            // Checks only the upper bound of the page list.
                            if (pages.Count > imageindex - 1)
                            {
                                MainFrame.Navigate(new Page1(pages[imageindex - 1]));

                                // Playing a Wave File at a Specified Location (Asynchronous)
                                if (config.Configuration.JouerUnSon == true)
                                {
                                    _SoundPlayer.Play();
                                }
                            }

                            // On ajoute des transformations à ImageView.. Comme d'habitude pour l'animation!!!
                            ScaleTransform transform1 = new ScaleTransform();
                            // A new ScaleTransform per click; the origin set earlier makes the
                            // image grow from its centre.
                            imgView.RenderTransform = transform1;

                            // animation sur RenderTransform.scaleX
                            DoubleAnimation growAnimation1 = new DoubleAnimation(1, 1.3, TimeSpan.FromMilliseconds(300));
                            // puis la redescendre de 1.3 à 1
                            growAnimation1.AutoReverse = true;
                            // One animation drives both axes, from 1 to 1.3 in 300 ms and back, so
                            // about 600 ms in all.
                            transform1.BeginAnimation(ScaleTransform.ScaleXProperty, growAnimation1);
                            transform1.BeginAnimation(ScaleTransform.ScaleYProperty, growAnimation1);
                            // imageIndex is 0-based; oeuvreIndex selects the clicked artwork for
                            // the next popup round.
                            imageIndex = imageindex - 1;
                            oeuvreIndex = (int)positionsouris;

                            _timerPopupOeuvreSecondes = 0;
                            _timerPopupOeuvre.Start();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show(ex.Message, "MainWindow : 09", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                };

                // EspaceDevant1 sets the space above each thumbnail.
                button.Margin = new Thickness(0, config.Configuration.EspaceDevant1, 0, 0);
                Stk.Children.Add(button);

                // The name line appears only when the artwork has a name.
                if (Nom.Length > 0)
                {
                    Color couleurT = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.titre_couleur);
                    Color couleurTFond = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.titre_fond);

                    // Bold, centred and wrapped name in the configured title font, size and
                    // colour.
                    TextBlock lTB = new TextBlock();
                    lTB.TextWrapping = System.Windows.TextWrapping.Wrap;
                    lTB.Text = Nom;
                    lTB.Padding = new Thickness(10, 0, 10, 0);

                    lTB.FontWeight = FontWeights.Bold;
                    lTB.FontFamily = new System.Windows.Media.FontFamily(config.Configuration.Menu.titre_fonte);
                    lTB.FontSize = config.Configuration.Menu.titre_taille;
                    lTB.Foreground = new SolidColorBrush(couleurT);
                    lTB.HorizontalAlignment = HorizontalAlignment.Center;
                    lTB.TextAlignment = System.Windows.TextAlignment.Center;

                    // Si le titre est trop long on le coupe au premier espace après la longueur maximale
                    if (config.Configuration.MaxTitreOeuvre > 0)
                    {
                        // Cuts at the first space at or after the limit. Example: limit 10 and "Le
                        // grand voilier blanc": the first space at or after index 10 is at 16, so
                        // the text becomes "Le grand voilier". Text with no space after the limit
                        // stays whole.
                        string s = lTB.Text;
                        int i = config.Configuration.MaxTitreOeuvre;
                        if (s != null)
                        {
                            // Check if the string is long enough
                            if (s.Length >= i && s.IndexOf(" ", i) != -1)
                            {
                                // The cut is made before the space, so no trailing blank remains.
                                s = s.Substring(0, s.IndexOf(" ", i));
                            }
                            // If A has lower length than N, nothing will change
                        }
                        lTB.Text = s;
                    }

                    // titre_ombre k > 0 selects the resource "dropShadow" + k and the settings in
                    // Ombres[k - 1]; 0 gives a background colour instead of a shadow.
                    int i1 = config.Configuration.Menu.titre_ombre;
                    if (i1 > 0)
                    {
                        // ########## Dark shadow or Light shadow (for text and control)
                        DropShadowEffect dropShadow = this.Resources["dropShadow" + i1.ToString()] as DropShadowEffect;
                        // The same resource object is updated and reused for every entry, so all
                        // texts using shadow k share one effect with the last values set.
                        dropShadow.ShadowDepth = config.Configuration.Ombres[i1 - 1].Distance;
                        dropShadow.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[i1 - 1].Couleur);
                        dropShadow.Direction = 180 - config.Configuration.Ombres[i1 - 1].Direction; // pour avoir 0 = ombre en bas
                        dropShadow.BlurRadius = config.Configuration.Ombres[i1 - 1].Flou;
                        dropShadow.Opacity = config.Configuration.Ombres[i1 - 1].Opacite;
                        // ########## Dark shadow or Light shadow

                        lTB.Effect = dropShadow;
                    }
                    else
                    {
                        // Without a shadow, the name gets the title background colour.
                        lTB.Background = new SolidColorBrush(couleurTFond);
                    }


                    Stk.Children.Add(lTB);
                }

                // Texte affiché sous l'image : titre, description ou les deux
                string texte = "";
                // The text under the thumbnail comes from TitreSiDisponible: the title, the
                // description, or for Les_Deux the title when it is not empty and otherwise the
                // description; any other value gives no text.
                if (config.Configuration.TitreSiDisponible == VoirMenu.Titre)
                {
                    texte = Ntitre;
                }
                else if (config.Configuration.TitreSiDisponible == VoirMenu.Description)
                {
                    texte = Ndescription;
                }
                else if (config.Configuration.TitreSiDisponible == VoirMenu.Les_Deux)
                {
                    // Les_Deux shows one of the two, not both.
                    texte = Ntitre.Length > 0 ? Ntitre : Ndescription;
                }

                // The label is added only when there is text.
                if (texte.Length > 0)
                {
                    Color color1 = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.description_fond1);
                    Color color2 = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.description_fond2);
                    Color couleurT = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.description_couleur);

                    Color color3 = (Color)ColorConverter.ConvertFromString(config.Configuration.Menu.description_bordure);

                    // With the brush's default points, the gradient runs diagonally from the
                    // top-left (colour 1) to the bottom-right (colour 2).
                    LinearGradientBrush myLinearGradientBrush = new LinearGradientBrush();
                    myLinearGradientBrush.GradientStops.Add(new GradientStop(color1, 0.0));
                    myLinearGradientBrush.GradientStops.Add(new GradientStop(color2, 1.0));

                    Label lL = new Label();
                    lL.BorderBrush = new SolidColorBrush(color3);
                    lL.Padding = new Thickness(10, 10, 10, 10);
                    lL.Margin = new Thickness(4, 0, 4, 10);
                    lL.BorderThickness = new Thickness(config.Configuration.Menu.description_taille_bordure);
                    lL.Background = myLinearGradientBrush;
                    // The rounded label style comes from the window's resources.
                    var styleLabel = Resources["LabelArrondi"] as Style;
                    lL.Style = styleLabel;



                    // Texteblock description
                    TextBlock lTB2 = new TextBlock();
                    // The text is limited to 200 units in height; WordEllipsis ends the last
                    // visible line at a word with an ellipsis.
                    lTB2.MaxHeight = 200;

                    // Word-level trimming shows overflow with an ellipsis.
                    lTB2.TextTrimming = TextTrimming.WordEllipsis;
                    lTB2.TextWrapping = TextWrapping.Wrap;
                    lTB2.Text = texte;
                    lTB2.Foreground = new SolidColorBrush(couleurT);
                    lTB2.FontSize = config.Configuration.Menu.description_taille;
                    lTB2.FontFamily = new System.Windows.Media.FontFamily(config.Configuration.Menu.description_fonte);

                    // Si la description est trop longue on la coupe au premier espace après la longueur maximale
                    if (config.Configuration.MaxDescriptionOeuvre > 0)
                    {
                        // Same cut rule as for the name, applied with MaxDescriptionOeuvre.
                        string s = lTB2.Text;
                        int i = config.Configuration.MaxDescriptionOeuvre;
                        if (s != null)
                        {
                            // Check if the string is long enough
                            if (s.Length >= i && s.IndexOf(" ", i) != -1)
                            {
                                s = s.Substring(0, s.IndexOf(" ", i));
                            }
                            // If A has lower length than N, nothing will change
                        }
                        lTB2.Text = s;
                    }

                    // Dark shadow or Light shadow (for button and textbox)
                    int i2 = config.Configuration.Menu.description_ombre;
                    // The description shadow uses the same shared resources and Ombres settings,
                    // indexed by description_ombre; 0 gives no shadow and no extra background.
                    if (i2 > 0)
                    {
                        // ########## Dark shadow or Light shadow (for text and control)
                        DropShadowEffect dropShadow2 = this.Resources["dropShadow" + i2.ToString()] as DropShadowEffect;
                        dropShadow2.ShadowDepth = config.Configuration.Ombres[i2 - 1].Distance;
                        dropShadow2.Color = (Color)ColorConverter.ConvertFromString(config.Configuration.Ombres[i2 - 1].Couleur);
                        dropShadow2.Direction = 180 - config.Configuration.Ombres[i2 - 1].Direction; // pour avoir 0 = ombre en bas
                        dropShadow2.BlurRadius = config.Configuration.Ombres[i2 - 1].Flou;
                        dropShadow2.Opacity = config.Configuration.Ombres[i2 - 1].Opacite;
                        lTB2.Effect = dropShadow2;
                    }

                    lL.Content = lTB2;
                    Stk.Children.Add(lL);
                }

                // Entries are added in pictos order, which is the order that the counter and the
                // tags follow.
                VerticalPanel.Children.Add(Stk);
                Img = null;
            }
        }

        /// <summary>
        /// Affichage de la première page de l'ouvrage
        /// </summary>
        public void AfficherPremierePage()
        {
            // In presentation mode, the index is set to -1 so that the presentation step's
            // increment gives page 0; page 0 is shown here in either case.
            if ((bool)Application.Current.Properties["presentation_en_cours"])
            {
                // SAUF SI L'AUTO start
                imageIndex = -1;
            }
            else
            {
                imageIndex = 0;
            }
            // An empty page list leaves the frame as it is.
            if (pages.Count > 0)
            {
                MainFrame.Navigate(new Page1(pages[0]));

                // Playing a Wave File at a Specified Location (Asynchronous)
                if (config.Configuration.JouerUnSon == true)
                {
                    _SoundPlayer.Play();
                }
            }

            // Starting the popup timer also holds back the presentation step until this page's
            // popups are done.
            _timerPopupOeuvreSecondes = 0;
            _timerPopupOeuvre.Start();
        }

        /// <summary>
        /// Arrêt des timers et sortie du programme
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Passing a new delegate to the same method removes the earlier subscription, since
            // delegates to the same method and target compare equal.
            _timerPopupOeuvre.Tick -= new EventHandler(timerPopupOeuvre_Tick);
            _timerAccueil.Tick -= new EventHandler(timerEcranAccueil_Tick);
            _timerPopupOeuvre.Stop();
            _timerAccueil.Stop();
            // Ends the process with code 0 right after the timers stop.
            Environment.Exit(0);
        }

        /// <summary>
        /// Attente sans bloquer l'interface
        /// </summary>
        private void Wait(double milliseconds)
        {
            // Pauses for the given time while the UI keeps responding: a new background thread
            // sleeps, then ends the nested frame that PushFrame is pumping on the UI thread.
            var frame = new System.Windows.Threading.DispatcherFrame();
            new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(milliseconds));
                frame.Continue = false;
            }).Start();
            // Returns only once Continue has been set to false; meanwhile input and timer ticks
            // are still processed.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Activité de l'utilisateur au clavier
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key counts as activity and delays the return to the welcome dialog.
            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
        }

        private void MainFrame_LoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        private void Window_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Touch also counts as activity.
            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
        }

        private void Window_TouchMove(object sender, System.Windows.Input.TouchEventArgs e)
        {
            Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
        }
        /// <summary>
        /// Ouverture de la configuration puis de l'écran d'accueil
        /// </summary>
        private void BouttonConfiguration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opening the settings stops the presentation.
                Application.Current.Properties["presentation_en_cours"] = false;
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

                _configuration_en_cours = true;
                Topmost = false;
                // Mode 0, with the same guard sequence as elsewhere: timers paused by the flag,
                // Topmost cleared and restored, width capped to the work area.
                frmConfiguration = new frmConfiguration(0);

                if (frmConfiguration.Width >= SystemParameters.WorkArea.Width)
                {
                    frmConfiguration.Width = SystemParameters.WorkArea.Width;
                }
                frmConfiguration.ShowDialog();
                frmConfiguration.Close();
                frmConfiguration = null;
                Topmost = thisTopmost;
                _configuration_en_cours = false;

                // After the settings, the welcome dialog is shown again.
                frmAccueil = new frmAccueil();
                frmAccueil.Owner = this;
                frmAccueil.ACTUALISER = frmConfiguration == null ? false : true;
                frmAccueil.ShowDialog();
                frmAccueil.Close();
                frmAccueil = null;

                // The inactivity count restarts from the moment the welcome dialog closes.
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 12", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Arrêt de la présentation
        /// </summary>
        private void VerticalPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the menu stops the presentation.
            Application.Current.Properties["presentation_en_cours"] = false;
        }
        /// <summary>
        /// Fermeture du programme après confirmation
        /// </summary>
        private void BouttonFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;

                // Asks for confirmation; OK ends the process at once with code 1, and Cancel only
                // closes the box.
                SystemSounds.Question.Play();
                MsgBox msgbox = new MsgBox();
                msgbox.OK_ANNULER = true;
                msgbox.IMAGE_SOURCE = "/Images/pixabay-question-mark-460864_640.png";
                msgbox.TITRE = Messages.QUESTION;
                msgbox.MESSAGE = Messages.FERMER_PROGRAMME;
                bool? result = msgbox.ShowDialog();
                // Any result other than true keeps the program running.
                if (result == true)
                {
                    Environment.Exit(1);
                }
                // Reached only when the user cancels.
                msgbox.Close();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "MainWindow : 11", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Every close request is cancelled, so neither Close nor the title bar closes the
            // window; the program ends through Environment.Exit instead.
            e.Cancel = true;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
    }
}

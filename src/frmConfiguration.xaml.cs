using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PelleFen
{
    /// <summary>
    /// Configuration : ouvrages, paramètres généraux, du menu et de l'aperçu, licence
    /// </summary>
    public partial class frmConfiguration : Window
    {
        /// <summary>
        /// Configuration partagée avec la fenêtre principale
        /// </summary>
        private Config config;
        /// <summary>
        /// Une ligne par paramètre affiché : l'objet qui le porte, le membre et son contrôle
        /// </summary>
        private List<Tuple<object, PropertyInfo, Control>> _lignes = new List<Tuple<object, PropertyInfo, Control>>();

        /// <summary>
        /// Ouverture sur l'onglet demandé : 0 ouvrages, 1 général, 2 menu, 3 aperçu, 4 licence
        /// </summary>
        public frmConfiguration(int onglet)
        {
            InitializeComponent();
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                config = (Config)Application.Current.Properties["config"];
                ongletOuvrages.Header = Messages.OUVRAGES;
                ongletGenerale.Header = Messages.GENERALE;
                ongletMenu.Header = Messages.PARAMETRES_MENU;
                ongletApercu.Header = Messages.PARAMETRES_APERCU;
                ongletLicense.Header = Messages.AJOUTER_LICENSE;
                bouttonLicense.Content = Messages.AJOUTER_LICENSE;
                bouttonEnregistrer.Content = Messages.ENREGISTRER;
                labelLangue.Content = Messages.LANGUE;
                textboxLangue.Text = Convert.ToString(Application.Current.Properties["Langue"]);

                AjouterLignes(spGenerale, config.Configuration);
                AjouterLignes(spMenu, config.Configuration.Menu);
                AjouterLignes(spApercu, config.Configuration.Oeuvre);

                frameOuvrages.Navigate(new PageConfOuvrages(this, onglets));
                onglets.SelectedIndex = onglet;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmConfiguration : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Une ligne par membre simple de l'objet : case à cocher, liste ou zone de texte
        /// </summary>
        private void AjouterLignes(StackPanel panneau, object parametres)
        {
            foreach (PropertyInfo membre in parametres.GetType().GetProperties())
            {
                Type type = membre.PropertyType;
                object valeur = membre.GetValue(parametres, null);
                Control controle;
                if (type == typeof(bool))
                {
                    controle = new CheckBox { IsChecked = (bool)valeur, VerticalAlignment = VerticalAlignment.Center };
                }
                else if (type.IsEnum)
                {
                    controle = new ComboBox { ItemsSource = Enum.GetValues(type), SelectedItem = valeur };
                }
                else if (type == typeof(int) || type == typeof(double) || type == typeof(string))
                {
                    controle = new TextBox { Text = Convert.ToString(valeur), VerticalContentAlignment = VerticalAlignment.Center };
                }
                else
                {
                    // Arrays and nested settings have no row.
                    continue;
                }
                DockPanel ligne = new DockPanel { Margin = new Thickness(2) };
                ligne.Children.Add(new Label { Content = membre.Name, Width = 300 });
                ligne.Children.Add(controle);
                panneau.Children.Add(ligne);
                _lignes.Add(Tuple.Create(parametres, membre, controle));
            }
        }

        /// <summary>
        /// Le bouton Enregistrer ne sert qu'aux onglets des paramètres
        /// </summary>
        private void Onglets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The lists and combo boxes inside the tabs raise this event too.
                if (e.Source == onglets)
                {
                    bouttonEnregistrer.Visibility = onglets.SelectedIndex >= 1 && onglets.SelectedIndex <= 3 ? Visibility.Visible : Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmConfiguration : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Enregistrement des paramètres dans %APPDATA%\PelleFen\PelleFen.xml et de la langue dans
        /// HKCU\Software\PelleFen ; rien n'est enregistré si une valeur est invalide
        /// </summary>
        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // MainWindow() stops at the next start on a language that GetCultureInfo rejects.
                string langue = textboxLangue.Text.Trim().ToLower();
                bool langueValide = langue.Length == 2;
                try
                {
                    CultureInfo.GetCultureInfo(langue);
                }
                catch (CultureNotFoundException)
                {
                    langueValide = false;
                }
                if (!langueValide)
                {
                    AfficherErreur(Messages.LANGUE_INVALIDE);
                    return;
                }

                // Every value is converted before any is set.
                object[] valeurs = new object[_lignes.Count];
                for (int i = 0; i < _lignes.Count; i++)
                {
                    Control controle = _lignes[i].Item3;
                    try
                    {
                        if (controle is CheckBox)
                        {
                            valeurs[i] = ((CheckBox)controle).IsChecked == true;
                        }
                        else if (controle is ComboBox)
                        {
                            valeurs[i] = ((ComboBox)controle).SelectedItem;
                        }
                        else
                        {
                            valeurs[i] = Convert.ChangeType(((TextBox)controle).Text, _lignes[i].Item2.PropertyType);
                        }
                    }
                    catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                    {
                        AfficherErreur(_lignes[i].Item2.Name);
                        return;
                    }
                }
                for (int i = 0; i < _lignes.Count; i++)
                {
                    _lignes[i].Item2.SetValue(_lignes[i].Item1, valeurs[i], null);
                }

                // After a language change the file is written without Formulaires, so that the next
                // start reads the sample forms of the new language; this run keeps its forms.
                Config.Formulaire[] formulaires = config.Configuration.Formulaires;
                if (langue != (string)Application.Current.Properties["Langue"])
                {
                    config.Configuration.Formulaires = null;
                }
                try
                {
                    config.Save(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelleFen", "PelleFen.xml"));
                }
                finally
                {
                    config.Configuration.Formulaires = formulaires;
                }
                using (RegistryKey cle = Registry.CurrentUser.CreateSubKey("Software\\PelleFen"))
                {
                    cle.SetValue("Langue", langue);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmConfiguration : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Message d'erreur de saisie
        /// </summary>
        private void AfficherErreur(string message)
        {
            MsgBox msgbox = new MsgBox();
            msgbox.OK_ANNULER = false;
            msgbox.IMAGE_SOURCE = "/Images/Boutons/pixabay-false-2061131_640.png";
            msgbox.TITRE = Messages.ERREUR;
            msgbox.MESSAGE = message;
            msgbox.ShowDialog();
            msgbox.Close();
        }

        /// <summary>
        /// Copie du fichier de licence choisi dans %APPDATA%\PelleFen\License.xml, vérifié par
        /// MainWindow à la fermeture de cette fenêtre
        /// </summary>
        private void BouttonLicense_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialogue = new OpenFileDialog { Filter = "License (*.xml)|*.xml|All files (*.*)|*.*" };
                if (dialogue.ShowDialog() == true)
                {
                    File.Copy(dialogue.FileName, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelleFen", "License.xml"), true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmConfiguration : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

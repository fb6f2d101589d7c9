/*
 * Shows five radio buttons for the form an artwork offers, none or one of four, and preselects the
 * Formulaire of the Oeuvre selected in the list. On save, the checked index is stored back into
 * that Oeuvre and into the Formulaire key of its section in <ouvrage>_oeuvres.ini, then the frame
 * holding the page is hidden.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PelleFen
{
    /// <summary>
    /// Choix du formulaire visiteur proposé par une oeuvre
    /// </summary>
    public partial class PageChoixFormulaire : Page
    {
        private TabControl _tab;
        private Frame _frame;
        private ListBox _listbox;
        private string _ouvrage;
        private int _numeroPage;
        public Config config;
        /// <summary>
        /// Books root folder, replaced by CheminOuvrages from the configuration in the constructor.
        /// </summary>
        private string PelleFen = Path.Combine("C:\\", "PelleFen");
        /// <summary>
        /// Boutons radio des formulaires : 0 aucun, 1 à 4 les formulaires
        /// </summary>
        private RadioButton[] _choix = new RadioButton[5];

        public PageChoixFormulaire(TabControl tab, Frame frame, string ouvrage, int numeroPage, ref ListBox listbox)
        {
            InitializeComponent();
            try
            {
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                    FlowDirection = FlowDirection.RightToLeft;
                config = (Config)Application.Current.Properties["config"];
                PelleFen = config.Configuration.CheminOuvrages;
                LabelEnregistrer.Content = Messages.ENREGISTRER;

                _tab = tab;
                _frame = frame;
                _listbox = listbox;
                _ouvrage = ouvrage;
                _numeroPage = numeroPage;

                // The same icons as the books tab shows for forms 1 to 4.
                string[] noms = { Messages.NON, Messages.RESERVATION, Messages.CONTACT, Messages.SONDAGE, Messages.ACHAT };
                string[] icones = { null, "pixabay-calendar-316814_640.png", "pixabay-contact-us-1908763_640.png", "pixabay-ballot-box-32384_640.png", "pixabay-credit-card-1369111_640.png" };
                // Button n stands for form number n, so the array index is the value stored; index
                // 0 gets a label but no icon.
                for (int n = 0; n < _choix.Length; n++)
                {
                    StackPanel sp = new StackPanel { Orientation = Orientation.Horizontal };
                    if (icones[n] != null)
                    {
                        sp.Children.Add(new Image { Source = new BitmapImage(new Uri(@"pack://application:,,,/Images/" + icones[n])), Width = 32, Height = 32, Margin = new Thickness(0, 0, 5, 0) });
                    }
                    sp.Children.Add(new Label { Content = noms[n], VerticalAlignment = VerticalAlignment.Center });
                    _choix[n] = new RadioButton { Content = sp, GroupName = "Formulaire", VerticalContentAlignment = VerticalAlignment.Center, Margin = new Thickness(5) };
                    spFormulaires.Children.Add(_choix[n]);
                }

                Oeuvre oeuvre = listbox.SelectedItem as Oeuvre;
                // No selected Oeuvre, or a value outside 1 to 4, preselects No and the Add title;
                // a stored 7 shows as no form.
                int formulaire = oeuvre != null && oeuvre.Formulaire >= 1 && oeuvre.Formulaire <= 4 ? oeuvre.Formulaire : 0;
                tbTitreInfoBulle.Text = formulaire == 0 ? Messages.AJOUTER_FORMULAIRE : Messages.MODIFIER_FORMULAIRE;
                _choix[formulaire].IsChecked = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageChoixFormulaire : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BouttonEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Oeuvre oeuvre = _listbox.SelectedItem as Oeuvre;
                // The index of the checked button becomes the form number: Contact, at index 2,
                // stores 2.
                oeuvre.Formulaire = Array.FindIndex(_choix, r => r.IsChecked == true);
                _listbox.Items.Refresh();
                // Section "<ouvrage> <page, two digits><letter>": Numero 1 gives 'a'; 0 is no form.
                char lettre = (char)(oeuvre.Numero + 96);
                // The ini is read again, changed in one key and rewritten whole, so its other
                // sections and keys are kept.
                IniFile ini = new IniFile(Path.Combine(PelleFen, _ouvrage + "_oeuvres.ini"));
                // For book Livre, page index 0 and Numero 1 with Contact checked, section "Livre
                // 01a" gets Formulaire=2.
                ini.SetValue(_ouvrage + " " + (_numeroPage + 1).ToString("D2") + lettre.ToString(), "Formulaire", oeuvre.Formulaire.ToString());
                ini.Save();
                // Hiding the frame closes the page.
                _frame.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "PageChoixFormulaire : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

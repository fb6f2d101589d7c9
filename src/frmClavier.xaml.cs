using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace PelleFen
{
    /// <summary>
    /// Clavier à l'écran : chaque touche écrit au curseur de la zone de texte cible
    /// </summary>
    public partial class frmClavier : Window
    {
        /// <summary>
        /// Zone de texte qui reçoit les touches
        /// </summary>
        private TextBox _cible;

        public frmClavier()
        {
            InitializeComponent();
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                foreach (char c in "1234567890")
                {
                    wpChiffres.Children.Add(Touche(c));
                }
                foreach (char c in "azertyuiopqsdfghjklmwxcvbn")
                {
                    wpLettres.Children.Add(Touche(c));
                }
                wpLettres.Width = 10 * 54;
                // Signes d'une adresse électronique, d'une date ou d'une adresse postale
                foreach (char c in "@.-_'/,")
                {
                    wpSignes.Children.Add(Touche(c));
                }
                bouttonEffacer.Content = Messages.EFFACER;
                bouttonFermer.Content = Messages.FERMER;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmClavier : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Bouton d'une touche, qui ne prend pas le focus de la zone de texte
        /// </summary>
        private Button Touche(char c)
        {
            Button touche = new Button { Content = c.ToString(), Tag = c.ToString(), Width = 50, Height = 50, Margin = new Thickness(2), FontSize = 20, Focusable = false };
            touche.Click += Touche_Click;
            return touche;
        }

        /// <summary>
        /// Affichage pour une zone de texte ; chiffres seuls si chiffres est vrai
        /// </summary>
        public void Show(TextBox cible, bool chiffres)
        {
            _cible = cible;
            // Fermée avec la fenêtre de la zone de texte
            Owner = Window.GetWindow(cible);
            wpLettres.Visibility = chiffres ? Visibility.Collapsed : Visibility.Visible;
            wpSignes.Visibility = wpLettres.Visibility;
            bouttonEspace.Visibility = wpLettres.Visibility;
            Show();
        }

        /// <summary>
        /// Affichage pour une zone de texte, clavier complet
        /// </summary>
        public void Show(ref TextBox cible)
        {
            Show(cible, false);
        }

        /// <summary>
        /// En bas de la zone de travail, centré, pour laisser voir la zone de texte
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                Rect zone = SystemParameters.WorkArea;
                Left = zone.Left + (zone.Width - ActualWidth) / 2;
                Top = zone.Bottom - ActualHeight;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmClavier : 05", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Touche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                if (_cible == null)
                {
                    return;
                }
                string texte = (string)((Button)sender).Tag;
                int position = _cible.CaretIndex;
                _cible.Text = _cible.Text.Insert(position, texte);
                _cible.CaretIndex = position + texte.Length;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmClavier : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Efface le caractère avant le curseur
        /// </summary>
        private void BouttonEffacer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                if (_cible == null || _cible.CaretIndex == 0)
                {
                    return;
                }
                int position = _cible.CaretIndex;
                _cible.Text = _cible.Text.Remove(position - 1, 1);
                _cible.CaretIndex = position - 1;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmClavier : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Masquée et non fermée : la même fenêtre est montrée au prochain focus
        /// </summary>
        private void BouttonFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hide();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmClavier : 04", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

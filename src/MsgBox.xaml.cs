using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PelleFen
{
    /// <summary>
    /// Boîte de message de l'application : OK seul ou OK et Annuler
    /// </summary>
    public partial class MsgBox : Window
    {
        /// <summary>
        /// OK et Annuler (true) ou OK seul (false)
        /// </summary>
        public bool OK_ANNULER
        {
            get { return bouttonAnnuler.Visibility == Visibility.Visible; }
            set { bouttonAnnuler.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// URI relatif (pack) de l'icône, par exemple "/Images/pixabay-sign-36071_640.png"
        /// </summary>
        public string IMAGE_SOURCE
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                imageIcone.Source = new BitmapImage(new Uri("pack://application:,,," + value));
            }
        }
        private string _imageSource;

        /// <summary>
        /// Titre du message
        /// </summary>
        public string TITRE
        {
            get { return textTitre.Text; }
            set { textTitre.Text = value; }
        }

        /// <summary>
        /// Texte du message
        /// </summary>
        public string MESSAGE
        {
            get { return textMessage.Text; }
            set { textMessage.Text = value; }
        }

        public MsgBox()
        {
            InitializeComponent();
            if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
            {
                FlowDirection = FlowDirection.RightToLeft;
            }
            bouttonOK.Content = Messages.OK;
            bouttonAnnuler.Content = Messages.ANNULER;
            OK_ANNULER = false;
        }

        /// <summary>
        /// Boîte ouverte : MainWindow suspend les popups et le retour à l'accueil
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Properties["msgbox_en_cours"] = true;
        }

        /// <summary>
        /// Boîte fermée : MainWindow reprend
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Properties["msgbox_en_cours"] = false;
        }

        private void BouttonOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "MsgBox : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BouttonAnnuler_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DialogResult = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "MsgBox : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

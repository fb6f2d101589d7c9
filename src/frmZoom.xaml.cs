/*
 * Shows a work's image in a full-screen window that any touch or the close button dismisses. Both
 * paths stamp utilisateur_actif before closing, so the dismissal counts as visitor activity.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PelleFen
{
    /// <summary>
    /// Image d'une oeuvre en plein écran
    /// </summary>
    public partial class frmZoom : Window
    {
        public frmZoom(MainWindow.Picto Picto)
        {
            InitializeComponent();
            try
            {
                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    FlowDirection = FlowDirection.RightToLeft;
                }
                Config config = (Config)Application.Current.Properties["config"];
                // The zoom shows the same ImageSource as the picto it came from.
                imgZoom.Source = Picto.Image;
                // Icones[7] is the zoom-out icon.
                imgFermer.Source = new ImageSourceConverter().ConvertFromString(config.Configuration.Icones[7].Chemin) as ImageSource;
                // Gives the close button the flat look of a toolbar button, so it sits over the
                // image without a standard button frame.
                btnFermer.Style = FindResource(ToolBar.ButtonStyleKey) as Style;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmZoom : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnFermer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmZoom : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Un toucher n'importe où ferme le zoom
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Application.Current.Properties["utilisateur_actif"] = DateTime.Now;
                // Any mouse button anywhere on the window closes it, not only a touch on the
                // image.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "frmZoom : 03", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

/*
 * Shows an information bubble page inside a frame hosted by a window. The constructor reads the
 * language flag and the configuration from Application.Current.Properties and switches to
 * right-to-left layout for an Arabic UI culture. It then fills the title and body texts from the
 * given object name and the configured works folder. The close button hides the frame and closes
 * the window that contains it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Threading;

namespace PelleFen
{
    /// <summary>
    /// Logique d'interaction pour PageInfoBulle.xaml
    /// </summary>
    public partial class PageInfoBulle : Page
    {
        /// <summary>
        /// Set only by the two-argument constructor; the close handler reads it.
        /// </summary>
        Frame frame;
        /// <summary>
        /// Static, so every page shares it: it starts as C:\PelleFen and each constructor run
        /// overwrites it with the configured works folder.
        /// </summary>
        static public String PelleFen = Path.Combine(@"C:\", "PelleFen");
        public Config config;

        public PageInfoBulle()
        {
            InitializeComponent();
        }

        public PageInfoBulle(Frame frame, String objet)
        {
            InitializeComponent();
            try
            {
                // The check box follows the stored "Langue" property, while the layout direction
                // below follows the thread's UI culture, so the two can disagree.
                var langue = Application.Current.Properties["Langue"].ToString();
                ArabicCheckBox.IsChecked = langue == "ar";

                if (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ar")
                {
                    this.FlowDirection = FlowDirection.RightToLeft;
                }

                // A missing "config" entry or a failed cast jumps to the catch, which leaves the
                // works folder and all label texts unset.
                config = (Config)Application.Current.Properties["config"];
                PelleFen = config.Configuration.CheminOuvrages;
                this.frame = frame;

                LabelFermerBulle.Content = Messages.FERMER;
                tbTitreInfoBulle.Text = String.Format(Messages.TITRE_INFO_BULLE, objet);
                // The object name is the first format argument, and the body also gets the works
                // folder as the second.
                tbCorpInfoBulle.Text = String.Format(Messages.CORP_INFO_BULLE, objet, PelleFen);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageInfoBulle : 01", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        private void BtnFermerBulle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The frame is hidden before the cast, so it stays hidden even if its parent is
                // not a Window and the cast throws.
                frame.Visibility = Visibility.Hidden;
                ((System.Windows.Window)(frame.Parent)).Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "PageInfoBulle : 02", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

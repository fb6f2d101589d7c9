using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PelleFen
{
    /// <summary>
    /// Page de l'ouvrage affichée dans le cadre principal
    /// </summary>
    public partial class Page1 : Page
    {
        public Page1(BitmapImage image)
        {
            InitializeComponent();
            imagePage.Source = image;
        }
    }
}

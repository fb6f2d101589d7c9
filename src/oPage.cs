using System.Collections.ObjectModel;

namespace PelleFen
{
    /// <summary>
    /// Page d'un ouvrage dans la configuration, avec ses oeuvres
    /// </summary>
    public class oPage
    {
        public int Numero { get; set; }
        public string Image { get; set; }
        public ObservableCollection<Oeuvre> Oeuvres { get; set; }
    }
}

namespace PelleFen
{
    /// <summary>
    /// Oeuvre d'une page dans la configuration, telle qu'écrite dans &lt;ouvrage&gt;_oeuvres.ini
    /// </summary>
    public class Oeuvre
    {
        public int Numero { get; set; }
        public string Nom { get; set; }
        public string Titre { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string Audio { get; set; }
        public string Video { get; set; }
        public int Formulaire { get; set; }
    }
}

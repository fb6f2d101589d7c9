using System.IO;
using System.Xml.Serialization;

namespace PelleFen
{
    /// <summary>
    /// Oeuvres montrées après un clic dans le menu : l'oeuvre touchée seule, celles de sa page ou
    /// celles de tout l'ouvrage
    /// </summary>
    public enum Montrer { Oeuvre, Page, Ouvrage }

    /// <summary>
    /// Texte affiché sous les vignettes du menu
    /// </summary>
    public enum VoirMenu { Titre, Description, Les_Deux }

    /// <summary>
    /// Comportement du lecteur audio / vidéo à l'ouverture d'une oeuvre
    /// </summary>
    public enum Lecteur { Aucun, Afficher, Jouer }

    /// <summary>
    /// Configuration générale de l'application, lue et écrite en XML
    /// </summary>
    public class Config
    {
        /// <summary>
        /// Paramètres lus dans le fichier
        /// </summary>
        public Parametres Configuration { get; set; }

        /// <summary>
        /// Chargement du fichier de configuration
        /// </summary>
        public Config(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                Configuration = (Parametres)new XmlSerializer(typeof(Parametres)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Enregistrement de la configuration dans le fichier indiqué
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(Parametres)).Serialize(stream, Configuration);
            }
        }

        /// <summary>
        /// Paramètres généraux
        /// </summary>
        [XmlRoot("Configuration")]
        public class Parametres
        {
            public int AccueilDelai { get; set; }
            public int OeuvresDelai { get; set; }
            public int PresentationDelai { get; set; }
            public int EspaceDevant1 { get; set; }
            public int MaxTitreOeuvre { get; set; }
            public int MaxDescriptionOeuvre { get; set; }
            public bool AfficherClavier { get; set; }
            public bool AutoriserZoomOeuvre { get; set; }
            public bool FermerApercuParClique { get; set; }
            public bool ImageApresTitre { get; set; }
            public bool JouerUnSon { get; set; }
            public bool RedemarrerMinuit { get; set; }
            public bool TexteCoteACote { get; set; }
            public string CheminOuvrages { get; set; }
            public Lecteur Lecteur { get; set; }
            public Montrer Montrer { get; set; }
            public VoirMenu TitreSiDisponible { get; set; }
            public Formulaire[] Formulaires { get; set; }
            public Icone[] Icones { get; set; }
            public Ombre[] Ombres { get; set; }
            public ParametresMenu Menu { get; set; }
            public ParametresOeuvre Oeuvre { get; set; }
        }

        /// <summary>
        /// Icône d'un bouton : image et couleur de masque
        /// </summary>
        public class Icone
        {
            public string Chemin { get; set; }
            public string Couleur { get; set; }
        }

        /// <summary>
        /// Ombre portée utilisable par les textes et les cadres
        /// </summary>
        public class Ombre
        {
            public double Distance { get; set; }
            public string Couleur { get; set; }
            public double Direction { get; set; }
            public double Flou { get; set; }
            public double Opacite { get; set; }
        }

        /// <summary>
        /// Apparence du menu latéral des oeuvres
        /// </summary>
        public class ParametresMenu
        {
            public int largeur { get; set; }
            public string cadre_couleur { get; set; }
            public int cadre_epaisseur { get; set; }
            public string arriere_plan_couleur { get; set; }
            public string arriere_plan_image { get; set; }
            public int arriere_plan_motif { get; set; }
            public bool arriere_plan_centrer { get; set; }
            public bool arriere_plan_etirer { get; set; }
            public bool arriere_plan_remplire { get; set; }
            public bool arriere_plan_repeter { get; set; }
            public string titre_couleur { get; set; }
            public string titre_fond { get; set; }
            public string titre_fonte { get; set; }
            public int titre_taille { get; set; }
            public int titre_ombre { get; set; }
            public string description_couleur { get; set; }
            public string description_fond1 { get; set; }
            public string description_fond2 { get; set; }
            public string description_bordure { get; set; }
            public int description_taille_bordure { get; set; }
            public string description_fonte { get; set; }
            public int description_taille { get; set; }
            public int description_ombre { get; set; }
        }

        /// <summary>
        /// Apparence de l'aperçu (popup) d'une oeuvre
        /// </summary>
        public class ParametresOeuvre
        {
            public string bouton_fermer_image { get; set; }
            public string cadre_couleur { get; set; }
            public string cadre_fond { get; set; }
            public int cadre_largeur { get; set; }
            public int cadre_ombre { get; set; }
            public string couleur_bordure { get; set; }
            public int largeur_bordure { get; set; }
            public int ombre_bordure { get; set; }
            public int image_largeur { get; set; }
            public int image_ombre { get; set; }
            public string titre_couleur { get; set; }
            public string titre_fond { get; set; }
            public string titre_fonte { get; set; }
            public int titre_taille { get; set; }
            public int titre_ombre { get; set; }
            public string description_couleur { get; set; }
            public string description_fond1 { get; set; }
            public string description_fond2 { get; set; }
            public string description_fonte { get; set; }
            public int description_taille { get; set; }
            public int description_largeur { get; set; }
            public int description_ombre { get; set; }
            public string lecteur_couleur { get; set; }
            public string lecteur_temps_couleur { get; set; }
        }

        /// <summary>
        /// Formulaire proposé aux visiteurs (Reservation, Contact, Sondage ou Achat)
        /// </summary>
        public class Formulaire
        {
            public string TypeFormulaire { get; set; }
            public string Titre { get; set; }
            public Champ[] Champs { get; set; }
        }

        /// <summary>
        /// Champ d'un formulaire : libellé et saisie obligatoire
        /// </summary>
        public class Champ
        {
            public string Libelle { get; set; }
            public bool Obligatoire { get; set; }
        }
    }
}

/*
 * xUnit tests for Config, run against XML files copied next to the test assembly. They check that
 * the sample theme loads with its expected values, that edited settings survive a Save and reload
 * (including null form slots and a null Formulaires), and that the sample forms file gives each
 * language all four form types through the same XPath and serializer as the form loader.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using PelleFen;
using Xunit;

public class ConfigTests
{
    /// <summary>
    /// Test data is resolved against the output folder, so the XML files must be copied there by
    /// the build.
    /// </summary>
    private static string Fichier(string nom) => Path.Combine(AppContext.BaseDirectory, nom);

    [Fact]
    public void ThemeLivreSeCharge()
    {
        Config config = new Config(Fichier("Beni Norvotro.xml"));
        Config.Parametres c = config.Configuration;
        // Only lower bounds are checked, so a theme may carry more icons or shadows than these.
        Assert.True(c.Icones.Length >= 13);
        Assert.True(c.Ombres.Length >= 5);
        Assert.NotEqual(0, c.AccueilDelai);
        Assert.NotEqual(0, c.OeuvresDelai);
        Assert.Equal(@"C:\PelleFen", c.CheminOuvrages);
        // The theme file carries no forms, which is the case where forms are read from the samples
        // file instead.
        Assert.Null(c.Formulaires);
        Assert.StartsWith(@"\", c.Oeuvre.bouton_fermer_image);
        // Substring(1) drops the leading backslash, because Path.Combine would otherwise treat the
        // name as rooted and discard the base path. The four ".." climb from the test output
        // folder to the repository root.
        Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "src", "Images", "Boutons", c.Oeuvre.bouton_fermer_image.Substring(1))));
    }

    [Fact]
    public void ParametreModifieRelu()
    {
        // As the settings tabs save into PelleFen.xml and MainWindow() reads it at the next start.
        Config config = new Config(Fichier("Beni Norvotro.xml"));
        config.Configuration.AccueilDelai = 45;
        config.Configuration.Montrer = Montrer.Ouvrage;
        config.Configuration.Menu.largeur = 300;
        config.Configuration.Oeuvre.titre_fonte = "Arial";
        // Only slot 0 is filled, so the reload also checks that null slots keep their place in the
        // four-slot array.
        config.Configuration.Formulaires = new Config.Formulaire[4] { new Config.Formulaire { TypeFormulaire = "Reservation", Titre = "R" }, null, null, null };
        // A unique temp file keeps runs from colliding, and the finally block removes it even when
        // an assertion fails.
        string chemin = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
        try
        {
            config.Save(chemin);
            Config.Parametres relu = new Config(chemin).Configuration;
            Assert.Equal(45, relu.AccueilDelai);
            Assert.Equal(Montrer.Ouvrage, relu.Montrer);
            Assert.Equal(300, relu.Menu.largeur);
            Assert.Equal("Arial", relu.Oeuvre.titre_fonte);
            // Ombres and Icones were not edited, so these lines check that untouched arrays
            // survive the round trip.
            Assert.Equal(config.Configuration.Ombres[0].Opacite, relu.Ombres[0].Opacite);
            Assert.Equal(config.Configuration.Icones.Length, relu.Icones.Length);
            Assert.Equal(4, relu.Formulaires.Length);
            Assert.Equal("Reservation", relu.Formulaires[0].TypeFormulaire);
            Assert.Null(relu.Formulaires[1]);
            // Saved after a language change: no forms in the file, so MainWindow() reads the samples.
            config.Configuration.Formulaires = null;
            config.Save(chemin);
            Assert.Null(new Config(chemin).Configuration.Formulaires);
        }
        finally
        {
            File.Delete(chemin);
        }
    }

    [Theory]
    [InlineData("fr")]
    [InlineData("en")]
    public void FormulairesExemplesTrouves(string langue)
    {
        // The same XPath and serializer as MainWindow().
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(Fichier("Formulaires_exemples.xml"));
        XmlSerializer serializer = new XmlSerializer(typeof(Config.Formulaire));
        foreach (string type in new[] { "Reservation", "Contact", "Sondage", "Achat" })
        {
            // For "fr" and "Contact" this selects
            // descendant::Langues/fr/Formulaires/Formulaire[TypeFormulaire='Contact'], the first
            // match only.
            XmlNode node = xmlDoc.SelectSingleNode("descendant::Langues/" + langue + "/Formulaires/Formulaire[TypeFormulaire='" + type + "']");
            Assert.NotNull(node);
            // XmlNodeReader lets the serializer read this one node as if it were the document
            // root.
            Config.Formulaire formulaire = serializer.Deserialize(new XmlNodeReader(node)) as Config.Formulaire;
            Assert.Equal(type, formulaire.TypeFormulaire);
            Assert.False(string.IsNullOrEmpty(formulaire.Titre));
            Assert.NotEmpty(formulaire.Champs);
            Assert.All(formulaire.Champs, champ => Assert.False(string.IsNullOrEmpty(champ.Libelle)));
        }
    }
}

/*
 * Checks that values set and saved by IniFile come back unchanged through a fresh instance on the
 * same path, and that missing or hand-written files parse into ordered sections and keys.
 */
using System;
using System.IO;
using System.Linq;
using PelleFen;
using Xunit;

public class IniFileTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance per test, so each test writes into its own fresh folder.
    /// </summary>
    private readonly string _dossier = Directory.CreateTempSubdirectory("pellefen").FullName;

    /// <summary>
    /// A recursive delete removes the ini files each test leaves behind.
    /// </summary>
    public void Dispose() => Directory.Delete(_dossier, true);

    [Fact]
    public void SectionsEtClesRelues()
    {
        // As the first run and the books tab write a book and its artworks.
        string chemin = Path.Combine(_dossier, "Livre.ini");
        IniFile ini = new IniFile(chemin);
        ini.SetValue("Infos ouvrage", "Titre", "Le\tlivre");
        ini.SetValue("Infos ouvrage", "Configuration", "terminée");
        ini.SetValue("Pages ouvrage", "1", @"Livre\p1.jpg");
        ini.SetValue("Pages ouvrage", "2", @"Livre\p2.jpg");
        // A null value is saved here, and the last assertion expects it back as an empty string.
        ini.SetValue("Livre 01a", "Audio", null);
        ini.Save();

        IniFile relu = new IniFile(chemin);
        // The tab inside the value must survive saving and reloading.
        Assert.Equal("Le\tlivre", relu.GetValue("Infos ouvrage", "Titre"));
        Assert.Equal("terminée", relu.GetValue("Infos ouvrage", "Configuration").ToLower());
        // GetSection yields key names in the order they were set, and GetSections keeps sections
        // in first-set order.
        Assert.Equal(new[] { "1", "2" }, relu.GetSection("Pages ouvrage").Cast<string>());
        Assert.Equal(new[] { "Infos ouvrage", "Pages ouvrage", "Livre 01a" }, relu.GetSections().Keys);
        Assert.Equal("", relu.GetValue("Livre 01a", "Audio"));
    }

    [Fact]
    public void AbsentDonneVide()
    {
        IniFile ini = new IniFile(Path.Combine(_dossier, "absent.ini"));
        // A file that does not exist reads as empty rather than throwing.
        Assert.Equal("", ini.GetValue("Infos ouvrage", "Configuration"));
        Assert.Empty(ini.GetSection("Pages ouvrage"));
        Assert.Empty(ini.GetSections().Keys);
    }

    [Fact]
    public void EnregistrementVideCreeLeFichier()
    {
        // The first run saves an empty artworks file so that the pairing check passes.
        string chemin = Path.Combine(_dossier, "Livre_oeuvres.ini");
        new IniFile(chemin).Save();
        Assert.True(File.Exists(chemin));
        Assert.Empty(new IniFile(chemin).GetSections().Keys);
    }

    [Fact]
    public void FichierEcritALaMain()
    {
        string chemin = Path.Combine(_dossier, "main.ini");
        // The comment line, blank line, spaces around key and value, and an extra "=" all exercise
        // the parser.
        File.WriteAllText(chemin, "; commentaire\r\n[Livre 03b]\r\n Nom = La Joconde\r\nDescription=a=b\r\n\r\n[Infos ouvrage]\r\nImage=\r\n");
        IniFile ini = new IniFile(chemin);
        Assert.Equal("La Joconde", ini.GetValue("Livre 03b", "Nom"));
        // Only the first "=" splits key from value.
        Assert.Equal("a=b", ini.GetValue("Livre 03b", "Description"));
        Assert.Equal(new[] { "Image" }, ini.GetSection("Infos ouvrage").Cast<string>());
    }
}

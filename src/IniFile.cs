using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PelleFen
{
    /// <summary>
    /// Fichier .ini : sections [section] de lignes clé=valeur, lu et écrit en UTF-8. Les espaces
    /// autour des valeurs sont retirés, les tabulations (sauts de ligne des titres) gardées
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Chemin du fichier
        /// </summary>
        private readonly string _path;
        /// <summary>
        /// Sections dans l'ordre du fichier, chacune avec ses clés et valeurs
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Lecture du fichier s'il existe
        /// </summary>
        public IniFile(string path)
        {
            _path = path;
            if (!File.Exists(path))
            {
                return;
            }
            Dictionary<string, string> section = null;
            foreach (string ligne in File.ReadAllLines(path, Encoding.UTF8))
            {
                string texte = ligne.Trim();
                if (texte.StartsWith("[") && texte.EndsWith("]"))
                {
                    section = Section(texte.Substring(1, texte.Length - 2).Trim());
                }
                else if (section != null && texte.Length > 0 && !texte.StartsWith(";") && ligne.Contains("="))
                {
                    int egal = ligne.IndexOf('=');
                    section[ligne.Substring(0, egal).Trim()] = ligne.Substring(egal + 1).Trim(' ');
                }
            }
        }

        /// <summary>
        /// Section existante ou nouvelle
        /// </summary>
        private Dictionary<string, string> Section(string nom)
        {
            if (!_sections.TryGetValue(nom, out Dictionary<string, string> section))
            {
                section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                _sections[nom] = section;
            }
            return section;
        }

        /// <summary>
        /// Valeur d'une clé, "" si la section ou la clé n'existe pas
        /// </summary>
        public string GetValue(string section, string key)
        {
            if (_sections.TryGetValue(section, out Dictionary<string, string> cles) && cles.TryGetValue(key, out string valeur))
            {
                return valeur;
            }
            return "";
        }

        /// <summary>
        /// Écriture d'une valeur en mémoire (null devient vide), enregistrée par Save
        /// </summary>
        public void SetValue(string section, string key, string value)
        {
            Section(section)[key] = value ?? "";
        }

        /// <summary>
        /// Clés d'une section (vide si elle n'existe pas)
        /// </summary>
        public ICollection GetSection(string section)
        {
            if (_sections.TryGetValue(section, out Dictionary<string, string> cles))
            {
                return cles.Keys;
            }
            return new string[0];
        }

        /// <summary>
        /// Toutes les sections, par nom
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> GetSections()
        {
            return _sections;
        }

        /// <summary>
        /// Écriture du fichier (vide s'il n'y a rien)
        /// </summary>
        public void Save()
        {
            StringBuilder texte = new StringBuilder();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in _sections)
            {
                texte.Append("[").Append(section.Key).Append("]\r\n");
                foreach (KeyValuePair<string, string> cle in section.Value)
                {
                    texte.Append(cle.Key).Append("=").Append(cle.Value).Append("\r\n");
                }
            }
            File.WriteAllText(_path, texte.ToString(), new UTF8Encoding(false));
        }
    }
}

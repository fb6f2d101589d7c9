using Microsoft.Win32;
using System.Runtime;
using System.Security.Cryptography;
using System.Windows;

namespace PelleFen
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}

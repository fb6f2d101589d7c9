using System.Reflection;
using System.Windows;

namespace PelleFen
{
    /// <summary>
    /// Outils communs
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Retire tous les gestionnaires d'un évènement routé d'un élément, lus dans le magasin
        /// de gestionnaires de l'élément (membres non publics, atteints par réflexion)
        /// </summary>
        public static void RemoveRoutedEventHandlers(UIElement element, RoutedEvent routedEvent)
        {
            object magasin = typeof(UIElement).GetProperty("EventHandlersStore", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element, null);
            if (magasin == null)
            {
                return;
            }
            MethodInfo lecture = magasin.GetType().GetMethod("GetRoutedEventHandlers", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            RoutedEventHandlerInfo[] gestionnaires = (RoutedEventHandlerInfo[])lecture.Invoke(magasin, new object[] { routedEvent });
            if (gestionnaires == null)
            {
                return;
            }
            foreach (RoutedEventHandlerInfo gestionnaire in gestionnaires)
            {
                element.RemoveHandler(routedEvent, gestionnaire.Handler);
            }
        }
    }
}

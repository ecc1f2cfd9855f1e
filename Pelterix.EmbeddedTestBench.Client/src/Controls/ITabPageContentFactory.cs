namespace Pelterix.EmbeddedTestBench.Client.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// Erzeugt den Inhalt eines Reiters zu einem Element des Testprojekts
    /// </summary>
    internal interface ITabPageContentFactory
    {
        /// <summary>
        /// Erstellt zu einem Element die entsprechende Benutzeroberfläche
        /// </summary>
        UserControl CreateProjectElementControl(object referencingItem);
    }
}

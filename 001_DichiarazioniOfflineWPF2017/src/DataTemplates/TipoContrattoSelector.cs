/*
 * Picks a data template for each item from where it is shown: the collapsed one when the presenter
 * is templated by a ComboBox itself, as in its selection box, otherwise the expanded one.
 */
namespace DichiarazioniOfflineWPF2017.DataTemplates
{
    using System.Windows;
    using System.Windows.Controls;

    public class TipoContrattoSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ContentPresenter cp = (ContentPresenter)container;

            if (cp.TemplatedParent is ComboBox)
            {
                return (DataTemplate)cp.FindResource("TipoContrattoComboCollapsed");
            }
            else
            {
                return (DataTemplate)cp.FindResource("TipoContrattoComboExpanded");
            }

        }
    }
}

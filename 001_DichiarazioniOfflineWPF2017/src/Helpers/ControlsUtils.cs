using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DichiarazioniOfflineWPF2017.Helpers
{
    public static class ControlsUtils
    {
        /// <summary>
        /// Marks as mandatory the labels inside the control, appending " *" to their text. With
        /// nomiLabel null every label is marked, otherwise only those with one of the given names.
        /// A label already marked is left as it is, so the call can be repeated.
        /// </summary>
        public static void SetLabelMandatory(FrameworkElement ctl, IEnumerable<string> nomiLabel)
        {
            if (ctl == null)
                return;

            foreach (object figlio in LogicalTreeHelper.GetChildren(ctl))
            {
                Label label = figlio as Label;
                if (label != null && (nomiLabel == null || nomiLabel.Contains(label.Name)))
                {
                    string testo = label.Content as string;
                    if (testo != null && !testo.TrimEnd().EndsWith("*"))
                        label.Content = testo.TrimEnd() + " *";
                }

                FrameworkElement elemento = figlio as FrameworkElement;
                if (elemento != null)
                    SetLabelMandatory(elemento, nomiLabel);
            }
        }
    }
}

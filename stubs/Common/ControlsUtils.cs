// Stand-in for CommonUtils.ControlsUtils of the Common library, which no registry serves: the
// search of a WinForms control the report window calls.
using System.Windows.Forms;

namespace CommonUtils
{
    public static class ControlsUtils
    {
        /// <summary>
        /// The first control of type T among the children of root, searched depth first; null
        /// when there is none.
        /// </summary>
        public static T FindControl<T>(Control root) where T : Control
        {
            foreach (Control figlio in root.Controls)
            {
                T trovato = figlio as T ?? FindControl<T>(figlio);
                if (trovato != null)
                    return trovato;
            }
            return null;
        }
    }
}

/*
 * A title-bar control that accepts any view-model object and uses it as its DataContext, so its
 * XAML binds directly to whatever is assigned.
 */
using DichiarazioniOfflineWPF2017.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace DichiarazioniOfflineWPF2017.Controls
{
    /// <summary>
    /// Logica di interazione per TitleBarDichiarazioneCtl.xaml
    /// </summary>
    public partial class TitleBarDichiarazioneCtl : BaseCtl
    {
        private object _ViewModel;

        public TitleBarDichiarazioneCtl()
        {
            InitializeComponent();
        }

        public object ViewModel
        {
            get { return _ViewModel; }
            set
            {
                // Assigning the same object again does nothing, so the bindings keep their context
                // and no ViewModel notification fires.
                if (value != _ViewModel)
                {
                    this.DataContext = value;
                    _ViewModel = value;
                    SetupControl();
                    NotifyPropertyChanged("ViewModel");
                }
            }
        }

        private void SetupControl()
        {
            
        }
    }
}

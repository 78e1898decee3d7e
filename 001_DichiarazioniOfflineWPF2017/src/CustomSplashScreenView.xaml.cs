/*
 * Shows the splash screen's content and labels it with the running assembly's version, read once
 * when the control is built.
 */
using System.Reflection;
using System.Windows.Controls;

namespace DichiarazioniOfflineWPF2017
{
    /// <summary>
    /// Interaction logic for CustomSplashScreenView.xaml
    /// </summary>
    public partial class CustomSplashScreen : UserControl
    {
        public CustomSplashScreen()
        {
            InitializeComponent();

            txtVersion.Text = "v. " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}

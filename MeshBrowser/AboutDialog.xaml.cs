/*
 * Shows the program's name and version with an OK button.
 */
using System.Windows;

namespace MeshBrowser
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            VersionLabel.Content = "Version " + GetType().Assembly.GetName().Version;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

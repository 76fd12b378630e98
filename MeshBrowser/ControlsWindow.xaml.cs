/*
 * Shows the help guide, read from an RTF file embedded in the assembly, in a read-only rich text
 * box with a Close button.
 */
using System.Windows;
using System.Windows.Controls;

namespace MeshBrowser
{
    /// <summary>
    /// Interaction logic for ControlsWindow.xaml
    /// </summary>
    public partial class ControlsWindow : Window
    {
        public ControlsWindow()
        {
            InitializeComponent();
            // Manifest resource names are built from the default namespace, the folder path and
            // the file name, joined with dots. Loading into the empty document's selection fills
            // the whole box.
            RichTextBox.Selection.Load(this.GetType().Assembly.GetManifestResourceStream("MeshBrowser.help.guide.rtf"), DataFormats.Rtf);
        }



        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

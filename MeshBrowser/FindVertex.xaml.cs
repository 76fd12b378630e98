/*
 * Modal prompt for a vertex index: the spinner accepts only values from 0 up, starts at 0 and gets
 * focus on open, so the user can type straight away; OK closes it with a true result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MeshBrowser
{
    /// <summary>
    /// Interaction logic for FindVertex.xaml
    /// </summary>
    public partial class FindVertex : Window
    {
        public FindVertex()
        {
            InitializeComponent();
            FocusManager.SetFocusedElement(this, IndexUpDown);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

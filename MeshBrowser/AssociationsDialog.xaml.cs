/*
 * Shows which mesh file extensions Windows currently opens with this program and lets the user
 * toggle them. The constructor asks isAssociated about each extension in turn, ticks the matching
 * checkbox and records the same answer in orig. isAssociated reads the file-type registration
 * under HKEY_CLASSES_ROOT. OK only closes the dialog with a true result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Interop;

namespace MeshBrowser
{
    /// <summary>
    /// Interaction logic for AssociationsDialog.xaml
    /// </summary>
    public partial class AssociationsDialog : Window
    {
        /// <summary>
        /// Association state at the time the dialog opened, indexed obj, tri, stl, wrl, ply, cmx,
        /// off; this order differs from the order of the checkboxes in the layout.
        /// </summary>
        public bool[] orig;
        public AssociationsDialog()
        {
            InitializeComponent();
            orig = new bool[7];

            if (isAssociated(".obj"))
            {
                cbObj.IsChecked = true;
                orig[0] = true;
            }

            if (isAssociated(".tri"))
            {
                cbTri.IsChecked = true;
                orig[1] = true;
            }

            if (isAssociated(".stl"))
            {
                cbStl.IsChecked = true;
                orig[2] = true;
            }

            if (isAssociated(".wrl"))
            {
                cbWrl.IsChecked = true;
                orig[3] = true;
            }

            if (isAssociated(".ply"))
            {
                cbPly.IsChecked = true;
                orig[4] = true;
            }

            if (isAssociated(".cmx"))
            {
                cbCmx.IsChecked = true;
                orig[5] = true;
            }

            if (isAssociated(".off"))
            {
                cbOff.IsChecked = true;
                orig[6] = true;
            }
        }

        /// <summary>
        /// Follows HKCR\ext to its default value, the ProgID, then reads ProgID\Shell\open\command
        /// and returns true only if that command contains the path of the running executable
        /// (argument 0); any missing key or value, or any exception along the way, gives false.
        /// </summary>
        private bool isAssociated(String ext)
        {
            try
            {
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(ext);
                if (key == null) return false;
                String value = (String)key.GetValue("");

                RegistryKey filekey = Registry.ClassesRoot.OpenSubKey(value);
                RegistryKey shellkey = filekey.OpenSubKey("Shell");
                if (shellkey == null) return false;
                RegistryKey openkey = shellkey.OpenSubKey("open");
                if (openkey == null) return false;
                RegistryKey commandkey = openkey.OpenSubKey("command");

                if (commandkey == null) return false;

                String val = (String)commandkey.GetValue("");

                if (val.Contains(((Environment.GetCommandLineArgs())[0])))
                    return true;

                else return false;
            }
            catch { return false; }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            this.DialogResult = true;
        }
    }
}

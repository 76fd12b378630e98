using System;
using MeshBrowser.SlimDXRenderer;
using Framework;
using Client;
using Microsoft.Win32;

namespace Client {
    class Program {
        [STAThread]
        static void Main(string[] args) {
            if (args.Length > 0 && args[0] == "-a") {
                for (int i = 1; i < args.Length; i++)
                    Associate(args[i]);
                return;
            }
            ObjLoader loader = new ObjLoader();
            TriangleMesh mesh = loader.Execute( args[0] );
            SlimDXRenderer renderer = new SlimDXRenderer();
            renderer.ShowRenderWindow( new TriangleMesh[] { mesh } );
        }

        /// <summary>
        /// Makes this program open files of the extension, registered the way
        /// AssociationsDialog.isAssociated reads it back.
        /// </summary>
        internal static void Associate(string extension) {
            string progId = "MeshBrowser" + extension;
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(extension))
                key.SetValue("", progId);
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(progId + "\\Shell\\open\\command"))
                key.SetValue("", "\"" + Environment.GetCommandLineArgs()[0] + "\" \"%1\"");
        }
    }
}

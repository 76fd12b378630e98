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
            TriangleMesh mesh;
            if (args.Length > 0)
                mesh = loader.Execute( args[0] );
            else {
                // Started without a file, the window shows a sphere under "*no file loaded*";
                // Next or File > Open then asks for one.
                GeoidSource placeholder = new GeoidSource();
                placeholder.Execute(1.0d, new Point3D(0.0d, 0.0d, 0.0d));
                mesh = placeholder.result;
            }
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

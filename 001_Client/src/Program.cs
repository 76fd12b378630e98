using System;
using MeshBrowser.SlimDXRenderer;
using Framework;
using Client;

namespace Client {
    class Program {
        [STAThread]
        static void Main(string[] args) {
            ObjLoader loader = new ObjLoader();
            TriangleMesh mesh = loader.Execute( args[0] );
            SlimDXRenderer renderer = new SlimDXRenderer();
            renderer.ShowRenderWindow( new TriangleMesh[] { mesh } );
        }
    }
}

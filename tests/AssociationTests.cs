/*
 * Associates a throwaway extension, then follows the registry keys that open the file: the
 * extension's default value names a ProgID, and that key's Shell\open\command must hold the
 * running process's first command-line argument and end with the quoted "%1".
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace MeshBrowser.Tests
{
    public class AssociationTests
    {
        [Fact]
        public void ExtensionIsRegisteredAsTheDialogReadsIt()
        {
            const string extension = ".meshbrowsertest";
            try
            {
                Client.Program.Associate(extension);

                string progId = (string)Registry.ClassesRoot.OpenSubKey(extension).GetValue("");
                RegistryKey command = Registry.ClassesRoot.OpenSubKey(progId).OpenSubKey("Shell").OpenSubKey("open").OpenSubKey("command");
                Assert.Contains(Environment.GetCommandLineArgs()[0], (string)command.GetValue(""));
                Assert.EndsWith("\"%1\"", (string)command.GetValue(""));
            }
            finally
            {
                // With false, a key that is missing raises no error, so cleanup still works when
                // Associate failed before writing it. The ProgID key is deleted by the name
                // "MeshBrowser" plus the extension, which the test never compares with progId.
                Registry.ClassesRoot.DeleteSubKeyTree(extension, false);
                Registry.ClassesRoot.DeleteSubKeyTree("MeshBrowser" + extension, false);
            }
        }
    }
}

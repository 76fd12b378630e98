using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;
using Effect = SlimDXRenderSystem.Direct3DBase.Effect;
using ResourceManager = SlimDXRenderSystem.Managers.ResourceManager;

namespace MeshBrowser.Tests
{
    public class ResourceTests
    {
        private static List<string> WpfResources(Assembly assembly)
        {
            List<string> names = new List<string>();
            using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
            {
                foreach (DictionaryEntry entry in reader)
                    names.Add((string)entry.Key);
            }
            return names;
        }

        [Fact]
        public void EffectDeclaresEverySemanticTheFrameworkLoads()
        {
            string effect = ResourceManager.Instance.GetFromResource("MeshBrowser.Resources.Effects.default.fx");
            foreach (FieldInfo semantic in typeof(Effect).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                Assert.Matches(new Regex(@":\s*" + semantic.GetValue(null) + @"\s*[;=]"), effect);
            }
            Assert.Contains("technique", effect);
        }

        [Fact]
        public void AssembliesHoldTheFilesTheScreensLoad()
        {
            Assembly meshBrowser = typeof(MeshBrowser.SlimDXRenderer.MeshLoader).Assembly;
            Assert.NotNull(meshBrowser.GetManifestResourceStream("MeshBrowser.help.guide.rtf"));
            List<string> pictures = WpfResources(meshBrowser);
            foreach (string gif in new string[] { "MBRotate", "MBRoll", "MBZoom", "MBTranslate", "MBLighting" })
                Assert.Contains(("Resources/" + gif + ".gif").ToLowerInvariant(), pictures);

            Assert.Contains("resources/textures/point.bmp", WpfResources(typeof(ResourceManager).Assembly));
        }
    }
}

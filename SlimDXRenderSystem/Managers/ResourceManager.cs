using System.IO;

using SlimDXRenderSystem.Core;


namespace SlimDXRenderSystem.Managers
{
    public class ResourceManager : Singleton<ResourceManager>
    {
        /// <summary>
        /// The name must be the full manifest name in the assembly of this object's runtime type,
        /// and the whole text is returned.
        /// </summary>
        internal string GetFromResource(string resourceName)
        {
            System.Reflection.Assembly assembly = GetType().Assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                using(StreamReader sr = new StreamReader(stream))
                {
                    // Both the reader and the stream are closed when the method returns.
                    return sr.ReadToEnd();
                }
            }
        }
    }
}

/*
 * Keeps an unused Direct3D 9 font slot with an initializer that does nothing.
 */
using SlimDXRenderSystem.Core;
using SlimDX.Direct3D9;

namespace SlimDXRenderSystem.Managers
{
    /// <summary>
    /// Font management system
    /// </summary>
    public class FontManager : Singleton<FontManager>
    {

        private Font font;

        public void Initialize()
        {
        }



        
    }
}

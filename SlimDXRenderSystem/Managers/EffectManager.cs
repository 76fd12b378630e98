/*
 * Holds the single shared effect: it builds an instance matching the render manager's Direct3D
 * version, loads it, then forwards parameter reads and writes to it. Colour overloads convert to
 * Vector3 or Vector4 before reaching the generic setter. Loading from a resource also pushes the
 * render manager's ambient and lighting settings, while loading from a file does not, so that path
 * needs a separate SetupAllParams call.
 */
using System;
using System.Linq;

using SlimDX;
using System.Drawing;
using System.Windows.Media;

using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Direct3D9;
using SlimDXRenderSystem.Direct3DBase;


using Color = System.Drawing.Color;

namespace SlimDXRenderSystem.Managers
{
    /// <summary>
    /// Effect manager
    /// </summary>
    public class EffectManager : Singleton<EffectManager>
    {
        private Effect superEffect;
        /// <summary>
        /// Effect
        /// </summary>
        public Effect SuperEffect
        {
            get { return superEffect; }
            set { superEffect = value; }
        }


      
        /// <summary>
        /// Load from file
        /// </summary>
        /// <param name="filename"></param>
        public void LoadEffectFromFile(string filename)
        {
            // Only Direct3D9 creates an effect; for any other version superEffect keeps its earlier
            // instance, or stays null.
            switch(RenderManager.Instance.D3dVersion)
            {
                case D3DVersion.Direct3D9:
                    Dispose();
                    superEffect = new Effect9();
                    break;
            }
          
            // Unlike LoadEffectFromResource, no SetupAllParams follows, so ambient and lighting
            // values are left unset.
            superEffect.LoadFromFile(filename);
        }




        /// <summary>
        /// Load from embedded resources
        /// </summary>
        /// <param name="filename"></param>
        public void LoadEffectFromResource(string filename)
        {
            switch (RenderManager.Instance.D3dVersion)
            {
                case D3DVersion.Direct3D9:
                        Dispose();
                        superEffect = new Effect9();
                    break;
            }

            superEffect.LoadFromResource(filename);


            // Runs after loading so the new effect starts with the render manager's current
            // ambient colour, intensity and lighting flag.
            SetupAllParams();
        }




        /// <summary>
        /// Set parameter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param"></param>
        /// <param name="value"></param>
        public void SetParameter<T>(string param,T value) where T : struct
        {
            // Passes through to the effect; any value type is accepted and its meaning is left to
            // the effect.
            superEffect.SetParameter(param, value);
        }



        public void SetParameter(string param, Color3 value)
        {
            // Resolves to the generic overload with a Vector3, dropping no components since Color3
            // has no alpha.
            SetParameter(param, new Vector3(value.Red, value.Green, value.Blue));
        }



        public void SetParameter(string param, Color4 value)
        {
            SetParameter(param, new Vector4(value.Red, value.Green, value.Blue, value.Alpha));
        }



        public void SetParameter(string param, Color value)
        {
            // Scales 0–255 bytes to 0–1 floats, e.g. R = 128 gives about 0.502.
            Vector4 col = new Vector4(value.R/255.0f, value.G/255.0f, value.B/255.0f, value.A/255.0f);
            SetParameter(param, col);
        }



        /// <summary>
        /// Get parameter
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="param"></param>
        /// <returns></returns>
        public T GetParameter<T>(string param) where T : struct
        {
            return superEffect.GetParameter<T>(param);
        }


        /// <summary>
        /// The overload used for each value depends on the type of the matching RenderManager
        /// property.
        /// </summary>
        public void SetupAllParams()
        {
            try
            {
                SetParameter(Effect.AMBIENTCOLOR, RenderManager.Instance.AmbientLight);
                SetParameter(Effect.AMBIENTINTENSITY, RenderManager.Instance.AmbientIntensity);
                SetParameter(Effect.LIGHTING, RenderManager.Instance.Lighting);
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }



        public void Dispose()
        {
            // The reference is cleared only when this call performs the dispose; an already
            // disposed effect stays referenced.
            if (superEffect != null)
            {
                if (!superEffect.Disposed)
                {
                    superEffect.Dispose();
                    superEffect = null;
                }
            }
        }
    }
}

/*
 * Wraps a Direct3D 9 effect compiled through SlimDX from a file or from resource text, and exposes
 * its parameters by semantic name. After one of the load methods, the caller registers each
 * semantic with LoadParameter; SetParameter and GetParameter then look the handle up by that same
 * string. Drawing runs Begin, then BeginPass and EndPass for each pass, then End, and ApplyChanges
 * commits values set inside a pass. Dispose releases the handles, the pool and the effect.
 */
using Direct3DBase = SlimDXRenderSystem.Direct3DBase;
using SlimDX.Direct3D9;
using System.Collections.Generic;

namespace SlimDXRenderSystem.Direct3D9
{
    public class Effect9 : Direct3DBase.Effect
    {
        /// <summary>
        /// Receives the compiler's message text through the out parameter; any non-empty text is
        /// treated as failure.
        /// </summary>
        private string compileError = "";
        private Effect effect;
        private EffectPool effectPool;
        /// <summary>
        /// Keyed by semantic string; a semantic not registered here makes SetParameter and
        /// GetParameter throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, EffectHandle> effectHandles;

        public Effect9()
        {
            effectPool = new EffectPool();
            effectHandles = new Dictionary<string, EffectHandle>();
        }

        /// <summary>
        /// Must follow a load call, since it reads the compiled effect; registering the same
        /// semantic twice throws from Dictionary.Add.
        /// </summary>
        public override void LoadParameter(string semantic)
        {
            EffectHandle handle;

            // A null parent handle searches the effect's top-level parameters for the semantic.
            if ((handle = effect.GetParameterBySemantic(null, semantic)) == null)
                throw new System.Exception("Effect file doesn't contain the " + semantic + " semantic parameter!");

            effectHandles.Add(semantic, handle);
        }

        public override void LoadFromFile(string filename)
        {
            // Needs the render manager's renderer to be an initialized Renderer9, because the
            // effect is created on its device; compiled with debug shader flags and the shared
            // pool.
            effect = Effect.FromFile(((Renderer9)SlimDXRenderSystem.Core.Singleton<SlimDXRenderSystem.Managers.RenderManager>.Instance.Renderer).Device, filename, null, null, null, ShaderFlags.Debug, effectPool, out compileError);
            if (compileError != "") throw new System.Exception(compileError);

            base.LoadFromFile(filename);
        }

        public override void LoadFromResource(string filename)
        {
            // The resource manager returns the effect source as text, which is compiled the same
            // way as a file.
            string resourceContent = SlimDXRenderSystem.Core.Singleton<SlimDXRenderSystem.Managers.ResourceManager>.Instance.GetFromResource(filename);
            effect = Effect.FromString(((Renderer9)SlimDXRenderSystem.Core.Singleton<SlimDXRenderSystem.Managers.RenderManager>.Instance.Renderer).Device, resourceContent, null, null, null, ShaderFlags.Debug, effectPool, out compileError);
            if (compileError != "") throw new System.Exception(compileError);

            base.LoadFromResource(filename);
        }
        
        /// <summary>
        /// Returns the number of passes, which the caller loops over with BeginPass and EndPass.
        /// </summary>
        public int Begin()
        {
            return effect.Begin();
        }

        public void End()
        {
            effect.End();
        }

        public void BeginPass(int pass)
        {
            effect.BeginPass(pass);
        }

        public void EndPass()
        {
            effect.EndPass();
        }

        public override void ApplyChanges()
        {
            effect.CommitChanges();
        }

        public override void SetParameter<T>(string param, T value)
        {
            effect.SetValue<T>(effectHandles[param], value);
        }

        public override T GetParameter<T>(string param)
        {
            return effect.GetValue<T>(effectHandles[param]);
        }

        /// <summary>
        /// Handles are released and the dictionary cleared before the pool and effect they came
        /// from.
        /// </summary>
        public override void Dispose()
        {
            foreach (EffectHandle eh in effectHandles.Values)
            {
                eh.Dispose();
            }
            effectHandles.Clear();

            if (effectPool != null && !effectPool.Disposed)
            {
                effectPool.Dispose();
                effectPool = null;
            }

            if (effect != null && !effect.Disposed)
            {
                effect.Dispose();
                effect = null;
            }

            base.Dispose();
        }
    }
}

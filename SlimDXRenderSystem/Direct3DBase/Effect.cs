using System.Windows;

using SlimDXRenderSystem.Core;

namespace SlimDXRenderSystem.Direct3DBase {
	/// <summary>
	/// Abstract base class for all platform/version specific Effect implementations. Provides basic
	/// operations; API subclasses implement the parameter handling.
	/// Effects can be loaded from files or from compiled binary resources.
	/// When loaded, the handles of the global framework semantics (like World, View
	/// matrices) are looked up.
	/// </summary>
	public abstract class Effect {
		// Universal Shader parameter names which are fed automatically by the framework:
		/// <summary>
		/// Lighting on/off
		/// </summary>
		public const string LIGHTING = "LIGHTING";
		/// <summary>
		/// World transformation matrix.
		/// </summary>
		public const string WORLD = "WORLD";
		/// <summary>
		/// View matrix.
		/// </summary>
		public const string VIEW = "VIEW";
		/// <summary>
		/// Projection matrix.
		/// </summary>
		public const string PROJECTION = "PROJECTION";
		/// <summary>
		/// World Inverse Transpose for normals.
		/// </summary>
		public const string WORLDINVTRANSPOSE = "WORLDINVTRANSPOSE";
		/// <summary>
		/// World * View * Projection matrix for single-pass shading.
		/// </summary>
		public const string WORLDVIEWPROJECTION = "WORLDVIEWPROJECTION";
		/// <summary>
		/// Ambient color.
		/// </summary>
		public const string AMBIENTCOLOR = "AMBIENTCOLOR";
		/// <summary>
		/// Camera/Eye position.
		/// </summary>
		public const string CAMERAPOSITION = "CAMERAPOSITION";
		/// <summary>
		/// Ambient intensity (factor).
		/// </summary>
		public const string AMBIENTINTENSITY = "AMBIENTINTENSITY";
		/// <summary>
		/// Position and direction of when cursor is off. Directed light.
		/// </summary>
		public const string LIGHT = "LIGHT";
		/// <summary>
		/// Position and direction of when cursor is active. Directed light.
		/// </summary>
		public const string LIGHT2 = "LIGHT2";
		/// <summary>
		/// Current material.
		/// </summary>
		public const string MATERIAL = "MATERIAL";
		// With these semantic constants, Effect/GPU classes can obtain the
		// handles for the global variables with their precomputed global values
		// Effect class initializes these vars at start-up.

		/// <summary>
		/// Gets a value indicating whether this <see cref="Effect"/> is disposed.
		/// </summary>
		/// <value><c>true</c> if disposed; otherwise, <c>false</c>.</value>
		public bool Disposed
		{
			get { return disposed; }
		}

		/// <summary>
		/// True, if the effect is not loaded or has been disposed.
		/// </summary>
		private bool disposed = true;

		#region base methods

		/// <summary>
		/// Initializes a new instance of the <see cref="Effect"/> class.
		/// </summary>
		public Effect() {
			
		}

		/// <summary>
		/// Loads from file.
		/// </summary>
		/// <param name="filename">The filename.</param>
		public virtual void LoadFromFile(string filename) {
			disposed = false;
			LoadAllParameters();
		}

		/// <summary>
		/// Loads from resource.
		/// </summary>
		/// <param name="filename">The filename.</param>
		public virtual void LoadFromResource(string filename) {
			disposed = false;
			LoadAllParameters();
		}

		/// <summary>
		/// Loads all framework parameters for this effect.
		/// </summary>
		public virtual void LoadAllParameters() {
			// Framework semantics are loaded all initially
			// for convenience. Parameter hadles are looked up
			// and stored, so no more search overhead pops up.
			LoadParameter(AMBIENTCOLOR);
			LoadParameter(AMBIENTINTENSITY);
			LoadParameter(LIGHTING);
			LoadParameter(WORLD);
			LoadParameter(VIEW);
			LoadParameter(PROJECTION);
			LoadParameter(WORLDINVTRANSPOSE);
			LoadParameter(WORLDVIEWPROJECTION);
			LoadParameter(CAMERAPOSITION);
			LoadParameter(LIGHT);
			LoadParameter(LIGHT2);
			LoadParameter(MATERIAL);
		}
		#endregion

		#region Abstract methods

		/// <summary>
		/// Applieses the changes to gpu specific shader level or does nothing, if no such
		/// things are needed.
		/// </summary>
		public abstract void ApplyChanges();

		/// <summary>
		/// Loads a effect specific (named) parameter. Called at effect
		/// startup for all known framework semantics, like WORLD. 
		/// ( Might as well be called to look up "abberant" user parameters,
		/// e.g. for existence. Must be implemented API specific.
		/// </summary>
		/// <param name="semantic">The semantic.</param>
		public abstract void LoadParameter(string semantic);

		/// <summary>
		/// Sets the value for a semantic of generic type T. Must be implemented API specific.
		/// Semantics can be one of the static framework variables or a effect defined name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="param">The param.</param>
		/// <param name="value">The value.</param>
		public abstract void SetParameter<T>(string param, T value) where T : struct;

		/// <summary>
		/// Gets the convert data back from the effect. Must be implemented API specific.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="param">The param.</param>
		/// <returns></returns>
		public abstract T GetParameter<T>(string param) where T : struct;

		#endregion

		#region Dispose methods

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		public virtual void Dispose() {
			disposed = true;
		}

		#endregion
	}
}

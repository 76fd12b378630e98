// Stands in for SlimDX: base of the disposable Direct3D and DirectInput objects.
using System;

namespace SlimDX
{
    /// <summary>
    /// Base of every disposable object; it holds no native resource, so disposing only marks it.
    /// </summary>
    public abstract class ComObject : IDisposable
    {
        /// <summary>
        /// The native COM interface: none behind the stand-in, so always zero.
        /// </summary>
        public IntPtr ComPointer
        {
            get { return IntPtr.Zero; }
        }

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }
}

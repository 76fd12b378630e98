// Stands in for SlimDX: a write view into the bytes of a locked buffer.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// Writes go straight into the owning buffer's bytes, from the start of the locked range on.
    /// </summary>
    public class DataStream
    {
        private readonly byte[] buffer;
        private readonly int start;
        private readonly int length;
        private int position;

        internal DataStream(byte[] buffer, int start, int length)
        {
            this.buffer = buffer;
            this.start = start;
            this.length = length;
        }

        /// <summary>
        /// Copies the elements' bytes, as laid out in memory, and moves past them.
        /// </summary>
        public void WriteRange<T>(T[] data) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T)) * data.Length;
            if (position + size > length)
                throw new EndOfStreamException("The data does not fit in the locked range.");

            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                Marshal.Copy(handle.AddrOfPinnedObject(), buffer, start + position, size);
            }
            finally
            {
                handle.Free();
            }
            position += size;
        }
    }
}

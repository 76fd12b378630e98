// Stands in for SlimDX: vertex and index buffers that keep their bytes, and the
// vertex declaration.
namespace SlimDX.Direct3D9
{
    /// <summary>
    /// A buffer that keeps its bytes.
    /// </summary>
    public abstract class Resource : ComObject
    {
        private readonly byte[] data;

        protected Resource(int sizeInBytes)
        {
            data = new byte[sizeInBytes];
        }

        /// <summary>
        /// A stream over the buffer's bytes from offset; a size of 0 locks to the end.
        /// </summary>
        public DataStream Lock(int offset, int size, LockFlags flags)
        {
            return new DataStream(data, offset, size == 0 ? data.Length - offset : size);
        }

        public Result Unlock()
        {
            return Result.Record(0);
        }
    }

    public class VertexBuffer : Resource
    {
        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool)
            : base(sizeInBytes)
        {
        }
    }

    public class IndexBuffer : Resource
    {
        public IndexBuffer(Device device, int sizeInBytes, Usage usage, Pool pool, bool sixteenBit)
            : base(sizeInBytes)
        {
        }
    }

    /// <summary>
    /// One input of a vertex declaration.
    /// </summary>
    public struct VertexElement
    {
        /// <summary>
        /// Ends an element list (stream 0xFF, type Unused).
        /// </summary>
        public static readonly VertexElement VertexDeclarationEnd = new VertexElement(0xFF, 0, DeclarationType.Unused, DeclarationMethod.Default, DeclarationUsage.Position, 0);

        public short Stream;
        public short Offset;
        public DeclarationType Type;
        public DeclarationMethod Method;
        public DeclarationUsage Usage;
        public byte UsageIndex;

        public VertexElement(short stream, short offset, DeclarationType type, DeclarationMethod method, DeclarationUsage usage, byte usageIndex)
        {
            Stream = stream;
            Offset = offset;
            Type = type;
            Method = method;
            Usage = usage;
            UsageIndex = usageIndex;
        }
    }

    public class VertexDeclaration : ComObject
    {
        private readonly VertexElement[] elements;

        public VertexDeclaration(Device device, VertexElement[] elements)
        {
            this.elements = (VertexElement[])elements.Clone();
        }
    }
}

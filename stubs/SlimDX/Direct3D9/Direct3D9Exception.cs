// Stands in for SlimDX: the exception of failed Direct3D 9 calls.
namespace SlimDX.Direct3D9
{
    public class Direct3D9Exception : SlimDXException
    {
        public Direct3D9Exception(string message)
            : base(message)
        {
        }
    }
}

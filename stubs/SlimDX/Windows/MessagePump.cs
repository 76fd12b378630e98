// Stands in for SlimDX. Two files import SlimDX.Windows but use nothing from it;
// this empty type only lets the namespace exist.
namespace SlimDX.Windows
{
    public static class MessagePump
    {
    }
}

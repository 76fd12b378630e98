// Stands in for SlimDX: the keyboard keys the project binds.
namespace SlimDX.DirectInput
{
    public enum Key
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M,
        N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F9, F10, F11, F12,
        Comma, Period,
        PageUp, PageDown,
        LeftShift, LeftControl, LeftAlt
    }
}

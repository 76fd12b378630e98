// Stands in for SlimDX: the base exception of failed calls.
using System;

namespace SlimDX
{
    public class SlimDXException : Exception
    {
        public SlimDXException(string message)
            : base(message)
        {
        }
    }
}

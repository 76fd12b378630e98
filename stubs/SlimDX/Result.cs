// Stands in for SlimDX: the result code of a call.
using System;

namespace SlimDX
{
    /// <summary>
    /// The HRESULT of a call; negative codes are failures. Last is the result of the latest call on this thread.
    /// </summary>
    public struct Result
    {
        [ThreadStatic]
        private static Result last;

        private readonly int code;

        private Result(int code)
        {
            this.code = code;
        }

        public bool IsSuccess
        {
            get { return code >= 0; }
        }

        public bool IsFailure
        {
            get { return code < 0; }
        }

        public static Result Last
        {
            get { return last; }
        }

        /// <summary>
        /// Makes the result of a call and remembers it as Last.
        /// </summary>
        internal static Result Record(int code)
        {
            last = new Result(code);
            return last;
        }
    }
}

// Stand-in for the shared NationalInstruments.Restricted.ExceptionBuilderBase: factories that return
// the matching System exception; every caller throws what they return.
using System;

namespace NationalInstruments.Restricted
{
    /// <summary>
    /// Builds the exceptions the TClock library throws.
    /// </summary>
    public abstract class ExceptionBuilderBase
    {
        public static ArgumentNullException ArgumentNull(string paramName)
        {
            return new ArgumentNullException(paramName);
        }

        public static ArgumentNullException ArgumentNull(string paramName, string message)
        {
            return new ArgumentNullException(paramName, message);
        }

        public static InvalidOperationException InvalidOperation(string message)
        {
            return new InvalidOperationException(message);
        }

        public static ArgumentException InvalidArgument(string paramName, string message)
        {
            return new ArgumentException(message, paramName);
        }

        public static NotSupportedException NotSupported()
        {
            return new NotSupportedException();
        }

        public static ArgumentOutOfRangeException ArgumentOutOfRange(string paramName, string message)
        {
            return new ArgumentOutOfRangeException(paramName, message);
        }

        public static IndexOutOfRangeException IndexOutOfRange(string message)
        {
            return new IndexOutOfRangeException(message);
        }
    }
}

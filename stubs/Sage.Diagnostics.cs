// Stand-in for the shell's Sage.Diagnostics library: the event log is standard error, and the
// argument checks throw the matching ArgumentException.
using System;

namespace Sage.Diagnostics
{
    public enum MessageType { Error, Warning }

    public static class EventLogger
    {
        public static void WriteMessage(string source, string message, MessageType type)
        {
            Console.Error.WriteLine("{0}: {1}: {2}", type, source, message);
        }
    }

    public static class ArgumentValidator
    {
        public static void ValidateNonEmptyString(string value, string name, string source)
        {
            ValidateNonNullReference(value, name, source);
            if (value.Length == 0)
                throw new ArgumentException(string.Format("{0}: the argument must not be empty.", source), name);
        }

        public static void ValidateNonNullReference(object value, string name, string source)
        {
            if (value == null)
                throw new ArgumentNullException(name, string.Format("{0}: the argument must not be null.", source));
        }
    }
}

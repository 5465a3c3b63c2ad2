// Stand-in for UnityEngine's Debug and UnityException (engine not available here): logs go to standard output.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string text)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            Write(Text(message));
        }

        public static void LogWarning(object message)
        {
            // Unity marks warnings and errors by log type without altering the text; this stub
            // writes plain lines prefixed with the severity.
            Write("Warning: " + Text(message));
        }

        public static void LogError(object message)
        {
            Write("Error: " + Text(message));
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
        }
    }
}

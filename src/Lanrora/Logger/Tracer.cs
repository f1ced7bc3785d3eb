using System;

namespace Lanrora.Logger
{
    /// <summary>
    /// Category logger writing through System.Diagnostics.Trace under the category's name.
    /// A message is formatted only when arguments are given, so text holding braces stays as is.
    /// </summary>
    public sealed class Tracer
    {
        public static readonly Tracer Misc = new Tracer("Misc");
        public static readonly Tracer ConnectionLeasing = new Tracer("ConnectionLeasing");
        public static readonly Tracer BaseClassLibrary = new Tracer("BaseClassLibrary");
        public static readonly Tracer Launch = new Tracer("Launch");

        private readonly string category;

        private Tracer(string category)
        {
            this.category = category;
        }

        public void Trace(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine(Format(format, args), category);
        }

        public void Error(string format, params object[] args)
        {
            System.Diagnostics.Trace.WriteLine("Error: " + Format(format, args), category);
        }

        public void Error(Exception exception, string message)
        {
            System.Diagnostics.Trace.WriteLine("Error: " + message + " - " + exception, category);
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}

// Stand-in for the platform's trace handler: writes trace lines and ignored/rethrown exceptions to the trace listeners.
namespace Primavera.Platform.Helpers
{
    using System;
    using System.Diagnostics;

    public static class StdLoggingHandler
    {
        public static bool Verbose { get; set; }

        public static void FileTraceOnlyOnVerbose(string mensagem)
        {
            if (Verbose)
                Trace.WriteLine(mensagem);
        }

        public static void FileTraceIgnoredException(Exception excepcao)
        {
            Trace.WriteLine("Ignored exception: " + excepcao);
        }

        public static void FileTraceWithThrow(Exception excepcao)
        {
            Trace.WriteLine("Thrown exception: " + excepcao);
        }
    }
}

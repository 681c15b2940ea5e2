// Stand-in for the platform's trace handler: writes ignored/rethrown exceptions to the trace listeners; verbose tracing is off.
namespace Primavera.Platform.Helpers
{
    using System;
    using System.Diagnostics;

    public static class StdLoggingHandler
    {
        public static void FileTraceOnlyOnVerbose(string mensagem)
        {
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

// Stand-in for the platform's extensibility service: raises business events to registered extensions (none are registered here).
namespace Primavera.Extensibility.BusinessEntities
{
    using System;

    public class ExtensibilityService
    {
        public ExtensibilityResult TriggerEvent(object origem, string modulo, string evento, params object[] argumentos)
        {
            return new ExtensibilityResult();
        }

        // The answer of an event that no extension handled: not a success, and no result.
        public class ExtensibilityResult : IDisposable
        {
            public dynamic Result { get; }

            public bool IsSuccess()
            {
                return false;
            }

            public void Dispose()
            {
            }
        }
    }
}

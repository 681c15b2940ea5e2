// Stand-in for the platform's extensibility service: raises business events to registered extensions (none are registered here).
namespace Primavera.Extensibility.BusinessEntities
{
    using System;

    public class ExtensibilityService
    {
        public ExtensibilityResult TriggerEvent(object origem, string modulo, string evento, params object[] argumentos)
        {
            return new ExtensibilityResult(false, null);
        }

        public class ExtensibilityResult : IDisposable
        {
            private readonly bool sucesso;

            public ExtensibilityResult(bool sucesso, object resultado)
            {
                this.sucesso = sucesso;
                Result = resultado;
            }

            public dynamic Result { get; }

            public bool IsSuccess()
            {
                return sucesso;
            }

            public void Dispose()
            {
            }
        }
    }
}

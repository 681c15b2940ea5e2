// Stand-in for the platform's extensibility attributes namespace (imported by the module; no attribute is applied).
namespace Primavera.Extensibility.Attributes
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ExtensibilityEventAttribute : Attribute
    {
    }
}

// Stand-in for the platform's extensibility attributes namespace (imported by the module; no attribute is applied).
namespace Primavera.Extensibility.Attributes
{
    using System;

    public sealed class ExtensibilityEventAttribute : Attribute
    {
    }
}

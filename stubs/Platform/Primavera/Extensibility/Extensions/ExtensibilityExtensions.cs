// Stand-in for the platform's extensibility extension methods namespace (imported by the module; none of its methods is called).
namespace Primavera.Extensibility.Extensions
{
    public static class ExtensibilityExtensions
    {
    }
}

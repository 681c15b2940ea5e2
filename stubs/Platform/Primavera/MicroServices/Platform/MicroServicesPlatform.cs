// Stand-in for the platform's micro-services namespace (imported by the module; none of its members is called).
namespace Primavera.MicroServices.Platform
{
    public static class MicroServicesPlatform
    {
    }
}

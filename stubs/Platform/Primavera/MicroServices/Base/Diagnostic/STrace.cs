// Stand-in for the micro-services trace class (aliased by the module; none of its members is called).
namespace Primavera.MicroServices.Base.Diagnostic
{
    public static class STrace
    {
    }
}

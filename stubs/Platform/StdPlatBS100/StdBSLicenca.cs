// Stand-in for the platform's licence: nothing is licensed here.
namespace StdPlatBS100
{
    public class StdBSLicenca
    {
    }
}

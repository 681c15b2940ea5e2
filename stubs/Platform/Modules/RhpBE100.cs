// Stand-in for the Human Resources module's entity namespace, which the module's code imports without using a type of it.
namespace RhpBE100
{
    public class RhpBEFuncionario
    {
    }
}

// Stand-in for the native string helper: turns a C-style (NUL-terminated, blank-padded) buffer into a string.
namespace PrimaveraSupportNetSupport
{
    public static class StdSub32
    {
        public static string StringFromC(ref string texto)
        {
            if (texto == null)
                return "";
            int fim = texto.IndexOf('\0');
            return (fim >= 0 ? texto.Substring(0, fim) : texto).TrimEnd();
        }
    }
}

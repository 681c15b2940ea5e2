// Stand-in for the native structures: the VAT codes of the eight rate slots, as C-style strings.
namespace PrimaveraSupportNetSupport.PInvoke
{
    public static class UnsafeNative
    {
        public static class Structures
        {
            public struct StructCodigosIva
            {
                public string CodigoIva1;
                public string CodigoIva2;
                public string CodigoIva3;
                public string CodigoIva4;
                public string CodigoIva5;
                public string CodigoIva6;
                public string CodigoIva7;
                public string CodigoIva8;
            }
        }
    }
}

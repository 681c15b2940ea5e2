/*
 * Declares enums for IclsBasCache: CacheFunction is the function argument of DaKey, CacheType the
 * value of its Cache property.
 */
namespace CctBS100
{
	public enum CacheFunction
	{
        Custom,
        Existe,
        ExisteId,
        Edita,
        EditaId,
        DaValorAtributo,
        DaValorAtributoID,
        DaValorAtributoLinha,
        DaValorAtributos,
        DaValorAtributosID,
        DaValorAtributosLinha
	}

    public enum CacheType
    {
        None,
        StaticCache,
        DynamicCache
    }
}

/*
 * Defines the COM-visible contract that receives an ErpBusiness through the write-only Motor
 * property and computes Cambio values. These are computed either for a document of a given type or
 * for a CctBEDocumentoLiq, returning three results through ref doubles.
 */
using System;
using System.Runtime.InteropServices;
using BasBE100;
using ErpBS100;
using CctBE100;

namespace CctBS100
{
    [ComVisible(true)]
	[Guid("B5F94FCB-A1D2-4F05-980B-1D74FA6352D8")]
	public interface IclsCambios
	{
        [DispId(0)]
        ErpBS100.ErpBusiness Motor
            { set; }
		
		[DispId(1)]
        object CalculaCambioMedio(object objDoc, BasBE100.BasBETiposGcp.TE_DocCCorrentes Tipo);
        
        /// <summary>
        /// Both overloads share one name; COM clients tell them apart by DispId 3 and 2, the latter
        /// adding the ref EntidadeCabLiq flag.
        /// </summary>
        [DispId(3)]
        void CalculaCambioMedioLinhasAgregadasHistorico(CctBE100.CctBEDocumentoLiq DocLiq, double ValorTotal, string TipoEntidade, string Entidade, string TipoConta, string ObraId, ref double Cambio, ref double CambioMBase, ref double CambioMAlt);
    
        [DispId(2)]
        void CalculaCambioMedioLinhasAgregadasHistorico(CctBE100.CctBEDocumentoLiq DocLiq, double ValorTotal, string TipoEntidade, string Entidade, string TipoConta, string ObraId, ref double Cambio, ref double CambioMBase, ref double CambioMAlt, ref bool EntidadeCabLiq);
	}
}

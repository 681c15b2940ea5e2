/*
 * Extends the ERP base service with two internal shared-function helpers and a fixed module code.
 */
namespace CctBS100
{
    public class CctBSBaseService : ErpBS100.ErpBSBaseService
    {
        internal FuncoesComuns100.FuncoesBS FuncoesComunsBS { get; set; }

        internal FuncoesComuns100.FuncoesDS FuncoesComunsDS { get; set; }

        public string ModuloActual { get { return "CCT"; } }
    }
}

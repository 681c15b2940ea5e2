// Stand-in for the ERP's Equipment module services (ErpBusiness.Equipamentos, DSO.Equipamentos): depreciation plans.
namespace EqpBS100
{
    using System.Data;
    using ModulosBS100;

    public class EqpBS
    {
        public EqpBS(ErpDS100.ErpDSO dso)
        {
            PlanosDepreciacao = new EqpBSPlanosDepreciacao(dso);
        }

        public EqpBSPlanosDepreciacao PlanosDepreciacao { get; private set; }
    }

    public class EqpBSPlanosDepreciacao : ServicoModulo
    {
        public EqpBSPlanosDepreciacao(ErpDS100.ErpDSO dso) : base(dso) { }

        /// <summary>The code of the system's depreciation plan ("" when none is marked).</summary>
        public string DaPlanoDepreciacaoSistema(int Tipo)
        {
            DataTable dt = Consulta("SELECT Plano FROM PlanosDepreciacao WHERE Sistema = 1 ORDER BY Plano LIMIT 1");
            return dt.Rows.Count == 0 ? "" : (string)Converte(dt.Rows[0][0], typeof(string));
        }
    }
}

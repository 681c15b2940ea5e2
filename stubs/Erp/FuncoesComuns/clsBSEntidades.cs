// Stands in for the ERP's common entity functions (FuncoesBS.Entidades): entity types, their tables, nature, debit totals and locks.
using System;
using System.Data;

namespace FuncoesComuns100
{
    public class clsBSEntidades
    {
        private readonly ErpBS100.ErpBusiness m_objErpBSO;

        public clsBSEntidades(ErpBS100.ErpBusiness objErpBSO)
        {
            m_objErpBSO = objErpBSO;
        }

        // Table and key column of an entity type; the other third parties share OutrosTerceiros, told apart by TipoEntidade.
        internal static bool TabelaEntidade(string TipoEntidade, out string Tabela, out string Chave, out bool PorTipo)
        {
            PorTipo = false;
            switch (TipoEntidade)
            {
                case "C": Tabela = "Clientes"; Chave = "Cliente"; return true;
                case "F": Tabela = "Fornecedores"; Chave = "Fornecedor"; return true;
                case "E": Tabela = "EntidadesPublicas"; Chave = "Entidade"; return true;
                case "S": Tabela = "Socios"; Chave = "Socio"; return true;
                case "B": Tabela = "Bancos"; Chave = "Banco"; return true;
                case "D": case "R": case "I": case "U": case "T": case "G": case "N": case "A": case "L":
                    Tabela = "OutrosTerceiros"; Chave = "Terceiro"; PorTipo = true; return true;
                default: Tabela = ""; Chave = ""; return false;
            }
        }

        // One column of an entity; null for an unknown type or a missing entity.
        internal object DaValorEntidade(string TipoEntidade, string Entidade, string Coluna)
        {
            string strTabela, strChave;
            bool blnPorTipo;
            if (!TabelaEntidade(TipoEntidade, out strTabela, out strChave, out blnPorTipo))
            {
                return null;
            }
            DataTable dt = m_objErpBSO.DSO.BaseDados.ConsultaParametros("SELECT [" + Coluna + "] FROM [" + strTabela + "] WHERE [" + strChave + "] = @p1" + (blnPorTipo ? " AND TipoEntidade = @p2" : ""), Entidade, TipoEntidade);
            return dt.Rows.Count == 0 ? null : dt.Rows[0][0];
        }

        /// <summary>Whether the code is an entity type of the current accounts (banks included).</summary>
        public bool ValidaTipoEntidade(string TipoEntidade, bool IncluiBancos)
        {
            string strTabela, strChave;
            bool blnPorTipo;
            return TabelaEntidade(TipoEntidade, out strTabela, out strChave, out blnPorTipo);
        }

        public string DaNomeTipoEntidade(string TipoEntidade)
        {
            switch (TipoEntidade)
            {
                case "C": return "Cliente";
                case "F": return "Fornecedor";
                case "E": return "Entidade Pública";
                case "S": return "Sócio";
                case "B": return "Banco";
                case "D": return "Outro Devedor";
                case "R": return "Outro Credor";
                case "I": return "Fornecedor de Imobilizado";
                case "U": return "Funcionário";
                case "T": return "Consultor";
                case "G": return "Obrigacionista";
                case "N": return "Sindicato";
                case "A": return "Subscritor de Capital";
                case "L": return "Credor de Subscrições não Liberadas";
                default: return "";
            }
        }

        /// <summary>Nature of an entity type: "C" customer-like (it owes), "F" supplier-like (it is owed), "FC" either.</summary>
        public string DaNaturezaEntidade(string TipoEntidade, string Entidade)
        {
            switch (TipoEntidade)
            {
                case "C": case "D": case "A":
                    return "C";
                case "F": case "R": case "I": case "U": case "T": case "G": case "N": case "L":
                    return "F";
                case "E": case "S": case "B":
                    return "FC";
                default:
                    return "";
            }
        }

        /// <summary>Whether the entity exists; when not, a line saying so is added to the errors.</summary>
        public bool ExisteEntidade(string TipoEntidade, string Entidade, ref string Erro)
        {
            if (!string.IsNullOrEmpty(Entidade) && DaValorEntidade(TipoEntidade, Entidade, "rowid") != null)
            {
                return true;
            }
            Erro = Erro + m_objErpBSO.DSO.Plat.Strings.Formata("A entidade @1@ (@2@) não existe.", Entidade, DaNomeTipoEntidade(TipoEntidade)) + Environment.NewLine;
            return false;
        }

        /// <summary>Whether the entity is cancelled (its column EntidadeAnulada).</summary>
        public bool DaValorAtributoEntidadeAnulada(string TipoEntidade, string Entidade, string Atributo)
        {
            return m_objErpBSO.DSO.Plat.Utils.FBool(DaValorEntidade(TipoEntidade, Entidade, "EntidadeAnulada"));
        }

        public string DaCondicaoPagamentoEntidade(string TipoEntidade, string Entidade)
        {
            return m_objErpBSO.DSO.Plat.Utils.FStr(DaValorEntidade(TipoEntidade, Entidade, "CondPag"));
        }

        /// <summary>The T-SQL that locks the entity's row (it rewrites the key onto itself); "" when there is no entity.</summary>
        public string BloqueiaEntidadeSQL(string TipoEntidade, string Entidade)
        {
            string strTabela, strChave;
            bool blnPorTipo;
            if (string.IsNullOrEmpty(Entidade) || !TabelaEntidade(TipoEntidade, out strTabela, out strChave, out blnPorTipo))
            {
                return "";
            }
            string strSql = "UPDATE [" + strTabela + "] SET [" + strChave + "] = [" + strChave + "] WHERE [" + strChave + "] = '@1@'" + (blnPorTipo ? " AND TipoEntidade = '@2@'" : "");
            return m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSql, Entidade, TipoEntidade);
        }

        /// <summary>Takes an amount in the document currency (a settled amount) off the entity's debit total (kept in the base currency).</summary>
        public void ActualizaTotalDebitoEntidade(string TipoEntidade, string Entidade, ref double Valor, double Cambio, double CambioMBase, double CambioMAlt, bool FazCommit, bool Adiantamento)
        {
            double dblValor = -Valor;
            switch (TipoEntidade)
            {
                case "C":
                    m_objErpBSO.Base.Clientes.ActualizaTotalDebito(dblValor, Entidade, Cambio, CambioMBase, CambioMAlt, FazCommit, Adiantamento);
                    break;
                case "F":
                    m_objErpBSO.Base.Fornecedores.ActualizaTotalDebito(dblValor, Entidade, Cambio, CambioMBase, CambioMAlt, FazCommit, Adiantamento);
                    break;
                case "E":
                    m_objErpBSO.Base.EntidadesPublicas.ActualizaTotalDebito(PrimaveraSupportNetSupport.PInvoke.SafeNative.u2ldivis.X_TransfMOrigMBaseEx(dblValor, Cambio, CambioMBase, 0, 1), Entidade);
                    break;
                default:
                    string strTabela, strChave;
                    bool blnPorTipo;
                    if (TabelaEntidade(TipoEntidade, out strTabela, out strChave, out blnPorTipo) && blnPorTipo)
                    {
                        m_objErpBSO.Base.OutrosTerceiros.ActualizaTotalDebito(dblValor, Entidade, Cambio, CambioMBase, CambioMAlt, FazCommit, Adiantamento);
                    }
                    break;
            }
        }
    }
}

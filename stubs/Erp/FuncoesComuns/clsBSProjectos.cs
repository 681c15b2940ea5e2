// Stands in for the ERP's common project functions (FuncoesBS.Instancia_Projectos): validation of a document's project and WBS item.
using System;

namespace FuncoesComuns100
{
    public class clsBSProjectos
    {
        private readonly ErpBS100.ErpBusiness m_objErpBSO;

        public clsBSProjectos(ErpBS100.ErpBusiness objErpBSO)
        {
            m_objErpBSO = objErpBSO;
        }

        /// <summary>Module of the documents being validated.</summary>
        public string Modulo { get; set; } = "";

        /// <summary>The errors of the last project validation.</summary>
        public string ErroValidacao { get; private set; } = "";

        /// <summary>A document may leave the project empty; naming one needs the Projects module, which is not licensed here.</summary>
        public bool COPValidaObraID(string IdObra, DateTime Data = default(DateTime), bool ValidaEstado = true)
        {
            ErroValidacao = "";
            if (string.IsNullOrEmpty(IdObra))
            {
                return true;
            }
            ErroValidacao = m_objErpBSO.DSO.Plat.Strings.Formata("O projecto @1@ não pode ser usado: o módulo de Projectos não está licenciado.", IdObra) + Environment.NewLine;
            return false;
        }

        /// <summary>A WBS item of a project: empty is valid (the callers allow it); naming one needs the Projects module, which is not licensed here.</summary>
        public bool Valida_WBS(string IdObra, string WBSItem, DateTime Data, ref string Erro, bool ValidaEstado, bool ValidaNivel, bool PermiteVazio)
        {
            if (string.IsNullOrEmpty(WBSItem))
            {
                return true;
            }
            Erro = Erro + m_objErpBSO.DSO.Plat.Strings.Formata("O item @1@ do projecto @2@ não pode ser usado: o módulo de Projectos não está licenciado.", WBSItem, IdObra) + Environment.NewLine;
            return false;
        }
    }
}

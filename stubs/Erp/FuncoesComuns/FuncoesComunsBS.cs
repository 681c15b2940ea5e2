// Stands in for the namespace FuncoesComunsBS of the ERP's common business functions: the module-wide helpers without an instance.
using System;
using System.Collections.Generic;
using BasBE100;

namespace FuncoesComunsBS
{
    public static class Bancos
    {
        /// <summary>The bank charges to record (not the ones to remove) must each have an identifier, none repeated.</summary>
        public static bool ValidaGravaEncargosBancos(ref string StrErro, BasBEEncargosBancos EncargosBancos)
        {
            bool blnValida = true;
            var ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (BasBEEncargoBanco objEncargo in EncargosBancos)
            {
                if (objEncargo.ModoAlteracao == BasBETiposGcp.enuModosAlteracaoObjectos.EMA_Remover)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(objEncargo.ID))
                {
                    blnValida = false;
                    StrErro = StrErro + "Há um encargo bancário sem identificador." + Environment.NewLine;
                }
                else if (!ids.Add(objEncargo.ID))
                {
                    blnValida = false;
                    StrErro = StrErro + "O encargo bancário " + objEncargo.ID + " está repetido." + Environment.NewLine;
                }
            }
            return blnValida;
        }
    }
}

/*
 * Declares a private enum nested in CctBSRemessasBanc that numbers four transfer kinds.
 */
using ICctBS100;
using ErpBS100;
using CctBE100;
using StdBE100;
using FuncoesComuns100;
using StdPlatBS100;
using Microsoft.VisualBasic.CompilerServices;
using Primavera.Platform.Collections;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using CmpBE100;
using BasBE100;
using Primavera.Platform.Exceptions;
using TTEBE100;
using Microsoft.CSharp.RuntimeBinder;

namespace CctBS100
{
    public partial class CctBSRemessasBanc : CctBSBaseService, ICctBSRemessasBanc
    {


        #region " Variáveis Locais "

        #endregion

        #region Métodos

        /// <summary>
        /// Values are explicit and start at 1, so the default value 0 matches none of the named
        /// members.
        /// </summary>
        private enum TipoTransferencia
        {
            TpTransfEstado = 1,
            TpTransfEntidade = 2,
            tpTransfConta = 3,
            tpTransfOutra = 4
        }

        #endregion

    }
}

/*
 * Checks whether a destination account type may be used for a destination entity type in a
 * transfer. A one-letter entity code picks a boolean attribute of the account type, which is read
 * through the payments and receipts account-type service and converted with FBool. When that
 * attribute is false, the method returns false and appends a localized message naming the account
 * type to the caller's error text. It relies on m_objErpBSO, the ERP business object shared by the
 * rest of this partial class.
 */
using ErpBS100;
using FuncoesComuns100;
using ICctBS100;
using CctBE100;
using System;
using StdBE100;
using ICmpBS100;
using ConstantesPrimavera100;
using Microsoft.VisualBasic;
using StdPlatBS100;
using System.Data.SqlClient;
using Primavera.Extensibility.BusinessEntities;
using UpgradeHelpers.DB.ADO;

namespace CctBS100
{
    public partial class CctBSTransferencias : CctBSBaseService, ICctBS100.ICctBSTransferencias
    {

        /// <summary>
        /// StrErro is passed by ref and is only ever appended to, so a caller can gather messages
        /// from several validations into one string. For example, "X" plus a newline becomes "X", a
        /// newline, then the new message and another newline.
        /// </summary>
        private bool ValidaContaDestino(string TipoEntidadeDestino, string TipoContaDestino, ref string StrErro)
        {
            bool result = false;
            // Validity is the starting state, and only a failed attribute check in the switch
            // below sets it to false.
            result = true;
            // ToUpper makes the match case-insensitive, so "c" is treated as "C". A null entity
            // code throws NullReferenceException here, before any check runs. There is no default
            // branch, so an unlisted code returns true and leaves StrErro unchanged.
            switch (TipoEntidadeDestino.ToUpper())
            {
                case "C":
                    // DaValorAtributo reads the "Clientes" attribute of the account type, and
                    // FBool turns it into a bool. The account type is rejected only when that bool
                    // is false.
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Clientes")))
                    {
                        result = false;
                        // Formata inserts TipoContaDestino into the localized text that
                        // DaResStringApl fetches for the "GCP" module. The trailing newline keeps
                        // this message apart from any messages added later.
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9886, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // Suppliers follow the same pattern as customers; each case changes only the
                // attribute name and the resource id of the message.
                case "F":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Fornecedores")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9891, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "S" requires the "Socios" attribute of the account type.
                case "S":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Socios")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9907, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "E" requires the "EntidadesPublicas" attribute.
                case "E":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "EntidadesPublicas")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9913, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "L" requires the "CredoresSubscricoesNaoLiberadas" attribute.
                case "L":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "CredoresSubscricoesNaoLiberadas")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9918, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "T" requires the "Consultores" attribute.
                case "T":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Consultores")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9920, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "I" requires the "FornecedoresImobilizado" attribute.
                case "I":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "FornecedoresImobilizado")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9926, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "U" requires the "Funcionarios" attribute.
                case "U":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Funcionarios")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9935, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "G" requires the "Obrigacionistas" attribute.
                case "G":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Obrigacionistas")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9940, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "N" requires the "Sindicatos" attribute.
                case "N":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "Sindicatos")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9945, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "A" requires the "SubscritoresCapital" attribute.
                case "A":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "SubscritoresCapital")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9949, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "R" requires the "OutrosCredores" attribute.
                case "R":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "OutrosCredores")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9920, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
                // "D" requires the "OutrosDevedores" attribute.
                case "D":
                    if (!m_objErpBSO.DSO.Plat.Utils.FBool(m_objErpBSO.DSO.PagamentosRecebimentos.TiposConta.DaValorAtributo(TipoContaDestino, "OutrosDevedores")))
                    {
                        result = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Strings.Formata(m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9957, "GCP"), TipoContaDestino) + Environment.NewLine;
                    }
                    break;
            }
            // Only one case can match, so a call adds at most one message. The result is false
            // only when the attribute for a recognized entity code is false.
            return result;
        }
    }
}

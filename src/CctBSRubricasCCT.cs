/*
 * Business service for CCT rubric records, sitting between callers and the RubricasCCT data
 * service. Reads go through one shared cache object: each call first sets the key with AddKey and
 * then asks the cache for the value. Writes and removals run inside a transaction with a row lock,
 * fire extensibility events before and after, and clear the cache once committed. The ErpBSO
 * setter must run before any other member, because it is what creates the cache and sets the ERP
 * reference.
 */
using System;
using FuncoesComuns100;
using Microsoft.VisualBasic;
using Primavera.Extensibility.BusinessEntities;
using Primavera.Extensibility.Extensions;
using Primavera.Platform.Exceptions;
using StdBE100;
using ErpBS100;

namespace CctBS100
{
    /// <summary>
    /// Data access goes through m_objErpBSO and m_objCache, which are both set by the ErpBSO
    /// setter.
    /// </summary>
    public class CctBSRubricasCCT :  CctBSBaseService, ICctBS100.ICctBSRubricasCCT
    {
        public string ExtensibilityController = "CctBSRubricasCCT";

        ~CctBSRubricasCCT()
        {
            m_objErpBSO = null;
            m_objCache = null;
        }

        /// <summary>
        /// Write-only property. Only the first assignment builds the cache and binds it to this
        /// ErpBusiness. Later assignments replace m_objErpBSO but leave the existing cache bound to
        /// the first instance.
        /// </summary>
        internal ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = value;
                if (m_objCache == null)
                {
                    m_objCache = new clsBasCache();
                    m_objCache.ErpBSO = value;
                    m_objCache.MotorDS = value.DSO.PagamentosRecebimentos.RubricasCCT;
                    // The bag and item names come from the runtime type name, so a derived class
                    // gets its own cache entries.
                    m_objCache.CacheBag = "CCT" + GetType().Name;
                    m_objCache.CacheItem = GetType().Name;
                    m_objCache.Cache = CacheType.StaticCache;
                }
            }
        }

        private ErpBusiness m_objErpBSO = null;
        private clsBasCache m_objCache = null;

        /// <summary>
        /// The rubric is saved in place. When an event succeeds, strAvisos takes the strAvisos
        /// member of its result, and that value is handed to the next event.
        /// </summary>
        public void Actualiza(CctBE100.CctBERubricaCCT clsRubrica, string strAvisos = "")
        {
            string StrErro = "";
            // The loop repeats the whole sequence, AntesDeGravar event included, after a lock
            // conflict. It ends at the break on success, or by rethrowing any other error.
            while (true)
            {
                try
                {
                    using (var extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", clsRubrica, strAvisos))
                    {
                        if (extensibilityResult.IsSuccess())
                            strAvisos = ((dynamic)extensibilityResult.Result)?.strAvisos;
                    }

                    // The transaction opens before the row lock so that the lock is held until
                    // commit or rollback.
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaRegistos("RubricasCCT", "Rubrica", clsRubrica.Rubrica);
                    // A DataUltimaActualizacao still at this sentinel value is stamped with the
                    // current time before validation and saving.
                    if (clsRubrica.DataUltimaActualizacao == DateAndTime.DateSerial(1899,12,30))
                    {
                        clsRubrica.DataUltimaActualizacao = DateTime.Now;
                    }
                    // ValidaActualizacao collects every failed rule into StrErro. That whole text
                    // becomes the message of the ExpectedException with code 3000, which is then
                    // caught below, rolled back and rethrown.
                    if (ValidaActualizacao(clsRubrica, ref StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.RubricasCCT.Actualiza(clsRubrica);
                    }
                    else
                    {
                        throw new ExpectedException(3000, "", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    // The cache is cleared only after commit, so later reads reload the saved
                    // values. A rolled-back save leaves the cache untouched.
                    m_objCache.CacheClear();

                    using (var extensibilityResult = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", clsRubrica, strAvisos))
                    {
                        if (extensibilityResult.IsSuccess())
                            strAvisos = ((dynamic)extensibilityResult.Result)?.strAvisos;
                    }
                }
                catch
                {
                    // Any exception, whether a validation failure, a lock conflict or a data
                    // error, rolls back first. VerificaErroLock then decides between retrying and
                    // rethrowing.
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro();
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Same key-then-read cache pattern as DaValorAtributo, going through the cache's lock
        /// variant.
        /// </summary>
        public object DaValorAtributoLock(string Rubrica, string Atributo)
        {
            m_objCache.AddKey(Rubrica);
            return m_objCache.Interface_DaValorAtributoLock(Atributo);
        }

        public StdBECampos DaValorAtributosLock(string Rubrica, params string[] Atributos)
        {
            m_objCache.AddKey(Rubrica);
            return m_objCache.Interface_DaValorAtributosLock(Atributos);
        }

        /// <summary>
        /// The events receive only the key, not the loaded entity. The true argument is passed
        /// through to the cache's Edita.
        /// </summary>
        public CctBE100.CctBERubricaCCT Edita(string Rubrica)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Rubrica);

            m_objCache.AddKey(Rubrica);
            var clsRubrica = (CctBE100.CctBERubricaCCT)(m_objCache.Interface_Edita(true));

            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Rubrica);

            return clsRubrica;
        }

        public bool Existe(string Rubrica)
        {
            m_objCache.AddKey(Rubrica);
            return m_objCache.Interface_Existe();
        }

        /// <summary>
        /// FStr converts the cached Descricao value to a string.
        /// </summary>
        public string DaDescricao(string Rubrica)
        {
            var strNomeComercial = default(string);
            strNomeComercial = m_objErpBSO.DSO.Plat.Utils.FStr(DaValorAtributo(Rubrica, "Descricao"));
            return strNomeComercial;
        }

        /// <summary>
        /// Same transaction, lock and retry pattern as Actualiza. The deletion is also recorded
        /// through Filiais.RegistaRemocao inside the same transaction, so both commit or roll back
        /// together.
        /// </summary>
        public void Remove(string Rubrica)
        {
            string StrErro = "";
            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Rubrica);

                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.BloqueiaRegistos("RubricasCCT", "Rubrica", Rubrica);
                    // StrErro goes in by value, so any text set inside ValidaRemocao does not
                    // reach the exception below.
                    if (ValidaRemocao(Rubrica, StrErro))
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.RubricasCCT.Remove(Rubrica);
                        m_objErpBSO.Base.Filiais.RegistaRemocao("RubricasCCT", Rubrica);
                    }
                    else
                    {
                        throw new ExpectedException(3000, "", StrErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    m_objCache.CacheClear();

                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Rubrica);
                }
                catch 
                {
                    m_objErpBSO.DesfazTransaccao();
                    if (!m_objErpBSO.VerificaErroLock())
                    {
                        m_objCache.TrataErro();
                        throw;
                    }
                    else
                    {
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Every rule is checked without stopping early, and each message is appended to StrErro.
        /// For example, an empty Descricao and an IVA code missing from the Iva table give two
        /// lines, and the method returns false.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBERubricaCCT clsRubrica, ref string StrErro)
        {
            var blnExiste = default(bool);
            string strNatureza = "";
            var objBSProjectos = default(FuncoesComuns100.clsBSProjectos);
            blnExiste = true;
            // The shared projects helper gets its Modulo set before it is used for the project and
            // WBS checks.
            objBSProjectos = FuncoesComunsBS.Instancia_Projectos;
            objBSProjectos.Modulo = "M";
            if (Strings.Len(clsRubrica.Descricao) == 0)
            {
                blnExiste = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10043, "GCP") + Environment.NewLine;
            }
            if (Strings.Len(clsRubrica.IVA) == 0)
            {
                blnExiste = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9115, "GCP") + m_objErpBSO.DSO.Plat.Localizacao.ConstanteLocalizada(StdBETipos.EnumConstantesGlobais.CfgBasicaTodasAsLocalizacoes, m_objErpBSO.Contexto.LocalizacaoSede, StdBETipos.EnumGlobalCultures.INVARIANT) + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9116, "GCP") + Environment.NewLine;
            }
            else
            {
                if (!m_objErpBSO.Base.Iva.Existe(clsRubrica.IVA))
                {
                    blnExiste = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9115, "GCP") + m_objErpBSO.DSO.Plat.Localizacao.ConstanteLocalizada(StdBETipos.EnumConstantesGlobais.CfgBasicaTodasAsLocalizacoes, m_objErpBSO.Contexto.LocalizacaoSede, StdBETipos.EnumGlobalCultures.INVARIANT) + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9119, "GCP") + Environment.NewLine;
                }
            }
            // The duplicate-key check applies only to new records (EmModoEdicao false).
            if ((clsRubrica.EmModoEdicao == false))
            {
                if (Existe(clsRubrica.Rubrica) == true)
                {
                    blnExiste = false;
                    StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(10047, "GCP") + clsRubrica.Descricao + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(9105, "GCP") + Environment.NewLine;
                }
            }

            // This fails when the rubric named in RubricaNatInversa has the same Natureza as this
            // one. Unlike the other messages, this one is appended without a newline.
            if (m_objErpBSO.DSO.Plat.Utils.FStr(m_objErpBSO.DSO.PagamentosRecebimentos.RubricasCCT.DaValorAtributo(clsRubrica.RubricaNatInversa, "Natureza")) == clsRubrica.Natureza)
            {
                blnExiste = false;
                StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15402, "GCP");
            }

            // Because of the short-circuit &&, COPValidaObraID is not called once an earlier rule
            // has failed. Its ErroValidacao text is still appended.
            blnExiste = blnExiste && objBSProjectos.COPValidaObraID(clsRubrica.IDProjecto);
            StrErro = StrErro + objBSProjectos.ErroValidacao;

            // The WBS item is validated only when a project is set. Without a project, WBSItem is
            // cleared so that no item is saved without its project.
            if (Strings.Len(clsRubrica.IDProjecto) != 0)
            {
                blnExiste = blnExiste && objBSProjectos.Valida_WBS(clsRubrica.IDProjecto, clsRubrica.WBSItem, System.DateTime.Now, ref StrErro, true, true, true);
            }
            else
            {
                clsRubrica.WBSItem = "";
            }
            // For an existing rubric that already has accumulated records, the Natureza cannot
            // change. For example, with an accumulated row showing "D" and the record now set to
            // "C", the rule fails.
            if (clsRubrica.EmModoEdicao == true)
            {
                if (ExisteAcumulado(clsRubrica.Rubrica, ref strNatureza))
                {
                    if (clsRubrica.Natureza != strNatureza)
                    {
                        blnExiste = false;
                        StrErro = StrErro + m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(15818,"GCP") + Environment.NewLine;
                    }
                }
            }
            return blnExiste;
        }

        public bool ValidaRemocao(string Rubrica, string StrErro)
        {
            return true;
        }

        public void ActualizaValorAtributo(string Rubrica, string Atributo, object Valor)
        {
            m_objCache.AddKey(Rubrica);
            m_objCache.Interface_ActualizaValorAtributo(Atributo, Valor);
        }

        public void ActualizaValorAtributos(string Rubrica, StdBECampos Atributos)
        {
            m_objCache.AddKey(Rubrica);
            m_objCache.Interface_ActualizaValorAtributos(Atributos);
        }

        /// <summary>
        /// Without database extensibility this returns an empty definition, and the data service is
        /// not queried.
        /// </summary>
        public StdBEDefCamposUtil DaDefCamposUtil()
        {
            if (PossuiExtensibilidadeBD() == false)
            {
                return new StdBEDefCamposUtil();
            }
            else
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.RubricasCCT.DaDefCamposUtil();
            }
        }

        /// <summary>
        /// AddKey sets the key that the next cache call reads, so this pair must run without
        /// another cache call in between.
        /// </summary>
        public object DaValorAtributo(string Rubrica, string Atributo)
        {
            m_objCache.AddKey(Rubrica);
            return m_objCache.Interface_DaValorAtributo(Atributo);
        }

        public StdBECampos DaValorAtributos(string Rubrica, params string[] Atributos)
        {
            m_objCache.AddKey(Rubrica);
            return m_objCache.Interface_DaValorAtributos(Atributos);
        }

        /// <summary>
        /// Reports whether AcRubricas holds any row for the rubric. On a hit it returns the
        /// Natureza from the left-joined RubricasCCT row through strNatureza. The ref value is left
        /// unchanged when nothing is found.
        /// </summary>
        private bool ExisteAcumulado(string strRubrica, ref string strNatureza)
        {
            bool functionReturnValue = false;
            string strSQL = "";
            StdBE100.StdBELista objLista = null;
            strSQL = "SELECT TOP 1 R.Natureza \r";
            strSQL += "FROM AcRubricas          AC  (NOLOCK)\r";
            strSQL += "LEFT JOIN RubricasCCT    R   (NOLOCK) ON AC.Rubrica = R.Rubrica\r";
            strSQL += "WHERE AC.Rubrica='@1@' \r";
            // FormatSQL substitutes strRubrica for the @1@ placeholder.
            strSQL = m_objErpBSO.DSO.Plat.Sql.FormatSQL(strSQL, strRubrica);
            objLista = m_objErpBSO.Consulta(strSQL);
            if (objLista != null)
            {
                if (objLista.NumLinhas() > 0)
                {
                    // Concatenating with "" turns a null value into an empty string, so a missing
                    // joined row yields "" instead of throwing.
                    strNatureza = "" + objLista.Valor("Natureza");
                    functionReturnValue = true;
                }
            }
            objLista = null;
            return functionReturnValue;
        }
    }
}

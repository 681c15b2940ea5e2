/*
 * Maintains item categories and their attribute values for this module on top of the ERP data
 * layer. Reads pass straight through to the data layer. Writes run inside an ERP transaction and
 * restart from the top when VerificaErroLock reports a lock error; any other failure is rethrown.
 * Actualiza and Remove also run their validation method inside the transaction and raise
 * extensibility events before and after the work, while Edita raises events around the read. The
 * internal ErpBSO setter must be called first, because every data-layer call goes through that
 * object.
 */
namespace CctBS100
{
	using System;
	using CctBE100;
	using Primavera.Extensibility.BusinessEntities;
	using Primavera.Platform.Exceptions;
	using Primavera.Extensibility.Extensions;
	using StdBE100;

    public class CctBSCategoriaItem : CctBSBaseService, ICctBS100.ICctBSCategoriaItem
    {
        public string ExtensibilityController = "CctBSCategoriaItem";

        private ErpBS100.ErpBusiness m_objErpBSO = null;

        /// <summary>
        /// Internal, so instances come only from this assembly, such as the CctBS.CategoriaItem
        /// getter, which also assigns ErpBSO.
        /// </summary>
        internal CctBSCategoriaItem()
        {
        }

        internal ErpBS100.ErpBusiness ErpBSO
        {
            set
            {
                m_objErpBSO = (ErpBS100.ErpBusiness)value;
            }
        }

        /// <summary>
        /// Order of steps: AntesDeGravar event, open transaction, validate, data-layer update,
        /// commit, DepoisDeGravar event. A successful event result replaces strAvisos with its
        /// strAvisos member, or with null when the result is null, and that text is what the next
        /// event receives.
        /// </summary>
        public void Actualiza(CctBE100.CctBECategoriaItem objBE, string strAvisos = "")
        {
            string strErro = ""; // Validações

            // The loop ends only through break after success or a rethrow. A lock error returns to
            // the top, so AntesDeGravar fires again and the transaction is reopened.
            while (true)
            {
                try
                {
                    using (ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeGravar", objBE, strAvisos))
                    {
                        if (result.IsSuccess())
                        {
                            strAvisos = (string)result.Result?.strAvisos;
                        }
                    }

                    m_objErpBSO.IniciaTransaccao();

                    if (ValidaActualizacao(objBE, ref strErro) == true)
                    {
                        // 2.1 - Actualiza o registo do Documento
                        m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.Actualiza(objBE);
                    }
                    else
                    {
                        // A validation failure becomes ExpectedException code 3000 carrying
                        // strErro. The catch below rolls back and rethrows it unless
                        // VerificaErroLock reports a lock error.
                        throw new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSCategoriaItem.Actualiza", strErro);
                    }

                    m_objErpBSO.TerminaTransaccao();

                    using (ExtensibilityService.ExtensibilityResult result = m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeGravar", objBE, strAvisos))
                    {
                        if (result.IsSuccess())
                        {
                            strAvisos = (string)result.Result?.strAvisos;
                        }
                    }

                    break;
                }
                catch (Exception ex)
                {
                    // Every failure is rolled back first. VerificaErroLock then chooses between
                    // retrying the whole sequence and rethrowing with the original stack trace.
                    m_objErpBSO.DesfazTransaccao();

                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one attribute in its own transaction with the same rollback and lock-retry loop
        /// as Actualiza, but with no validation or events.
        /// </summary>
        public void ActualizaValorAtributo(string Categoria, string Atributo, System.Object Valor)
        {
            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.ActualizaValorAtributo(Categoria, Atributo, Valor);
                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch (Exception ex)
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Writes several attributes in one transaction. A null Atributos throws ExpectedException
        /// 3000 with localised message 8868 from "GCP"; zero items returns at once without opening
        /// a transaction.
        /// </summary>
        public void ActualizaValorAtributos(string Categoria, StdBE100.StdBECampos Atributos)
        {
            // True only from opening the transaction until the data-layer update ends. It decides
            // whether a failure is rolled back and possibly retried.
            bool bInTransaction = false;

            bInTransaction = false;

            if (Atributos == null)
            {
                throw (new Primavera.Platform.Exceptions.ExpectedException(3000, "_CctBSCategoriaItem.ActualizaValorAtributos", m_objErpBSO.DSO.Plat.Localizacao.DaResStringApl(8868, "GCP")));
            }

            if (Atributos.NumItens == 0)
            {
                return;
            }

            while (true)
            {
                try
                {
                    m_objErpBSO.IniciaTransaccao();
                    bInTransaction = true;
                    m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.ActualizaValorAtributos(Categoria, Atributos);
                    bInTransaction = false;
                    m_objErpBSO.TerminaTransaccao();
                    break;
                }
                catch (Exception ex)
                {
                    // A failure in IniciaTransaccao or TerminaTransaccao leaves the flag false and
                    // is rethrown without rollback or retry. A failed update is rolled back and
                    // retried only on a lock error.
                    if (bInTransaction)
                    {
                        bInTransaction = false;
                        m_objErpBSO.DesfazTransaccao();

                        if (m_objErpBSO.VerificaErroLock() == true)
                        {
                            continue;
                        }
                    }

                    throw;
                }
            }
        }

        public StdBE100.StdBEDefCamposUtil DaDefCamposUtil()
        {
            // PossuiExtensibilidadeBD is inherited. When it is false the caller gets a new, empty
            // definition and the data layer is not called.
            if (PossuiExtensibilidadeBD())
            {
                return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.DaDefCamposUtil();
            }
            else
            {
                return new StdBE100.StdBEDefCamposUtil();
            }

            }

        /// <summary>
        /// Direct data-layer read with no transaction, validation or events.
        /// </summary>
        public System.Object DaValorAtributo(string Categoria, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.DaValorAtributo(Categoria, Atributo);
        }

        /// <summary>
        /// Same read, but through the data layer's DaValorAtributoLock.
        /// </summary>
        public System.Object DaValorAtributoLock(string Categoria, string Atributo)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.DaValorAtributoLock(Categoria, Atributo);
        }

        /// <summary>
        /// Atributos is forwarded as received; calling with no names passes an empty array.
        /// </summary>
        public StdBE100.StdBECampos DaValorAtributos(string Categoria, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.DaValorAtributos(Categoria, Atributos);
        }

        public StdBE100.StdBECampos DaValorAtributosLock(string Categoria, params string[] Atributos)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.DaValorAtributosLock(Categoria, Atributos);
        }

        /// <summary>
        /// Raises AntesDeEditar and DepoisDeEditar around the data-layer read, passing the category
        /// key. Event results are ignored and no transaction is opened.
        /// </summary>
        public CctBE100.CctBECategoriaItem Edita(string Categoria)
        {
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeEditar", Categoria);
            CctBE100.CctBECategoriaItem Edita = m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.Edita(Categoria);
            m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeEditar", Categoria);
            return Edita;
        }

        public bool Existe(string Categoria)
        {
            return m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.Existe(Categoria);
        }

        /// <summary>
        /// Same shape as Actualiza: AntesDeAnular, transaction, validation, data-layer removal,
        /// commit, DepoisDeAnular. Only lock errors loop back, and they fire AntesDeAnular again.
        /// </summary>
        public void Remove(string Categoria)
        {
            string strErro = "";

            while (true)
            {
                try
                {
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "AntesDeAnular", Categoria);
                    m_objErpBSO.IniciaTransaccao();
                    if (ValidaRemocao(Categoria, ref strErro) == true)
                    {
                        m_objErpBSO.DSO.PagamentosRecebimentos.CategoriaItem.Remove(Categoria);
                        // Runs before the commit, so a failure here also rolls back the delete
                        // above through the catch.
                        m_objErpBSO.Base.Filiais.RegistaRemocao("CategoriaItem", Categoria);
                    }
                    else
                    {
                        // ExpectedException 3000 carrying strErro; handled by the same rollback
                        // and lock check as any other failure.
                        throw new ExpectedException(3000, "_CctBSCategoriaItem", strErro);
                    }
                    m_objErpBSO.TerminaTransaccao();
                    m_objErpBSO.Extensibility.TriggerEvent(this, ModuloActual, "DepoisDeAnular", Categoria);
                    break;
                }
                catch (Exception ex)
                {
                    m_objErpBSO.DesfazTransaccao();

                    if (m_objErpBSO.VerificaErroLock() == false)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for every input and leaves ErroValidacao as passed, so Actualiza always
        /// goes on to the update.
        /// </summary>
        public bool ValidaActualizacao(CctBE100.CctBECategoriaItem objBE, ref string ErroValidacao)
        {
            // Aqui vão as validações que precisam do Acesso a Objectos. Porqê? Porque é util mantêr um
            // método único com todas as validações. Se as queremos "despachar" pelas BLL's não há problema,
            // n vamos ter 1500 acessos às bases de dados, mas apenas 1 para cada BLL que acedemos. Isto significa
            // que cada método N'tier terá a sua validação mas...vai fazendo acessos D.L. :)
            return true;
        }

        /// <summary>
        /// Returns true for every input and leaves ErroValidacao untouched, so Remove always
        /// deletes and records the removal.
        /// </summary>
        public bool ValidaRemocao(string Categoria, ref string ErroValidacao)
        {
            // Aqui vão as validações que precisam do Acesso a Objectos. Porqê? Porque é util mantêr um
            // método único com todas as validações. Se as queremos "despachar" pelas BLL's não há problema,
            // n vamos ter 1500 acessos às bases de dados, mas apenas 1 para cada BLL que acedemos. Isto significa
            // que cada método N'tier terá a sua validação mas...vai fazendo acessos D.L. :)
            return true;
        }

		/// <summary>
		/// The finalizer only clears the ERP object reference; nothing else is released.
		/// </summary>
		~CctBSCategoriaItem()
        {
			m_objErpBSO = null;
        }

    }
}

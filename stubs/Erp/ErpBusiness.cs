// Stands in for the ERP engine (ErpBS100.ErpBusiness): company context, transactions and queries on the company database.
using System;
using System.Data;
using Microsoft.Data.Sqlite;
using StdPlatBS100;

namespace ErpBS100
{
    public partial class ErpBusiness
    {
        // Last exception thrown on each thread, so VerificaErroLock can look at the error being handled.
        [ThreadStatic]
        private static Exception s_ultimoErro;

        static ErpBusiness()
        {
            AppDomain.CurrentDomain.FirstChanceException += (sender, e) => s_ultimoErro = e.Exception;
        }

        /// <summary>Creates the engine on the company database the host created or opened.</summary>
        public ErpBusiness(BaseDadosSqlite baseDados)
        {
            DSO = new ErpDS100.ErpDSO(baseDados);
            Contexto = new ErpContexto();
            Extensibility = new Primavera.Extensibility.BusinessEntities.ExtensibilityService();
            Licenca = new ErpLicenca();
        }

        public ErpDS100.ErpDSO DSO { get; private set; }

        public StdPlatBS Plataforma
        {
            get { return DSO.Plat; }
        }

        public ErpContexto Contexto { get; private set; }

        /// <summary>Business events for extensions; none is registered, so each event answers that it was not handled.</summary>
        public Primavera.Extensibility.BusinessEntities.ExtensibilityService Extensibility { get; private set; }

        public ErpLicenca Licenca { get; private set; }

        /// <summary>The current-account module, joined by the host.</summary>
        public ICctBS100.ICctBS PagamentosRecebimentos { get; set; }

        /// <summary>Whether the services keep read data in the platform cache.</summary>
        public bool CacheActiva { get; set; }

        public void IniciaTransaccao()
        {
            DSO.BaseDados.IniciaTransaccao();
        }

        public void TerminaTransaccao()
        {
            DSO.BaseDados.TerminaTransaccao();
        }

        public void DesfazTransaccao()
        {
            DSO.BaseDados.DesfazTransaccao();
        }

        /// <summary>True when the error being handled is a lock error of the database (SQLite BUSY or LOCKED).</summary>
        public bool VerificaErroLock()
        {
            for (Exception erro = s_ultimoErro; erro != null; erro = erro.InnerException)
            {
                if (erro is SqliteException sqlite && ((sqlite.SqliteErrorCode & 0xFF) == 5 || (sqlite.SqliteErrorCode & 0xFF) == 6))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Row locks: one process holds the whole database inside its transaction, so there is nothing to lock.</summary>
        public void BloqueiaRegistos(string tabela, params object[] camposValores)
        {
        }

        /// <summary>Table locks: one process holds the whole database inside its transaction, so there is nothing to lock.</summary>
        public void BloqueiaTabelas(string tabelas)
        {
        }

        public StdBE100.StdBELista Consulta(string sql)
        {
            return new StdBE100.StdBELista(DSO.ConsultaDataTable(sql));
        }

        public DataTable ConsultaDataTable(string sql)
        {
            return DSO.ConsultaDataTable(sql);
        }
    }
}

// Stand-in for the ERP data service of factoring contracts (table ContratosFactoring).
namespace ICctDS100
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using CctBE100;
    using StdBE100;

    public class CctDSContratosFactoring : CctDSBase
    {
        public CctDSContratosFactoring(ErpDS100.ErpDSO dso) : base(dso, "ContratosFactoring", "Contrato") { }

        public bool Existe(string Contrato) { return Existe_(Contrato); }
        public CctBEContratoFactoring Edita(string Contrato) { return Edita_<CctBEContratoFactoring>(Contrato); }
        public void Actualiza(CctBEContratoFactoring objBEContrato) { Actualiza_(objBEContrato); }
        public void Remove(string Contrato) { Remove_(Contrato); }
        public object DaValorAtributo(string Contrato, string Atributo) { return Valor_(Atributo, Contrato); }
        /// <summary>
        /// Takes no lock here, unlike the ERP service, which locks the record read.
        /// </summary>
        public object DaValorAtributoLock(string Contrato, string Atributo) { return Valor_(Atributo, Contrato); }
        public StdBECampos DaValorAtributos(string Contrato, params string[] Atributos) { return Valores_(Atributos, Contrato); }
        /// <summary>
        /// Same as DaValorAtributos in this stub; the ERP service also locks the record.
        /// </summary>
        public StdBECampos DaValorAtributosLock(string Contrato, params string[] Atributos) { return Valores_(Atributos, Contrato); }
        public void ActualizaValorAtributo(string Contrato, string Atributo, object Valor) { GravaValor_(Atributo, Valor, Contrato); }
        public void ActualizaValorAtributos(string Contrato, StdBECampos Atributos) { GravaValores_(Atributos, Contrato); }
        public StdBEDefCamposUtil DaDefCamposUtil() { return DefCamposUtil(Tabela); }
        public StdBECampos DaCamposUtil() { return CamposUtil(Tabela); }

        public StdBELista LstContratos()
        {
            return Lista(Consulta("SELECT * FROM ContratosFactoring ORDER BY Contrato"));
        }

        // The entity's contracts whose term covers the date, optionally of one factor and including inactive ones.
        private DataTable ContratosEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor, string EntidadeFactor, bool IncluiInativos)
        {
            return Consulta("SELECT * FROM ContratosFactoring WHERE TipoEntidade = @p1 AND Entidade = @p2 AND DataInicialPrazo <= @p3 AND DataFinalPrazo >= @p3"
                + " AND (@p4 = '' OR TipoEntidadeFactor = @p4) AND (@p5 = '' OR EntidadeFactor = @p5) AND (@p6 = 1 OR IFNULL(Inativo, 0) = 0) ORDER BY Contrato",
                TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos ? 1 : 0);
        }

        public List<CctBEContratoFactoring> ListaContratosFactoringEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor, string EntidadeFactor, bool IncluiInativos)
        {
            return LeRegs<CctBEContratoFactoring>(ContratosEntidade(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos), Tabela);
        }

        public int DaNumeroContratosDeFactoringDaEntidade(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor, string EntidadeFactor, bool IncluiInativos)
        {
            return ContratosEntidade(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos).Rows.Count;
        }

        public bool EntidadeTemContratosDeFactoring(string TipoEntidade, string Entidade, DateTime Data, string TipoEntidadeFactor, string EntidadeFactor, bool IncluiInativos)
        {
            return DaNumeroContratosDeFactoringDaEntidade(TipoEntidade, Entidade, Data, TipoEntidadeFactor, EntidadeFactor, IncluiInativos) > 0;
        }

        public int DaNumeroPendentesDoContrato(string Contrato)
        {
            return Convert.ToInt32(Escalar("SELECT COUNT(*) FROM Pendentes WHERE ContratoFactoring = @p1", Contrato));
        }

        public int DaNumeroMovimentosDoContrato(string Contrato)
        {
            return Convert.ToInt32(Escalar("SELECT COUNT(*) FROM Historico WHERE ContratoFactoring = @p1", Contrato));
        }

        // Id of the (not cancelled) factoring transfer that moved the document (or one of its instalments) to the factor.
        public string DaIDTransferenciaFactoring(string Modulo, string Filial, string Tipodoc, int Numdoc, string Serie, int NumLinha)
        {
            return Convert.ToString(Escalar("SELECT c.Id FROM CabLiq c INNER JOIN LinhasLiq l ON l.IdCabLiq = c.Id WHERE l.ModuloOrig = @p1 AND l.FilialOrig = @p2 AND l.TipoDocOrig = @p3 AND l.NumDocOrigInt = @p4 AND l.SerieOrig = @p5"
                + " AND (@p6 = 0 OR l.NumPrestacao = @p6) AND IFNULL(c.ContratoFactoring, '') <> '' AND IFNULL(c.Anulado, 0) = 0 ORDER BY c.DataDoc DESC, c.rowid DESC LIMIT 1",
                Modulo, Filial, Tipodoc, Numdoc, Serie, NumLinha));
        }
    }
}

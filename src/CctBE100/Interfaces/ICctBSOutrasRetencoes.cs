/*
 * Declares the services for OutrasRetencoes, keyed by four strings: TipoEntidade, Entidade,
 * TipoEntidadeRetencao and EntidadeRetencao. It edits and saves BasBE100.BasBEOutraRetencao
 * objects, lists them per entity or per IdObra and TipoAuto as BasBEOutrasRetencoes, reads and
 * writes attributes, recalculates, and updates totals. The using System directive supplies the
 * Object alias used in the signatures.
 */
using System;

namespace ICctBS100
{
    // Services of OutrasRetencoes, implemented by CctBS100.CctBSOutrasRetencoes.
    public interface ICctBSOutrasRetencoes
    {
        Object DaValorAtributoLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo);
        StdBE100.StdBECampos DaValorAtributosLock(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos);
        bool Existe(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao);
        BasBE100.BasBEOutraRetencao Edita(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao);
        void Actualiza(BasBE100.BasBEOutraRetencao ObjEntidadeRetencao, string strAvisos = "");
        /// <summary>
        /// MoedaDaUEM is an int here, not a bool, and ValorTotal comes before Entidade.
        /// </summary>
        void ActualizaTotalDebito(double ValorTotal, string Entidade, double Cambio, int MoedaDaUEM);
        void Remove(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao);
        void RemoveEntidade(string TipoEntidade, string Entidade);
        /// <summary>
        /// DaCamposUtil returns StdBECampos, whereas DaDefCamposUtil further down returns
        /// StdBEDefCamposUtil; they are different types.
        /// </summary>
        StdBE100.StdBECampos DaCamposUtil();
        BasBE100.BasBEOutrasRetencoes ListaOutrasRetencoesEntidade(string TipoEntidade, string Entidade);
        BasBE100.BasBEOutrasRetencoes ListaRetencoesObra(string IdObra, string TipoAuto);
        Object DaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo);
        StdBE100.StdBECampos DaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, params string[] Atributos);
        void ActualizaValorAtributo(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, string Atributo, Object Valor);
        void ActualizaValorAtributos(string TipoEntidade, string Entidade, string TipoEntidadeRetencao, string EntidadeRetencao, StdBE100.StdBECampos Atributos);
        StdBE100.StdBEDefCamposUtil DaDefCamposUtil();
        /// <summary>
        /// When called without an argument, TotalmentePendentes is true.
        /// </summary>
        bool Recalcula(bool TotalmentePendentes = true);
        /// <summary>
        /// The four doubles are positional in the order Ret, RetPend, RetGar, RetGarPend. All four
        /// share the type double, so a misordered call still compiles.
        /// </summary>
        void ActualizaValoresTotaisRetencoes(string strModulo, string strIdHistorico, string strEstado, string strIdDoc, double dblValorRet, double dblValorRetPend, double dblValorRetGar, double dblValorRetGarPend);
    }
}

/*
 * Holds withholding lines with no computation: Valor is stored, not derived from Incidencia and
 * Percentagem. The collection's Add only forwards to the inherited Insere.
 */
namespace CctBE100
{
    // A withholding summary line of a pending item.
    public class CctBEResumoRetencao
    {
        public string EntidadeRetencao { get; set; } = "";
        public double Incidencia { get; set; }
        public double Percentagem { get; set; }
        public string TipoEntidadeRetencao { get; set; } = "";
        public string TipoRendimento { get; set; } = "";
        public int TipoRetencao { get; set; }
        public double Valor { get; set; }
    }

    public class CctBEResumoRetencoes : StdBE100.StdBEColeccao<CctBEResumoRetencao>
    {
        /// <summary>
        /// Same effect as calling Insere directly.
        /// </summary>
        public void Add(CctBEResumoRetencao item) { Insere(item); }
    }
}

// Stand-in for the platform's query result list: rows of a DataTable read through a current position.
namespace StdBE100
{
    using System.Data;
    using UpgradeHelpers.DB;

    public class StdBELista
    {
        private RecordSetHelper dataSet;

        public StdBELista(DataTable tabela)
        {
            dataSet = new RecordSetHelper(tabela);
        }

        public RecordSetHelper DataSet
        {
            get { return dataSet; }
            set
            {
                dataSet = value ?? new RecordSetHelper();
                dataSet.MoveFirst();
            }
        }

        public dynamic Valor(string coluna)
        {
            return dataSet[coluna];
        }

        public bool NoFim() { return dataSet.EOF; }

        public void Seguinte() { dataSet.MoveNext(); }

        public bool Vazia() { return dataSet.RecordCount == 0; }

        public int NumLinhas() { return dataSet.RecordCount; }
    }
}

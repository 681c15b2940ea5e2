// Stand-in for the platform's query result list: rows of its first table read through a current position.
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

        // A list over several tables (e.g. headers and their lines); rows are read from the first one.
        public StdBELista(DataSet tabelas)
        {
            var lista = new DataTable[tabelas.Tables.Count];
            tabelas.Tables.CopyTo(lista, 0);
            foreach (DataTable tabela in lista)
                tabelas.Tables.Remove(tabela);
            dataSet = new RecordSetHelper(lista);
        }

        public RecordSetHelper DataSet
        {
            get { return dataSet; }
            set
            {
                dataSet = value;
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

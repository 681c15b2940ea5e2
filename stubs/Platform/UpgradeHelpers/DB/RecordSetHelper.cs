// Stand-in for the migration library's recordset: a DataSet whose first table is read through a current position.
namespace UpgradeHelpers.DB
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;

    public class RecordSetHelper : DataSet
    {
        private int posicao;

        public RecordSetHelper(params DataTable[] tabelas)
        {
            foreach (DataTable tabela in tabelas)
                Tables.Add(tabela);
        }

        public DataTable Tabela { get { return Tables[0]; } }

        public int RecordCount { get { return Tabela.Rows.Count; } }

        public bool EOF { get { return posicao >= Tabela.Rows.Count; } }

        public FieldsHelper Fields { get { return new FieldsHelper(this); } }

        public List<FieldMetadata> FieldsMetadata
        {
            get
            {
                var lista = new List<FieldMetadata>();
                foreach (DataColumn coluna in Tabela.Columns)
                    lista.Add(new FieldMetadata(coluna));
                return lista;
            }
        }

        // Only the text fields that Fields.Append adds are set.
        public object this[string coluna]
        {
            get { return Tabela.Rows[posicao][coluna]; }
            set { Tabela.Rows[posicao][coluna] = value == null || value is DBNull ? DBNull.Value : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
        }

        public void MoveFirst() { posicao = 0; }

        public void MoveNext() { if (posicao < Tabela.Rows.Count) posicao++; }

        public void AddNew()
        {
            DataRow linha = Tabela.NewRow();
            Tabela.Rows.Add(linha);
            posicao = Tabela.Rows.Count - 1;
        }
    }

    public class FieldMetadata
    {
        public FieldMetadata(DataColumn coluna)
        {
            ColumnName = coluna.ColumnName;
            DataType = coluna.DataType;
        }

        public string ColumnName { get; }

        public Type DataType { get; }
    }

    public class FieldHelper
    {
        private readonly RecordSetHelper recordset;

        internal FieldHelper(RecordSetHelper recordset, DataColumn coluna)
        {
            this.recordset = recordset;
            FieldMetadata = new FieldMetadata(coluna);
        }

        public FieldMetadata FieldMetadata { get; }

        public object Value
        {
            get { return recordset[FieldMetadata.ColumnName]; }
        }
    }

    public class FieldsHelper : IEnumerable<FieldHelper>
    {
        private readonly RecordSetHelper recordset;

        internal FieldsHelper(RecordSetHelper recordset)
        {
            this.recordset = recordset;
        }

        // The module appends text fields only (DbType.String).
        public void Append(string nome, DbType tipo)
        {
            recordset.Tabela.Columns.Add(nome, typeof(string));
        }

        public IEnumerator<FieldHelper> GetEnumerator()
        {
            foreach (DataColumn coluna in recordset.Tabela.Columns)
                yield return new FieldHelper(recordset, coluna);
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

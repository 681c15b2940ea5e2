/*
 * Builds one SQL INSERT statement for the LinhasLiq table by copying the current record of a
 * list's recordset column by column. Amount columns are scaled by the ratio of the generated
 * pending item's ValorPendente to the record's ValorRecMoedaOrig. Instalment, transfer and history
 * identifiers come from the generated pending item, and a new GUID replaces ID. The statement is
 * returned as text for the caller to run or batch.
 */
using Microsoft.VisualBasic;
using StdBE100;
using System;
using UpgradeHelpers.DB;

namespace CctBS100
{
	public partial class CctBSPlanosPagamentos : CctBSBaseService, ICctBS100.ICctBSPlanosPagamentos
    {

		private string DevolveInsereLinhaLiq(object objPendenteGerado, StdBELista objLista, bool Remocao, double ValorRecMoedaOrig = 0.0)
		{

			string result = "";

			string
				Campos = "", Campos2 = "", CampoBase = "";
			// When this flag is set, Estado and TipoConta are taken from the generated pending
			// item instead of the copied record.
			bool PendenteGerado = m_objErpBSO.DSO.Plat.Utils.FBool(objLista.Valor("PendenteGerado"));
			double TaxaConv = m_objErpBSO.DSO.Plat.Utils.FDbl(objLista.Valor("ValorRecMoedaOrig"));
			double ValorProd = 0.0;
			// With a zero divisor the ratio stays 0, so every scaled amount is written as 0. For
			// example, ValorPendente 50 and ValorRecMoedaOrig 200 give 0.25.
			if (TaxaConv != 0)
			{
				ValorProd = Convert.ToDouble(((dynamic)objPendenteGerado).ValorPendente) / TaxaConv;
			}
			else
			{
				ValorProd = 0.0;
			}

			foreach (dynamic TmpRsField in ((RecordSetHelper)objLista.DataSet).Fields)
			{
				bool LinhasLiq = true;
				bool Inter = false;
				switch ((string)Convert.ToString(TmpRsField.FieldMetadata.ColumnName).ToUpper())
				{
					// Each amount is multiplied by the ratio. With a ratio of 0.25, a ValorOrig of
					// 400 is written as 100.
					case "VALORORIG":
					case "VALORRECMOEDAORIG":
					case "VALORPEND":
					case "VALORREC":
					case "VALORDESCONTO":
					case "VALORDESCMOEDAORIG":
					case "VALORRETENCAO":
					case "VALORRETENCAOPENDENTE":
					case "VALORRETENCAOGARANTIA":
					case "VALORRETENCAOGARANTIAPENDENTE":
					case "VALORRETRECMOEDAORIG":
					case "VALORRETGARRECMOEDAORIG":
						CampoBase = m_objErpBSO.DSO.Plat.Utils.FDbl(TmpRsField.Value).ToString();
						CampoBase = (ValorProd * double.Parse(CampoBase)).ToString();
						Inter = true;
						break;
					case "NUMPRESTACAO":
						CampoBase = Convert.ToString(((dynamic)objPendenteGerado).NumPrestacao);
						break;
					case "ESTADO":
						if (PendenteGerado)
						{
							CampoBase = Convert.ToString(((dynamic)objPendenteGerado).Estado);
						}
						else
						{
							CampoBase = Convert.ToString("" + Convert.ToString(TmpRsField.Value));
						}
						break;
					case "TIPOCONTA":
						if (PendenteGerado)
						{
							CampoBase = Convert.ToString(((dynamic)objPendenteGerado).TipoConta);
						}
						else
						{
							CampoBase = Convert.ToString("" + Convert.ToString(TmpRsField.Value));
						}
						break;
					case "NUMTRANSFERENCIA":
						CampoBase = Convert.ToString(((dynamic)objPendenteGerado).NumTransferencia);
						break;
					case "ID":
						CampoBase = m_objErpBSO.DSO.Plat.FuncoesGlobais.CriaGuid(true);
						break;
					case "IDHISTORICO":
						CampoBase = Convert.ToString(((dynamic)objPendenteGerado).IdHistorico);
						break;
					// These columns are left out of the INSERT.
					case "VERSAOULTACT":
					case "TIPODOCUMENTO":
						LinhasLiq = false;
						break;
					case "DATADOC":
					case "DATACOBRANCA":
						CampoBase = string.Format("{0:yyyy-MM-dd HH:mm:ss}", TmpRsField.Value);
						break;
					// Double and float values get SQL numeric formatting, and NULL values drop the
					// column entirely.
					default:
						if (TmpRsField.FieldMetadata.DataType == typeof(double) || TmpRsField.FieldMetadata.DataType == typeof(float))
						{
							CampoBase = m_objErpBSO.DSO.Plat.Sql.FormatSQL("@1@", m_objErpBSO.DSO.Plat.Utils.FDbl(TmpRsField.Value));
						}
						else
						{
							CampoBase = Convert.ToString(TmpRsField.Value);
						}
						if (Convert.IsDBNull(TmpRsField.Value))
						{
							LinhasLiq = false;
						}
						break;
				}
				if (LinhasLiq)
				{
					// The comma is added to both lists together, so column names and values stay
					// in matching positions.
					if (Strings.Len(Campos) > 0)
					{
						Campos = Convert.ToString(Campos + ",");
						Campos2 = Convert.ToString(Campos2 + ",");
					}
					Campos = Convert.ToString(Campos + Convert.ToString(TmpRsField.FieldMetadata.ColumnName));
					if (Inter)
					{
						// Scaled amounts swap a decimal comma for a dot, because ToString may use
						// a culture-specific separator.
						Campos2 = Convert.ToString(Campos2 + m_objErpBSO.DSO.Plat.Strings.Formata("@1@", CampoBase.Replace(',', '.')));
					}
					else
					{
						Campos2 = Convert.ToString(Campos2 + m_objErpBSO.DSO.Plat.Sql.FormatSQLExt("@1@", CampoBase));
					}
				}
			}
			// If no column qualifies, the result is an empty string. Otherwise a newline ends the
			// statement so several can be joined.
			if (Strings.Len(Campos) > 0)
			{
				result = Convert.ToString(m_objErpBSO.DSO.Plat.Strings.Formata("INSERT INTO LinhasLiq (@1@) VALUES (@2@)", Campos, Campos2) + Environment.NewLine);
			}
			return result;
		}

	}

}

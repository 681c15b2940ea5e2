using System;
using System.IO;
using CctBE100;
using CctBS100;
using ErpBS100;
using StdPlatBS100;

// The host's part: the company database made from the schema (or an existing file named on the
// command line), the ERP stand-in on it, CctBS created and joined as the ERP's
// PagamentosRecebimentos. Then one job: record a current-account heading and read it back.
string ficheiro = args.Length > 0 ? args[0] : ":memory:";
using BaseDadosSqlite baseDados = File.Exists(ficheiro)
    ? BaseDadosSqlite.Abre(ficheiro)
    : BaseDadosSqlite.Cria(ficheiro, Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
var erp = new ErpBusiness(baseDados);
var cct = new CctBS();
cct.ErpBSO = erp;
erp.PagamentosRecebimentos = cct;

// The company's VAT code that the heading names.
if (baseDados.ConsultaParametros("SELECT Iva FROM Iva WHERE Iva = @p1", "23").Rows.Count == 0)
    baseDados.ExecutaParametros("INSERT INTO Iva (Iva) VALUES (@p1)", "23");

var rubrica = new CctBERubricaCCT { Rubrica = "REC01", Descricao = "Recebimentos de clientes", Natureza = "C", IVA = "23" };
erp.PagamentosRecebimentos.RubricasCCT.Actualiza(rubrica);
Console.WriteLine($"Rubrica REC01 gravada: existe={cct.RubricasCCT.Existe("REC01")}, descrição={cct.RubricasCCT.DaDescricao("REC01")}");

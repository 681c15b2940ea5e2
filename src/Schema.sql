-- Schema of the company database (SQLite): the tables and columns the module's jobs read or write, grouped by owner.

-- ===== Other ERP modules (helper "modules") =====
-- SeriesCCT
CREATE TABLE SeriesCCT (TipoDoc TEXT NOT NULL, Serie TEXT NOT NULL, Numerador INTEGER, NumeracaoAutomatica BIT, TipoLancamento TEXT, DataInicial DATETIME, DataFinal DATETIME, SeriePorDefeito BIT, DataUltimoDoc DATETIME, PRIMARY KEY (TipoDoc, Serie));
-- SeriesVendas, SeriesCompras (the series look-up of modules V and C)
CREATE TABLE SeriesVendas (TipoDoc TEXT NOT NULL, Serie TEXT NOT NULL, TipoLancamento TEXT, PRIMARY KEY (TipoDoc, Serie));
CREATE TABLE SeriesCompras (TipoDoc TEXT NOT NULL, Serie TEXT NOT NULL, TipoLancamento TEXT, PRIMARY KEY (TipoDoc, Serie));
-- Moedas
CREATE TABLE Moedas (Moeda TEXT PRIMARY KEY, DecArredonda INTEGER, Compra FLOAT, Venda FLOAT, PertenceUEM BIT);
-- MoedasCambios
CREATE TABLE MoedasCambios (Moeda TEXT NOT NULL, Data DATETIME NOT NULL, Compra FLOAT, Venda FLOAT, PRIMARY KEY (Moeda, Data));
-- Filiais
CREATE TABLE Filiais (Filial TEXT PRIMARY KEY, Local BIT, Terminal BIT);
-- Clientes
CREATE TABLE Clientes (Cliente TEXT PRIMARY KEY, Moeda TEXT, ModoPag TEXT, CondPag TEXT, Vendedor TEXT, TotalDeb FLOAT, LimiteCredito FLOAT, OperacaoLimiteCredito INT, EntidadeAnulada BIT, CambioADataDoc BIT);
-- Fornecedores
CREATE TABLE Fornecedores (Fornecedor TEXT PRIMARY KEY, Moeda TEXT, ModoPag TEXT, CondPag TEXT, TotalDeb FLOAT, ControlaPagamentosDivida BIT, DataValidadeSegSocial DATETIME, DataValidadeFinancas DATETIME, LimiteCredito FLOAT, OperacaoLimiteCredito INT, EntidadeAnulada BIT, CambioADataDoc BIT);
-- OutrosTerceiros
CREATE TABLE OutrosTerceiros (Terceiro TEXT NOT NULL, TipoEntidade TEXT NOT NULL, Moeda TEXT, ModoPag TEXT, CondPag TEXT, Vendedor TEXT, TotalDeb FLOAT, ControlaPagamentosDivida BIT, DataValidadeSegSocial DATETIME, DataValidadeFinancas DATETIME, LimiteCredito FLOAT, OperacaoLimiteCredito INT, EntidadeAnulada BIT, CambioADataDoc BIT, PRIMARY KEY (Terceiro, TipoEntidade));
-- EntidadesPublicas
CREATE TABLE EntidadesPublicas (Entidade TEXT PRIMARY KEY, CondPag TEXT, TotalDeb FLOAT, ControlaPagamentosDivida BIT, DataValidadeSegSocial DATETIME, DataValidadeFinancas DATETIME, LimiteCredito FLOAT, OperacaoLimiteCredito INT, EntidadeAnulada BIT, CambioADataDoc BIT);
-- Socios
CREATE TABLE Socios (Socio TEXT PRIMARY KEY, CondPag TEXT);
-- CondPag
CREATE TABLE CondPag (CondPag TEXT PRIMARY KEY, Dias INTEGER);
-- Iva
CREATE TABLE Iva (Iva TEXT PRIMARY KEY);
-- LigacaoCBL
CREATE TABLE LigacaoCBL (IdDoc TEXT, Filial TEXT, Modulo TEXT, TipoDoc TEXT, Serie TEXT, NumDoc INTEGER, Ano INTEGER, Diario TEXT, NumDiario INTEGER, Data DATETIME, Estado INTEGER);
-- ParametrosComunicacao
CREATE TABLE ParametrosComunicacao (CodComunicacao TEXT PRIMARY KEY, Activo BIT);
-- EncargosBancos
CREATE TABLE EncargosBancos (ID TEXT PRIMARY KEY);
-- CabecDoc
CREATE TABLE CabecDoc (ID TEXT PRIMARY KEY, Filial TEXT, TipoDoc TEXT, Serie TEXT, NumDoc INTEGER, TipoEntidade TEXT, Entidade TEXT, DataDoc DATETIME, Moeda TEXT, TotalRetencao FLOAT, TotalRetencaoGarantia FLOAT, TotalDocumento FLOAT, TotalIva FLOAT, IDCabecMovCBL TEXT);
-- DocumentosVenda
CREATE TABLE DocumentosVenda (Documento TEXT PRIMARY KEY, Estado TEXT, Natureza TEXT);
-- Vendedores
CREATE TABLE Vendedores (Vendedor TEXT PRIMARY KEY);
-- CabecCompras
CREATE TABLE CabecCompras (ID TEXT PRIMARY KEY, Filial TEXT, TipoDoc TEXT, Serie TEXT, NumDoc INTEGER, TipoEntidade TEXT, Entidade TEXT, DataDoc DATETIME, Moeda TEXT, TotalRetencao FLOAT, TotalRetencaoGarantia FLOAT, TotalDocumento FLOAT, TotalIva FLOAT, IDCabecMovCBL TEXT);
-- DocumentosCompra
CREATE TABLE DocumentosCompra (Documento TEXT PRIMARY KEY, TipoDocumento INTEGER, LigaCC BIT, TipoConta TEXT, Estado TEXT, Natureza TEXT);
-- Bancos
CREATE TABLE Bancos (Banco TEXT PRIMARY KEY, Moeda TEXT, ModoPag TEXT, CondPag TEXT);
-- TabBancos
CREATE TABLE TabBancos (Movim TEXT PRIMARY KEY);
-- ContasBancarias
CREATE TABLE ContasBancarias (Banco TEXT PRIMARY KEY, NumeradorRemessas INTEGER);
-- CustosBancosCCT
CREATE TABLE CustosBancosCCT (ID TEXT PRIMARY KEY, Documento TEXT, Rubrica TEXT, CodIva TEXT, Selo TEXT, Valor FLOAT);
-- CabecTesouraria
CREATE TABLE CabecTesouraria (ID TEXT PRIMARY KEY, Filial TEXT, TipoDoc TEXT, Serie TEXT, NumDoc INTEGER, IDOriginal TEXT, ModuloOriginal TEXT, IDCabecMovCBL TEXT);
-- ConfiguracaoDocCBL
CREATE TABLE ConfiguracaoDocCBL (Ano INTEGER NOT NULL, Plano TEXT NOT NULL, Modulo TEXT NOT NULL, TipoDoc TEXT NOT NULL, LigaContab BIT, IntegraCCT BIT, LigacaoCBLOnLine BIT, PRIMARY KEY (Ano, Plano, Modulo, TipoDoc));
-- ConfiguracaoTabCBL
CREATE TABLE ConfiguracaoTabCBL (TipoTabela INTEGER, Entidade TEXT);
-- DiariosReservas
CREATE TABLE DiariosReservas (Ano INTEGER, Diario TEXT, NumDiario INTEGER);
-- CabecMovCBL
CREATE TABLE CabecMovCBL (ID TEXT PRIMARY KEY, Ano INTEGER, Diario TEXT, NumDiario INTEGER, Anulado BIT, IdDocOrig TEXT);
-- ParametrosCBL
CREATE TABLE ParametrosCBL (TipoLancamentoBase TEXT, PlanoOficial TEXT);
-- PlanoSelo
CREATE TABLE PlanoSelo (Ano INTEGER NOT NULL, Selo TEXT NOT NULL, PRIMARY KEY (Ano, Selo));
-- TiposOrigem
CREATE TABLE TiposOrigem (Origem TEXT, Modulo TEXT, TipoDocumento TEXT, CodigoCenario TEXT);
-- PlanosDepreciacao
CREATE TABLE PlanosDepreciacao (Plano TEXT PRIMARY KEY, Sistema BIT);
-- RegistoComunicacoes
CREATE TABLE RegistoComunicacoes (ID TEXT PRIMARY KEY, IdCabec TEXT, CodComunicacao TEXT, Modulo TEXT, IdTrans TEXT);
-- B2BTransaccoes
CREATE TABLE B2BTransaccoes (ID TEXT PRIMARY KEY, Estado INTEGER, UltEstadoRec INTEGER);

-- ===== ERP common functions (helper "erp-core") =====
-- MotivosEstorno
CREATE TABLE MotivosEstorno (Motivo TEXT PRIMARY KEY, Descricao TEXT);
-- ParametrosComunicacaoDocs
CREATE TABLE ParametrosComunicacaoDocs (CodComunicacao TEXT NOT NULL, Modulo TEXT NOT NULL, TipoDoc TEXT NOT NULL, PRIMARY KEY (CodComunicacao, Modulo, TipoDoc));
-- ===== Current-account module: data services and the module's own SQL (helper "data-services") =====
-- CategoriaItem
CREATE TABLE CategoriaItem (Categoria TEXT COLLATE NOCASE, PRIMARY KEY (Categoria));
-- DescritivosCC
CREATE TABLE DescritivosCC (DataUltimaActualizacao DATETIME, Descricao TEXT COLLATE NOCASE, IVA TEXT COLLATE NOCASE, PRIMARY KEY (Descricao));
-- RubricasCCT
CREATE TABLE RubricasCCT (DataUltimaActualizacao DATETIME, Descricao TEXT COLLATE NOCASE, IDProjecto TEXT COLLATE NOCASE, IVA TEXT COLLATE NOCASE, Natureza TEXT COLLATE NOCASE, Rubrica TEXT COLLATE NOCASE, RubricaNatInversa TEXT COLLATE NOCASE, WBSItem TEXT COLLATE NOCASE, PRIMARY KEY (Rubrica));
-- AcRubricas
CREATE TABLE AcRubricas (Rubrica TEXT COLLATE NOCASE);
-- ParametrosCCT
CREATE TABLE ParametrosCCT (AgrupaLiqPrjObra BIT DEFAULT 0, ControlaPagDividaFor INTEGER DEFAULT 0, MoedaCorrecaoMonetaria TEXT COLLATE NOCASE, NumeroCredorSEPA TEXT COLLATE NOCASE, PermitirLiqDataAnterior BIT DEFAULT 0, TipoDocReversaoFactoring TEXT COLLATE NOCASE, TipoDocTransfFactoring TEXT COLLATE NOCASE, TrataCorreccaoMonetaria BIT DEFAULT 0, TrataLiquidacoesPorDetalhe BIT DEFAULT 0);
INSERT INTO ParametrosCCT DEFAULT VALUES;
-- ImpostosSelo
CREATE TABLE ImpostosSelo (TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, ContaBancaria TEXT COLLATE NOCASE, ImpostoSelo FLOAT DEFAULT 0, PRIMARY KEY (TipoEntidade, Entidade, ContaBancaria));
-- OutrasRetencoes
CREATE TABLE OutrasRetencoes (TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, TipoEntidadeRetencao TEXT COLLATE NOCASE, EntidadeRetencao TEXT COLLATE NOCASE, PendenteAGerar TEXT COLLATE NOCASE, PendenteAGerarEstorno TEXT COLLATE NOCASE, TipoValor INTEGER DEFAULT 0, Valor FLOAT DEFAULT 0, PRIMARY KEY (TipoEntidade, Entidade, TipoEntidadeRetencao, EntidadeRetencao));
-- Mandatos
CREATE TABLE Mandatos (Mandato TEXT COLLATE NOCASE, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, IBAN TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, ValorLimite FLOAT DEFAULT 0, Activo BIT DEFAULT 1, DataAssinatura DATETIME, DataValidade DATETIME, TemMandatoOrigem BIT DEFAULT 0, PRIMARY KEY (Mandato));
-- HistoricoMandatos
CREATE TABLE HistoricoMandatos (Id TEXT COLLATE NOCASE, Mandato TEXT COLLATE NOCASE, Data DATETIME, EstadoAnterior TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, IdRemessa TEXT COLLATE NOCASE, Remessa INTEGER DEFAULT 0);
-- ContasBancariasEntidades
CREATE TABLE ContasBancariasEntidades (TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, Conta TEXT COLLATE NOCASE, IBAN TEXT COLLATE NOCASE, SWIFT TEXT COLLATE NOCASE);
-- ContratosFactoring
CREATE TABLE ContratosFactoring (Contrato TEXT COLLATE NOCASE, DataFinalPrazo DATETIME, DataInicialPrazo DATETIME, Entidade TEXT COLLATE NOCASE, EntidadeFactor TEXT COLLATE NOCASE, Inativo BIT DEFAULT 0, TipoEntidade TEXT COLLATE NOCASE, TipoEntidadeFactor TEXT COLLATE NOCASE, PRIMARY KEY (Contrato));
-- TiposConta
CREATE TABLE TiposConta (Conta TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, Bancos BIT DEFAULT 0, Clientes BIT DEFAULT 0, Consultores BIT DEFAULT 0, CredoresSubscricoesNaoLiberadas BIT DEFAULT 0, DataUltimaActualizacao DATETIME, EntidadesPublicas BIT DEFAULT 0, Fornecedores BIT DEFAULT 0, FornecedoresImobilizado BIT DEFAULT 0, Funcionarios BIT DEFAULT 0, Independentes BIT DEFAULT 0, Obrigacionistas BIT DEFAULT 0, OutrosCredores BIT DEFAULT 0, OutrosDevedores BIT DEFAULT 0, Sindicatos BIT DEFAULT 0, Socios BIT DEFAULT 0, SubscritoresCapital BIT DEFAULT 0, TipoTitulo TEXT COLLATE NOCASE, PRIMARY KEY (Conta));
-- EstadosConta
CREATE TABLE EstadosConta (TipoConta TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, RejeicaoRemessa BIT DEFAULT 0, Descricao TEXT COLLATE NOCASE, Responsabilidade BIT DEFAULT 0, PRIMARY KEY (TipoConta, Estado));
-- DocumentosCCT
CREATE TABLE DocumentosCCT (Documento TEXT COLLATE NOCASE, CalculaRetencoesEmFalta BIT DEFAULT 0, ControlaPagDivida BIT DEFAULT 0, PermiteAltAposExp BIT DEFAULT 0, PermiteDocNegativo BIT DEFAULT 0, PropostaPagamento BIT DEFAULT 0, RemessaBancaria BIT DEFAULT 0, RespeitaNaturezaRemessa BIT DEFAULT 0, LigaBNC BIT DEFAULT 0, LigaCBL BIT DEFAULT 0, MostraCBL BIT DEFAULT 0, Formato TEXT COLLATE NOCASE, TipoDocumento INTEGER DEFAULT 0, Bancos BIT DEFAULT 0, Clientes BIT DEFAULT 0, CodigoCenario TEXT COLLATE NOCASE, Consultores BIT DEFAULT 0, CredoresSubscricoesNaoLiberadas BIT DEFAULT 0, DocLiqIvaCativo TEXT COLLATE NOCASE, DocumentoAGerar TEXT COLLATE NOCASE, DocumentoEstorno TEXT COLLATE NOCASE, DocumentoLiquidacaoRetencao TEXT COLLATE NOCASE, DocumentoLiquidacaoRetencaoGarantia TEXT COLLATE NOCASE, EntidadesPublicas BIT DEFAULT 0, Estado TEXT COLLATE NOCASE, FormatoExportacao TEXT COLLATE NOCASE, Fornecedores BIT DEFAULT 0, FornecedoresImobilizado BIT DEFAULT 0, Funcionarios BIT DEFAULT 0, Independentes BIT DEFAULT 0, LiquidaRetencaoGarantiaIntroducao BIT DEFAULT 0, LiquidaRetencaoIntroducao BIT DEFAULT 0, ManterTipoContaOrigem BIT DEFAULT 0, Natureza TEXT COLLATE NOCASE, Obrigacionistas BIT DEFAULT 0, OutrosCredores BIT DEFAULT 0, OutrosDevedores BIT DEFAULT 0, PermiteEstorno BIT DEFAULT 0, SAFTTipoDocumento TEXT COLLATE NOCASE, SerieDocEstorno TEXT COLLATE NOCASE, Sindicatos BIT DEFAULT 0, Socios BIT DEFAULT 0, SubscritoresCapital BIT DEFAULT 0, SujeitoIvaCativo BIT DEFAULT 0, SujeitoRetencao BIT DEFAULT 0, SujeitoRetencaoGarantia BIT DEFAULT 0, TipoConta TEXT COLLATE NOCASE, TipoTerceiroDestino TEXT COLLATE NOCASE, TransfereTipoTerceiro BIT DEFAULT 0, PRIMARY KEY (Documento));
-- DocumentosCCContaEstado
CREATE TABLE DocumentosCCContaEstado (Documento TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, PRIMARY KEY (Documento, TipoConta, Estado));
-- PeriodosDocumentosCCT
CREATE TABLE PeriodosDocumentosCCT (Documento TEXT COLLATE NOCASE, DataInicial DATETIME, DataFinal DATETIME);
-- Historico
CREATE TABLE Historico (Id TEXT COLLATE NOCASE, IdDoc TEXT COLLATE NOCASE, TipoDoc TEXT COLLATE NOCASE, DataLiq DATETIME, Diario TEXT COLLATE NOCASE, NumDiario INTEGER DEFAULT 0, MovContab INTEGER DEFAULT 0, ContratoFactoring TEXT COLLATE NOCASE, Descricao TEXT COLLATE NOCASE, IdLinhaDoc TEXT COLLATE NOCASE, NumContribAvalista TEXT COLLATE NOCASE, DataPrevTes DATETIME, Avalista TEXT COLLATE NOCASE, B2BTrataTrans BIT DEFAULT 0, Cambio FLOAT DEFAULT 0, CambioADataDoc BIT DEFAULT 0, CambioMAlt FLOAT DEFAULT 0, CambioMBase FLOAT DEFAULT 0, CambioMoedaContaBancaria FLOAT DEFAULT 0, CBLAno INTEGER DEFAULT 0, CBLDiario TEXT COLLATE NOCASE, CBLEstado INTEGER DEFAULT 0, CBLNumDiario INTEGER DEFAULT 0, CodIva TEXT COLLATE NOCASE, ComissaoCobranca FLOAT DEFAULT 0, ComissaoCobrancaEmPercentagem BIT DEFAULT 0, CondPag TEXT COLLATE NOCASE, ContaAmortizacao TEXT COLLATE NOCASE, ContaBancaria TEXT COLLATE NOCASE, ContaDomiciliacao TEXT COLLATE NOCASE, ContraValor FLOAT DEFAULT 0, CorreccaoMonetaria FLOAT DEFAULT 0, DataDoc DATETIME, DataExtracto DATETIME, DataIntroducao DATETIME, DataUltimaActualizacao DATETIME, DataVenc DATETIME, DifArredondamento FLOAT DEFAULT 0, DifCambio FLOAT DEFAULT 0, DocImpresso BIT DEFAULT 0, EfectuaRegularizacoes BIT DEFAULT 0, Entidade TEXT COLLATE NOCASE, EntidadeComercial TEXT COLLATE NOCASE, EntidadeDestino TEXT COLLATE NOCASE, EntidadeRemessa TEXT COLLATE NOCASE, EspacoFiscal INTEGER DEFAULT 0, EstadoActual TEXT COLLATE NOCASE, Filial TEXT COLLATE NOCASE, IDCabecMovCbl TEXT COLLATE NOCASE, IdCessao TEXT COLLATE NOCASE, IDDocB2B TEXT COLLATE NOCASE, IdMovCBL TEXT COLLATE NOCASE, IDObra TEXT COLLATE NOCASE, IdPlano TEXT COLLATE NOCASE, ImpostoSelo FLOAT DEFAULT 0, ImpostoSeloLivrancas FLOAT DEFAULT 0, JurosPostecipados FLOAT DEFAULT 0, ModoPag TEXT COLLATE NOCASE, Modulo TEXT COLLATE NOCASE, Moeda TEXT COLLATE NOCASE, MoedaContaBancaria TEXT COLLATE NOCASE, MoedaDaUEM BIT DEFAULT 0, NIB TEXT COLLATE NOCASE, NumAceite TEXT COLLATE NOCASE, NumAvisosVenc INTEGER DEFAULT 0, NumContribuinteAvalista TEXT COLLATE NOCASE, NumDoc TEXT COLLATE NOCASE, NumDocInt INTEGER DEFAULT 0, NumPagamento INTEGER DEFAULT 0, NumPrestacao INTEGER DEFAULT 0, NumRemessa TEXT COLLATE NOCASE, NumTransferencia INTEGER DEFAULT 0, Observacoes TEXT COLLATE NOCASE, Origem TEXT COLLATE NOCASE, PercentagemRetencao FLOAT DEFAULT 0, Plafond FLOAT DEFAULT 0, Portes FLOAT DEFAULT 0, Posto TEXT COLLATE NOCASE, RegimeIvaReembolsos INTEGER DEFAULT 0, RespCobranca TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, TaxaJuroAnual FLOAT DEFAULT 0, TipoConta TEXT COLLATE NOCASE, TipoContaDestino TEXT COLLATE NOCASE, TipoEntidade TEXT COLLATE NOCASE, TipoEntidadeComercial TEXT COLLATE NOCASE, TipoEntidadeDestino TEXT COLLATE NOCASE, TipoLancamento TEXT COLLATE NOCASE, TipoMov TEXT COLLATE NOCASE, TipoOperacao INTEGER DEFAULT 0, TipoTerceiro TEXT COLLATE NOCASE, TotalAdiantamentos FLOAT DEFAULT 0, TotalIva FLOAT DEFAULT 0, TotalRecargo FLOAT DEFAULT 0, TransferenciaEstado BIT DEFAULT 0, Utilizador TEXT COLLATE NOCASE, ValorAmortizacao FLOAT DEFAULT 0, ValorDesconto FLOAT DEFAULT 0, ValorOrig FLOAT DEFAULT 0, ValorRetencao FLOAT DEFAULT 0, ValorRetencaoGarantia FLOAT DEFAULT 0, ValorTotal FLOAT DEFAULT 0, Vendedor TEXT COLLATE NOCASE, WBSItem TEXT COLLATE NOCASE, PRIMARY KEY (Filial, Modulo, TipoDoc, Serie, NumDocInt, NumPrestacao, NumTransferencia));
-- Pendentes
CREATE TABLE Pendentes (IdHistorico TEXT COLLATE NOCASE, TipoDoc TEXT COLLATE NOCASE, Filial TEXT COLLATE NOCASE, Modulo TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, NumDocInt INTEGER DEFAULT 0, NumPrestacao INTEGER DEFAULT 0, NumTransferencia INTEGER DEFAULT 0, Estado TEXT COLLATE NOCASE, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, ContratoFactoring TEXT COLLATE NOCASE, ValorPendente FLOAT DEFAULT 0, ValorTotal FLOAT DEFAULT 0, ValorRetencao FLOAT DEFAULT 0, ValorRetencaoPendente FLOAT DEFAULT 0, ValorRetencaoGarantia FLOAT DEFAULT 0, ValorRetencaoGarantiaPendente FLOAT DEFAULT 0, TotalIva FLOAT DEFAULT 0, TotalRecargo FLOAT DEFAULT 0, Cambio FLOAT DEFAULT 0, CambioADataDoc BIT DEFAULT 0, CambioMAlt FLOAT DEFAULT 0, CambioMBase FLOAT DEFAULT 0, CBLAno INTEGER DEFAULT 0, CBLDiario TEXT COLLATE NOCASE, CBLEstado INTEGER DEFAULT 0, CBLNumDiario INTEGER DEFAULT 0, CodIva TEXT COLLATE NOCASE, CondPag TEXT COLLATE NOCASE, ContaBancaria TEXT COLLATE NOCASE, ContaDomiciliacao TEXT COLLATE NOCASE, DataDoc DATETIME, DataIntroducao DATETIME, DataPrevTes DATETIME, DataUltimaActualizacao DATETIME, DataVenc DATETIME, EntidadeComercial TEXT COLLATE NOCASE, EspacoFiscal INTEGER DEFAULT 0, IDCabecMovCbl TEXT COLLATE NOCASE, IdCessao TEXT COLLATE NOCASE, IDItem TEXT COLLATE NOCASE, IDLinhaDoc TEXT COLLATE NOCASE, IdMovCBL TEXT COLLATE NOCASE, IDObra TEXT COLLATE NOCASE, IdPlano TEXT COLLATE NOCASE, ModoPag TEXT COLLATE NOCASE, Moeda TEXT COLLATE NOCASE, MoedaDaUEM BIT DEFAULT 0, NumAvisosVenc INTEGER DEFAULT 0, NumDoc TEXT COLLATE NOCASE, NumPagamento INTEGER DEFAULT 0, NumRemessa TEXT COLLATE NOCASE, Observacoes TEXT COLLATE NOCASE, Origem TEXT COLLATE NOCASE, PercentagemRetencao FLOAT DEFAULT 0, Posto TEXT COLLATE NOCASE, RegimeIvaReembolsos INTEGER DEFAULT 0, RespCobranca TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, TipoDocLiq TEXT COLLATE NOCASE, TipoEntidadeComercial TEXT COLLATE NOCASE, TipoLancamento TEXT COLLATE NOCASE, TipoOperacao INTEGER DEFAULT 0, TipoTerceiro TEXT COLLATE NOCASE, Utilizador TEXT COLLATE NOCASE, Vendedor TEXT COLLATE NOCASE, WBSItem TEXT COLLATE NOCASE, Avalista TEXT COLLATE NOCASE, CambioMoedaContaBancaria FLOAT DEFAULT 0, ComissaoCobranca FLOAT DEFAULT 0, ComissaoCobrancaEmPercentagem BIT DEFAULT 0, ContraValor FLOAT DEFAULT 0, EntidadeRemessa TEXT COLLATE NOCASE, ImpostoSelo FLOAT DEFAULT 0, ImpostoSeloLivrancas FLOAT DEFAULT 0, JurosPostecipados FLOAT DEFAULT 0, MoedaContaBancaria TEXT COLLATE NOCASE, NIB TEXT COLLATE NOCASE, NumAceite TEXT COLLATE NOCASE, NumContribuinteAvalista TEXT COLLATE NOCASE, NumContribAvalista TEXT COLLATE NOCASE, Plafond FLOAT DEFAULT 0, Portes FLOAT DEFAULT 0, TaxaJuroAnual FLOAT DEFAULT 0);
-- The pending item of a history row of a module other than M and L: made with the row (a transfer's is made by the module), in the state its
-- document type has in that module, and dropped with it.
CREATE TRIGGER HistoricoInserePendente AFTER INSERT ON Historico WHEN NEW.Modulo NOT IN ('M', 'L') AND NEW.NumTransferencia = 0 BEGIN
INSERT INTO Pendentes (IdHistorico, Estado, ValorPendente, ValorRetencaoPendente, ValorRetencaoGarantiaPendente, TipoDoc, Filial, Modulo, Serie, NumDocInt, NumPrestacao, NumTransferencia, TipoEntidade, Entidade, ContratoFactoring, ValorTotal, ValorRetencao, ValorRetencaoGarantia, TotalIva, TotalRecargo, Cambio, CambioADataDoc, CambioMAlt, CambioMBase, CBLAno, CBLDiario, CBLEstado, CBLNumDiario, CodIva, CondPag, ContaBancaria, ContaDomiciliacao, DataDoc, DataIntroducao, DataPrevTes, DataUltimaActualizacao, DataVenc, EntidadeComercial, EspacoFiscal, IDCabecMovCbl, IdCessao, IDLinhaDoc, IdMovCBL, IDObra, IdPlano, ModoPag, Moeda, MoedaDaUEM, NumAvisosVenc, NumDoc, NumPagamento, NumRemessa, Observacoes, Origem, PercentagemRetencao, Posto, RegimeIvaReembolsos, RespCobranca, TipoConta, TipoEntidadeComercial, TipoLancamento, TipoOperacao, TipoTerceiro, Utilizador, Vendedor, WBSItem, Avalista, CambioMoedaContaBancaria, ComissaoCobranca, ComissaoCobrancaEmPercentagem, ContraValor, EntidadeRemessa, ImpostoSelo, ImpostoSeloLivrancas, JurosPostecipados, MoedaContaBancaria, NIB, NumAceite, NumContribuinteAvalista, NumContribAvalista, Plafond, Portes, TaxaJuroAnual)
SELECT Id, COALESCE(CASE Modulo WHEN 'V' THEN (SELECT Estado FROM DocumentosVenda WHERE Documento = H.TipoDoc) WHEN 'C' THEN (SELECT Estado FROM DocumentosCompra WHERE Documento = H.TipoDoc)
ELSE (SELECT Estado FROM DocumentosCCT WHERE Documento = H.TipoDoc) END, EstadoActual), ValorTotal, ValorRetencao, ValorRetencaoGarantia, TipoDoc, Filial, Modulo, Serie, NumDocInt, NumPrestacao, NumTransferencia, TipoEntidade, Entidade, ContratoFactoring, ValorTotal, ValorRetencao, ValorRetencaoGarantia, TotalIva, TotalRecargo, Cambio, CambioADataDoc, CambioMAlt, CambioMBase, CBLAno, CBLDiario, CBLEstado, CBLNumDiario, CodIva, CondPag, ContaBancaria, ContaDomiciliacao, DataDoc, DataIntroducao, DataPrevTes, DataUltimaActualizacao, DataVenc, EntidadeComercial, EspacoFiscal, IDCabecMovCbl, IdCessao, IDLinhaDoc, IdMovCBL, IDObra, IdPlano, ModoPag, Moeda, MoedaDaUEM, NumAvisosVenc, NumDoc, NumPagamento, NumRemessa, Observacoes, Origem, PercentagemRetencao, Posto, RegimeIvaReembolsos, RespCobranca, TipoConta, TipoEntidadeComercial, TipoLancamento, TipoOperacao, TipoTerceiro, Utilizador, Vendedor, WBSItem, Avalista, CambioMoedaContaBancaria, ComissaoCobranca, ComissaoCobrancaEmPercentagem, ContraValor, EntidadeRemessa, ImpostoSelo, ImpostoSeloLivrancas, JurosPostecipados, MoedaContaBancaria, NIB, NumAceite, NumContribuinteAvalista, NumContribAvalista, Plafond, Portes, TaxaJuroAnual FROM Historico H WHERE rowid = NEW.rowid;
END;
CREATE TRIGGER HistoricoRemovePendente AFTER DELETE ON Historico WHEN OLD.Modulo NOT IN ('M', 'L') BEGIN DELETE FROM Pendentes WHERE IdHistorico = OLD.Id; END;
-- LinhasPendentes
CREATE TABLE LinhasPendentes (Id TEXT COLLATE NOCASE, IdHistorico TEXT COLLATE NOCASE);
-- ResumoRetencao
CREATE TABLE ResumoRetencao (IdHistorico TEXT COLLATE NOCASE, EntidadeRetencao TEXT COLLATE NOCASE, TipoEntidadeRetencao TEXT COLLATE NOCASE, TipoRendimento TEXT COLLATE NOCASE, Valor FLOAT DEFAULT 0, Percentagem FLOAT DEFAULT 0, Incidencia FLOAT DEFAULT 0, TipoRetencao INTEGER DEFAULT 0, TipoCalculo INTEGER DEFAULT 0, ObraId TEXT COLLATE NOCASE, TipoAuto TEXT COLLATE NOCASE);
-- ResumoRetencaoLiq
CREATE TABLE ResumoRetencaoLiq (IdLinhaLiq TEXT COLLATE NOCASE, TipoRetencao INTEGER DEFAULT 0, Valor FLOAT DEFAULT 0);
-- CabLiq
CREATE TABLE CabLiq (Id TEXT COLLATE NOCASE, Filial TEXT COLLATE NOCASE, TipoDoc TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, NumDoc INTEGER DEFAULT 0, DataDoc DATETIME, TipoOperacao TEXT COLLATE NOCASE, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, ContaBancaria TEXT COLLATE NOCASE, NumRemessa INTEGER DEFAULT 0, Anulado BIT DEFAULT 0, Estorno BIT DEFAULT 0, MotivoAnulacao TEXT COLLATE NOCASE, Observacoes TEXT COLLATE NOCASE, Assinatura TEXT COLLATE NOCASE, VersaoUltAct TEXT COLLATE NOCASE, DataUltimaActualizacao DATETIME, ContratoFactoring TEXT COLLATE NOCASE, TipoContaDestino TEXT COLLATE NOCASE, EstadoDestino TEXT COLLATE NOCASE, Moeda TEXT COLLATE NOCASE, IDCabecMovCbl TEXT COLLATE NOCASE, Modulo TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, TipoEntidadeDestino TEXT COLLATE NOCASE, EntidadeDestino TEXT COLLATE NOCASE, TipoTerceiroDestino TEXT COLLATE NOCASE, MantemEntidadePendentes BIT DEFAULT 0, ManterTipoContaOrigem BIT DEFAULT 0, TransferenciaEstado BIT DEFAULT 0, FolhaVenc INTEGER DEFAULT 0, MoedaDaUEM BIT DEFAULT 0, Cambio FLOAT DEFAULT 0, CambioMBase FLOAT DEFAULT 0, CambioMAlt FLOAT DEFAULT 0, CorreccaoMonetaria INTEGER DEFAULT 0, TotalDoc FLOAT DEFAULT 0, DifCambio FLOAT DEFAULT 0, DifArredondamento FLOAT DEFAULT 0, ValorRetencao FLOAT DEFAULT 0, ValorRetencaoGarantia FLOAT DEFAULT 0, TipoLancamento TEXT COLLATE NOCASE, IDObra TEXT COLLATE NOCASE, WBSItem TEXT COLLATE NOCASE, IDLinhaDoc TEXT COLLATE NOCASE, CBLDiario TEXT COLLATE NOCASE, CBLNumDiario INTEGER DEFAULT 0, CBLEstado INTEGER DEFAULT 0, CBLAno INTEGER DEFAULT 0, Utilizador TEXT COLLATE NOCASE, EntidadeFinanceira TEXT COLLATE NOCASE, FormatoMagnetico TEXT COLLATE NOCASE, GeradoMagnetico BIT DEFAULT 0, B2BTrataTrans BIT DEFAULT 0, IDDocB2B TEXT COLLATE NOCASE, Avalista TEXT COLLATE NOCASE, NIB TEXT COLLATE NOCASE, NumAceite TEXT COLLATE NOCASE, NumContribuinteAvalista TEXT COLLATE NOCASE, ComissaoCobranca FLOAT DEFAULT 0, ComissaoCobrancaEmPercentagem BIT DEFAULT 0, ImpostoSelo FLOAT DEFAULT 0, ImpostoSeloLivrancas FLOAT DEFAULT 0, JurosPostecipados FLOAT DEFAULT 0, Plafond FLOAT DEFAULT 0, Portes FLOAT DEFAULT 0, TaxaJuroAnual FLOAT DEFAULT 0, ContaAmortizacao TEXT COLLATE NOCASE, DocImpresso BIT DEFAULT 0, EfectuaRegularizacoes BIT DEFAULT 0, ModoPag TEXT COLLATE NOCASE, Posto TEXT COLLATE NOCASE, ValorAmortizacao FLOAT DEFAULT 0, ValorRec FLOAT DEFAULT 0, PRIMARY KEY (Filial, TipoDoc, Serie, NumDoc));
-- LinhasLiq
CREATE TABLE LinhasLiq (Id TEXT COLLATE NOCASE, IdCabLiq TEXT COLLATE NOCASE, NumLinha INTEGER DEFAULT 0, Filial TEXT COLLATE NOCASE, TipoDoc TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, NumDoc INTEGER DEFAULT 0, DataDoc DATETIME, IdHistorico TEXT COLLATE NOCASE, FilialOrig TEXT COLLATE NOCASE, ModuloOrig TEXT COLLATE NOCASE, TipoDocOrig TEXT COLLATE NOCASE, SerieOrig TEXT COLLATE NOCASE, NumDocOrig TEXT COLLATE NOCASE, NumDocOrigInt INTEGER DEFAULT 0, DataDocOrig DATETIME, NumPrestacao INTEGER DEFAULT 0, NumTransferencia INTEGER DEFAULT 0, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, PendenteGerado BIT DEFAULT 0, Mandato TEXT COLLATE NOCASE, ValorRec FLOAT DEFAULT 0, ContratoFactoring TEXT COLLATE NOCASE, IdMovCBLOrig TEXT COLLATE NOCASE, ModoPag TEXT COLLATE NOCASE, DataVencimento DATETIME, MoedaDocOrig TEXT COLLATE NOCASE, MoedaDaUEMDocOrig BIT DEFAULT 0, CambioDocOrig FLOAT DEFAULT 0, CambioMBaseDocOrig FLOAT DEFAULT 0, CambioMAltDocOrig FLOAT DEFAULT 0, CorreccaoMonetaria INTEGER DEFAULT 0, ValorOrig FLOAT DEFAULT 0, ValorDesconto FLOAT DEFAULT 0, ValorRetencao FLOAT DEFAULT 0, ValorRetencaoPendente FLOAT DEFAULT 0, ValorRetencaoGarantia FLOAT DEFAULT 0, ValorRetencaoGarantiaPendente FLOAT DEFAULT 0, ValorRetTransfMoedaOrig FLOAT DEFAULT 0, ValorRetGarTransfMoedaOrig FLOAT DEFAULT 0, TransfereEntidade BIT DEFAULT 0, IDObra TEXT COLLATE NOCASE, WBSItem TEXT COLLATE NOCASE, DataVenc DATETIME, Moeda TEXT COLLATE NOCASE, MoedaDaUEM BIT DEFAULT 0, Cambio FLOAT DEFAULT 0, CambioMBase FLOAT DEFAULT 0, CambioMAlt FLOAT DEFAULT 0, ContaDomiciliacao TEXT COLLATE NOCASE, ContaBancosOrig TEXT COLLATE NOCASE, Valor FLOAT DEFAULT 0, ValorRecMoedaOrig FLOAT DEFAULT 0, ValorPend FLOAT DEFAULT 0, CambioLiq FLOAT DEFAULT 0, CambioMBaseLiq FLOAT DEFAULT 0, CambioMAltLiq FLOAT DEFAULT 0);
-- LinhasLiqDetalhe
CREATE TABLE LinhasLiqDetalhe (IdCabLiq TEXT COLLATE NOCASE, IdLinhaLiq TEXT COLLATE NOCASE, Descricao TEXT COLLATE NOCASE, Valor FLOAT DEFAULT 0);
-- RastreabilidadeEstornos
CREATE TABLE RastreabilidadeEstornos (Id TEXT COLLATE NOCASE, IdDocOrigem TEXT COLLATE NOCASE, IdDocDestino TEXT COLLATE NOCASE);
-- HistoricoPropostaPagamento
CREATE TABLE HistoricoPropostaPagamento (ID TEXT COLLATE NOCASE, IdCabLiq TEXT COLLATE NOCASE, NumTranferencia INTEGER DEFAULT 0, ContaDestino TEXT COLLATE NOCASE, EstadoDestino TEXT COLLATE NOCASE, Utilizador TEXT COLLATE NOCASE, MotivoRejeicao TEXT COLLATE NOCASE, DataGravacao DATETIME, EmAprovacao BIT DEFAULT 0, PRIMARY KEY (ID));
-- HistoricoPropostaPagamentoLinhas
CREATE TABLE HistoricoPropostaPagamentoLinhas (IdHistoricoProposta TEXT COLLATE NOCASE, IdHistoricoPendente TEXT COLLATE NOCASE, Observacoes TEXT COLLATE NOCASE);
-- CabecPlanosPagamentos
CREATE TABLE CabecPlanosPagamentos (Id TEXT COLLATE NOCASE, NumPlano INTEGER DEFAULT 0, Estado INTEGER DEFAULT 0, Cancelado BIT DEFAULT 0, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, Moeda TEXT COLLATE NOCASE, Total FLOAT DEFAULT 0, DataUltimaActualizacao DATETIME, Utilizador TEXT COLLATE NOCASE, PRIMARY KEY (NumPlano));
-- DocsPlanosPagamentos
CREATE TABLE DocsPlanosPagamentos (IdPlano TEXT COLLATE NOCASE, IdDocumento TEXT COLLATE NOCASE, TipoDoc TEXT COLLATE NOCASE, Id TEXT COLLATE NOCASE, IdHistorico TEXT COLLATE NOCASE, NumPrestacao INTEGER DEFAULT 0, NumTransferencia INTEGER DEFAULT 0, Modulo TEXT COLLATE NOCASE, Filial TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, NumDoc INTEGER DEFAULT 0, TipoEntidade TEXT COLLATE NOCASE, Entidade TEXT COLLATE NOCASE, Moeda TEXT COLLATE NOCASE, TipoConta TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE, DataVenc DATETIME, DataPrevTes DATETIME, ModoPag TEXT COLLATE NOCASE, ValorTotal FLOAT DEFAULT 0, ValorPendente FLOAT DEFAULT 0, IdPlanoAnt TEXT COLLATE NOCASE, NumPagamentoAnt INTEGER DEFAULT 0);
-- LinhasPlanosPagamentos
CREATE TABLE LinhasPlanosPagamentos (IdPlano TEXT COLLATE NOCASE, NumPagamento INTEGER DEFAULT 0, DataVenc DATETIME, DataPrevTes DATETIME, ModoPag TEXT COLLATE NOCASE, Valor FLOAT DEFAULT 0, IdLinhaTesChq TEXT COLLATE NOCASE, NumeroChq TEXT COLLATE NOCASE);
-- PendentesPlanosPagamentos
CREATE TABLE PendentesPlanosPagamentos (IdPlano TEXT COLLATE NOCASE, NumPagamento INTEGER DEFAULT 0, IdDocumento TEXT COLLATE NOCASE, NumPrestacao INTEGER DEFAULT 0, NumTransferencia INTEGER DEFAULT 0, IdHistorico TEXT COLLATE NOCASE, ValorPendente FLOAT DEFAULT 0, TipoDoc TEXT COLLATE NOCASE, Id TEXT COLLATE NOCASE, NumPrestacaoAnt INTEGER DEFAULT 0, NumTransferenciaAnt INTEGER DEFAULT 0, ValorTotal FLOAT DEFAULT 0, Modulo TEXT COLLATE NOCASE, Filial TEXT COLLATE NOCASE, Serie TEXT COLLATE NOCASE, NumDoc INTEGER DEFAULT 0, TipoConta TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE);
-- LinhasTesouraria
CREATE TABLE LinhasTesouraria (Id TEXT COLLATE NOCASE, IdCabecTesouraria TEXT COLLATE NOCASE);
-- Movimentos
CREATE TABLE Movimentos (Id TEXT COLLATE NOCASE, IdCabec TEXT COLLATE NOCASE, Valor FLOAT DEFAULT 0, Natureza TEXT COLLATE NOCASE, IdHistPendenteCCT TEXT COLLATE NOCASE, IdApuraMBase TEXT COLLATE NOCASE, IdApuraMAlt TEXT COLLATE NOCASE);
-- CabecDocPagamentos
CREATE TABLE CabecDocPagamentos (DocID TEXT COLLATE NOCASE);
-- ContasCorrentesRHP
CREATE TABLE ContasCorrentesRHP (Pendente TEXT COLLATE NOCASE);
-- LinhasDoc
CREATE TABLE LinhasDoc (IdCabecDoc TEXT COLLATE NOCASE, IdLinhaEstorno TEXT COLLATE NOCASE);
-- CabecDocStatus
CREATE TABLE CabecDocStatus (IdCabecDoc TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE);
-- LinhasCompras
CREATE TABLE LinhasCompras (IdCabecCompras TEXT COLLATE NOCASE, IdLinhaEstorno TEXT COLLATE NOCASE);
-- CabecComprasStatus
CREATE TABLE CabecComprasStatus (IdCabecCompras TEXT COLLATE NOCASE, Estado TEXT COLLATE NOCASE);
-- CabecStk
CREATE TABLE CabecStk (IDCabecMovCBL TEXT COLLATE NOCASE);
-- FechosMesCabec
CREATE TABLE FechosMesCabec (IDCabecMovCBL TEXT COLLATE NOCASE);
-- CabecInternos
CREATE TABLE CabecInternos (IDCabecMovCBL TEXT COLLATE NOCASE);
-- V_SEPATotalPorEntidade
CREATE VIEW V_SEPATotalPorEntidade AS SELECT l.Mandato, l.ValorRec AS ValorTotal, l.ValorDesconto, l.ValorRetencao, l.ValorRetencaoGarantia FROM LinhasLiq l INNER JOIN CabLiq c ON c.Id = l.IdCabLiq WHERE IFNULL(l.Mandato, '') <> '' AND l.PendenteGerado = 1 AND IFNULL(c.Anulado, 0) = 0;

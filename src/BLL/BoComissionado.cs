/*
 * Manages comissionados and their links to promotoras. Most methods are one-call pass-throughs to
 * a new DAL.DispatcherComissionado. Inclusion and alteration instead group several writes into one
 * DispatcherTransacionalJD that holds a comissionado dispatcher and a rule dispatcher. In that
 * transaction the comissionado row is written and its promotora links are rebuilt. When a positive
 * linked comissionado code is given, InserirVinculosComissionados also copies the table entries of
 * the linked comissionado's current rules onto the chosen promotoras. Any exception rolls all of
 * this back and is rethrown as MsgErroException carrying the original message.
 */
using IXTEREN.Cmss.DML;
using IXTEREN.Padrao.Interfaces;
using IXTEREN.Padrao.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IXTEREN.Util.DML;
using System.Xml.Xsl;
using IXTEREN.Dados;
using NLog;

namespace IXTEREN.Cmss.BLL
{
    public class BoComissionado : IExtrairDadosCSV
    {
		/// <summary>
		/// Shared NLog logger, used only for the debug traces written while copying rule tables in
		/// InserirVinculosComissionados.
		/// </summary>
		private static readonly Logger _Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Consultar lista de comissionado poor status
		/// </summary>
		/// <returns></returns>
		public Comissionados ConsultarListaComissionado(TiposCmss.Status pStatus)
		{
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarListaComissionado(pStatus);
		}

		/// <summary>
		/// Consultar Comissionados, paginado.
		/// </summary>
		/// <returns></returns>
		public Comissionados ConsultarComissionado_ListaPaginada(string pNomeComissionado, string pCNPJComissionado, TiposCmss.TipoComissionado pTipoComissionado, TiposCmss.Status pStatus, int pStartRow, int pMaxRows)
		{
			// pStartRow and pMaxRows go to the dispatcher unchanged; pair this with
			// ConsultarComissionado_QdeListaPaginada using the same four filters to get the total
			// row count for the pager.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarComissionado_ListaPaginada(pNomeComissionado, pCNPJComissionado, pTipoComissionado, pStatus, pStartRow, pMaxRows);
		}

		/// <summary>
		/// Consultar quantidade total de linhas de Comissionados
		/// </summary>
		/// <returns></returns>
		public int ConsultarComissionado_QdeListaPaginada(string pNomeComissionado, string pCNPJComissionado, TiposCmss.TipoComissionado pTipoComissionado, TiposCmss.Status pStatus)
		{
			// Takes exactly the filters of the paged list without the paging values, so the count
			// it returns describes the same result set.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarComissionado_QtdListaPaginada(pNomeComissionado, pCNPJComissionado, pTipoComissionado, pStatus);
		}

		/// <summary>
		/// Consultar Comissionado Promotora
		/// </summary>
		/// <returns></returns>
		public Comissionados ConsultarComissionadoPromotora(int pCodigoBackOffice, int pCodigoPromotora)
		{
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarComissionadoPromotora(pCodigoBackOffice, pCodigoPromotora);
		}

		/// <summary>
		/// Consultar Lista de Comissionado Promotora, de um determinado broker ou backoffice
		/// </summary>
		/// <param name="pTipoBackOffice"></param>
		/// <param name="pCodigoPromotora"></param>
		/// <returns></returns>
		public Comissionados ConsultarListaComissionadoPromotora(TiposCmss.TipoBackOffice pTipoBackOffice, int pCodigoPromotora)
		{
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarListaComissionadoPromotora(pTipoBackOffice, pCodigoPromotora);
		}

		/// <summary>
		/// Verifica a existencia do comissionado pelo código do backoffice
		/// </summary>
		/// <param name="pCodigoBackOffice"></param>
		/// <returns></returns>
		public bool ExisteComissionadoBackOffice(int pCodigoBackOffice)
		{
			// Answers whether any comissionado exists for the back-office code; the lookup itself
			// is done by the dispatcher.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ExisteComissionadoBackOffice(pCodigoBackOffice);
		}

		/// <summary>
		/// Consultar um comissionado
		/// </summary>
		/// <param name="pCodigoComissionado"></param>
		/// <returns></returns>
		public Comissionado ConsultarComissionado(int pCodigoComissionado)
		{
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarComissionado(pCodigoComissionado);
		}

		/// <summary>
		/// Consultar promotoras do comissionado
		/// </summary>
		/// <param name="pCodigoComissionado"></param>
		/// <returns></returns>
		public CmssPromotoras ConsultarPromotorasComissionado(int pCodigoComissionado)
		{
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.ConsultarPromotorasComissionado(pCodigoComissionado);
		}

		/// <summary>
		/// Alterar Status do Comissionado
		/// </summary>
		/// <param name="pStatus"></param>
		public void AlterarStatus(int pCodigoComissionado, bool pStatus)
		{
            // The boolean status is forwarded as is; no other comissionado data is touched.
            DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			dspComissionado.AlterarStatus(pCodigoComissionado, pStatus);
		}

		/// <summary>
		/// Incluir um Comissinado 
		/// </summary>
		/// <param name="pNomeComissionado"></param>
		/// <param name="pNumeroBanco"></param>
		/// <param name="pNumeroAgencia"></param>
		/// <param name="pNumeroConta"></param>
		/// <param name="pContaDV"></param>
		/// <param name="pTaxaIR"></param>
		/// <param name="pTaxaISS"></param>
		public void IncluirComissionado(string pNomeComissionado, 
			string pCNPJ, string pNumeroBanco, string pNumeroAgencia, string pNumeroConta, string pContaDV, double pTaxaIR, double pTaxaISS, TiposCmss.TipoComissionado pTipoComissionado,
            int pCodigoComissionadoMaster, string pLoginUsuario, CmssPromotoras pPromotoras, TiposCmss.TipoChavePix pTipoChavePix, TipoContaBancaria pTipoContaBancaria, bool pBloqueiaPagamento, string pObservacao,
            TiposCmss.TipoFechamentoComissao pTipoFechamento, int pCodigoComissionadoVinculo)
		{
			// Both data dispatchers are registered with the transactional dispatcher before
			// BeginTrans, so every write below belongs to the one transaction that Commit or
			// Rollback later closes.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			DAL.DispatcherRegraComissao dspRegra = new();
			DAL.DispatcherTransacionalJD dspTransacao = new DAL.DispatcherTransacionalJD();

			dspTransacao.AddDispatcher(dspComissionado);
			dspTransacao.AddDispatcher(dspRegra);
			dspTransacao.BeginTrans();	

			try
			{
				// The new comissionado code returned here is the key used for each promotora link
				// inserted next.
				int CodigoComissionado = dspComissionado.IncluirComissionado(pNomeComissionado, pCNPJ,
				  pNumeroBanco, pNumeroAgencia, pNumeroConta, pContaDV, pTaxaIR, pTaxaISS, pTipoComissionado, pCodigoComissionadoMaster, pLoginUsuario, 
				  pTipoChavePix, pTipoContaBancaria, pBloqueiaPagamento, pObservacao, pTipoFechamento, pCodigoComissionadoVinculo);

				// An empty collection inserts no links; a null one throws inside the try, which
				// rolls the inclusion back and surfaces as MsgErroException.
				foreach (CmssPromotora obj in pPromotoras)
				{
					dspComissionado.IncluirComissionadoPromotora(obj.CodigoBackOffice, CodigoComissionado, obj.CodigoPromotora, obj.NomePromotora);
                }

				// Zero or a negative code means no linked comissionado, so no rule tables are
				// copied.
				if (pCodigoComissionadoVinculo > 0)
				{
					this.InserirVinculosComissionados(dspRegra, pCodigoComissionadoVinculo, pPromotoras);
				}

                // Commit runs only after the row, every link and any copied tables have been
                // written.
                dspTransacao.Commit();
			}
			catch (Exception ex)
			{
				// Rollback discards all writes made through both registered dispatchers; only the
				// caught exception's message is kept, appended to a fixed prefix.
				dspTransacao.Rollback();
				throw new MsgErroException("Erro na inclusão do Comissionado: " + ex.Message);
			}
		}

		public void AlterarComissionado(int pCodigoComissionado, string pNomeComissionado, string pCNPJ,
            string pNumeroBanco, string pNumeroAgencia, string pNumeroConta, string pContaDV, double pTaxaIR, double pTaxaISS,
            TiposCmss.TipoComissionado pTipoComissionado, int pCodigoComissionadoMaster, string pLoginUsuario, CmssPromotoras pPromotoras,
            TiposCmss.TipoChavePix pTipoChavePix, TipoContaBancaria pTipoContaBancaria, bool pBloqueiaPagamento, string pObservacao,
            TiposCmss.TipoFechamentoComissao pTipoFechamento, int pCodigoComissionadoVinculo)
		{
			// Same transaction layout as IncluirComissionado, but the existing comissionado code
			// is updated instead of a new one being created.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
            DAL.DispatcherRegraComissao dspRegra = new();
            DAL.DispatcherTransacionalJD dspTransacao = new DAL.DispatcherTransacionalJD();

            dspTransacao.AddDispatcher(dspComissionado);
            dspTransacao.AddDispatcher(dspRegra);
            dspTransacao.BeginTrans();

            try
            {
                dspComissionado.AlterarComissionado(pCodigoComissionado, pNomeComissionado, pCNPJ,
                  pNumeroBanco, pNumeroAgencia, pNumeroConta, pContaDV, pTaxaIR, pTaxaISS, pTipoComissionado, pCodigoComissionadoMaster, pLoginUsuario,
                  pTipoChavePix, pTipoContaBancaria, pBloqueiaPagamento, pObservacao, pTipoFechamento, pCodigoComissionadoVinculo);

                // All current promotora links are deleted and then rebuilt from pPromotoras, so
                // the collection replaces the whole set; an empty collection leaves the
                // comissionado with no promotoras.
                dspComissionado.ExcluirComissionadoPromotora(pCodigoComissionado);

                foreach (CmssPromotora obj in pPromotoras)
                {
                    dspComissionado.IncluirComissionadoPromotora(obj.CodigoBackOffice, pCodigoComissionado, obj.CodigoPromotora, obj.NomePromotora);
                }

                if (pCodigoComissionadoVinculo > 0)
                {
                    // Runs after the links are rebuilt. Tables already present for a target
                    // promotora are skipped inside, so repeating an alteration does not duplicate
                    // them.
                    this.InserirVinculosComissionados(dspRegra, pCodigoComissionadoVinculo, pPromotoras);
                }

                dspTransacao.Commit();
            }
            catch (Exception ex)
            {
                // As in inclusion, the rollback undoes the row update and the link rebuild
                // together.
                dspTransacao.Rollback();
                throw new MsgErroException("Erro na alteração do Comissionado: " + ex.Message);
            }
		}

		/// <summary>
		/// Inclusão do vínculo do comissionado em regras pertencentes ao comissionado vinculo e destinados às promotoras escolhidas para o comissionado que está sendo incluído
		/// </summary>
		/// <param name="dspRegra"></param>
		/// <param name="pCodigoComissionadoVinculo"></param>
		/// <param name="pPromotoras"></param>
		private void InserirVinculosComissionados(DAL.DispatcherRegraComissao dspRegra, int pCodigoComissionadoVinculo, CmssPromotoras pPromotoras)
		{
			// Counts tables that are either found already stored or newly inserted; it feeds only
			// the debug logs.
			int contador = 0;
			// When called from inclusion or alteration, dspRegra is the dispatcher registered in
			// the caller's transaction. A dispatcher created here would not be registered with any
			// DispatcherTransacionalJD.
			if (dspRegra == null)
			{
				dspRegra = new();
			}

			// This read goes through ConsultarPromotorasComissionado, which builds its own
			// DispatcherComissionado rather than using the caller's registered one.
			CmssPromotoras promotoras = this.ConsultarPromotorasComissionado(pCodigoComissionadoVinculo);

			// A linked comissionado with no promotoras yields nothing to copy, so the method
			// returns without writing.
			if (promotoras != null && promotoras.Count > 0)
			{
				// Collects each rule of the linked comissionado's promotoras, queried for today's
				// date, loaded once. Example: promotora A has rules 5 and 7, B has 7 and 9; the
				// list ends as 5, 7, 9, with rule 7 loaded only once.
				List<RegraComissao> regrasComissionados = new();
				foreach (var item in promotoras)
				{
					var regras = dspRegra.ConsultarRegrasComissaoPromotora(item.CodigoBackOffice, item.CodigoPromotora, DateTime.Now.Date);

					// Distinct removes repeats within one promotora; the Any check below removes
					// repeats across promotoras.
					foreach (int codRegra in regras.Select(x => x.CodigoRegra).Distinct().ToList())
					{
						if (!regrasComissionados.Any(x => x.CodigoRegra == codRegra))
						{
							regrasComissionados.Add(dspRegra.ConsultarRegraComissao(codRegra));
						}
					}
				}

				// Spans all target promotoras of this call and records each inserted back-office,
				// promotora, rule, employer, proposal type and table key, so no key is inserted
				// twice.
				List<RegraComissaoTabela> objTabelasRetorno = new();

				if (regrasComissionados != null && regrasComissionados.Count > 0)
				{
					foreach (var promotora in pPromotoras)
					{
						// Rules the target promotora already belongs to today, loaded in full
						// below so their stored tables can be compared.
						var regras = dspRegra.ConsultarRegrasComissaoPromotora(promotora.CodigoBackOffice, promotora.CodigoPromotora, DateTime.Now.Date);
						var regrasPromotoraRef = regras.Select(x => x.CodigoRegra).Distinct().ToList();
						List<RegraComissao> regrasCompletasPromotora = new();
						// Tables already considered for each rule, kept per target partner so that
						// every partner gets its own copy.
						List<RegraComissaoTabela> objTabelasRegras = new();

						foreach (var item in regrasPromotoraRef)
						{
							regrasCompletasPromotora.Add(dspRegra.ConsultarRegraComissao(item));
						}

						foreach (var regra in regrasComissionados)
						{
							_Logger.Debug("Regra em uso: Código: {0} | Nome: {1} | Sequencial: {2} ", regra.CodigoRegra, regra.NomeRegra, regra.Sequencial);

							foreach (var tabela in regra.Tabelas)
							{
								// Stamps the rule code on the loaded table object, which the
								// per-rule check below compares against.
								tabela.CodigoRegra = regra.CodigoRegra;

								// The target promotora's own copy of this rule, or null when the
								// promotora is not in the rule yet, in which case no table counts
								// as stored.
								var promotoraRegra = regrasCompletasPromotora.Where(x => x.CodigoRegra == regra.CodigoRegra).FirstOrDefault();

								// Verifica se tabela já existe na base
								if (promotoraRegra != null && promotoraRegra.Tabelas.Any(x => x.CodigoBackOffice == promotora.CodigoBackOffice && x.CodigoPromotora == promotora.CodigoPromotora &&
									x.CodigoEmpregador == tabela.CodigoEmpregador && x.TipoProposta == tabela.TipoProposta && x.CodigoTabela == tabela.CodigoTabela))
								{
									// A table stored for the target promotora with the same
									// employer, proposal type and table code is only counted and
									// logged, never inserted again.
									contador++;
									_Logger.Debug("Tabela já cadastrada | Contador: {0} | Regra: {1} | Sequencial: {2} | CodBackoffice: {3} | CodPromotora: {4} | NomePromotora: {5} | CodEmpregador: {6} | NomeEmpregador: {7} | TipoProposta: {8} | CodTabela: {9} | NomeTabela: {10}",
									  contador.ToString(), regra.CodigoRegra.ToString(), regra.Sequencial, promotora.CodigoBackOffice.ToString(), promotora.CodigoPromotora.ToString(), promotora.NomePromotora,
									  tabela.CodigoEmpregador.ToString(), tabela.NomeEmpregador, tabela.TipoProposta.ToString(), tabela.CodigoTabela, tabela.NomeTabela);
								}
								else
								{
									// Verifica se tabela já foi considerada para esta regra nesta promotora
									if (!objTabelasRegras.Any(x => x.CodigoRegra == regra.CodigoRegra && x.CodigoBackOffice == tabela.CodigoBackOffice &&
										x.CodigoPromotora == tabela.CodigoPromotora && x.CodigoEmpregador == tabela.CodigoEmpregador && x.CodigoTabela == tabela.CodigoTabela && x.TipoProposta == tabela.TipoProposta))
									{
										// The check above keys on the table's own back-office and
										// promotora codes. The check below keys on the target
										// promotora, so a table reached through two source
										// promotoras is still inserted once per target.
										objTabelasRegras.Add(tabela);

										// Verifica se tabela já foi inserida na sessão atual de inclusão de comissionado
										if (!objTabelasRetorno.Any(x => x.CodigoBackOffice == promotora.CodigoBackOffice && x.CodigoEmpregador == tabela.CodigoEmpregador &&
											x.CodigoPromotora == promotora.CodigoPromotora && x.CodigoRegra == regra.CodigoRegra && x.CodigoTabela == tabela.CodigoTabela && x.TipoProposta == tabela.TipoProposta))
										{
											contador++;
											_Logger.Debug("Contador: {0} | Regra: {1} | Sequencial: {2} | CodBackoffice: {3} | CodPromotora: {4} | NomePromotora: {5} | CodEmpregador: {6} | NomeEmpregador: {7} | TipoProposta: {8} | CodTabela: {9} | NomeTabela: {10}",
											  contador.ToString(), regra.CodigoRegra.ToString(), regra.Sequencial, promotora.CodigoBackOffice.ToString(), promotora.CodigoPromotora.ToString(), promotora.NomePromotora,
											  tabela.CodigoEmpregador.ToString(), tabela.NomeEmpregador, tabela.TipoProposta.ToString(), tabela.CodigoTabela, tabela.NomeTabela);
											// The copied row keeps the rule code and sequential
											// and the source table's employer, proposal type and
											// table. It takes the target promotora's back-office,
											// code and name.
											dspRegra.IncluirRegraComissaoTabelas(regra.CodigoRegra, regra.Sequencial, promotora.CodigoBackOffice, promotora.CodigoPromotora, promotora.NomePromotora, tabela.CodigoEmpregador, tabela.NomeEmpregador, tabela.TipoProposta, tabela.CodigoTabela, tabela.NomeTabela);
											// Recording the key right after the insert is what
											// makes the duplicate check above work for later rules
											// and source promotoras.
											objTabelasRetorno.Add(new()
											{
												CodigoBackOffice = promotora.CodigoBackOffice,
												CodigoEmpregador = tabela.CodigoEmpregador,
												CodigoPromotora = promotora.CodigoPromotora,
												CodigoRegra = regra.CodigoRegra,
												CodigoTabela = tabela.CodigoTabela,
												NomeEmpregador = tabela.NomeEmpregador,
												NomePromotora = promotora.NomePromotora,
												NomeTabela = tabela.NomeTabela,
												TipoProposta = tabela.TipoProposta
											});
										}
									}
								}
							}
						}
					}
				}
			}
		}



		/// <summary>
		/// Retorna um dataSet para exportar para o CSV.
		/// </summary>
		/// <param name="pLoginUsuario"></param>
		/// <returns></returns>
		public DataSet GetDataSetToCSV(string pLoginUsuario)
		{
			// Forwards pLoginUsuario and returns the dispatcher's DataSet unchanged for CSV
			// export.
			DAL.DispatcherComissionado dspComissionado = new DAL.DispatcherComissionado();
			return dspComissionado.GetDataSetToCSV(pLoginUsuario);
		}
	}
}

// Creates a back office and an agent with one partner firm, records a commission for a proposal,
// closes the period and prints the summary, all through the public Bo* classes.
// Run it with the database started: bash scripts/db.sh dotnet run --project example
using System;
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using IXTEREN.Util;

const int codigoPromotora = 10;
DateTime hoje = DateTime.Today;

BoBackOffice boBackOffice = new BoBackOffice();
boBackOffice.IncluirBackOffice("BackOffice Exemplo", TiposCmss.TipoBackOffice.BackOffice);
BackOfficeCmss backOffice = boBackOffice.ConsultarListaBackOffice(TiposCmss.Status.Ativo).Last(x => x.NomeBackOffice == "BackOffice Exemplo");

BoComissionado boComissionado = new BoComissionado();
CmssPromotoras promotoras = new CmssPromotoras
{
    new CmssPromotora { CodigoBackOffice = backOffice.CodigoBackOffice, CodigoPromotora = codigoPromotora, NomePromotora = "Promotora Exemplo" }
};
boComissionado.IncluirComissionado("Agente Exemplo", "12345678000199", "001", "1234", "56789", "0", 1.5, 2, TiposCmss.TipoComissionado.Comissionado, 0,
    "exemplo", promotoras, TiposCmss.TipoChavePix.Email, default, false, "", TiposCmss.TipoFechamentoComissao.Mensal, 0);
Comissionado comissionado = boComissionado.ConsultarComissionadoPromotora(backOffice.CodigoBackOffice, codigoPromotora).Last();

new BoCalculoComissao().IncluirComissao(comissionado.CodigoComissionado, 1001, "CT-1001", 1, 1, 1, backOffice.CodigoBackOffice, 0, 0,
    TiposCmss.TipoCalculoComissao.ValorFinanciado, 2.5, 10000, 250, hoje, hoje, Constantes.DataIndeterminada, TiposCmss.TipoValorComissao.Unico,
    TiposCmss.TipoLancamento.Credito, "", "Cliente Exemplo", "11122233344");

new BoFechamento().FecharComissao(hoje);

foreach (Comissao comissao in new BoComissoes().ConsultarComissaoSintetica(comissionado.CodigoComissionado, hoje, hoje, "F", TiposCmss.StatusPagamentoComissao.Todos, false))
{
    Console.WriteLine("{0} | fechamento {1:dd/MM/yyyy} | comissão {2:N2}", comissao.NomeComissionado, comissao.DataDeFechamento, comissao.ValorComissao);
}

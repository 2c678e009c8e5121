/*
 * Exercises BoComissionado against a real database through the Banco helper. Every back office,
 * promotora and comissionado code comes from Banco.NovoCodigo, so tests do not collide on shared
 * rows. Each test drives the business object and then checks the result in one of two ways:
 * through the object's own query methods, or by counting rows directly with SQL. Several tests
 * first create a comissionado that serves as the vinculo and give it a commission rule. They then
 * create or alter a second comissionado linked to it, to check how the rule's tables reach each of
 * its promotoras.
 */
using System;
using System.Data;
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using IXTEREN.Padrao.Exceptions;
using Xunit;

namespace IXTEREN.Cmss.Tests
{
    public class ComissionadoTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each Fact, so this business object is never
        /// shared between tests.
        /// </summary>
        private readonly BoComissionado bo = new BoComissionado();

        /// <summary>
        /// Counts rows in REGRACOMISSAO_TABELA for one rule and promotora pair. The tests expect
        /// exactly 1, so a second copy into the same pair would show up as 2.
        /// </summary>
        private static long TabelasDaRegra(int regra, int promotora) =>
            Banco.Executar("SELECT COUNT(*) FROM REGRACOMISSAO_TABELA WHERE RTCODREGRA = @p0 AND RTCODPROM = @p1", regra, promotora);

        /// <summary>
        /// Reads the promotoras linked to a comissionado back as an array of codes, in the order
        /// the query returns them. Assertions compare against arrays such as { p1, p2 }, so they
        /// depend on that order as well.
        /// </summary>
        private int[] CodigosPromotoras(int comissionado) =>
            bo.ConsultarPromotorasComissionado(comissionado).Select(x => x.CodigoPromotora).ToArray();

        [Fact]
        public void IncluirComissionado_Vinculado_CopiaAsTabelasDaRegraParaCadaPromotora()
        {
            // All four codes are new, so p0, p1 and p2 are promotoras that no other test uses, and
            // the row counts below cannot pick up leftovers.
            int backOffice = Banco.NovoCodigo(), p0 = Banco.NovoCodigo(), p1 = Banco.NovoCodigo(), p2 = Banco.NovoCodigo();
            int vinculo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, p0) });
            // The rule belongs to the vinculo's back office and p0. It runs from a year ago to a
            // year ahead, so it is current on the day the test runs.
            int regra = Banco.NovaRegra(backOffice, p0, DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1), 2.5);

            // Passing vinculo as the second argument links the new comissionado to the first one.
            // The test expects this link to copy the rule's tables onto both p1 and p2.
            int novo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, p1), Banco.Promotora(backOffice, p2) }, vinculo);

            Assert.Equal(new[] { p1, p2 }, CodigosPromotoras(novo));
            Assert.Equal(1, TabelasDaRegra(regra, p1));
            Assert.Equal(1, TabelasDaRegra(regra, p2));
        }

        [Fact]
        public void IncluirComissionado_PassoRecusadoPeloBanco_NaoDeixaComissionadoNemPromotora()
        {
            int backOffice = Banco.NovoCodigo();
            // The second promotora has a null NomePromotora, which the test expects the database
            // to refuse after the first, valid promotora is already in hand.
            CmssPromotoras promotoras = new CmssPromotoras
            {
                Banco.Promotora(backOffice, Banco.NovoCodigo()),
                new CmssPromotora { CodigoBackOffice = backOffice, CodigoPromotora = Banco.NovoCodigo(), NomePromotora = null }
            };

            // The refusal must surface as MsgErroException rather than as a raw database error.
            Assert.Throws<MsgErroException>(() => Banco.NovoComissionado(promotoras, nome: "Recusado"));

            // Neither the comissionado row nor the first promotora's row may remain, so a failing
            // step has to undo the whole inclusion.
            Assert.Equal(0, Banco.Executar("SELECT COUNT(*) FROM COMISSIONADO WHERE CMNOMECOM = 'Recusado'"));
            Assert.Equal(0, Banco.Executar("SELECT COUNT(*) FROM COMISSIONADO_PROMOTORA WHERE CPCODBACK = @p0", backOffice));
        }

        [Fact]
        public void AlterarComissionado_TrocaDadosEPromotoras_SemDuplicarAsTabelasCopiadas()
        {
            int backOffice = Banco.NovoCodigo(), p0 = Banco.NovoCodigo(), p1 = Banco.NovoCodigo(), p2 = Banco.NovoCodigo();
            int vinculo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, p0) });
            int regra = Banco.NovaRegra(backOffice, p0, DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1), 2.5);
            // This comissionado starts with p0 and p1, so p1 already holds a copy of the rule's
            // tables before the alteration below.
            int codigo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, p0), Banco.Promotora(backOffice, p1) }, vinculo);

            // Replaces the promotoras with p1 and p2: p0 is dropped, p1 is kept and p2 is new.
            bo.AlterarComissionado(codigo, "Alterado", "99888777000166", "237", "4321", "11111", "9", 3, 4, TiposCmss.TipoComissionado.ComissionadoPromotora, vinculo,
                "teste", new CmssPromotoras { Banco.Promotora(backOffice, p1), Banco.Promotora(backOffice, p2) }, TiposCmss.TipoChavePix.Email, default, true, "nova",
                TiposCmss.TipoFechamentoComissao.Quinzenal, vinculo);

            Comissionado lido = bo.ConsultarComissionado(codigo);
            Assert.Equal(("Alterado", "237", TiposCmss.TipoComissionado.ComissionadoPromotora, TiposCmss.TipoFechamentoComissao.Quinzenal, true),
                (lido.NomeComissionado, lido.NumeroBanco, lido.TipoComissionado, lido.TipoFechamento, lido.BloqueiaPagamento));
            Assert.Equal(new[] { p1, p2 }, CodigosPromotoras(codigo));
            // Both counts must be 1. Saving p1 again must not add a second copy, and the new p2
            // must receive one.
            Assert.Equal(1, TabelasDaRegra(regra, p1));
            Assert.Equal(1, TabelasDaRegra(regra, p2));
        }

        [Fact]
        public void AlterarStatus_InativaOComissionado_EAListaFiltraPeloStatus()
        {
            // An empty promotora collection is enough when a test only needs a comissionado code.
            int codigo = Banco.NovoComissionado(new CmssPromotoras());

            bo.AlterarStatus(codigo, false);

            Assert.False(bo.ConsultarComissionado(codigo).Ativo);
            // The code must appear in the Inativo list and be absent from the Ativo list, so the
            // list query filters by status.
            Assert.Contains(bo.ConsultarListaComissionado(TiposCmss.Status.Inativo), x => x.CodigoComissionado == codigo);
            Assert.DoesNotContain(bo.ConsultarListaComissionado(TiposCmss.Status.Ativo), x => x.CodigoComissionado == codigo);
        }

        [Fact]
        public void ConsultarComissionado_LeOIncluido_EDesconhecidoENulo()
        {
            int codigo = Banco.NovoComissionado(new CmssPromotoras(), nome: "Consultado");

            Comissionado lido = bo.ConsultarComissionado(codigo);

            // Only the name is passed in; the CNPJ, tax, Pix type, closing type and active flag
            // come from the helper's or the database's defaults.
            Assert.Equal(("Consultado", "11222333000181", 1.5, TiposCmss.TipoChavePix.Aleatoria, TiposCmss.TipoFechamentoComissao.Mensal, true),
                (lido.NomeComissionado, lido.CNPJ, lido.TaxaIR, lido.TipoChavePix, lido.TipoFechamento, lido.Ativo));
            // An unknown code yields null rather than an exception.
            Assert.Null(bo.ConsultarComissionado(987654));
        }

        [Fact]
        public void ListaPaginada_PaginaEContaComOsMesmosFiltros()
        {
            // A unique prefix stops the name filter from matching comissionados created by other
            // tests or earlier runs.
            string prefixo = "Pagina" + Banco.NovoCodigo();
            foreach (string sufixo in new[] { "A", "B", "C", "D" })
                Banco.NovoComissionado(new CmssPromotoras(), nome: prefixo + sufixo);
            // Finds comissionado D through the paged query itself and deactivates it, leaving only
            // A, B and C active for the pages below.
            bo.AlterarStatus(bo.ConsultarComissionado_ListaPaginada(prefixo + "D", "", TiposCmss.TipoComissionado.Comissionado, TiposCmss.Status.Ativo, 0, 10)[0].CodigoComissionado, false);

            // inicio is a row offset, not a page number. With three active matches and a page size
            // of 2, offset 0 gives A and B, and offset 2 gives only C.
            string[] Pagina(int inicio) => bo.ConsultarComissionado_ListaPaginada(prefixo, "11222333000181", TiposCmss.TipoComissionado.Comissionado, TiposCmss.Status.Ativo, inicio, 2)
                .Select(x => x.NomeComissionado).ToArray();

            Assert.Equal(new[] { prefixo + "A", prefixo + "B" }, Pagina(0));
            Assert.Equal(new[] { prefixo + "C" }, Pagina(2));
            // The count takes the same filters as the page query and returns 3, the total across
            // all pages rather than the page size. A CNPJ that no comissionado has gives 0.
            Assert.Equal(3, bo.ConsultarComissionado_QdeListaPaginada(prefixo, "11222333000181", TiposCmss.TipoComissionado.Comissionado, TiposCmss.Status.Ativo));
            Assert.Equal(0, bo.ConsultarComissionado_QdeListaPaginada(prefixo, "00000000000000", TiposCmss.TipoComissionado.Comissionado, TiposCmss.Status.Ativo));
        }

        [Fact]
        public void ConsultarComissionadoPromotora_TrazOsVinculadosAoBackOfficeEPromotora()
        {
            int backOffice = Banco.NovoCodigo(), promotora = Banco.NovoCodigo();
            int vinculado = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, promotora) });
            // This comissionado is on the same back office but a different promotora, and it must
            // be left out, so the query matches on both codes.
            int outro = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, Banco.NovoCodigo()) });

            Comissionados lista = bo.ConsultarComissionadoPromotora(backOffice, promotora);

            Assert.Equal(new[] { vinculado }, lista.Select(x => x.CodigoComissionado));
        }

        [Fact]
        public void ConsultarListaComissionadoPromotora_FiltraPeloTipoDoBackOffice()
        {
            string nome = "Broker " + Banco.NovoCodigo();
            // Creates a real back office of type Broker, because the filter below goes through the
            // back office's type. Its generated code is then found by its unique name.
            new BoBackOffice().IncluirBackOffice(nome, TiposCmss.TipoBackOffice.Broker);
            int broker = new BoBackOffice().ConsultarListaBackOffice(TiposCmss.Status.Ativo).Single(x => x.NomeBackOffice == nome).CodigoBackOffice;
            int promotora = Banco.NovoCodigo();
            int codigo = Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(broker, promotora) });

            Assert.Equal(new[] { codigo }, bo.ConsultarListaComissionadoPromotora(TiposCmss.TipoBackOffice.Broker, promotora).Select(x => x.CodigoComissionado));
            // The same promotora asked for under type BackOffice gives nothing.
            Assert.Empty(bo.ConsultarListaComissionadoPromotora(TiposCmss.TipoBackOffice.BackOffice, promotora));
        }

        [Fact]
        public void ExisteComissionadoBackOffice_VerdadeiroSoComComissionadoVinculado()
        {
            int backOffice = Banco.NovoCodigo();
            Banco.NovoComissionado(new CmssPromotoras { Banco.Promotora(backOffice, Banco.NovoCodigo()) });

            Assert.True(bo.ExisteComissionadoBackOffice(backOffice));
            // A fresh code that was never used as a back office gives false.
            Assert.False(bo.ExisteComissionadoBackOffice(Banco.NovoCodigo()));
        }

        [Fact]
        public void GetDataSetToCSV_TrazAsLinhasDosComissionados()
        {
            int codigo = Banco.NovoComissionado(new CmssPromotoras(), nome: "Exportado");

            // Only the first table of the returned DataSet is checked, and its columns carry the
            // database names CMCODCOM and CMNOMECOM.
            DataTable tabela = bo.GetDataSetToCSV("teste").Tables[0];

            // Convert.ToInt32 accepts whatever numeric type the code column comes back as.
            Assert.Contains(tabela.Rows.Cast<DataRow>(), x => Convert.ToInt32(x["CMCODCOM"]) == codigo && (string)x["CMNOMECOM"] == "Exportado");
        }
    }
}

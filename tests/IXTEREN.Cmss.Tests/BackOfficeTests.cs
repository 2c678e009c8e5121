/*
 * Tests BoBackOffice against the shared database: an inclusion read back by code, an alteration of
 * name and type, a lookup of an unknown code, and a listing filtered by status. Tests get a
 * record's code through Incluir, which finds the new record by name among the active back offices.
 */
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using Xunit;

namespace IXTEREN.Cmss.Tests
{
    public class BackOfficeTests
    {
        private readonly BoBackOffice bo = new BoBackOffice();

        /// <summary>
        /// Single throws unless exactly one active back office has the name, so a fixed name such
        /// as "Alfa" works only while no other active record carries it.
        /// </summary>
        private BackOfficeCmss Incluir(string nome, TiposCmss.TipoBackOffice tipo)
        {
            bo.IncluirBackOffice(nome, tipo);
            return bo.ConsultarListaBackOffice(TiposCmss.Status.Ativo).Single(x => x.NomeBackOffice == nome);
        }

        [Fact]
        public void IncluirBackOffice_GravaAtivoComNomeETipo()
        {
            BackOfficeCmss incluido = Incluir("Beta", TiposCmss.TipoBackOffice.BackOffice);

            BackOfficeCmss lido = bo.ConsultarBackOffice(incluido.CodigoBackOffice);
            Assert.Equal("Beta", lido.NomeBackOffice);
            Assert.Equal(TiposCmss.TipoBackOffice.BackOffice, lido.TipoBackOffice);
            Assert.True(lido.Ativo);
        }

        [Fact]
        public void AlterarBackOffice_GravaNomeETipoNovos()
        {
            int codigo = Incluir("Alfa", TiposCmss.TipoBackOffice.BackOffice).CodigoBackOffice;

            bo.AlterarBackOffice(codigo, "Alfa Ltda", TiposCmss.TipoBackOffice.Broker);

            BackOfficeCmss lido = bo.ConsultarBackOffice(codigo);
            Assert.Equal("Alfa Ltda", lido.NomeBackOffice);
            Assert.Equal(TiposCmss.TipoBackOffice.Broker, lido.TipoBackOffice);
        }

        [Fact]
        public void ConsultarBackOffice_CodigoDesconhecido_Nulo()
        {
            // 987654 is taken as a code no record has; the lookup gives null rather than throwing.
            Assert.Null(bo.ConsultarBackOffice(987654));
        }

        [Fact]
        public void ConsultarListaBackOffice_FiltraPeloStatus()
        {
            int ativo = Incluir("Ativo " + Banco.NovoCodigo(), TiposCmss.TipoBackOffice.Broker).CodigoBackOffice;
            // The inactive record is written by plain SQL with 'N', the stored code of
            // Status.Inativo. The statement selects nothing, so Banco.Executar returns the
            // inserted id.
            int inativo = (int)Banco.Executar("INSERT INTO BACKOFFICE (BONOMEBACK, BOTPBACK, BOATIVO) VALUES ('Inativo', 1, 'N')");

            BackOfficesCmss ativos = bo.ConsultarListaBackOffice(TiposCmss.Status.Ativo);
            BackOfficesCmss inativos = bo.ConsultarListaBackOffice(TiposCmss.Status.Inativo);

            Assert.Contains(ativos, x => x.CodigoBackOffice == ativo);
            Assert.DoesNotContain(ativos, x => x.CodigoBackOffice == inativo);
            Assert.Contains(inativos, x => x.CodigoBackOffice == inativo && !x.Ativo);
            Assert.DoesNotContain(inativos, x => x.CodigoBackOffice == ativo);
        }
    }
}

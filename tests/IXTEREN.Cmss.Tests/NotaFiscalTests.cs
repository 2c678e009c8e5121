/*
 * Tests BoNotaFiscal together with its change log, BoNotaFiscalLog. Each instance has its own
 * comissionado. Incluir saves a note and then finds it by number and comissionado to obtain its
 * generated Id. Logs flattens each entry to Campo|Anterior|Novo, so a whole history can be
 * compared as strings.
 */
using System;
using System.Linq;
using IXTEREN.Cmss.BLL;
using IXTEREN.Cmss.DML;
using Xunit;
using static IXTEREN.Cmss.DML.TiposCmss;

namespace IXTEREN.Cmss.Tests
{
    public class NotaFiscalTests
    {
        private readonly BoNotaFiscal bo = new BoNotaFiscal();
        private readonly BoNotaFiscalLog boLog = new BoNotaFiscalLog();
        private readonly DateTime agendamento = new DateTime(2030, 5, 10);
        /// <summary>
        /// The field initialiser runs for each test instance, so every test gets a fresh
        /// comissionado and its note numbers cannot clash with other tests.
        /// </summary>
        private readonly int comissionado = Banco.NovoComissionado(new CmssPromotoras(), nome: "Agente " + Banco.NovoCodigo());

        private NotaFiscal Incluir(string numero)
        {
            bo.IncluirNota(numero, comissionado, TipoStatusNotaFiscal.Pendente, 150.75, agendamento, TipoNotaFiscal.Servico, "obs", "nota.pdf", "usuario", "127.0.0.1");
            // The generated Id is obtained by finding the note in the full list by number and
            // comissionado.
            return bo.ListarNotas().Single(x => x.NumNota == numero && x.CodigoComissionado == comissionado);
        }

        private string[] Logs(int id) => boLog.ListarLogs(id).Select(x => x.Campo + "|" + x.Anterior + "|" + x.Novo).ToArray();

        [Fact]
        public void IncluirNota_GravaANotaEORegistroDeCriacao()
        {
            NotaFiscal nota = Incluir("NF-1");

            Assert.Equal((TipoStatusNotaFiscal.Pendente, 150.75, agendamento, TipoNotaFiscal.Servico, "obs", "nota.pdf", "usuario"),
                (nota.Status, nota.Valor, nota.DataAgendamento, nota.TipoNota, nota.Obs, nota.ArquivoNota, nota.Usuario));
            NotaFiscalLog log = Assert.Single(boLog.ListarLogs(nota.Id));
            // Creation writes exactly one entry, with Campo REGISTRO and no previous value.
            Assert.Equal(("REGISTRO", "CRIOU REGISTRO", "usuario", "127.0.0.1"), (log.Campo, log.Novo, log.Usuario, log.Ip));
        }

        [Fact]
        public void ListarNotas_TrazONomeDoComissionado()
        {
            NotaFiscal nota = Incluir("NF-2");

            Assert.Equal(new BoComissionado().ConsultarComissionado(comissionado).NomeComissionado, nota.NomeComissionado);
        }

        [Fact]
        public void ChecarNotaExisteNumNota_SoOutraNotaDoMesmoComissionadoConta()
        {
            NotaFiscal nota = Incluir("NF-3");

            // The third argument is an Id to ignore. 0 ignores nothing, so the note is found;
            // passing the note's own Id excludes it. The same number under another comissionado
            // gives false.
            Assert.True(bo.ChecarNotaExisteNumNota("NF-3", comissionado, 0));
            Assert.False(bo.ChecarNotaExisteNumNota("NF-3", comissionado, nota.Id));
            Assert.False(bo.ChecarNotaExisteNumNota("NF-3", Banco.NovoCodigo(), 0));
        }

        [Fact]
        public void AtualizarNota_RegistraSoOsCamposAlterados()
        {
            NotaFiscal nota = Incluir("NF-4");

            // Changes the number and the value, moves the schedule by ten hours and changes the
            // user and ip; the other fields are kept.
            bo.AtualizarNota(nota.Id, "NF-4B", comissionado, nota.NomeComissionado, nota.Status, 200.5, agendamento.AddHours(10), nota.TipoNota, "obs", "nota.pdf", "outro", "127.0.0.2");

            // Only the number and value changes are logged; the schedule shift, user and ip add no
            // entries. The value text is built by string concatenation of doubles in the current
            // culture.
            Assert.Equal(new[] { "REGISTRO||CRIOU REGISTRO", "NÚM NOTA|NF-4|NF-4B", "VALOR|" + 150.75 + "|" + 200.5 }, Logs(nota.Id));
            NotaFiscal lida = bo.ListarNotas().Single(x => x.Id == nota.Id);
            Assert.Equal(("NF-4B", 200.5, "outro"), (lida.NumNota, lida.Valor, lida.Usuario));
        }

        [Fact]
        public void ExcluirNota_TiraDaListaERegistraAExclusao()
        {
            NotaFiscal nota = Incluir("NF-5");

            bo.ExcluirNota(nota.Id, "127.0.0.3", "usuario");

            Assert.DoesNotContain(bo.ListarNotas(), x => x.Id == nota.Id);
            // The deletion adds a final entry whose Novo text contains two spaces.
            Assert.Equal("REGISTRO||APAGOU O  REGISTRO", Logs(nota.Id).Last());
        }

        [Fact]
        public void IncluirLog_ApareceNaListaDeLogsDaNota()
        {
            NotaFiscal nota = Incluir("NF-6");

            boLog.IncluirLog(nota.Id, new DateTime(2030, 6, 1, 8, 30, 0), "127.0.0.4", "revisor", "STATUS", "Pendente", "Aprovada");

            // The entry written by IncluirLog is the last one in the list, and it keeps the given
            // date, ip, user and field values.
            NotaFiscalLog log = boLog.ListarLogs(nota.Id).Last();
            Assert.Equal((new DateTime(2030, 6, 1, 8, 30, 0), "127.0.0.4", "revisor", "STATUS|Pendente|Aprovada"), (log.Data, log.Ip, log.Usuario, Logs(nota.Id).Last()));
        }
    }
}

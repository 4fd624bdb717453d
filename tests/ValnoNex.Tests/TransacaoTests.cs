/*
 * Unit tests for Transacao and the command that starts one. A shared fixture builds a populated
 * transaction that each test copies. The tests check four things: that the field array converts
 * back into a transaction unchanged, that Validar rejects a null NSU and negative amounts, how the
 * final value is computed, and how a card-type code is read. A last test checks that the
 * administrative command carries no payment value.
 */
using System;
using ValnoNex.Aplicacao;
using ValnoNex.ObjetosDeValor.Enums;
using Xunit;

namespace ValnoNex.Tests
{
    public class TransacaoTests
    {
        /// <summary>
        /// Each call returns a fresh instance with many fields set to non-default values, so tests
        /// can change one field without affecting others and a lost field would show up in the
        /// round trip.
        /// </summary>
        private static Transacao Exemplo() => new Transacao(TipoTEF.SoftwareExpress, TipoTransacao.CartaoCredito)
        {
            NumeroControle = 7, NsuHostAutorizador = "000123", CodigoAutorizador = "AB12", Operador = "OP",
            NumeroDocumentoFiscal = "55", Data = new DateTime(2026, 12, 13, 10, 20, 30), ValorInicialTransacao = 1234.56m,
            ValorDesconto = 1.5m, ValorSaque = 20m, ComprovantePrimeiraVia = "via1", ComprovanteSegundaVia = "via2",
            TipoCartao = TipoCartao.Credito, CodigoAdministradora = "03", Administradora = "ADM", QuantidadeParcelas = 3,
            Concluida = true, StatusTransacao = StatusTransacao.Confirmada, Cancelada = true, CodigoBandeira = "00002",
            Reimpressao = true
        };

        [Fact]
        public void ArrayDaTransacaoVoltaATransacaoSemPerderCampos()
        {
            var array = Exemplo().GetArray();

            var lida = new Transacao(array);

            // The array has one slot per index up to Reimpressao, so its length is that index plus
            // one.
            Assert.Equal((int)IndiceTransacao.Reimpressao + 1, array.Length);
            Assert.Equal(array, lida.GetArray());
            Assert.True(lida.Reimpressao);
        }

        [Fact]
        public void ValidarRecusaNsuNuloEValoresNegativos()
        {
            // The unmodified fixture must pass, so each later failure comes from the single field
            // changed.
            Exemplo().Validar();

            var semNsu = Exemplo();
            semNsu.NsuHostAutorizador = null;
            Assert.Throws<Exception>(() => semNsu.Validar());
            var saqueNegativo = Exemplo();
            saqueNegativo.ValorSaque = -1;
            Assert.Equal("Valor de Saque NÃO pode ser NEGATIVO!!!", Assert.Throws<Exception>(() => saqueNegativo.Validar()).Message);
        }

        [Fact]
        public void ValorFinalSomaSaqueETiraDescontoPeloValorAbsoluto()
        {
            var transacao = new Transacao { ValorInicialTransacao = 100m, ValorSaque = -20m, ValorDesconto = -5m };

            // Worked example: 100 + |−20| − |−5| = 115, so the signs of saque and desconto don't
            // matter.
            Assert.Equal(115m, transacao.GetValorFinalTransacao());
        }

        [Fact]
        public void SetTipoCartaoIgnoraVazioELeCreditoOuDebito()
        {
            var transacao = new Transacao();

            transacao.SetTipoCartao("C");
            Assert.Equal(TipoCartao.Credito, transacao.TipoCartao);
            // An empty code keeps the previous type, and any other code than "C", such as "X",
            // gives Debito.
            transacao.SetTipoCartao("");
            Assert.Equal(TipoCartao.Credito, transacao.TipoCartao);
            transacao.SetTipoCartao("X");
            Assert.Equal(TipoCartao.Debito, transacao.TipoCartao);
        }

        [Fact]
        public void AdministrarViraTransacaoDeTefAdministradorSemValor()
        {
            var data = new DateTime(2026, 12, 13);

            IniciarTransacaoCommand comando = new AdministrarCommand(data, 42, "OP");

            Assert.Equal(TipoTransacao.TefAdministrador, comando.TipoTransacao);
            Assert.Equal(0m, comando.ValorPagamento);
            // Wrapping both sides in object arrays checks all three constructor arguments, in
            // order, in one assertion.
            Assert.Equal(new object[] { data, 42, "OP" }, new object[] { comando.DataHoraOperacao, comando.NumeroDocumentoFiscal, comando.OperadorTef });
        }
    }
}

/*
 * End-to-end TEF transaction tests. One test drives the started executable over a real WebSocket;
 * the rest build a GestorTEF directly with a ConexaoDeTeste and a local
 * ConfiguracaoSoftwareExpress. Those tests use Dialogo.Conduzir to answer its questions with
 * scripted replies. Several first make a debit sale and then act on it by document number or NSU,
 * and each test uses its own coupon numbers.
 */
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using ValnoNex.Aplicacao;
using ValnoNex.Fabrica;
using ValnoNex.ObjetosDeValor.Enums;
using ValnoNex.Services;
using Xunit;

namespace ValnoNex.Tests
{
    public class TransacaoTefTests
    {
        /// <summary>
        /// Spliced after a comma into each socket request, so it must stay a "Configuracao"
        /// property without surrounding braces.
        /// </summary>
        private const string Configuracao = "\"Configuracao\":{\"IpServidor\":\"127.0.0.1\",\"Loja\":\"00000000\",\"Pdv\":\"SE000001\",\"MinutosEmEspera\":0}";
        /// <summary>
        /// Shared by every command built here; the socket requests carry the same moment as text.
        /// </summary>
        private static readonly DateTime Data = new DateTime(2026, 12, 13, 10, 20, 30);

        [Fact]
        public void VendaCreditoParceladaEConfirmacaoPeloSocket()
        {
            using (var programa = ProgramaEmExecucao.Iniciar())
            using (var cliente = programa.Conectar())
            {
                // The request carries Id, Tipo, the Transacao fields with value 150.75, and the
                // configuration.
                cliente.Enviar("{\"Id\":\"1\",\"Tipo\":1,\"Transacao\":{\"TipoTransacao\":2,\"DataHoraOperacao\":\"2026-12-13T10:20:30\"," +
                               "\"NumeroDocumentoFiscal\":123,\"ValorPagamento\":150.75,\"OperadorTef\":\"OP\"}," + Configuracao + "}");
                // O GestorTEF passa a escutar logo depois de perguntar: o operador responde depois disso.
                Action<string> responder = resposta => { Thread.Sleep(200); cliente.Enviar(resposta); };
                // Answers two questions with "3" and "1". The resulting sale is pending, credit,
                // with three installments, and both receipts show the value with a decimal comma.
                var transacao = Dialogo.Conduzir(cliente.Receber, responder, "3", "1")["Transacao"];

                Assert.Equal((int)StatusTransacao.Pendente, (int)transacao["StatusTransacao"]);
                Assert.Equal((int)TipoCartao.Credito, (int)transacao["TipoCartao"]);
                Assert.Equal(3, (int)transacao["QuantidadeParcelas"]);
                Assert.NotEmpty((string)transacao["NsuHostAutorizador"]);
                Assert.Contains("VALOR R$ 150,75", (string)transacao["ComprovantePrimeiraVia"]);
                Assert.Contains("VALOR R$ 150,75", (string)transacao["ComprovanteSegundaVia"]);

                // Confirms by the same document number and date as the sale. No questions are
                // expected, so no replies are given.
                cliente.Enviar("{\"Id\":\"2\",\"Tipo\":2,\"EnvioTransacao\":{\"TipoEnvio\":1,\"NumeroDocumentoFiscal\":\"123\"," +
                               "\"DataHoraOperacao\":\"2026-12-13T10:20:30\"}," + Configuracao + "}");
                var confirmacao = Dialogo.Conduzir(cliente.Receber, cliente.Enviar);

                Assert.Equal((int)StatusTransacao.Confirmada, (int)confirmacao["StatusTransacao"]);

                // A conexão de uma página de origem fora de OrigensPermitidas é fechada ao abrir.
                using (var pagina = programa.Conectar("http://outra-pagina.example"))
                    Assert.Equal("", pagina.Receber());
            }
        }

        [Fact]
        public void DesfazerVendaPendente()
        {
            // The sale is left pending; a NaoConfirmado send for document "501", with no new
            // transaction, undoes it.
            Venda(TipoTransacao.CartaoDebito, 501, "1");

            var resposta = Executar(null, new EnvioTransacaoCommand(null, "501", Data, null, null) { TipoEnvio = TipoEnvioFinaliza.NaoConfirmado });

            Assert.Equal((int)StatusTransacao.Desfeita, (int)resposta["StatusTransacao"]);
        }

        [Fact]
        public void CancelarNaPerguntaDeCancelamentoEncerraSemConcluir()
        {
            // "-1" as the first reply cancels: the operator flag is set and the transaction is not
            // concluded.
            var resposta = Executar(Comando(TipoTransacao.CartaoDebito, 502), null, "-1");

            Assert.True((bool)resposta["OperacaoCanceladaOperador"]);
            Assert.False((bool)resposta["Transacao"]["Concluida"]);
        }

        [Fact]
        public void ConfiguracaoRecusadaEnviaAMensagemDaBiblioteca()
        {
            // The flag is set to true first, so the later wait proves GestorTEF cleared it.
            // "999.1.1" is refused by the library, and its message is forwarded unchanged in
            // Mensagem. The flag may change after Iniciar returns, so the test polls for up to 10
            // s.
            Global.ComunicacaoConfigurada = true;
            var conexao = new ConexaoDeTeste();
            var configuracao = new ConfiguracaoSoftwareExpress("999.1.1", "00000000", "SE000001", 0, 1);
            new GestorTEF { _servico = Comando(TipoTransacao.CartaoDebito, 503), _configuracao = configuracao }.Iniciar(conexao);

            Assert.Equal("Endereço de IP inválido ou não resolvido.", (string)JObject.Parse(conexao.Receber())["Mensagem"]);
            // A transação não começa: o gestor só marca a comunicação como não configurada.
            Assert.True(SpinWait.SpinUntil(() => !Global.ComunicacaoConfigurada, TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void CancelamentoAdministrativoDeVendaAnteriorESuaRecusaQuandoRepetido()
        {
            // On the admin menu, reply "1" followed by the NSU and date cancels the sale. A second
            // cancellation of the same NSU returns a null Transacao.
            var nsu = (string)Venda(TipoTransacao.CartaoDebito, 504, "1")["NsuHostAutorizador"];

            var cancelamento = Executar(Comando(TipoTransacao.TefAdministrador, 505), null, "1", nsu, "13122026")["Transacao"];

            Assert.True((bool)cancelamento["Cancelada"]);
            Assert.Equal(nsu, (string)cancelamento["NumeroDocumentoCancelado"]);
            Assert.StartsWith("CANCELAMENTO", (string)cancelamento["ComprovantePrimeiraVia"]);
            Assert.Contains(cancelamento["InformacoesAdicionais"], informacao => (int)informacao["TipoCampo"] == 40);

            var repetido = Executar(Comando(TipoTransacao.TefAdministrador, 506), null, "1", nsu, "13122026");

            Assert.Equal(JTokenType.Null, repetido["Transacao"].Type);
        }

        [Fact]
        public void ReimpressaoDaUltimaVendaDepoisDeUmCancelamentoRecusado()
        {
            var nsu = (string)Venda(TipoTransacao.CartaoDebito, 507, "1")["NsuHostAutorizador"];
            // Cancelling an unknown NSU is refused. Reply "2" afterwards reprints the last sale,
            // whose receipt still carries its NSU.
            Executar(Comando(TipoTransacao.TefAdministrador, 508), null, "1", "999999", "13122026");

            var reimpressao = Executar(Comando(TipoTransacao.TefAdministrador, 509), null, "2")["Transacao"];

            Assert.True((bool)reimpressao["Reimpressao"]);
            Assert.False((bool)reimpressao["Cancelada"]);
            Assert.Contains("NSU " + nsu, (string)reimpressao["ComprovantePrimeiraVia"]);
        }

        [Fact]
        public void ConsultaDePendentesTrazONsuDaVendaPendenteSemOsDadosDoCartaoDela()
        {
            var nsu = (string)Venda(TipoTransacao.CartaoDebito, 510, "1")["NsuHostAutorizador"];

            // No replies are needed. NsuHostAutorizador may hold several NSUs separated by ';'.
            var consulta = Executar(Comando(TipoTransacao.ConsultaTransacoesPendentes, 511), null)["Transacao"];

            Assert.Contains(nsu, ((string)consulta["NsuHostAutorizador"]).Split(';'));
            // A biblioteca não manda dados de cartão na consulta: nada vem da venda anterior.
            Assert.Equal((int)TipoCartao.Indefinido, (int)consulta["TipoCartao"]);
            Assert.True(string.IsNullOrEmpty((string)consulta["CodigoAutorizador"]));
        }

        [Theory]
        [InlineData("45", "1", "1")]
        // Um valor que não é número vale 0: o operador volta do menu e digita o valor.
        [InlineData("abc", "-1", "45", "1", "1")]
        public void VendaPeloMenuDePagamentosSemValorGuardaOValorDigitado(params string[] respostas)
        {
            // With value 0 the operator types the value; in the second row "abc" counts as 0, "-1"
            // leaves the menu and then 45 is typed.
            var transacao = Executar(Comando(TipoTransacao.Generico, 513, 0m), null, respostas)["Transacao"];

            Assert.Equal(45.0m, (decimal)transacao["ValorInicialTransacao"]);
        }

        [Fact]
        public void ConfigTxtAoLadoDoExecutavelTrocaOPdv()
        {
            var arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
            // config.txt next to the executable sets PDV SE000099 over the SE000001 passed by
            // Executar. The finally block removes it so later tests use the normal PDV.
            File.WriteAllText(arquivo, "{\"Pdv\":\"SE000099\",\"MinutosEmEspera\":0,\"QuantidadeLimiteTransacoes\":1,\"TipoComunicacaoExterna\":\"LOCAL\"}");
            try
            {
                var transacao = Venda(TipoTransacao.CartaoDebito, 512, "1");

                Assert.Equal("SE000099", (string)transacao["PDV"]);
                Assert.Contains("TERMINAL SE000099", (string)transacao["ComprovanteSegundaVia"]);
            }
            finally
            {
                File.Delete(arquivo);
            }
        }

        /// <summary>
        /// Every command uses operator "OP" and, unless given, a value of 10.
        /// </summary>
        private static IniciarTransacaoCommand Comando(TipoTransacao tipo, int cupom, decimal valor = 10m) =>
            new IniciarTransacaoCommand((int)tipo, Data, cupom, valor, "OP");

        /// <summary>
        /// Returns only the Transacao object of the final message.
        /// </summary>
        private static JToken Venda(TipoTransacao tipo, int cupom, params string[] respostas) =>
            Executar(Comando(tipo, cupom), null, respostas)["Transacao"];

        /// <summary>
        /// Each call builds a new connection and GestorTEF with the same local configuration.
        /// Callers pass either a start command or a send command and null for the other.
        /// </summary>
        private static JObject Executar(IniciarTransacaoCommand servico, EnvioTransacaoCommand envio, params string[] respostas)
        {
            var conexao = new ConexaoDeTeste();
            var configuracao = new ConfiguracaoSoftwareExpress("127.0.0.1", "00000000", "SE000001", 0, 1);
            new GestorTEF { _servico = servico, _envioTransacao = envio, _configuracao = configuracao, _id = "t" }.Iniciar(conexao);
            return Dialogo.Conduzir(conexao.Receber, conexao.Responder, respostas);
        }
    }
}

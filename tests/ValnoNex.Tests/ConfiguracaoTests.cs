/*
 * Configuration tests: the encrypted file round trip through GestorConfiguracao, the rejection
 * messages and defaults of ConfiguracaoSoftwareExpress.Validar, the TEF type a Configuracao
 * yields, the GestorAssertiva checks on CNPJ and directories, and the layout of the
 * additional-parameter string.
 */
using System;
using System.IO;
using ValnoNex.Aplicacao;
using ValnoNex.Aplicacao.ParametroAdicional;
using ValnoNex.ObjetosDeValor.Enums;
using ValnoNex.Services;
using Xunit;

namespace ValnoNex.Tests
{
    public class ConfiguracaoTests
    {
        [Fact]
        public void ArquivoCriptografadoEscritoELidoPorOutroGestor()
        {
            var arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfiguracaoTEF.xml");
            // The file is deleted first so the FileNotFoundException proves no copy is left from
            // an earlier run. Each step uses a new GestorConfiguracao, so the read cannot come
            // from state held by the writer.
            File.Delete(arquivo);
            Assert.Throws<FileNotFoundException>(() => new GestorConfiguracao().Ler());

            new GestorConfiguracao().Escrever(new Configuracao
            {
                IpServidor = "192.0.2.10", Loja = "00000042", Pdv = "SE000007", MinutosEmEspera = 3,
                QuantidadeLimiteTransacoes = 9, Cnpj = "11222333000181", DiretorioCupom = "cupons"
            });
            var lida = new GestorConfiguracao().Ler();

            // The server address must not appear as plain text in the file, yet a separate
            // instance reads every field back, so the encryption round trips.
            Assert.DoesNotContain("192.0.2.10", File.ReadAllText(arquivo));
            // Boxing all seven fields into object arrays checks them in one assertion; the ints
            // compare equal to the boxed ints.
            Assert.Equal(new object[] { "192.0.2.10", "00000042", "SE000007", 3, 9, "11222333000181", "cupons" },
                         new object[] { lida.IpServidor, lida.Loja, lida.Pdv, lida.MinutosEmEspera, lida.QuantidadeLimiteTransacoes, lida.Cnpj, lida.DiretorioCupom });
            File.Delete(arquivo);
        }

        [Theory]
        [InlineData("1.2.3", "SE01", "0001", "Endereço de IP INVÁLIDO!!!")]
        [InlineData("10.0.0.1", " ", "0001", "PDV deve ser informado!!!")]
        [InlineData("10.0.0.1", "SE01", "", "Número da LOJA deve ser informado!!!")]
        public void ValidarRecusaIpPdvOuLojaInvalidos(string ip, string pdv, string loja, string mensagem)
        {
            // The constructor takes ip, loja, pdv, while the InlineData rows give pdv before loja.
            // Each row breaks one field: a three-part IP, a PDV of only a space (so whitespace
            // counts as missing) and an empty LOJA.
            var configuracao = new ConfiguracaoSoftwareExpress(ip, loja, pdv, 1, 1);

            Assert.Equal(mensagem, Assert.Throws<Exception>(() => configuracao.Validar()).Message);
        }

        [Fact]
        public void ValidarCompletaEsperaELimiteZerados()
        {
            // Zero wait and zero limit are not rejected: Validar replaces them with 5 minutes and
            // 1 transaction.
            var configuracao = new ConfiguracaoSoftwareExpress("10.0.0.1", "0001", "SE01", 0, 0);

            configuracao.Validar();

            Assert.Equal(5, configuracao.MinutosEmEspera);
            Assert.Equal(1, configuracao.QuantidadeLimiteTransacoes);
        }

        [Fact]
        public void ConfiguracaoIncompletaNaoTemTipoDeTef()
        {
            // Without a Pdv there is no SoftwareExpress configuration and GetTipoTef throws;
            // adding just the Pdv is enough to get SoftwareExpress.
            var incompleta = new Configuracao { IpServidor = "10.0.0.1", Loja = "0001" };
            var completa = new Configuracao { IpServidor = "10.0.0.1", Loja = "0001", Pdv = "SE01" };

            Assert.Null(incompleta.GetConfiguracaoSoftwareExpress());
            Assert.Throws<Exception>(() => incompleta.GetTipoTef());
            Assert.Equal(TipoTEF.SoftwareExpress, completa.GetTipoTef());
        }

        [Theory]
        [InlineData("00.000.000/0000-00", "NÃO é permitido CNPJ ZERADO!!!")]
        [InlineData("11.222.333/0001", "CNPJ INVÁLIDO")]
        public void ValidarCnpjRecusaZeradoECurto(string cnpj, string mensagem)
        {
            Assert.Equal(mensagem, Assert.Throws<Exception>(() => GestorAssertiva.ValidarCnpj(cnpj)).Message);
        }

        [Fact]
        public void AssegurarDiretorioExisteSoAceitaPastaExistente()
        {
            // The existing base directory passes without an exception; the error for a missing one
            // quotes the full path given.
            GestorAssertiva.AssegurarDiretorioExiste(AppDomain.CurrentDomain.BaseDirectory);

            var ausente = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nao-existe");
            Assert.Equal($"Diretório '{ausente}' NÃO EXISTE!!!", Assert.Throws<Exception>(() => GestorAssertiva.AssegurarDiretorioExiste(ausente)).Message);
        }

        [Theory]
        [InlineData("TLSGWP", "[ParmsClient=1=11222333000181;2=99888777000166][VersaoAutomacaoCielo=TALROTEC10][TipoComunicacaoExterna=TLSGWP][TokenRegistro=T-1]")]
        [InlineData("LOCAL", "[ParmsClient=1=11222333000181;2=99888777000166][VersaoAutomacaoCielo=TALROTEC10]")]
        public void GerarParametrosNaOrdemComoOGestorTefPreenche(string tipoComunicacao, string esperado)
        {
            // Como GestorTEF.ConfiguraTef preenche: o TLS só fora da comunicação LOCAL.
            var parametros = new ConfiguracaoParametrosAdicionais { VersaoAutomacaoCielo = "TALROTEC10" };
            // ParmsClient entries come out as key=value pairs joined by ';' inside one bracket, in
            // insertion order.
            parametros.ParmsClient.Add("1", "11222333000181");
            parametros.ParmsClient.Add("2", "99888777000166");
            // For LOCAL the TLS fields stay unset, and the expected string has no
            // TipoComunicacaoExterna or TokenRegistro blocks, so unset TLS fields add nothing.
            if (tipoComunicacao != "LOCAL")
            {
                parametros.ParametroTLS.TipoComunicacaoExterna = tipoComunicacao;
                parametros.ParametroTLS.TokenRegistro = "T-1";
            }

            Assert.Equal(esperado, parametros.GerarParametros());
        }
    }
}

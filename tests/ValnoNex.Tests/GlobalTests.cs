/*
 * Tests of Global's static card-type mapping per authorizer and of its parsing of the fixed-width
 * extended log record. All of them write and read the same static Global fields, which is why the
 * assembly turns off test parallelization.
 */
using System.Text;
using ValnoNex.Fabrica;
using Xunit;

namespace ValnoNex.Tests
{
    public class GlobalTests
    {
        [Theory]
        [InlineData("02", "C", "D", "D", "D")]
        [InlineData("00", "D", "D", "D", "D")]
        [InlineData("0", "", "D", "D", "D")]
        [InlineData("CCR", "D", "C", "D", "D")]
        [InlineData("CNC", "D", "", "D", "D")]
        [InlineData("C", "", "D", "C", "D")]
        [InlineData("F", "", "D", "F", "D")]
        [InlineData("1", "", "D", "D", "C")]
        [InlineData("", "", "", "", "")]
        public void ObterTipoCartaoPorAutorizador(string tipoCartao, string softwareExpress, string direcao, string capta, string payGo)
        {
            // One code feeds all four getters, and each row lists what each authorizer maps it to.
            // For example "CCR" gives "C" only for Direcao, and "1" gives "C" only for PayGo; an
            // empty code maps to empty everywhere.
            Global.TipoCartao = tipoCartao;

            Assert.Equal(new[] { softwareExpress, direcao, capta, payGo },
                         new[] { Global.ObterTipoCartaoSoftwareExpress(), Global.ObterTipoCartaoDirecao(), Global.ObterTipoCartaoCapta(), Global.ObterTipoCartaoPayGo() });
        }

        /// <summary>
        /// Registro de 255 posições com o tipo na posição 10 e cada valor na sua posição.
        /// </summary>
        private static StringBuilder Registro(string tipo, params (int Posicao, string Valor)[] campos)
        {
            // The record starts as 255 spaces. Removing as many characters as are inserted
            // overwrites in place and keeps the length at 255; the type takes three characters
            // from position 10.
            var registro = new StringBuilder(new string(' ', 255));
            registro.Remove(10, 3).Insert(10, tipo);
            foreach (var (posicao, valor) in campos)
                registro.Remove(posicao, valor.Length).Insert(posicao, valor);
            return registro;
        }

        [Fact]
        public void LogDeCreditoNaoLeSaque()
        {
            // Amounts are in cents: "000000015075" at position 46 becomes 150.75. Position 214
            // holds 1000 cents, but for CCR the withdrawal is not read and stays zero.
            Global.FragmentarLogEstendidoUltimaTransacao(Registro("CCR", (46, "000000015075"), (59, "03"), (104, "03"), (160, "000123"), (166, "AUT001"), (214, "000000001000")));

            Assert.Equal("CCR", Global.TipoCartao);
            // N2 uses the current culture, so the expected text is formatted the same way as the
            // value under test.
            Assert.Equal(0m.ToString("N2"), Global.ValorSaqueCartao);
            Assert.Equal("000123", Global.NSUHostAutorizador);
            Assert.Equal(150.75m, Global.ValorTransacaoDTef);
            Assert.Equal("AUT001", Global.CodigoAutorizador);
            Assert.Equal("03", Global.CodigoAdministradora);
            Assert.Equal(3, Global.TotalParcelas);
        }

        [Fact]
        public void LogDeDebitoLeSaqueEParcelasEmBrancoViramUma()
        {
            // For the debit type, the 1000 cents at position 214 become a withdrawal of 10.00, and
            // blank installments at 104 count as one.
            Global.FragmentarLogEstendidoUltimaTransacao(Registro("CDB", (46, "000000002000"), (104, "  "), (160, "000124"), (214, "000000001000")));

            Assert.Equal(10m.ToString("N2"), Global.ValorSaqueCartao);
            Assert.Equal("000124", Global.NSUHostAutorizador);
            Assert.Equal(1, Global.TotalParcelas);
        }

        [Fact]
        public void LogDeCancelamentoLeODocumentoCancelado()
        {
            Global.DataDocumentoCancelado = "13122026";
            // The cancellation date is set before parsing. The document number at 106 goes to
            // NumeroDocumentoCancelado and the NSU comes from 160, while the date keeps its
            // earlier value.
            Global.FragmentarLogEstendidoUltimaTransacao(Registro("CNC", (46, "000000015075"), (106, "000123"), (160, "000125")));

            Assert.Equal("000125", Global.NSUHostAutorizador);
            Assert.Equal("000123", Global.NumeroDocumentoCancelado);
            // O número do documento não vai para a data.
            Assert.Equal("13122026", Global.DataDocumentoCancelado);
        }

        [Fact]
        public void LogGenericoLeODescontoEmCentavos()
        {
            // The generic parse reads position 50 as cents: "000000001250" becomes 12.50.
            Global.FragmentarLogEstendidoGenerico(Registro("XXX", (50, "000000001250")));

            Assert.Equal(12.50m, Global.ValorDescontoCieloPremia);
        }
    }
}

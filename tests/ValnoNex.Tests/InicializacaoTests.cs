/*
 * Startup checks: the running program answering malformed JSON with an error message, the CNPJ
 * check digit, FrmLog writing from a thread other than its own, and the exception report built by
 * Program.DescreverException.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ValnoNex.Forms;
using ValnoNex.Services;
using Xunit;

namespace ValnoNex.Tests
{
    public class InicializacaoTests
    {
        [Fact]
        public void ProgramaIniciadoRespondeMensagemMalformadaComErro()
        {
            using (var programa = ProgramaEmExecucao.Iniciar())
            using (var cliente = programa.Conectar())
            {
                // "{x" is not valid JSON; the reply must be an error status whose text begins with
                // "Erro inesperado: ".
                cliente.Enviar("{x");

                var resposta = cliente.Receber();

                Assert.StartsWith("{\"Status\":\"erro\",\"Erro\":\"Erro inesperado: ", resposta);
            }
        }

        [Fact]
        public void ValidarCnpjAceitaCnpjComMascaraERecusaDigitoErrado()
        {
            // A masked CNPJ with the right check digits passes. Changing only the last digit from
            // 1 to 2 is rejected.
            GestorAssertiva.ValidarCnpj("11.222.333/0001-81");

            var erro = Assert.Throws<Exception>(() => GestorAssertiva.ValidarCnpj("11.222.333/0001-82"));
            Assert.Equal("CNPJ INVÁLIDO", erro.Message);
        }

        [Fact]
        public void FrmLogMostraLinhaEscritaDeOutraThread()
        {
            FrmLog janela = null;
            var pronta = new ManualResetEventSlim();
            // The window is built on its own STA thread that runs a message loop, so the test
            // thread is a different thread and Write takes the BeginInvoke path. The window is
            // never shown, but its constructor creates the handle, so InvokeRequired works.
            var ui = new Thread(() =>
            {
                janela = new FrmLog();
                pronta.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            // Waits until the window exists before the test thread touches it.
            pronta.Wait();

            janela.Write("linha de outra thread");

            // Invoke is queued after the earlier BeginInvoke on the same UI thread, so the text is
            // read after the line was appended. Controls[0] is txtLog, the form's only control.
            var texto = (string)janela.Invoke(new Func<string>(() => janela.Controls[0].Text));
            // Ends the message loop so the UI thread finishes.
            janela.Invoke(new Action(Application.ExitThread));
            Assert.Equal("linha de outra thread" + Environment.NewLine, texto);
        }

        [Fact]
        public void DescreverExceptionListaOTipoEAsPropriedades()
        {
            // The report must name the type and list TYPE, Message and InnerException, each
            // followed on the next line by its value, with "(null)" for a missing inner exception.
            var relatorio = Program.DescreverException(new InvalidOperationException("porta ocupada"));

            Assert.Contains("do tipo InvalidOperationException", relatorio);
            Assert.Contains("--> TYPE:" + Environment.NewLine + "System.InvalidOperationException", relatorio);
            Assert.Contains("--> Message" + Environment.NewLine + "porta ocupada", relatorio);
            Assert.Contains("--> InnerException" + Environment.NewLine + "(null)", relatorio);
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ValnoNex.Forms;
using ValnoNex.Services;
using Xunit;

namespace ValnoNex.Tests
{
    public class InicializacaoTests
    {
        [Fact]
        public async Task ProgramaIniciadoRespondeMensagemMalformadaComErro()
        {
            using (var programa = ProgramaEmExecucao.Iniciar())
            using (var cliente = await programa.Conectar())
            {
                await cliente.Enviar("{x");

                var resposta = await cliente.Receber();

                Assert.StartsWith("{\"Status\":\"erro\",\"Erro\":\"Erro inesperado: ", resposta);
            }
        }

        [Fact]
        public void ValidarCnpjAceitaCnpjComMascaraERecusaDigitoErrado()
        {
            GestorAssertiva.ValidarCnpj("11.222.333/0001-81");

            var erro = Assert.Throws<Exception>(() => GestorAssertiva.ValidarCnpj("11.222.333/0001-82"));
            Assert.Equal("CNPJ INVÁLIDO", erro.Message);
        }

        [Fact]
        public void FrmLogMostraLinhaEscritaDeOutraThread()
        {
            FrmLog janela = null;
            var pronta = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                janela = new FrmLog();
                pronta.Set();
                Application.Run();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            pronta.Wait();

            janela.Write("linha de outra thread");

            var texto = (string)janela.Invoke(new Func<string>(() => janela.Controls[0].Text));
            janela.Invoke(new Action(Application.ExitThread));
            Assert.Equal("linha de outra thread" + Environment.NewLine, texto);
        }
    }

    /// <summary>
    /// O ValnoNex.exe compilado, iniciado pelo Mono como o usuário o inicia, escutando em
    /// ws://127.0.0.1:8282.
    /// </summary>
    internal sealed class ProgramaEmExecucao : IDisposable
    {
        private readonly Process _processo;

        private ProgramaEmExecucao(Process processo)
        {
            _processo = processo;
        }

        public static ProgramaEmExecucao Iniciar()
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValnoNex.exe");
            var inicio = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false };
            return new ProgramaEmExecucao(Process.Start(inicio));
        }

        public async Task<ClienteSocket> Conectar()
        {
            for (var tentativa = 0; ; tentativa++)
            {
                var socket = new ClientWebSocket();
                try
                {
                    await socket.ConnectAsync(new Uri("ws://127.0.0.1:8282"), CancellationToken.None);
                    return new ClienteSocket(socket);
                }
                catch (WebSocketException) when (tentativa < 60 && !_processo.HasExited)
                {
                    socket.Dispose();
                    await Task.Delay(500);
                }
            }
        }

        public void Dispose()
        {
            _processo.Kill();
            _processo.WaitForExit();
        }
    }

    internal sealed class ClienteSocket : IDisposable
    {
        private readonly ClientWebSocket _socket;

        public ClienteSocket(ClientWebSocket socket)
        {
            _socket = socket;
        }

        public Task Enviar(string mensagem) =>
            _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(mensagem)), WebSocketMessageType.Text, true, CancellationToken.None);

        public async Task<string> Receber()
        {
            var buffer = new byte[8192];
            var texto = new StringBuilder();
            using (var limite = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                WebSocketReceiveResult resultado;
                do
                {
                    resultado = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), limite.Token);
                    texto.Append(Encoding.UTF8.GetString(buffer, 0, resultado.Count));
                } while (!resultado.EndOfMessage);
            }
            return texto.ToString();
        }

        public void Dispose() => _socket.Dispose();
    }
}

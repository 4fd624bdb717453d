// Substituto da biblioteca Fleck neste projeto (o registro de pacotes não a serve): só os
// membros que o código chama, repassando ao pacote deniszykov.WebSocketListener.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using vtortola.WebSockets;
using vtortola.WebSockets.Rfc6455;

namespace Fleck
{
    public class WebSocketServer : IDisposable
    {
        private readonly IPEndPoint _endereco;
        private readonly CancellationTokenSource _cancelamento = new CancellationTokenSource();
        private WebSocketListener _listener;

        /// <summary>
        /// location no formato ws://host:porta, com o host como endereço IP.
        /// </summary>
        public WebSocketServer(string location, bool supportDualStack = true)
        {
            var uri = new Uri(location);
            _endereco = new IPEndPoint(IPAddress.Parse(uri.Host), uri.Port);
        }

        /// <summary>
        /// Passa a escutar (uma porta ocupada lança aqui) e retorna; cada conexão aceita é
        /// entregue a config antes de OnOpen.
        /// </summary>
        public void Start(Action<IWebSocketConnection> config)
        {
            var opcoes = new WebSocketListenerOptions();
            opcoes.Standards.RegisterRfc6455();
            _listener = new WebSocketListener(_endereco, opcoes);
            _listener.StartAsync().GetAwaiter().GetResult();

            Task.Run(() => Aceitar(config));
        }

        private async Task Aceitar(Action<IWebSocketConnection> config)
        {
            while (!_cancelamento.IsCancellationRequested)
            {
                WebSocket socket;
                try
                {
                    socket = await _listener.AcceptWebSocketAsync(_cancelamento.Token).ConfigureAwait(false);
                }
                catch (Exception)
                {
                    continue;
                }

                if (socket == null)
                    continue;

                var conexao = new WebSocketConnection(socket);
                config(conexao);
                _ = Task.Run(() => conexao.Executar());
            }
        }

        /// <summary>
        /// Deixa de escutar e libera a porta; as conexões já abertas seguem até o cliente fechar.
        /// </summary>
        public void Dispose()
        {
            _cancelamento.Cancel();
            _listener?.StopAsync().GetAwaiter().GetResult();
            _listener?.Dispose();
        }
    }
}

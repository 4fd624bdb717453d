// Substituto da biblioteca Fleck neste projeto (o registro de pacotes não a serve): só os
// membros que o código chama, repassando ao pacote deniszykov.WebSocketListener.
using System;
using System.Threading;
using System.Threading.Tasks;
using vtortola.WebSockets;
using vtortola.WebSockets.Http;

namespace Fleck
{
    internal class WebSocketConnection : IWebSocketConnection
    {
        private readonly WebSocket _socket;
        private readonly object _envio = new object();

        public WebSocketConnection(WebSocket socket)
        {
            _socket = socket;
            ConnectionInfo = new WebSocketConnectionInfo { Origin = socket.HttpRequest.Headers[RequestHeader.Origin] };
        }

        public IWebSocketConnectionInfo ConnectionInfo { get; }

        public Action OnOpen { get; set; }

        public Action OnClose { get; set; }

        public Action<string> OnMessage { get; set; }

        public Action<Exception> OnError { get; set; }

        /// <summary>
        /// Envia uma mensagem de texto inteira por vez, mesmo quando chamada de várias threads.
        /// Uma falha de envio vai para OnError.
        /// </summary>
        public void Send(string message)
        {
            try
            {
                lock (_envio)
                {
                    _socket.WriteStringAsync(message, CancellationToken.None).GetAwaiter().GetResult();
                }
            }
            catch (Exception erro)
            {
                OnError?.Invoke(erro);
            }
        }

        /// <summary>
        /// Fecha a conexão; nenhuma mensagem é lida depois disso.
        /// </summary>
        public void Close()
        {
            _socket.CloseAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Lê as mensagens de texto em ordem, uma por vez, até a conexão fechar.
        /// </summary>
        internal async Task Executar()
        {
            OnOpen?.Invoke();
            try
            {
                while (_socket.IsConnected)
                {
                    var mensagem = await _socket.ReadStringAsync(CancellationToken.None).ConfigureAwait(false);
                    if (mensagem == null)
                        break;

                    OnMessage?.Invoke(mensagem);
                }
            }
            catch (Exception erro)
            {
                OnError?.Invoke(erro);
            }
            finally
            {
                _socket.Dispose();
                OnClose?.Invoke();
            }
        }
    }

    internal class WebSocketConnectionInfo : IWebSocketConnectionInfo
    {
        public string Origin { get; set; }
    }
}

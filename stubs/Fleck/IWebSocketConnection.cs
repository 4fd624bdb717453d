// Substituto da biblioteca Fleck neste projeto (o registro de pacotes não a serve): só os
// membros que o código chama, repassando ao pacote deniszykov.WebSocketListener.
using System;

namespace Fleck
{
    public interface IWebSocketConnection
    {
        Action OnOpen { get; set; }

        Action OnClose { get; set; }

        Action<string> OnMessage { get; set; }

        Action<Exception> OnError { get; set; }

        IWebSocketConnectionInfo ConnectionInfo { get; }

        void Send(string message);

        void Close();
    }

    public interface IWebSocketConnectionInfo
    {
        /// <summary>
        /// Cabeçalho Origin do handshake: a página do navegador que abriu a conexão, ou null.
        /// </summary>
        string Origin { get; }
    }
}

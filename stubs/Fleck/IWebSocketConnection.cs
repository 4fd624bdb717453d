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

        void Send(string message);
    }
}

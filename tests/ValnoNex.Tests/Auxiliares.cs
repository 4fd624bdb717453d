/*
 * Test helpers that drive the program in two ways. ProgramaEmExecucao starts the built executable
 * under Mono and opens real WebSocket clients (ClienteSocket) to port 8282. ConexaoDeTeste is
 * handed straight to GestorTEF and queues whatever it sends. Dialogo.Conduzir works with either
 * one through a receive function and a reply function: it answers each question message in turn
 * until the final message arrives. Receives on both sides wait at most 30 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Fleck;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ValnoNex.Tests
{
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
            // UseShellExecute is false so Process.Start runs mono directly. The executable path is
            // quoted so a base directory containing spaces stays a single argument.
            var inicio = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false };
            return new ProgramaEmExecucao(Process.Start(inicio));
        }

        public ClienteSocket Conectar(string origem = null)
        {
            // The program needs time before it listens, so a failed connect is retried after 500
            // ms. The filter lets the exception escape after 61 attempts (about 30 s), or at once
            // if the process has already exited, so a program that crashed at startup fails the
            // test quickly.
            for (var tentativa = 0; ; tentativa++)
            {
                var socket = new ClientWebSocket();
                if (origem != null)
                    socket.Options.SetRequestHeader("Origin", origem);
                try
                {
                    socket.ConnectAsync(new Uri("ws://127.0.0.1:8282"), CancellationToken.None).GetAwaiter().GetResult();
                    return new ClienteSocket(socket);
                }
                catch (WebSocketException) when (tentativa < 60 && !_processo.HasExited)
                {
                    // A fresh ClientWebSocket is built on every attempt, because one whose connect
                    // failed cannot connect again.
                    socket.Dispose();
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            // Kill is followed by WaitForExit so the process is gone before Dispose returns, and
            // the next test can start another one on the same port.
            _processo.Kill();
            _processo.WaitForExit();
        }
    }

    /// <summary>
    /// Um front end conectado ao programa.
    /// </summary>
    internal sealed class ClienteSocket : IDisposable
    {
        private readonly ClientWebSocket _socket;

        public ClienteSocket(ClientWebSocket socket)
        {
            _socket = socket;
        }

        public void Enviar(string mensagem) =>
            _socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(mensagem)), WebSocketMessageType.Text, true, CancellationToken.None)
                .GetAwaiter().GetResult();

        /// <summary>
        /// Frames are read into an 8 KB buffer and appended until EndOfMessage, so a longer message
        /// comes back whole. If the server closes the connection, the close frame has Count 0 and
        /// EndOfMessage true, so Receber returns an empty string; the origin check in
        /// TransacaoTefTests relies on this.
        /// </summary>
        public string Receber()
        {
            var buffer = new byte[8192];
            var texto = new StringBuilder();
            // If nothing arrives within 30 s, the token cancels the receive and it throws, so the
            // test fails instead of hanging.
            using (var limite = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                WebSocketReceiveResult resultado;
                do
                {
                    resultado = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), limite.Token).GetAwaiter().GetResult();
                    texto.Append(Encoding.UTF8.GetString(buffer, 0, resultado.Count));
                } while (!resultado.EndOfMessage);
            }
            return texto.ToString();
        }

        public void Dispose() => _socket.Dispose();
    }

    /// <summary>
    /// Conexão entregue direto a GestorTEF.Iniciar: guarda o que ele envia e responde por OnMessage.
    /// </summary>
    internal sealed class ConexaoDeTeste : IWebSocketConnection
    {
        /// <summary>
        /// A BlockingCollection lets Receber on the test thread wait for messages that GestorTEF
        /// sends from its own thread.
        /// </summary>
        private readonly BlockingCollection<string> _enviadas = new BlockingCollection<string>();

        public Action OnOpen { get; set; }

        public Action OnClose { get; set; }

        public Action<string> OnMessage { get; set; }

        public Action<Exception> OnError { get; set; }

        /// <summary>
        /// No handshake takes place here, so there is no connection info to give.
        /// </summary>
        public IWebSocketConnectionInfo ConnectionInfo => null;

        public void Send(string message) => _enviadas.Add(message);

        public void Close() { }

        public string Receber()
        {
            // TryTake waits up to 30 s; a timeout becomes an assertion failure with a readable
            // message.
            Assert.True(_enviadas.TryTake(out var mensagem, TimeSpan.FromSeconds(30)), "GestorTEF não enviou nada");
            return mensagem;
        }

        public void Responder(string resposta)
        {
            // GestorTEF passa a escutar logo depois de enviar a pergunta.
            SpinWait.SpinUntil(() => OnMessage != null, TimeSpan.FromSeconds(5));
            // If OnMessage is still null after the 5 s spin, this call throws
            // NullReferenceException and the test fails.
            OnMessage(resposta);
        }
    }

    internal static class Dialogo
    {
        /// <summary>
        /// Responde cada pergunta com a próxima resposta e devolve a mensagem final: a que traz
        /// a Transacao ou o StatusTransacao.
        /// </summary>
        public static JObject Conduzir(Func<string> receber, Action<string> responder, params string[] respostas)
        {
            // Replies are used in the order given. A question with no reply left makes Dequeue
            // throw InvalidOperationException. Messages with neither "tipo" nor a final property
            // are read past.
            var pendentes = new Queue<string>(respostas);
            while (true)
            {
                var mensagem = JObject.Parse(receber());
                // For example, with replies "3" and "1", the first message carrying "tipo" is
                // answered with "3" and the second with "1". The first message holding Transacao
                // or StatusTransacao is returned.
                if (mensagem.Property("tipo") != null)
                    responder(pendentes.Dequeue());
                else if (mensagem.Property("Transacao") != null || mensagem.Property("StatusTransacao") != null)
                    return mensagem;
            }
        }
    }
}

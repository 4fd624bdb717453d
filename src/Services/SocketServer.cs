/*
 * Runs a WebSocket server on loopback port 8282 that takes JSON commands to start TEF
 * transactions. A connection from a browser origin not listed in the app config is closed when it
 * opens. Every message is logged; a message containing a brace is parsed as Mensagem and
 * dispatched on Tipo to a GestorTEF built from the command. Replies are JSON with either Tipo 0
 * and Mensagem, or Status "erro" and Erro. Reiniciar disposes the current server and starts a new
 * one.
 */
using Fleck;
using Newtonsoft.Json;
using ValnoNex.Aplicacao;
using ValnoNex.ObjetosDeValor.Enums;
using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace ValnoNex.Services
{
    public static class SocketServer
    {
        private static WebSocketServer _server;

        public static void Executar()
        {
            _server = new WebSocketServer("ws://127.0.0.1:8282", true);

            _server.Start(socket =>
            {
                socket.OnOpen = () =>
                {
                    // The check runs in OnOpen, after the handshake, so a refused client sees the
                    // connection open and then close.
                    if (!OrigemPermitida(socket.ConnectionInfo.Origin))
                    {
                        Log.Write(LogNivel.Informacao, $"Conexão Socket recusada: origem {socket.ConnectionInfo.Origin} não permitida", false);
                        socket.Close();
                        return;
                    }
                    Log.Write(LogNivel.Informacao, "Conexão Socket Aberta", false);
                };

                socket.OnClose = () => Log.Write(LogNivel.Informacao, "Conexão Socket Fechada", false);

                socket.OnError = erro => Log.Write(erro);

                socket.OnMessage = message => ProcessarMensagem(socket, message);
            });
        }

        /// <summary>
        /// Uma página de navegador sempre manda a sua origem e só conecta quando ela está na
        /// lista OrigensPermitidas do ValnoNex.exe.config (separada por ';'); um cliente que não
        /// é página não manda origem e conecta.
        /// </summary>
        private static bool OrigemPermitida(string origem)
        {
            return string.IsNullOrEmpty(origem)
                || (ConfigurationManager.AppSettings["OrigensPermitidas"] ?? string.Empty)
                    .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                    .Any(permitida => string.Equals(permitida.Trim(), origem, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Nothing awaits this async void method, so the catch below has to handle every failure,
        /// including a JSON parse error.
        /// </summary>
        private static async void ProcessarMensagem(IWebSocketConnection socket, string message)
        {
            try
            {
                Log.Write(LogNivel.ComandoRecebido, message, false);

                // Text with no brace is only logged and gets no reply.
                if (message.Contains("{"))
                {
                    var comando = JsonConvert.DeserializeObject<Mensagem>(message);

                    // Tipo 1 uses Transacao and Tipo 2 uses EnvioTransacao. Any other value is
                    // ignored without a reply.
                    switch (comando.Tipo)
                    {
                        case 1:
                            {
                                await ProcessarTipoMensagem(comando.Id, socket, comando.Transacao, comando.Configuracao);

                                break;
                            }
                        case 2:
                            {
                                await ProcessarTipoMensagem(comando.Id, socket, comando.EnvioTransacao, comando.Configuracao);

                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                await EnviarErro(socket, $"Erro inesperado: {ex.Message}");

                // Log.Write(ex) both writes the error to the log file and shows a tray balloon.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Sends a progress note first, then hands the socket to a GestorTEF that has only the
        /// start command set. Iniciar is not awaited, so this task finishes as soon as Iniciar
        /// returns.
        /// </summary>
        private static async Task ProcessarTipoMensagem(string id, IWebSocketConnection socket, IniciarTransacaoCommand dados, ConfiguracaoSoftwareExpress configuracao)
        {
            await EnviarMensagem(socket, "Iniciando transação TEF...");

            var gestor = new GestorTEF
            {
                _servico = dados,
                _envioTransacao = null,
                _configuracao = configuracao,
                _id = id
            };

            gestor.Iniciar(socket);
        }

        /// <summary>
        /// Works like the overload above, but sets only the send command and leaves _servico null.
        /// </summary>
        private static async Task ProcessarTipoMensagem(string id, IWebSocketConnection socket, EnvioTransacaoCommand dados, ConfiguracaoSoftwareExpress configuracao)
        {
            await EnviarMensagem(socket, "Iniciando transação TEF...");

            var gestor = new GestorTEF
            {
                _servico = null,
                _envioTransacao = dados,
                _configuracao = configuracao,
                _id = id
            };

            gestor.Iniciar(socket);
        }

        /// <summary>
        /// Send is not awaited. Awaiting Task.CompletedTask finishes at once, so the method
        /// completes synchronously.
        /// </summary>
        private static async Task EnviarMensagem(IWebSocketConnection socket, string mensagem)
        {
            var response = new
            {
                Tipo = 0,
                Mensagem = mensagem
            };

            socket.Send(JsonConvert.SerializeObject(response));

            await Task.CompletedTask;
        }

        /// <summary>
        /// Uses a different shape from EnviarMensagem: Status and Erro instead of Tipo and
        /// Mensagem.
        /// </summary>
        private static async Task EnviarErro(IWebSocketConnection socket, string erro)
        {
            var response = new
            {
                Status = "erro",
                Erro = erro
            };

            socket.Send(JsonConvert.SerializeObject(response));

            await Task.CompletedTask;
        }

        /// <summary>
        /// Disposing the old server first releases port 8282 before Executar binds to it again. The
        /// restart is written to the log file and shown as a tray notification.
        /// </summary>
        public static void Reiniciar()
        {
            if (_server != null)
                _server.Dispose();

            Log.Write(LogNivel.Historico, "Servidor plug-in reiniciado!", true, true);

            Executar();
        }
    }
}

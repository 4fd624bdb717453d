/*
 * Static logging hub. Each Write takes one timestamp and passes the entry to every registered
 * ILogger; the static constructor registers only a FormLogger. Entries marked for persistence are
 * also appended to a daily text file under the user's documents folder. Entries marked for
 * notification raise a tray balloon, styled as an error when the level is LogNivel.Erro.
 */
using ValnoNex.Interfaces;
using ValnoNex.ObjetosDeValor;
using ValnoNex.ObjetosDeValor.Enums;
using System;
using System.Collections.Generic;
using System.IO;

namespace ValnoNex.Services
{
    public static class Log
    {
        static Log()
        {
            _loggers = new List<ILogger>();
            _loggers.Add(new FormLogger());
        }

        private static List<ILogger> _loggers;

        public static void Write(LogNivel nivel, string conteudo, bool persistir, bool notificar = false)
        {
            var datahora = DateTime.Now;

            // File writing and notification run once for each registered logger. With only the
            // FormLogger registered, each happens once per call.
            foreach (var logger in _loggers)
            {
                if (persistir)
                    WriteInFile(nivel, conteudo);

                logger.Write(nivel, datahora, conteudo);

                if (notificar)
                {
                    if (nivel == LogNivel.Erro)
                        IconeTaskbar.NotificarErro("Erro", conteudo);
                    else
                        IconeTaskbar.NotificarMensagem("Informação", conteudo);
                }
            }
        }

        /// <summary>
        /// Exceptions are always persisted and notified as errors, using only their Message.
        /// </summary>
        public static void Write(Exception exception) => Write(LogNivel.Erro, exception.Message, true, true);

        /// <summary>
        /// Takes its own timestamp, so the time in the file can differ slightly from the one passed
        /// to the loggers.
        /// </summary>
        private static void WriteInFile(LogNivel nivel, string conteudo)
        {
            var dataHora = DateTime.Now;

            var pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Talrotec", "ValnoNex", "Logs");

            // The name follows the pattern log_dd.MM.yyyy plus .txt, so all entries from one local
            // day share a file. Opening the StreamWriter in append mode creates the file on the
            // first write.
            var path = $"{pasta}/log_{dataHora:dd.MM.yyyy}";

            if (!Directory.Exists(pasta))
                Directory.CreateDirectory(pasta);

            using (var stream = new StreamWriter(path + ".txt", true))
            {
                stream.WriteLine($"{dataHora:s} {nivel,-20} {conteudo}");
            }
        }
    }
}

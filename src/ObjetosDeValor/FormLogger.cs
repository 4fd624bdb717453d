/*
 * Sends log lines to one FrmLog window, which the static constructor creates through
 * Program.Invoke. The logger reports itself as not persistent.
 */
using ValnoNex.Forms;
using ValnoNex.Interfaces;
using ValnoNex.ObjetosDeValor.Enums;
using System;

namespace ValnoNex.ObjetosDeValor
{
    public class FormLogger : ILogger
    {
        static FormLogger()
        {
            Program.Invoke(() =>
            {
                _instancia = new FrmLog();
            });
        }

        private static FrmLog _instancia;

        public static FrmLog Instancia => _instancia;

        public bool Persistente => false;

        public void Write(LogNivel nivel, DateTime datahora, string conteudo)
        {
            // Each line is a sortable timestamp, then the level left-aligned in 20 characters,
            // then the text.
            _instancia.Write($"{datahora:s} {nivel,-20} {conteudo}");
        }
    }
}

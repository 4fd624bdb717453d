/*
 * Turns the first command-line argument into an action. A talrotec: link is reduced to a command
 * word and dispatched. REGISTER and UNREGISTER call ProtocolHandler, show a confirmation and exit
 * the process.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using ValnoNex.ObjetosDeValor.Extensoes;
using Application = System.Windows.Application;
using MessageBox = System.Windows.Forms.MessageBox;

namespace ValnoNex.Services
{
    public class CmdExec
    {        
        /// <summary>
        /// Only args[0] is examined; the caller guarantees it is non-empty. A talrotec: link is
        /// handled first, and then the same argument is also compared against REGISTER and
        /// UNREGISTER.
        /// </summary>
        public static void ProcessarArgumentos(string[] args)
        {
            if (args[0].StartsWith("talrotec:"))
            {
                ProcessarAgumentosLink(args[0].Substring(args[0].IndexOf(':') + 1));                
            }

            // The comparison is made after ToUpper, so register and Register match too.
            if (args[0].ToUpper() == "REGISTER")
            {
                ProtocolHandler.Inicializar();
                MessageBox.Show("Serviço registrado com sucesso!", "Sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Environment.Exit(0);
                return;
            }

            if (args[0].ToUpper() == "UNREGISTER")
            {
                ProtocolHandler.Desinstalar();
                MessageBox.Show("Serviço desregistrado com sucesso!", "Sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Environment.Exit(0);
                return;
            }
        }        

        private static void ProcessarAgumentosLink(string cmd)
        {
            // Strips every slash and uppercases, so //Run/ becomes RUN. Slashes inside the word
            // are removed as well, so te/ste also gives TESTE.
            var acao = cmd.Replace("/", "").ToUpper();

            switch (acao)
            {
                case "TESTE": ExecutarTeste(); break;
                case "RUN": Executar(); break;
                case "UNREGISTER": Desregistrar(); break;
                // The message shows the command as received, with its slashes and casing intact.
                default: ComandoInvalido(cmd); return;
            }
        }

        private static void ComandoInvalido(string cmd)
        {
            MessageBox.Show($"O comando \"{cmd}\" é inválido!", "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static void Executar()
        {            
        }

        private static void ExecutarTeste()
        {
            MessageBox.Show("Teste ok!");
        }

        /// <summary>
        /// Exits the process after confirming, just like the UNREGISTER argument does.
        /// </summary>
        private static void Desregistrar()
        {
            ProtocolHandler.Desinstalar();
            MessageBox.Show("Serviço desregistrado com sucesso!", "Sucesso!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Environment.Exit(0);
        }
    }
}

/*
 * Owns the single tray icon, which the static constructor creates already visible, and builds its
 * context menu when Inicializar is called. The menu items restart the socket server, open a fresh
 * configuration window, show the log form, or end the process. NotificarMensagem and NotificarErro
 * show three-second balloon tips and ignore empty messages, so Log can pass any text without
 * checking it first.
 */
using ValnoNex.ObjetosDeValor;
using System;
using System.Windows.Forms;

namespace ValnoNex.Services
{
    public static class IconeTaskbar
    {
        static IconeTaskbar()
        {
            Instancia = new NotifyIcon()
            {
                Icon = Properties.Resources.IconeMultiresolucao,
                Text = "ValnoNex",

                Visible = true
            };
        }

        public static NotifyIcon Instancia { get; }

        /// <summary>
        /// Assigns a new ContextMenuStrip on each call, so calling it again rebuilds the menu
        /// instead of adding duplicate items.
        /// </summary>
        internal static void Inicializar()
        {
            Instancia.ContextMenuStrip = new ContextMenuStrip();

            #region Menu Itens

            var labelReiniciarServidor = new ToolStripLabel()
            {
                Text = "Reiniciar plug-in"
            };

            var labelConfiguracao = new ToolStripLabel()
            {
                Text = "Configuração"
            };

            var labelLog = new ToolStripLabel()
            {
                Text = "Log de eventos"
            };

            var labelSair = new ToolStripLabel()
            {
                Text = "Sair"
            };

            #endregion Menu Itens

            #region Menu Eventos

            labelReiniciarServidor.Click += LabelReiniciarServidor_Click;

            labelConfiguracao.Click += LabelConfiguracao_Click;

            labelLog.Click += LabelLog_Click;

            labelSair.Click += LabelSair_Click;

            #endregion Menu Eventos
            #region Adicionando itens no menu

            Instancia.ContextMenuStrip.Items.Add(labelReiniciarServidor);
            Instancia.ContextMenuStrip.Items.Add(labelConfiguracao);
            Instancia.ContextMenuStrip.Items.Add(labelLog);
            Instancia.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            Instancia.ContextMenuStrip.Items.Add(labelSair);

            #endregion Adicionando itens no menu
        }

        private static void LabelReiniciarServidor_Click(object sender, EventArgs e) => SocketServer.Reiniciar();

        /// <summary>
        /// Goes through Program.Invoke, the same path FormLogger used to create FrmLog, so the form
        /// is shown and focused on the thread that created it.
        /// </summary>
        private static void LabelLog_Click(object sender, EventArgs e)
        {
            Program.Invoke(() =>
            {
                FormLogger.Instancia.Show();
                FormLogger.Instancia.Focus();
            });
        }

        /// <summary>
        /// Always opens a new ConfigWindow on a new thread instead of reusing Instancia.
        /// ShowAboveTaskbar has to run through that window's own Dispatcher because the window
        /// belongs to that thread.
        /// </summary>
        private static void LabelConfiguracao_Click(object sender, EventArgs e)
        {
            var configWindow = FormConfiguracao.CriarNovaInstancia();

            configWindow.Dispatcher.Invoke(() => configWindow.ShowAboveTaskbar());
        }

        /// <summary>
        /// Ends the whole process at once with exit code 0.
        /// </summary>
        private static void LabelSair_Click(object sender, EventArgs e) => Environment.Exit(0);

        /// <summary>
        /// A null or empty message shows nothing. The balloon timeout is 3000 milliseconds.
        /// </summary>
        internal static void NotificarMensagem(string title, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            Instancia.ShowBalloonTip(3000, title, message, ToolTipIcon.Info);
        }

        internal static void NotificarErro(string title, string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            Instancia.ShowBalloonTip(3000, title, message, ToolTipIcon.Error);
        }
    }
}

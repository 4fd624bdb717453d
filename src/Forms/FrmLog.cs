using System;
using System.Windows.Forms;

namespace ValnoNex.Forms
{
    public partial class FrmLog : Form
    {
        public FrmLog()
        {
            InitializeComponent();
            // Cria o handle na thread que constrói a janela, para que Write saiba quando deve
            // repassar a chamada a ela.
            CreateHandle();
        }

        /// <summary>
        /// Acrescenta uma linha; chamado de outra thread, repassa à thread da janela.
        /// </summary>
        public void Write(string linha)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(Write), linha);
                return;
            }

            txtLog.AppendText(linha + Environment.NewLine);
        }

        private void FrmLog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A instância é única e volta a ser mostrada pelo ícone da bandeja, então fechar
            // apenas esconde.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}

/*
 * Saves the values typed into this form as JSON in config.txt beside the executable and reads them
 * back. ShowAboveTaskbar sizes the window and places it near the bottom-right of the primary
 * screen. Salvar writes the current control values and hides the form; Fechar hides it without
 * saving, so the same instance can be shown again. ReadFromFile works on its own and returns null
 * when no file exists.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ValnoNex.Forms
{
    public partial class FrmConfiguracao : Form
    {
        string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
        public FrmConfiguracao()
        {
            InitializeComponent();
        }

        public void ShowAboveTaskbar()
        {
            int width = 301;
            int height = 275;

            System.Drawing.Rectangle screen = Screen.PrimaryScreen.Bounds;

            // Uses full screen bounds with fixed margins, e.g. on 1920x1080: X = 1920-301-10 =
            // 1609, Y = 1080-275-30 = 775.
            int rightX = screen.Width - width - 10;
            int bottomY = screen.Height - height - 30;

            Size = new Size(width, height);

            StartPosition = FormStartPosition.Manual;

            Location = new System.Drawing.Point(rightX, bottomY);

            Show();

            Activate();
        }

        private void btnFechar_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void WriteInFile(string ip, string loja, string pdv, decimal tempoEspera, decimal qtd)
        {

            // Combining a single element yields the base directory itself, so this only ensures
            // that folder exists.
            var appFilesPath = Path.Combine(new string[]
            {
                AppDomain.CurrentDomain.BaseDirectory
            });

            if(!Directory.Exists(appFilesPath))
            {
                Directory.CreateDirectory(appFilesPath);
            }

            var configuracao = new Aplicacao.Configuracao()
            {
                IpServidor = ip,
                Loja = loja,
                Pdv = pdv,
                MinutosEmEspera = (int)tempoEspera,
                QuantidadeLimiteTransacoes = (int)qtd
            };

            string jsonConfig = JsonConvert.SerializeObject(configuracao);
            // Replaces any earlier file entirely.
            File.WriteAllText(_filePath, jsonConfig);
        }

        public Aplicacao.Configuracao ReadFromFile()
        {
            if(!File.Exists(_filePath))
            {
                return null;
            }
            string jsonContent = File.ReadAllText(_filePath);

            // Malformed JSON throws here instead of returning null.
            return JsonConvert.DeserializeObject<Aplicacao.Configuracao>(jsonContent);
        }

        private void btnSalvar_Click(object sender, EventArgs e)
        {
            WriteInFile(txtIp.Text, txtLoja.Text, txtPDV.Text, nmrTempoEspera.Value, nmrQtdTransacoes.Value);
            Hide();
        }
    }
}

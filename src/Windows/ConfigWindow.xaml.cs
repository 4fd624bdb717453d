/*
 * Loads and saves a Configuracao as indented JSON in config.txt in the application base directory,
 * a separate file from the ConfiguracaoTEF.xml handled by GestorConfiguracao. The constructor
 * fills the form from that file, and the combo box switches between a Local panel and a TLS panel,
 * each with its own save button. Each save handler validates the input, builds a new Configuracao,
 * overwrites the file, reports through ShowNotification and hides the window, which
 * ShowAboveTaskbar can show again.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Net.Sockets;
using Fleck;
using System.IO;
using System.Text.Json;
using Newtonsoft.Json;
using ValnoNex.Aplicacao;
using Formatting = Newtonsoft.Json.Formatting;

namespace ValnoNex.Windows
{
    public partial class ConfigWindow : Window
    {
        /// <summary>
        /// ReadFromFile reads this path and WriteInFile overwrites it. Basing it on BaseDirectory
        /// keeps it independent of the working directory.
        /// </summary>
        private string _filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
        public ConfigWindow()
        {
            InitializeComponent();

            // Configurar valores iniciais
            cmbTipoConfiguracao.SelectedIndex = 0;
            // Index 0 (Local) is preselected above, and loading only changes it when the file's
            // type is TLSGWP. A missing file, or any other type, leaves Local showing.
            CarregarConfiguracoes();
        }

        public void ShowAboveTaskbar()
        {
            try
            {
                // Configurar tamanho da janela
                int windowWidth = 700;
                int windowHeight = 450;

                // Obter dimensões da tela
                Rectangle screen = new Rectangle(0, 0, (int)SystemParameters.PrimaryScreenWidth, (int)SystemParameters.PrimaryScreenHeight);

                // Calcular posição para ficar acima da taskbar (no canto inferior direito)
                int posX = screen.Width - windowWidth - 10; // 10px de margem da direita
                // Example: on a 1920x1080 screen this gives posX = 1920 - 700 - 10 = 1210 and posY
                // = 1080 - 450 - 30 = 600. The screen size is in WPF units, like Left and Top, so
                // the window lines up at any display scaling.
                int posY = screen.Height - windowHeight - 30; // 30px de margem da taskbar

                // Configurar janela
                Width = windowWidth;
                Height = windowHeight;
                // Manual startup location makes WPF honor the Left and Top set next, so the window
                // appears there on first display. Activate then brings it to the front.
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = posX;
                Top = posY;

                // Mostrar janela
                Show();
                Activate();
            }
            catch (InvalidOperationException)
            {
                throw;
            }
        }

        private void CarregarConfiguracoes()
        {
            try
            {
                // Carregar valores do arquivo de configuração
                var config = ReadFromFile();

                // A missing file makes ReadFromFile return null. The designer values then stay in
                // place and success is still reported below.
                if (config != null)
                {
                    txtIp.Text = config.IpServidor ?? "127.0.0.1";
                    txtLoja.Text = config.Loja ?? "";
                    txtPDV.Text = config.Pdv ?? "";
                    txtTempoEspera.Text = config.MinutosEmEspera.ToString();
                    txtQtdTransacoes.Text = config.QuantidadeLimiteTransacoes.ToString();
                    // Carregar configuração TLS
                    if (config.TipoComunicacaoExterna == "TLSGWP")
                    {
                        // Only the exact text TLSGWP selects the cloud option. The token field
                        // shows the saved token, or a placeholder when it is null.
                        cmbTipoConfiguracao.SelectedIndex = 1; // Selecionar "Fiserv - Cloud"
                        txtTokenRegistroTLS.Text = config.TokenRegistro ?? "1111-2222-3333-4444";
                    }
                    else
                    {
                        cmbTipoConfiguracao.SelectedIndex = 0; // Selecionar "Local"
                    }
                }

                lblStatus.Text = "Configurações carregadas com sucesso";
            }
            catch (Exception ex)
            {
                // Unreadable or malformed JSON ends up here and is reported both in the status
                // line and as a notification.
                lblStatus.Text = $"Erro ao carregar configurações: {ex.Message}";
                ShowNotification($"Erro ao carregar configurações: {ex.Message}");
            }
        }

        private void BtnFechar_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same instance can be shown again. A closed WPF
            // window cannot be reopened with Show.
            this.Hide();
        }

        private void CmbTipoConfiguracao_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbTipoConfiguracao.SelectedItem == null) return;

            var selectedItem = (ComboBoxItem)cmbTipoConfiguracao.SelectedItem;
            // The item's Tag decides the panel: LOCAL shows the local panel and any other tag
            // shows the TLS panel. A null Tag throws here.
            var tipo = selectedItem.Tag.ToString();

            if (tipo == "LOCAL")
            {
                borderConfigLocal.Visibility = Visibility.Visible;
                borderConfigTLS.Visibility = Visibility.Collapsed;
            }
            else
            {
                borderConfigLocal.Visibility = Visibility.Collapsed;
                borderConfigTLS.Visibility = Visibility.Visible;
            }
        }

        private void BtnSalvarLocal_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order, and the first failure shows its message and keeps the window
            // open: PDV present, both numbers parse, then both above zero. So 0 or -5 parses but
            // is still refused.
            try
            {
                // Validar campos obrigatórios
                if (string.IsNullOrWhiteSpace(txtPDV.Text))
                {
                    ShowNotification("Informe o PDV");
                    return;
                }

                // Validar e converter MinutosEmEspera
                if (string.IsNullOrWhiteSpace(txtTempoEspera.Text) || !int.TryParse(txtTempoEspera.Text, out int minutosEmEspera))
                {
                    ShowNotification("Informe um tempo de espera válido");
                    return;
                }

                // Validar e converter QuantidadeLimiteTransacoes
                if (string.IsNullOrWhiteSpace(txtQtdTransacoes.Text) || !int.TryParse(txtQtdTransacoes.Text, out int quantidadeLimiteTransacoes))
                {
                    ShowNotification("Informe uma quantidade válida de transações");
                    return;
                }

                // Validar valores positivos
                if (minutosEmEspera <= 0)
                {
                    ShowNotification("O tempo de espera deve ser maior que zero");
                    return;
                }

                if (quantidadeLimiteTransacoes <= 0)
                {
                    ShowNotification("A quantidade de transações deve ser maior que zero");
                    return;
                }

                // Salvar valores
                var config = new Configuracao()
                {
                    IpServidor = txtIp.Text.Trim(),
                    Loja = txtLoja.Text.Trim(),
                    Pdv = txtPDV.Text.Trim(),
                    MinutosEmEspera = minutosEmEspera,
                    QuantidadeLimiteTransacoes = quantidadeLimiteTransacoes,
                    TipoComunicacaoExterna = "LOCAL",
                    TokenRegistro = string.Empty
                };

                // A local save forces the type to LOCAL and clears the token, so the next load
                // selects the Local panel.
                WriteInFile(config);

                lblStatus.Text = "Configuração Local salva com sucesso!";
                ShowNotification("Configuração Local salva com sucesso!", true);
                Hide();
            }
            catch (Exception ex)
            {
                lblStatus.Text = $"Erro: {ex.Message}";
                ShowNotification($"Erro ao salvar: {ex.Message}");
            }
        }

        private void BtnSalvarTLS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A token is required only when a communication type has been typed. With the type
                // box empty, saving goes ahead with whatever token is present.
                if (!string.IsNullOrWhiteSpace(txtTipoComunicacaoTLS.Text)
                    && string.IsNullOrWhiteSpace(txtTokenRegistroTLS.Text))
                {
                    ShowNotification("Informe o token de registro");
                    return;
                }

                // Salvar valores
                var minutosEmEspera = int.TryParse(txtTempoEspera.Text, out var minutos) ? minutos : 0;
                // Unlike the local save, these numbers are not validated: text that fails to
                // parse, including blank text, is stored as 0. Loja and Pdv are also stored
                // untrimmed here.
                var quantidadeLimiteTransacoes = int.TryParse(txtQtdTransacoes.Text, out var qtdTransacoes) ? qtdTransacoes : 0;
                var config = new Configuracao()
                {
                    IpServidor = txtIp.Text.Trim(),
                    Loja = txtLoja.Text,
                    Pdv = txtPDV.Text,
                    MinutosEmEspera = minutosEmEspera,
                    QuantidadeLimiteTransacoes = quantidadeLimiteTransacoes,
                    TipoComunicacaoExterna = txtTipoComunicacaoTLS.Text,
                    TokenRegistro = txtTokenRegistroTLS.Text.Trim()

                };

                // The type is taken straight from the text box. Loading reselects the TLS panel
                // only when it reads TLSGWP; any other text, including blank, reopens as Local.
                WriteInFile(config);

                lblStatus.Text = "Configuração TLS Fiserv salva com sucesso!";
                ShowNotification("Configuração TLS Fiserv salva com sucesso!", true);
                Hide();
            }
            catch (Exception ex)
            {
                lblStatus.Text = $"Erro: {ex.Message}";
                ShowNotification($"Erro ao salvar TLS: {ex.Message}");
            }
        }

        private void WriteInFile(Configuracao config)
        {
            string path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory);

            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // WriteAllText replaces the whole file each time. The check above only creates the
            // base directory if it is missing.
            string configText = Newtonsoft.Json.JsonConvert.SerializeObject(config, Formatting.Indented);

            System.IO.File.WriteAllText(_filePath, configText);
        }

        public Configuracao ReadFromFile()
        {
            // Returns null when the file does not exist, which CarregarConfiguracoes treats as
            // nothing to load. Malformed JSON throws from DeserializeObject.
            if (!System.IO.File.Exists(_filePath))
                return null;

            var text = System.IO.File.ReadAllText(_filePath);
            var configText = Newtonsoft.Json.JsonConvert.DeserializeObject<Configuracao>(text);

            return configText;
        }

        /// <summary>
        /// Writes the message to lblStatus and fades it from invisible to opaque over 0.3 seconds.
        /// Each call restarts at opacity 0, and the storyboard holds opacity 1 afterward.
        /// </summary>
        private void ShowNotification(string message, bool isSuccess = false)
        {
            // Atualizar status
            lblStatus.Text = message;

            // Animar notificação
            Storyboard sb = new Storyboard();

            // Fade in do texto
            DoubleAnimation fadeInAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.3)
            };
            Storyboard.SetTarget(fadeInAnimation, lblStatus);
            Storyboard.SetTargetProperty(fadeInAnimation, new PropertyPath("Opacity"));

            sb.Children.Add(fadeInAnimation);

            sb.Begin();
        }
    }
}

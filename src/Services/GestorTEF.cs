/*
 * Runs one TEF operation against the CliSiTef32I native library on a worker thread and relays
 * every prompt and result over a Fleck WebSocket connection. Iniciar stores the socket and starts
 * ExecutaTef, which resets the shared Global state, configures the library and then takes one of
 * two paths. When _servico is set it starts a transaction and drives the
 * ContinuaFuncaoSiTefInterativo loop in ProcessaTransacao; otherwise, when _envioTransacao is set,
 * it confirms or undoes an earlier one through FinalizaFuncaoSiTefInterativo. Inside the loop each
 * library command either stores a returned field in Global, shows text on the client, or asks a
 * question and takes the next socket message as the answer, which is written back into the
 * exchange buffer. Collected fields are copied into Transacao and sent to the client at the end,
 * and CancelaOperacao then clears the prompt state.
 */
using Newtonsoft.Json;
using ValnoNex;
using ValnoNex.ObjetosDeValor.Enums;
using ValnoNex.Aplicacao;
using ValnoNex.Fabrica;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Fleck;

namespace ValnoNex.Services
{
    /// <summary>
    /// Holds the state of one operation. Callers set _id, _configuracao and either _servico or
    /// _envioTransacao before Iniciar. Most data gathered during the exchange lives in the static
    /// Global members, which every instance shares.
    /// </summary>
    public class GestorTEF
    {
        #region Atributos
        [DllImport("CliSiTef32I.dll")]
        public static extern int ConfiguraIntSiTefInterativo(string EnderecoServidorSiTef,
                                                                string IdentificacaoLoja,
                                                                string IdentificacaoTerminal,
                                                                short Reservado);
        /// <summary>
        /// Called once per run from ConfiguraTef with the server address, store, terminal and a
        /// generated additional-parameters string. A return of 0 marks communication as configured,
        /// and other codes are turned into text by RetornaMensagemConfiguraIntSiTefInterativo.
        /// </summary>
        [DllImport("CliSiTef32I.dll")]
        public static extern int ConfiguraIntSiTefInterativoEx(string EnderecoServidorSiTef,
                                                                string IdentificacaoLoja,
                                                                string IdentificacaoTerminal,
                                                                short Reservado,
                                                                string ParametrosAdicionais);
        
        /// <summary>
        /// Starts the operation chosen by Funcao. IniciaTransacao treats a return of 10000 as the
        /// go-ahead for the interactive loop and maps every other code to a message.
        /// </summary>
        [DllImport("CliSiTef32I.dll")]
        public static extern int IniciaFuncaoSiTefInterativo(int Funcao,
                                                                string ValorOperacao,
                                                                string COOOperacao,
                                                                string DataFiscalOperacao,
                                                                string HoraOperacao,
                                                                string Operador,
                                                                string ParametrosAdicionais);

        /// <summary>
        /// Called repeatedly by ProcessaTransacao. The library writes the next command, field type
        /// and size limits into the ref arguments and may fill Buffer, while Buffer and Continua
        /// carry this side's answer to the previous command. The loop keeps calling while the
        /// return is 10000.
        /// </summary>
        [DllImport("CliSiTef32I.dll")]
        public static extern int ContinuaFuncaoSiTefInterativo(ref int comando, 
                                                                ref int tipoCampo, 
                                                                ref int TamMin, 
                                                                ref int TamMax,
                                                                byte[] Buffer,
                                                                int TamBuffer,
                                                                int Continua);
        /// <summary>
        /// Closes a finished transaction. EnviarConfirmacao passes 1 and EnviarNaoConfirmacao
        /// passes 0 as Confirma, and only a return of 0 makes either of them report a status to the
        /// client.
        /// </summary>
        [DllImport("CliSiTef32I.dll")]
        public static extern int FinalizaFuncaoSiTefInterativo(short Confirma, 
                                                                string COOOperacao,
                                                                string DataFiscalOperacao, 
                                                                string HoraOperacao, 
                                                                string ParamAdic);

        /// <summary>
        /// Size of every exchange buffer. ConvertStrToByteArray pads answers to this length, and it
        /// is passed as TamBuffer on each ContinuaFuncaoSiTefInterativo call.
        /// </summary>
        private const int CSitefTambuffer = 20000;
        /// <summary>
        /// Navigation values passed as Continua on the next ContinuaFuncaoSiTefInterativo call.
        /// Several branches below write the literals 1 and -1 directly instead of these constants,
        /// with the same values.
        /// </summary>
        private const int CStefNavegacaoContinuar = 0;
        private const int CSitefNavegacaoCancelar = -1;
        private const int CSitefNavegacaoRetornar = 1;
        /// <summary>
        /// Sent when the answer comes from cheque data captured earlier in Global rather than from
        /// a prompt during this exchange.
        /// </summary>
        private const int CSitefNavegacaoDadoColetadoAnteriormente = 1000;
        /// <summary>
        /// Echoed as Id in the messages sent by the two EnviarMensagemParaSocket overloads. The
        /// final result message in ProcessaTransacao and the question messages are built without
        /// it.
        /// </summary>
        public string _id;
        /// <summary>
        /// ConfiguraTef only sets up the library when this is non-null. Some of its fields are
        /// overwritten from config.txt when that file exists.
        /// </summary>
        public ConfiguracaoSoftwareExpress _configuracao;
        /// <summary>
        /// When set, ExecutaTef starts a new transaction from its type, amount, document number and
        /// date. It takes precedence over _envioTransacao if both are set.
        /// </summary>
        public IniciarTransacaoCommand _servico;
        /// <summary>
        /// Used only when _servico is null, to confirm or undo a transaction through
        /// FinalizaFuncaoSiTefInterativo.
        /// </summary>
        public EnvioTransacaoCommand _envioTransacao;

        /// <summary>
        /// Set by Iniciar and used for every send and for waiting on answers, so Iniciar has to run
        /// before any message goes out.
        /// </summary>
        private IWebSocketConnection _socket;

        /// <summary>
        /// The library writes these size limits on each ContinuaFuncaoSiTefInterativo call.
        /// </summary>
        private int _tamanhoMinimo;
        private int _tamanhoMaximo;
        /// <summary>
        /// Worker thread created by Iniciar. CancelaOperacao stops it if it is still alive.
        /// </summary>
        private Thread _trd;
        /// <summary>
        /// Loop state shared between rounds. _iRetorno holds the last library return, _comando and
        /// _tipoCampo hold the command and field type the library asked for, and _navegacao holds
        /// the answer code sent on the next call.
        /// </summary>
        private int _iRetorno = 0;
        private int _comando = 0;
        private int _tipoCampo = 0;
        private int _navegacao = 0;
        /// <summary>
        /// Remembers an escape answer across consecutive command-23 rounds. The loop clears it
        /// after any other command.
        /// </summary>
        private bool _escPressionada = false;

        /// <summary>
        /// Built and updated by GravarTransacao during ProcessaTransacao. It is set to null when
        /// the library ends with a positive code or -100, and it is sent in full to the client when
        /// the loop ends.
        /// </summary>
        public Transacao? Transacao { get; set; }
        #endregion

        #region Metodos Privados
        /// <summary>
        /// Builds HHmmss with zero padding. For example, 9:05:03 gives "090503".
        /// FinalizaFuncaoSiTefInterativo is the only consumer.
        /// </summary>
        private static string FormatarHora(DateTime data)
        {
            return $"{data.Hour:00}" +
                   $"{data.Minute:00}" +
                   $"{data.Second:00}";
        }
        /// <summary>
        /// Builds yyyyMMdd, padding the year to four digits and the month and day to two.
        /// </summary>
        private static string FormatarData(DateTime data)
        {
            return $"{data.Year:0000}" +
                   $"{data.Month:00}" +
                   $"{data.Day:00}";
        }
        /// <summary>
        /// Maps a configuration return code to operator text. Code 0 and every code without a case,
        /// such as 4, 5 or 9, give an empty string, which ConfiguraTef treats as nothing to show.
        /// </summary>
        private static String RetornaMensagemConfiguraIntSiTefInterativo(int codigo)
        {
            String mensagemErro = string.Empty;
            switch (codigo)
            {
                case 0:
                    break;
                case 1:
                    mensagemErro = "Endereço de IP inválido ou não resolvido.";
                    break;
                case 2:
                    mensagemErro = "Código da loja inválido.";
                    break;
                case 3:
                    mensagemErro = "Código de terminal inválido.";
                    break;
                case 6:
                    mensagemErro = "Erro na inicialização do Tcp/Ip.";
                    break;
                case 7:
                    mensagemErro = "Falta de memória.";
                    break;
                case 8:
                    mensagemErro = "Não encontrou a CliSiTef ou ela está com problemas.";
                    break;
                case 10:
                    mensagemErro = "O PinPad não está devidamente configurado no arquivo CliSiTef.ini.";
                    break;

            }
            return mensagemErro;
        }
        /// <summary>
        /// The relational patterns are checked in order. Any positive code reads as a refusal, so 5
        /// gives "Negada pelo Autorizador.", and -7 or lower gives the internal-error text with the
        /// number, so -12 gives "Erro interno = -12.". Code 0 has no case and returns an empty
        /// string. IniciaTransacao returns before calling this for 10000.
        /// </summary>
        private static string RetornaMensagemIniciaFuncaoSiTefInterativo(int codigo)
        {
            var mensagemErro = string.Empty;
            switch (codigo)
            {
                case > 0:
                    mensagemErro = "Negada pelo Autorizador.";
                    break;
                case < -6:
                    mensagemErro = $"Erro interno = {codigo}.";
                    break;
                case -1:
                    mensagemErro = "Módulo não inicializado.";
                    break;
                case -2:
                    mensagemErro = "Operação cancelada pelo operador.";
                    break;
                case -6:
                    mensagemErro = "Operação cancelada pelo usuário.";
                    break;
                case -3:
                    mensagemErro = "Fornecida uma modalidade inválida.";
                    break;
                case -4:
                    mensagemErro = "Falta de memória para rodar a função.";
                    break;
                case -5:
                    mensagemErro = "Sem comunicação com o SiTef.";
                    break;
            }
            return mensagemErro;
        }
        /// <summary>
        /// Resets the cheque, receipt, value and result fields in Global before each run, after a
        /// failed run and after a confirmed typed cheque. ValorSaqueCartao goes back to "0" so
        /// GravarTransacao can parse it. InformacoesAdicionais gets a new list, so later additions
        /// do not reach a list already attached to an earlier Transacao. TemComunicacaoSitef is
        /// taken as true until a -5 return.
        /// </summary>
        private static void ZerarParametros()
        {
            Global.ChequeFornecido = false;
            Global.ChequeCapturado = false;
            Global.TipoPessoa = "";
            Global.CpfCnpj = "";
            Global.TipoCheque = "";
            Global.Compensacao = "";
            Global.Banco = "";
            Global.Agencia = "";
            Global.C1 = "";
            Global.Conta = "";
            Global.C2 = "";
            Global.Cheque = "";
            Global.C3 = "";
            Global.CMC7 = "";
            Global.Data = new DateTime(1753, 1, 1);
            Global.AutenticacaoCheque = "";
            Global.Comprovante1Via = "";
            Global.Comprovante2Via = "";
            Global.FormaPagamentoTEF = "";
            Global.ValorSaqueCartao = "0";

            Global.ValorTotalTransacaoCieloPremia = 0;
            Global.ValorDescontoCieloPremia = 0;

            // ProcessaTransacaoOk stays false until a run ends with a 0 return.
            Global.ProcessaTransacaoOk = false;
            Global.NSUHostAutorizador = "";
            Global.TotalParcelas = 0;
            Global.InformacoesAdicionais = new List<InformacaoAdicional>();
            Global.NumeroDocumentoCancelado = string.Empty;
            Global.DataDocumentoCancelado = string.Empty;
            Global.TemComunicacaoSitef = true;
            Global.TransacaoDeCancelamento = false;
            Global.TransacaoDeReimpressao = false;
        }
        /// <summary>
        /// Maps _servico.TipoTransacao to the function code sent to IniciaFuncaoSiTefInterativo:
        /// cheque 1, debit 2, credit 3, administrative 110, pending query 130, and 0 for any other
        /// type. GravarTransacao also reads it to skip card type and instalments for 110. It
        /// dereferences _servico, which is set only on the transaction path.
        /// </summary>
        private int Funcao
        {
            get
            {
                switch (_servico.TipoTransacao)
                {
                    case ObjetosDeValor.Enums.TipoTransacao.Cheque:
                        return 1;
                    case ObjetosDeValor.Enums.TipoTransacao.CartaoDebito:
                        return 2;
                    case ObjetosDeValor.Enums.TipoTransacao.CartaoCredito:
                        return 3;
                    case ObjetosDeValor.Enums.TipoTransacao.TefAdministrador:
                        return 110; //Administrativo
                    case ObjetosDeValor.Enums.TipoTransacao.ConsultaTransacoesPendentes:
                        return 130; // Consulta Pendetes
                    default:
                        return 0; //Venda
                }
            }
        }
        /// <summary>
        /// Encodes an answer for the library. The text is padded with NUL characters to
        /// CSitefTambuffer and ASCII-encoded, so "0" becomes a 20000-byte array whose first byte is
        /// the digit and whose other bytes are zero. Characters outside ASCII turn into '?'.
        /// </summary>
        private static byte[] ConvertStrToByteArray(string str)
        {
            var encoding = new ASCIIEncoding();
            return encoding.GetBytes(str.PadRight(CSitefTambuffer, '\0'));
        }
        /// <summary>
        /// Decodes a library buffer. It ASCII-decodes all bytes, drops every NUL (not only the
        /// trailing padding) and turns each '@' into a line break, so "LINHA1@LINHA2" followed by
        /// NULs reads as two lines.
        /// </summary>
        private static string ConvertByteToStrArray(byte[] b)
        {
            return Encoding.ASCII.GetString(b)
                .Replace("\0", "")
                .Replace("@", "\n");
        }
        /// <summary>
        /// Configures the library for this run. When config.txt exists next to the executable, its
        /// JSON overrides Pdv, MinutosEmEspera, QuantidadeLimiteTransacoes, TipoComunicacaoExterna
        /// and TokenRegistro in _configuracao before they are used. Global.ComunicacaoConfigurada
        /// is set only after the library call returns. If anything in the try block throws, the
        /// message is sent and the flag keeps its earlier value.
        /// </summary>
        private void ConfiguraTef()
        {
            if (_configuracao != null)
            {
                var configuracaoFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
                if (File.Exists(configuracaoFile))
                {
                    var configuracao = JsonConvert.DeserializeObject<ValnoNex.Aplicacao.Configuracao>(File.ReadAllText(configuracaoFile));
                    _configuracao.Pdv = configuracao.Pdv;
                    _configuracao.MinutosEmEspera = configuracao.MinutosEmEspera;
                    _configuracao.QuantidadeLimiteTransacoes = configuracao.QuantidadeLimiteTransacoes;
                    _configuracao.TipoComunicacaoExterna = configuracao.TipoComunicacaoExterna;
                    _configuracao.TokenRegistro = configuracao.TokenRegistro;
                }

                try
                {
                    // Client parameters "1" and "2" carry the two CNPJ values from the
                    // configuration. The TLS block is filled only when the external communication
                    // type is anything other than "LOCAL".
                    var configuracaoParametrosAdicionais = new ValnoNex.Aplicacao.ParametroAdicional.ConfiguracaoParametrosAdicionais();
                    configuracaoParametrosAdicionais.VersaoAutomacaoCielo = "TALROTEC10";
                    configuracaoParametrosAdicionais.ParmsClient.Add("1", _configuracao.CnpjLoja);
                    configuracaoParametrosAdicionais.ParmsClient.Add("2", _configuracao.CnpjAutomacaoComercial);
                    if (_configuracao.TipoComunicacaoExterna != "LOCAL")
                    {
                        configuracaoParametrosAdicionais.ParametroTLS.TipoComunicacaoExterna = _configuracao.TipoComunicacaoExterna;
                        configuracaoParametrosAdicionais.ParametroTLS.TokenRegistro = _configuracao.TokenRegistro;
                    }

                    // GerarParametros turns the collected settings into the single string passed
                    // as ParametrosAdicionais.
                    var parametrosAdicionaisReplace = configuracaoParametrosAdicionais.GerarParametros();
                    var codigo = ConfiguraIntSiTefInterativoEx(_configuracao.IpServidor, _configuracao.Loja, _configuracao.Pdv, 0, parametrosAdicionaisReplace);
                    var mensagem = RetornaMensagemConfiguraIntSiTefInterativo(codigo);
                    // An empty message means code 0 or an unmapped code. Otherwise the text is
                    // sent, and the thread waits 3 more seconds on top of the 1-second delay
                    // inside EnviarMensagemParaSocket.
                    if (!string.IsNullOrEmpty(mensagem))
                    {
                        EnviarMensagemParaSocket(mensagem);
                        Thread.Sleep(3 * 1000);
                    }

                    // Only code 0 counts as configured, so an unmapped nonzero code makes
                    // IniciaTransacao return false without any message having been shown.
                    Global.ComunicacaoConfigurada = codigo == 0;
                }
                catch (Exception erro)
                {
                    EnviarMensagemParaSocket(erro.Message);
                }
            }
            else
            {
                // Without a configuration nothing is set up, and ComunicacaoConfigurada keeps its
                // earlier value.
                EnviarMensagemParaSocket("Configuração inválida!");
            }
        }
        /// <summary>
        /// Returns false at once when configuration failed, so ProcessaTransacao never runs against
        /// an unconfigured library. The amount is formatted with N2 in the current culture. The
        /// date is the year followed by a two-digit month and day, the time is a two-digit hour,
        /// minute and second, and the operator is the upper-cased machine name.
        /// </summary>
        private bool IniciaTransacao()
        {
            if (!Global.ComunicacaoConfigurada)
            {
                return false;
            }

            // The same fixed additional-parameters string goes with every start call.
            var parametrosAdicionais = $"{{TipoTratamento=4}}";
            var iRetornoFuncao =
                IniciaFuncaoSiTefInterativo(Funcao,
                                            _servico.ValorPagamento.ToString("N2"),
                                            _servico.NumeroDocumentoFiscal.ToString(),
                                            $"{_servico.DataHoraOperacao.Year}{_servico.DataHoraOperacao.Month.ToString().PadLeft(2, '0')}{_servico.DataHoraOperacao.Day.ToString().PadLeft(2, '0')}",
                                            $"{_servico.DataHoraOperacao.Hour.ToString().PadLeft(2, '0')}{_servico.DataHoraOperacao.Minute.ToString().PadLeft(2, '0')}{_servico.DataHoraOperacao.Second.ToString().PadLeft(2, '0')}",
                                            Environment.MachineName.ToUpper(),
                                            parametrosAdicionais);

            // 10000 means the library wants the interactive loop to run.
            if (iRetornoFuncao == 10000)
            {
                return true;
            }

            var mensagem = RetornaMensagemIniciaFuncaoSiTefInterativo(iRetornoFuncao);
            EnviarMensagemParaSocket(mensagem);
            // A -5 return (no communication) clears ComunicacaoConfigurada, while any other
            // failure leaves it true.
            Global.ComunicacaoConfigurada = iRetornoFuncao  != -5;
            return false;
        }
        /// <summary>
        /// Copies the collected Global fields into Transacao. The first call creates it from the
        /// request and the values known at that moment. Each later call overwrites a field only
        /// when its Global counterpart is non-empty, so a blank round never erases data captured
        /// earlier. ProcessaTransacao calls this with false on each round whose command and field
        /// type are both 0, and with true once the loop ends with 0.
        /// </summary>
        private void GravarTransacao(bool concluidaTransacaoTef)
        {
            if (Transacao == null)
            {
                // On the creation path only the fields listed here are taken. If the first call is
                // the one with true, receipts and authorizer codes are not copied into this
                // record.
                Transacao = new Transacao(_configuracao.GetTipoTef(), _servico.TipoTransacao)
                {
                    ValorInicialTransacao = _servico.ValorPagamento,
                    ValorDesconto = Global.ValorDescontoCieloPremia > 0 ? Global.ValorDescontoCieloPremia : 0,
                    ValorSaque = decimal.Parse(Global.ValorSaqueCartao),
                    NumeroDocumentoFiscal = _servico.NumeroDocumentoFiscal.ToString(),
                    Data = _servico.DataHoraOperacao,
                    Operador = _servico.OperadorTef,
                    NsuHostAutorizador = Global.NSUHostAutorizador,
                    NumeroControle = Global.NumeroControle,
                    Concluida = concluidaTransacaoTef,
                    Cancelada = false,
                    Reimpressao = false,
                };
            }
            else
            {
                if (!string.IsNullOrEmpty(Global.CodigoAutorizador))
                {
                    Transacao.CodigoAutorizador = Global.CodigoAutorizador;
                }
                if (!string.IsNullOrEmpty(Global.CodigoAdministradora))
                {
                    Transacao.CodigoAdministradora = Global.CodigoAdministradora;
                }
                if (!string.IsNullOrEmpty(Global.Administradora))
                {
                    Transacao.Administradora = Global.Administradora;
                }
                if (!string.IsNullOrEmpty(Global.Comprovante1Via))
                {
                    Transacao.ComprovantePrimeiraVia = Global.Comprovante1Via;
                }
                if (!string.IsNullOrEmpty(Global.Comprovante2Via))
                {
                    Transacao.ComprovanteSegundaVia = Global.Comprovante2Via;
                }
                if (!string.IsNullOrEmpty(Global.CodigoBandeira))
                {
                    Transacao.CodigoBandeira = Global.CodigoBandeira;
                }
                if (!string.IsNullOrEmpty(Global.NomeInstituicao))
                {
                    Transacao.NomeInstituicao = Global.NomeInstituicao;
                }
                if (!string.IsNullOrEmpty(Global.CodigoRedeAutorizadora))
                {
                    Transacao.CodigoRedeAutorizadora = Global.CodigoRedeAutorizadora;
                }
                if (!string.IsNullOrEmpty(Global.EndToEndId))
                {
                    Transacao.EndToEndId = Global.EndToEndId;
                }
                if (!string.IsNullOrEmpty(Global.NSUHostAutorizador))
                {
                    Transacao.NsuHostAutorizador = Global.NSUHostAutorizador;
                }
                if (!string.IsNullOrEmpty(Global.NumeroDocumentoCancelado))
                {
                    Transacao.NumeroDocumentoCancelado = Global.NumeroDocumentoCancelado;
                }
                if (!string.IsNullOrEmpty(Global.DataDocumentoCancelado))
                {
                    Transacao.DataDocumentoCancelado = Global.DataDocumentoCancelado;
                }

                // Card type and instalment count are left unchanged for the administrative
                // function (110).
                if (Funcao != 110) // Administrativo
                {
                    Transacao.SetTipoCartao(Global.ObterTipoCartaoSoftwareExpress());
                    Transacao.QuantidadeParcelas = Global.TotalParcelas;
                }
                Transacao.Concluida = concluidaTransacaoTef;
                // The cancellation and reprint flags count only for a concluded record. They are
                // cleared afterwards so they do not carry into the next call.
                Transacao.Cancelada = Transacao.Concluida && Global.TransacaoDeCancelamento;
                Transacao.Reimpressao = Transacao.Concluida && Global.TransacaoDeReimpressao;
                Global.TransacaoDeCancelamento = false;
                Global.TransacaoDeReimpressao = false;
                Transacao.PDV = _configuracao.Pdv;
                // Assigns the list itself, so later additions to Global.InformacoesAdicionais also
                // show up in Transacao until ZerarParametros replaces the list.
                Transacao.InformacoesAdicionais = Global.InformacoesAdicionais;
            }
        }
        public void VerificarPendencias()
        {
        }
        /// <summary>
        /// Drives the interactive exchange until ContinuaFuncaoSiTefInterativo returns something
        /// other than 10000. In each round the library states a command and field type, and the
        /// switch reads or answers it, setting buffer and _navegacao, which travel back on the next
        /// call. Questions go out through EnviarMensagemConfirmacaoParaSocket, and their outcome is
        /// read from Global.Resposta, Global.OpcaoGrid and Global.ValorCampoTEF. After the loop,
        /// the result is recorded and sent to the client as one JSON message, and the prompt state
        /// is reset.
        /// </summary>
        private async void ProcessaTransacao()
        {
            // The loop state starts clean so that a previous run's navigation code or escape flag
            // is not sent on the first call.
            _comando = 0;
            _tipoCampo = 0;
            _navegacao = 0;
            var buffer = new byte[CSitefTambuffer];
            var opcao = "";
            _iRetorno = 0;
            _escPressionada = false;

            do
            {
                // The same buffer array serves as both input and output. The branches below
                // replace it with a zeroed array or an encoded answer before the next call.
                _iRetorno = ContinuaFuncaoSiTefInterativo(ref _comando, ref _tipoCampo, ref _tamanhoMinimo, ref _tamanhoMaximo, buffer, CSitefTambuffer, _navegacao);

                // A round with command 0 and field type 0 triggers a snapshot of the collected
                // data. This happens before the return code is checked, so it also applies to the
                // final round.
                if (_comando == 0 && _tipoCampo == 0)
                {
                    GravarTransacao(false);
                }
                // Field type 40 marks the run as a cancellation, and membership in
                // TiposMeiosReimpressao marks it as a reprint. GravarTransacao reads and clears
                // both flags.
                if (_tipoCampo == 40)
                {
                    Global.TransacaoDeCancelamento = true;
                }
                if (Global.TiposMeiosReimpressao.Contains(_tipoCampo))
                {
                    ValnoNex.Fabrica.Global.TransacaoDeReimpressao = true;
                }
                // Only a 10000 return carries a command to handle. Any other code ends the loop
                // after this round.
                if (_iRetorno == 10000)
                {
                    switch (_comando)
                    {
                        // Command 0 delivers a result field in buffer, and the field type decides
                        // which Global value receives it.
                        case 0:
                            switch (_tipoCampo)
                            {
                                case 100:
                                    Global.TipoCartao = ConvertByteToStrArray(buffer);
                                    break;
                                case 120:
                                    Global.AutenticacaoCheque = ConvertByteToStrArray(buffer);
                                    break;
                                case 121:
                                    Global.Comprovante1Via = ConvertByteToStrArray(buffer);
                                    break;
                                case 122:
                                    Global.Comprovante2Via = ConvertByteToStrArray(buffer);
                                    break;
                                case 130:
                                    Global.ValorSaqueCartao = ConvertByteToStrArray(buffer);
                                    break;
                                case 131:
                                    Global.CodigoAdministradora = ConvertByteToStrArray(buffer);
                                    break;
                                case 132:
                                    Global.CodigoBandeira = ConvertByteToStrArray(buffer);
                                    break;
                                case 134:
                                    // Fields 134 and 614 both feed NSUHostAutorizador, but only
                                    // when non-empty, so a blank later value keeps the earlier
                                    // one.
                                    var nsuHostRetornoFuncao = ConvertByteToStrArray(buffer);
                                    if (!string.IsNullOrEmpty(nsuHostRetornoFuncao))
                                    {
                                        Global.NSUHostAutorizador = nsuHostRetornoFuncao;
                                    }
                                    break;
                                case 135:
                                    Global.CodigoAutorizador = ConvertByteToStrArray(buffer);
                                    break;
                                case 148:
                                    // Amounts arrive in cents, so "1050" becomes 10.50. Text that
                                    // does not parse becomes 0.
                                    var valorTotalTransacao = ConvertByteToStrArray(buffer);
                                    decimal.TryParse(valorTotalTransacao, out var valorTransacao);
                                    Global.ValorTotalTransacaoCieloPremia = valorTransacao / 100;
                                    break;
                                case 614:
                                    var nsuHostTransacoesPendentes = ConvertByteToStrArray(buffer);
                                    if (!string.IsNullOrEmpty(nsuHostTransacoesPendentes))
                                    {
                                        Global.NSUHostAutorizador = nsuHostTransacoesPendentes;
                                    }
                                    break;
                                case 4029:
                                    var valorDescontoCielo = ConvertByteToStrArray(buffer);
                                    decimal.TryParse(valorDescontoCielo, out var decimalDescontoCielo);
                                    Global.ValorDescontoCieloPremia = decimalDescontoCielo / 100;
                                    break;
                                case 4249:
                                    Global.EndToEndId = ConvertByteToStrArray(buffer);
                                    break;
                                case 156:
                                    Global.NomeInstituicao = ConvertByteToStrArray(buffer);
                                    break;
                                case 158:
                                    Global.CodigoRedeAutorizadora = ConvertByteToStrArray(buffer);
                                    break;
                                case 161:
                                    ConvertByteToStrArray(buffer);
                                    break;
                                case 210:
                                    var tipoModalidade = ConvertByteToStrArray(buffer);
                                    break;
                                // Any field type without its own case is kept as additional
                                // information keyed by its type number, and it ends up in
                                // Transacao.InformacoesAdicionais.
                                default:
                                    Global.AdicionarInformacaoAdicional(_tipoCampo, ConvertByteToStrArray(buffer));
                                    break;
                            }
                            // A fresh zeroed buffer goes back after every stored field.
                            buffer = new byte[CSitefTambuffer];
                            _navegacao = CStefNavegacaoContinuar;
                            break;
                        // Commands 1 to 3 carry display text that is forwarded to the client as a
                        // plain message. Commands 11 to 13 send an empty message instead.
                        case >= 1 and <= 3:
                            EnviarMensagemParaSocket(ConvertByteToStrArray(buffer));
                            buffer = new byte[CSitefTambuffer];
                            _navegacao = CStefNavegacaoContinuar;
                            break;
                        case >= 11 and <= 13:
                            EnviarMensagemParaSocket(String.Empty);
                            buffer = new byte[CSitefTambuffer];
                            _navegacao = CStefNavegacaoContinuar;
                            break;
                        case 4:
                            var visor = ConvertByteToStrArray(buffer);
                            buffer = new byte[CSitefTambuffer];
                            _navegacao = CStefNavegacaoContinuar;
                            break;
                        case 14:
                            buffer = new byte[CSitefTambuffer];
                            _navegacao = CStefNavegacaoContinuar;
                            break;
                        // Command 20 is a yes/no question. Sim is answered with "0" and Nao with
                        // "1". A "-1" reply arrives as Retornar and falls to the default branch,
                        // which cancels. A failed send, which leaves Resposta at Nenhum, also
                        // cancels.
                        case 20:
                            Global.Resposta = RetornoTelaMensagem.Nenhum;
                            opcao = await EnviarMensagemConfirmacaoParaSocket(ConvertByteToStrArray(buffer), 1, new ConfiguracaoAdicionalMensagem(false, true));
                            switch (Global.Resposta)
                            {
                                case RetornoTelaMensagem.Sim:
                                    buffer = ConvertStrToByteArray("0");
                                    _navegacao = CStefNavegacaoContinuar;
                                    break;
                                case RetornoTelaMensagem.Nao:
                                    buffer = ConvertStrToByteArray("1");
                                    _navegacao = CStefNavegacaoContinuar;
                                    break;
                                case RetornoTelaMensagem.Cancelar:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = 1;
                                    break;
                                default:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = -1;
                                    break;
                            }
                            break;
                        // Command 21 is a menu. A "-1" reply goes back one step, and a chosen
                        // option is sent back as the raw reply text. A reply of "0" comes back as
                        // Confirmar, which the default branch here handles by cancelling.
                        case 21:
                            Global.Resposta = RetornoTelaMensagem.Nenhum;
                            opcao = await EnviarMensagemConfirmacaoParaSocket(ConvertByteToStrArray(buffer), 2);
                            switch (Global.Resposta)
                            {
                                case RetornoTelaMensagem.Retornar:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = 1;
                                    break;
                                case RetornoTelaMensagem.Enter:
                                    if (Global.OpcaoGrid == -1)
                                    {
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = -1;
                                    }
                                    else
                                    {
                                        buffer = ConvertStrToByteArray(opcao);
                                        Global.OpcaoGrid = -1;
                                        _navegacao = CStefNavegacaoContinuar;
                                    }
                                    break;
                                default:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = -1;
                                    break;
                            }
                            break;
                        // Command 22 asks for acknowledgement. Yes goes on, no or "-1" go back one
                        // step, and anything else cancels. The buffer is cleared in every case.
                        case 22:
                            Global.Resposta = RetornoTelaMensagem.Nenhum;
                            opcao = await EnviarMensagemConfirmacaoParaSocket(ConvertByteToStrArray(buffer), 1);
                            switch (Global.Resposta)
                            {
                                case RetornoTelaMensagem.Sim:
                                case RetornoTelaMensagem.Confirmar:
                                    _navegacao = CStefNavegacaoContinuar;
                                    break;
                                case RetornoTelaMensagem.Nao:
                                case RetornoTelaMensagem.Retornar:
                                    _navegacao = CSitefNavegacaoRetornar;
                                    break;
                                default:
                                    _navegacao = CSitefNavegacaoCancelar;
                                    break;
                            }
                            buffer = new byte[CSitefTambuffer];
                            break;
                        // Command 23 asks whether to cancel. Reply "1" means go on and "-1" means
                        // cancel. Any other reply keeps the previous decision, which lasts only
                        // across consecutive command-23 rounds. For example, replies "-1" and then
                        // "5" cancel on both rounds.
                        case 23:
                            buffer = new byte[CSitefTambuffer];
                            opcao = await EnviarMensagemConfirmacaoParaSocket("Cancelar Operacao?", 5, new ConfiguracaoAdicionalMensagem(true, false));
                            if (opcao == "1")
                            {
                                _escPressionada = false;
                            }
                            else if (opcao == "-1")
                            {
                                _escPressionada = true;
                            }

                            _navegacao = _escPressionada ? CSitefNavegacaoCancelar : CStefNavegacaoContinuar;
                            break;
                        // Command 30 asks for a value for field type _tipoCampo. The supervisor
                        // password and the person type have their own prompts. CPF/CNPJ and the
                        // date reuse captured cheque data when Global.ChequeFornecido is set.
                        // Every other case goes through the generic entry prompt below.
                        case 30:
                            var utilizarEntradaGenerica = false;
                            switch (_tipoCampo)
                            {
                                // Global.Resposta is not reset before this prompt. The buffer is
                                // cleared in every branch, and only a "-1" reply goes back.
                                case 500:
                                    opcao = await EnviarMensagemConfirmacaoParaSocket("Senha do Supervisor!", 4);
                                    switch (Global.Resposta)
                                    {
                                        case RetornoTelaMensagem.Retornar:
                                            buffer = new byte[CSitefTambuffer];
                                            _navegacao = 1;
                                            break;
                                        case RetornoTelaMensagem.Confirmar:
                                            buffer = new byte[CSitefTambuffer];
                                            _navegacao = CStefNavegacaoContinuar;
                                            break;
                                        default:
                                            buffer = new byte[CSitefTambuffer];
                                            _navegacao = -1;
                                            break;
                                    }
                                    break;
                                // When cheque data was already supplied, the stored person type is
                                // sent flagged as previously collected. Otherwise the client
                                // chooses from a two-item list, and if a cheque was captured, the
                                // stored person type replaces the chosen index.
                                case 501:
                                    if (Global.ChequeFornecido)
                                    {
                                        buffer = ConvertStrToByteArray(Global.TipoPessoa);
                                        _navegacao = CSitefNavegacaoDadoColetadoAnteriormente;
                                    }
                                    else
                                    {
                                        opcao = await EnviarMensagemConfirmacaoParaSocket("{0:CPF;1:CNPJ};", 2);
                                        switch (Global.Resposta)
                                        {
                                            case RetornoTelaMensagem.Retornar:
                                                buffer = new byte[CSitefTambuffer];
                                                _navegacao = 1;
                                                break;
                                            case RetornoTelaMensagem.Enter:
                                                if (Global.OpcaoGrid == -1)
                                                {
                                                    buffer = new byte[CSitefTambuffer];
                                                    _navegacao = -1;
                                                }
                                                else
                                                {
                                                    buffer = ConvertStrToByteArray(Global.OpcaoGrid.ToString());
                                                    Global.OpcaoGrid = -1;
                                                    if (Global.ChequeCapturado)
                                                    {
                                                        buffer = ConvertStrToByteArray(Global.TipoPessoa);
                                                    }
                                                    _navegacao = CStefNavegacaoContinuar;
                                                }
                                                break;
                                            default:
                                                buffer = new byte[CSitefTambuffer];
                                                _navegacao = -1;
                                                break;
                                        }
                                    }
                                    break;
                                // For 502 and 506, captured cheque data is reused (the date as
                                // day, month and four-digit year). Without it, both fall through
                                // to the generic prompt.
                                case 502:
                                    if (Global.ChequeFornecido)
                                    {
                                        buffer = ConvertStrToByteArray(Global.CpfCnpj);
                                        _navegacao = CSitefNavegacaoDadoColetadoAnteriormente;
                                    }
                                    else
                                    {
                                        utilizarEntradaGenerica = true;
                                    }
                                    break;
                                case 506:
                                    if (Global.ChequeFornecido)
                                    {
                                        buffer = ConvertStrToByteArray($"{Global.Data.Day.ToString().PadLeft(2, '0')}{Global.Data.Month.ToString().PadLeft(2, '0')}{Global.Data.Year.ToString().PadLeft(4, '0')}");
                                        _navegacao = CSitefNavegacaoDadoColetadoAnteriormente;
                                    }
                                    else
                                    {
                                        utilizarEntradaGenerica = true;
                                    }
                                    break;
                                default:
                                    utilizarEntradaGenerica = true;
                                    break;
                            }

                            // Generic entry prompt. The current buffer text is shown to the
                            // client, and the reply stored in Global.ValorCampoTEF is sent back.
                            // Some field types also update Global or reshape the answer first.
                            if (utilizarEntradaGenerica)
                            {
                                opcao = await EnviarMensagemConfirmacaoParaSocket(ConvertByteToStrArray(buffer), 3);
                                switch (Global.Resposta)
                                {
                                    case RetornoTelaMensagem.Retornar:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = 1;
                                        break;
                                    case RetornoTelaMensagem.Confirmar:
                                        buffer = ConvertStrToByteArray(Global.ValorCampoTEF);
                                        switch (_tipoCampo)
                                        {
                                            case 502:
                                                Global.CpfCnpj = ConvertByteToStrArray(buffer);
                                                break;
                                            // Instalment counts are sent with at least two digits
                                            // and stored in the byte TotalParcelas. "3" becomes
                                            // "03" and 3, while an empty reply becomes "00" and
                                            // then 1, because zero is replaced.
                                            case 505:
                                            case 511:
                                                var valorLeitura = ConvertByteToStrArray(buffer);
                                                buffer = ConvertStrToByteArray(valorLeitura.PadLeft(2, '0'));
                                                // byte.TryParse writes 0 on failure, so a value
                                                // above 255 also ends up as 1.
                                                byte.TryParse(valorLeitura.PadLeft(2, '0'), out Global.TotalParcelas);
                                                if (Global.TotalParcelas == 0)
                                                {
                                                    Global.TotalParcelas = 1;
                                                }
                                                break;
                                            // A blank date is sent as an all-zero buffer.
                                            case 506:
                                                var valorLeituraData = ConvertByteToStrArray(buffer);
                                                if (valorLeituraData.Trim().Replace("\0", "") == "")
                                                {
                                                    buffer = new byte[CSitefTambuffer];
                                                }
                                                break;
                                            // Fields 515 and 516 record the date and number of the
                                            // document being cancelled, which GravarTransacao
                                            // later copies into Transacao.
                                            case 515:
                                                var valorLeituraDataCancelada = ConvertByteToStrArray(buffer);
                                                Global.DataDocumentoCancelado = valorLeituraDataCancelada;
                                                break;
                                            case 516:
                                                Global.NumeroDocumentoCancelado = Global.ValorCampoTEF;
                                                break;
                                        }
                                        _navegacao = CStefNavegacaoContinuar;
                                        break;
                                    default:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = -1;
                                        break;
                                }
                            }

                            break;
                        // Command 31 needs cheque data. Typed entry is sent as "0:" followed by 29
                        // digits: compensation 3, bank 3, branch 4, C1 1, account 10, C2 1, cheque
                        // 6 and C3 1, each left-padded with zeros, so bank "1" becomes "001". A
                        // TipoCheque of "1" sends "1:" plus the CMC7 text instead.
                        case 31:
                            if (Global.ChequeFornecido)
                            {
                                string dadosCheque = $"0:{Global.Compensacao.PadLeft(3, '0')}{Global.Banco.PadLeft(3, '0')}{Global.Agencia.PadLeft(4, '0')}{Global.C1.PadLeft(1, '0')}{Global.Conta.PadLeft(10, '0')}{Global.C2.PadLeft(1, '0')}{Global.Cheque.PadLeft(6, '0')}{Global.C3.PadLeft(1, '0')}";
                                // With captured data, the client is asked to confirm it, and
                                // confirming sends it flagged as previously collected. When
                                // TipoCheque is neither "0" nor "1", no prompt is sent and the
                                // earlier Global.Resposta decides.
                                if (Global.TipoCheque == "0")
                                {
                                    opcao = await EnviarMensagemConfirmacaoParaSocket($"Confirma Dados do Cheque?" + Environment.NewLine +
                                                                                "Compensação: " + Global.Compensacao.PadLeft(3, '0') + Environment.NewLine +
                                                                                "Banco:       " + Global.Banco.PadLeft(3, '0') + Environment.NewLine +
                                                                                "Agência:     " + Global.Agencia.PadLeft(4, '0') + Environment.NewLine +
                                                                                "C1:          " + Global.C1.PadLeft(1, '0') + Environment.NewLine +
                                                                                "Conta:       " + Global.Conta.PadLeft(10, '0') + Environment.NewLine +
                                                                                "C2:          " + Global.C2.PadLeft(1, '0') + Environment.NewLine +
                                                                                "Cheque:      " + Global.Cheque.PadLeft(6, '0') + Environment.NewLine +
                                                                                "C3:          " + Global.C3.PadLeft(1, '0') + Environment.NewLine);
                                }
                                else if (Global.TipoCheque == "1")
                                {
                                    dadosCheque = $"1:{Global.CMC7}";
                                    opcao = await EnviarMensagemConfirmacaoParaSocket($"Confirma Dados do Cheque?" + Environment.NewLine +
                                                                                "CMC-7: " + Global.CMC7);
                                }

                                switch (Global.Resposta)
                                {
                                    case RetornoTelaMensagem.Retornar:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = 1;
                                        break;
                                    case RetornoTelaMensagem.Confirmar:
                                        buffer = ConvertStrToByteArray(dadosCheque);
                                        _navegacao = CSitefNavegacaoDadoColetadoAnteriormente;
                                        break;
                                    default:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = -1;
                                        break;
                                }
                            }
                            else
                            {
                                // Without captured data, no prompt is sent here. The decision
                                // comes from whatever Global.Resposta already holds, and a
                                // confirmed answer is built from Global's cheque fields.
                                switch (Global.Resposta)
                                {
                                    case RetornoTelaMensagem.Retornar:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = 1;
                                        break;
                                    case RetornoTelaMensagem.Confirmar:
                                        var dadosCheque = $"0:{Global.Compensacao.PadLeft(3, '0')}{Global.Banco.PadLeft(3, '0')}{Global.Agencia.PadLeft(4, '0')}{Global.C1.PadLeft(1, '0')}{Global.Conta.PadLeft(10, '0')}{Global.C2.PadLeft(1, '0')}{Global.Cheque.PadLeft(6, '0')}{Global.C3.PadLeft(1, '0')}";
                                        if (Global.TipoCheque == "1")
                                        {
                                            dadosCheque = $"1:{Global.CMC7}";
                                        }
                                        buffer = ConvertStrToByteArray(dadosCheque);
                                        // After the answer is encoded, ZerarParametros clears
                                        // every transaction global, including receipts and cheque
                                        // fields already gathered.
                                        ZerarParametros();
                                        _navegacao = CStefNavegacaoContinuar;
                                        break;
                                    default:
                                        buffer = new byte[CSitefTambuffer];
                                        _navegacao = -1;
                                        break;
                                }
                            }
                            break;
                        case 34:
                            opcao = await EnviarMensagemConfirmacaoParaSocket("Informe o Valor do Documento", 3);
                            switch (Global.Resposta)
                            {
                                case RetornoTelaMensagem.Retornar:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = 1;
                                    break;
                                case RetornoTelaMensagem.Confirmar:
                                    // A blank entry, or text that is not a number, counts as 0.
                                    // The value goes out with two decimals, and it replaces the
                                    // payment amount only when the request came in with 0.
                                    decimal.TryParse(Global.ValorCampoTEF.Trim(), out var valorPagamento);
                                    // N2 follows the current culture, including group separators,
                                    // so 1234.5 gives "1,234.50" under en-US.
                                    var valor = valorPagamento.ToString("N2");
                                    buffer = ConvertStrToByteArray(valor);
                                    if (_servico.ValorPagamento == 0 && valorPagamento > 0)
                                    {
                                        _servico.ValorPagamento = valorPagamento;
                                    }

                                    _navegacao = CStefNavegacaoContinuar;
                                    break;
                                default:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = -1;
                                    break;
                            }
                            break;
                        // Command 35 sends no prompt. It answers from the Global.Resposta and
                        // Global.ValorCampoTEF left by an earlier exchange, prefixing the value
                        // with "0:".
                        case 35:
                            buffer = new byte[CSitefTambuffer];
                            switch (Global.Resposta)
                            {
                                case RetornoTelaMensagem.Retornar:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = 1;
                                    break;
                                case RetornoTelaMensagem.Confirmar:
                                    buffer = ConvertStrToByteArray("0:" + Global.ValorCampoTEF);
                                    _navegacao = CStefNavegacaoContinuar;
                                    break;
                                default:
                                    buffer = new byte[CSitefTambuffer];
                                    _navegacao = -1;
                                    break;
                            }
                            break;
                    }
                }

                // Keeps the escape decision only while the library repeats command 23.
                if (_comando != 23)
                {
                    _escPressionada = false;
                }
            } while (_iRetorno == 10000);

            // -2 and -6 are the codes that RetornaMensagemIniciaFuncaoSiTefInterativo names as
            // operator and user cancellation.
            Global.OperacaoCanceladaOperador = _iRetorno == -2 || _iRetorno == -6;

            // A 0 return is the only success. The record is completed, and the thread sleeps
            // MinutosEmEspera × 1000 milliseconds before ProcessaTransacaoOk is set.
            if (_iRetorno == 0)
            {
                GravarTransacao(true);
                Thread.Sleep(_configuracao.MinutosEmEspera * 1000);
                Global.ProcessaTransacaoOk = true;
            }
            else
            {
                // Positive codes and -100 drop the record entirely, so the client receives a null
                // Transacao. Other failures keep whatever was collected.
                if (_iRetorno > 0 || _iRetorno == -100)
                {
                    Transacao = null;
                }
                ZerarParametros();
                // -5 is reported to the client as TemComunicacaoSitef false, and it also clears
                // ComunicacaoConfigurada.
                if (_iRetorno == -5)
                {
                    Global.ComunicacaoConfigurada = false;
                    Global.TemComunicacaoSitef = false;
                }
                // The leftover entry value and menu choice are cleared here only if the last reply
                // was a confirmation.
                if (Global.Resposta == RetornoTelaMensagem.Confirmar)
                {
                    Global.ValorCampoTEF = string.Empty;
                    Global.OpcaoGrid = -1;
                }
                else
                {
                    _navegacao = -1;
                }
                Global.ProcessaTransacaoOk = false;
            }

            // A concluded record is sent as Pendente. Confirming or undoing it is a separate later
            // run through _envioTransacao.
            if (Transacao?.Concluida ?? false)
            {
                Transacao.StatusTransacao = StatusTransacao.Pendente;
            }
            // The result message carries no Id and is serialized by Newtonsoft with a fixed date
            // pattern that has no offset.
            var mensagem =
                new
                {
                    Tipo = 0,
                    Mensagem = "",
                    Transacao,
                    OperacaoCanceladaOperador = Global.OperacaoCanceladaOperador,
                    TemComunicacaoSitef = Global.TemComunicacaoSitef
                };


            _socket.Send(
                JsonConvert.SerializeObject(
                    mensagem, 
                    new JsonSerializerSettings
                    {
                        DateFormatString = "yyyy-MM-ddTHH:mm:ss"
                    })
                );
            // Resets the prompt globals and stops the worker thread if it is still alive.
            CancelaOperacao();
        }
        /// <summary>
        /// Confirms the transaction named by _envioTransacao. Only a 0 return reports Confirmada to
        /// the client; otherwise nothing is sent.
        /// </summary>
        private void EnviarConfirmacao()
        {
            if (FinalizaFuncaoSiTefInterativo(1, _envioTransacao.NumeroDocumentoFiscal, FormatarData(_envioTransacao.DataHoraOperacao), FormatarHora(_envioTransacao.DataHoraOperacao), string.Empty) == 0)
            {
                EnviarMensagemParaSocket(StatusTransacao.Confirmada);
            }
            CancelaOperacao();
        }
        /// <summary>
        /// Undoes the transaction, and on a 0 return the client receives Desfeita.
        /// </summary>
        private void EnviarNaoConfirmacao()
        {
            if (FinalizaFuncaoSiTefInterativo(0, _envioTransacao.NumeroDocumentoFiscal, FormatarData(_envioTransacao.DataHoraOperacao), FormatarHora(_envioTransacao.DataHoraOperacao), string.Empty) == 0)
            {
                EnviarMensagemParaSocket(StatusTransacao.Desfeita);
            }
            CancelaOperacao();
        }
        /// <summary>
        /// Entry point on the worker thread. It clears both sets of globals, configures the library
        /// and then runs exactly one path. Confirmation or undo still runs after a failed
        /// ConfiguraTef, because only IniciaTransacao checks ComunicacaoConfigurada.
        /// </summary>
        private void ExecutaTef(Action<string> enviarMensagem)
        {
            Global.ZerarValores();
            ZerarParametros();
            ConfiguraTef();
            if (_servico != null)
            {
                if (IniciaTransacao())
                {
                    ProcessaTransacao();
                }
            }
            else if(_envioTransacao != null)
            {
                if (_envioTransacao.TipoEnvio == TipoEnvioFinaliza.Confirmado)
                {
                    EnviarConfirmacao();
                }
                else
                {
                    EnviarNaoConfirmacao();
                }
            }
        }
        /// <summary>
        /// Leaves Resposta at Cancelar, the menu choice at -1 and the entry value empty, so stale
        /// answers do not reach the next prompt. It then aborts the worker thread if it is still
        /// running.
        /// </summary>
        private void CancelaOperacao()
        {
            Global.ValorCampoTEF = string.Empty;
            Global.OpcaoGrid = -1;
            Global.Resposta = RetornoTelaMensagem.Cancelar;
            if (_trd != null && _trd.IsAlive)
            {
                _trd.Abort();
            }
        }
        #endregion

        #region Methods Public
        /// <summary>
        /// Public entry point. It stores the socket and starts a new worker thread for ExecutaTef,
        /// returning at once, so _id, _configuracao and the request objects must already be set.
        /// </summary>
        public void Iniciar(IWebSocketConnection socket)
        {
            _socket = socket;
            _trd = new Thread(() =>
            {
                ExecutaTef(EnviarMensagemParaSocket);
            });
            _trd.Start();
        }
        /// <summary>
        /// Waits one second, then sends Id, Tipo 0 and Mensagem, serialized by Newtonsoft with its
        /// default PascalCase names.
        /// </summary>
        private void EnviarMensagemParaSocket(string mensagem)
        {
            var enviar = new { Id = _id, Tipo = 0, Mensagem = mensagem };
            Thread.Sleep(1000);
            _socket.Send(JsonConvert.SerializeObject(enviar));
        }
        /// <summary>
        /// Same envelope, with an empty Mensagem and the StatusTransacao value added.
        /// </summary>
        private void EnviarMensagemParaSocket(StatusTransacao statusTransacao)
        {
            var enviar = new { Id = _id, Tipo = 0, Mensagem = string.Empty, StatusTransacao = statusTransacao };
            Thread.Sleep(1000);
            _socket.Send(JsonConvert.SerializeObject(enviar));
        }
        /// <summary>
        /// Sends a question and takes the next message on the socket as its answer. tipo selects
        /// the prompt kind and how the reply is read. Results land in Global.Resposta,
        /// Global.OpcaoGrid and Global.ValorCampoTEF, and the raw reply is returned. Any exception,
        /// such as a malformed list or a non-numeric menu reply, returns an empty string and leaves
        /// Global.Resposta unchanged.
        /// </summary>
        private async Task<string> EnviarMensagemConfirmacaoParaSocket(string mensagem, int tipo = 1, ConfiguracaoAdicionalMensagem? configuracaoAdicional = null)
        {
            try
            {
                // A message containing ';' is also parsed into list options. Parts are split on
                // ';' with empty parts removed, and each part is split on ':' into Key and Value.
                // For "{0:CPF;1:CNPJ};" this gives Key "{0" with Value "CPF", and Key "1" with
                // Value "CNPJ}". A part without ':' throws and ends in the catch.
                var itensLista = mensagem.Contains(";")
                                ? mensagem.Split(new[] { ';' },
                                        StringSplitOptions.RemoveEmptyEntries)
                                    .Select(opcao =>
                                    {
                                        var keyValue = opcao.Split(':');
                                        return new { Key = keyValue[0], Value = keyValue[1] };
                                    })
                                    .ToArray()
                                : null;

                var enviar = new MensagemQuestionamento
                {
                    Tipo = tipo,
                    Mensagem = mensagem,
                    OpcoesLista = itensLista,
                    ConfiguracaoAdicional = configuracaoAdicional
                };
                // This message uses System.Text.Json with camelCase names, unlike the PascalCase
                // Newtonsoft messages.
                var options = new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                };

                var enviarJson = System.Text.Json.JsonSerializer.Serialize(enviar, options);


                _socket.Send(enviarJson);
                // The next message received on the socket, whatever it contains, is taken as the
                // answer.
                var resposta = await AguardaResposta(_socket);

                // "-1" means Retornar for every tipo. For tipo 1, "1" is Sim and anything else is
                // Nao. For tipo 2, any other reply except "0" is Enter, with OpcaoGrid parsed from
                // it. All remaining cases, including tipo 2 with "0", are Confirmar, and only tipo
                // 3 also stores the reply in ValorCampoTEF.
                if (resposta == "-1")
                {
                    Global.Resposta = RetornoTelaMensagem.Retornar;
                }
                else
                {
                    if (tipo == 1)
                    {
                        if (resposta == "1")
                        {
                            Global.Resposta = RetornoTelaMensagem.Sim;
                        }
                        else
                        {
                            Global.Resposta = RetornoTelaMensagem.Nao;
                        }
                    }
                    else if (tipo == 2 && resposta != "0")
                    {
                        Global.Resposta = RetornoTelaMensagem.Enter;
                        Global.OpcaoGrid = int.Parse(resposta);
                    }
                    else
                    {
                        if (tipo == 3)
                        {
                            Global.ValorCampoTEF = resposta;
                        }
                        Global.Resposta = RetornoTelaMensagem.Confirmar;
                    }
                }
                return resposta;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Turns the next OnMessage event into an awaited result. A one-shot handler completes the
        /// task source, and it is detached once the first message has arrived.
        /// </summary>
        private async Task<string> AguardaResposta(IWebSocketConnection socket)
        {
            var tcs = new TaskCompletionSource<string>();

            Action<string> messageHandler = resposta =>
            {
                tcs.SetResult(resposta);
            };

            socket.OnMessage += messageHandler;

            var result = await tcs.Task;

            socket.OnMessage -= messageHandler;

            return result;
        }
        #endregion
    }
}

/*
 * Holds the state of the current TEF operation as process-wide static fields that any caller can
 * read and write, plus helpers that fill some of them from fixed-width log records.
 * FragmentarLogEstendidoUltimaTransacao hands a record to ObterListaValoresLogUltimaTransacao,
 * which cuts it into tagged slices according to its three-letter type. The caller then copies
 * selected slices into fields such as TipoCartao, NSUHostAutorizador and TotalParcelas. The
 * ObterTipoCartao methods turn TipoCartao into a one-letter card kind, and ZerarValores returns
 * most fields, though not all, to their initial values.
 */
using ValnoNex.Aplicacao;
using ValnoNex.ObjetosDeValor.Enums;
using System;
using System.Collections.Generic;
using System.Text;

namespace ValnoNex.Fabrica
{
    public static class Global
    {
        /// <summary>
        /// Starts as Nenhum, and ZerarValores puts it back to Nenhum.
        /// </summary>
        public static RetornoTelaMensagem Resposta = RetornoTelaMensagem.Nenhum;

        public static string ValorCampoTEF = string.Empty;

        /// <summary>
        /// The value is -1 both here and in ZerarValores; keep the two in step if the start value
        /// changes.
        /// </summary>
        public static int OpcaoGrid = -1;

        public static string TipoCheque = string.Empty;

        public static string Compensacao = string.Empty;

        public static string Banco = string.Empty;

        public static string Agencia = string.Empty;

        public static string C1 = string.Empty;

        public static string Conta = string.Empty;

        public static string C2 = string.Empty;

        public static string Cheque = string.Empty;

        public static string C3 = string.Empty;

        public static string CMC7 = string.Empty;

        public static Boolean ChequeFornecido = false;

        public static Boolean ChequeCapturado = false;

        public static Boolean ProcessaTransacaoOk = false;

        public static bool OperacaoCanceladaOperador = false;

        public static string Comprovante1Via = string.Empty;

        public static string Comprovante2Via = string.Empty;

        /// <summary>
        /// Set from the six-character NumeroControle slice by
        /// FragmentarLogEstendidoUltimaTransacao.
        /// </summary>
        public static string NSUHostAutorizador = string.Empty;

        public static string CodigoAutorizador = string.Empty;

        public static string FormaPagamentoTEF = string.Empty;

        public static Boolean ComunicacaoConfigurada = false;

        public static string EnderecoServidor = string.Empty;

        public static string IdentificacaoLoja = string.Empty;

        public static string IdentificacaoTerminal = string.Empty;

        public static string TipoPessoa = string.Empty;

        public static string CpfCnpj = string.Empty;

        /// <summary>
        /// The same date is used here and in ZerarValores, so code comparing against it must match
        /// both.
        /// </summary>
        public static DateTime Data = new DateTime(1753, 01, 01);

        public static string AutenticacaoCheque = string.Empty;

        /// <summary>
        /// Holds text formatted with N2, not a number; FragmentarLogEstendidoUltimaTransacao writes
        /// it.
        /// </summary>
        public static string ValorSaqueCartao = string.Empty;

        /// <summary>
        /// Set by FragmentarLogEstendidoGenerico as the parsed amount divided by 100.
        /// </summary>
        public static decimal ValorDescontoCieloPremia = 0;

        public static decimal ValorTotalTransacaoCieloPremia = 0;

        /// <summary>
        /// Filled from the NumeroAutorizador slice of the last-transaction record.
        /// </summary>
        public static string CodigoAdministradora = string.Empty;

        public static string Administradora = string.Empty;

        /// <summary>
        /// ZerarValores leaves NomeInstituicao and CodigoRedeAutorizadora as they are, unlike the
        /// fields around them.
        /// </summary>
        public static string NomeInstituicao = string.Empty;

        public static string CodigoRedeAutorizadora = string.Empty;

        public static string CodigoBandeira = string.Empty;

        /// <summary>
        /// Holds the three-letter record type after FragmentarLogEstendidoUltimaTransacao runs, and
        /// is the input of every ObterTipoCartao method.
        /// </summary>
        public static string TipoCartao = string.Empty;

        /// <summary>
        /// Being a byte, it holds values from 0 to 255. byte.TryParse writes it directly through
        /// out, and the parser then raises 0 to 1.
        /// </summary>
        public static byte TotalParcelas = 0;

        /// <summary>
        /// Only the CNC record layout supplies this value.
        /// </summary>
        public static string NumeroDocumentoCancelado = string.Empty;

        public static string DataDocumentoCancelado = string.Empty;
               
        /// <summary>
        /// Not cleared by ZerarValores.
        /// </summary>
        public static string EndToEndId = string.Empty;

        /// <summary>
        /// Transaction amount divided by 100, taken from the twelve-digit ValorTransacao slice.
        /// </summary>
        public static decimal ValorTransacaoDTef = 0;

        /// <summary>
        /// Starts true; ZerarValores leaves this flag and the three properties below it alone.
        /// </summary>
        public static bool TemComunicacaoSitef { get; set; } = true;

        public static int NumeroControle { get; set; }

        public static bool TransacaoDeCancelamento { get; set; }

        public static bool TransacaoDeReimpressao { get; set; }

        /// <summary>
        /// Null until the first AdicionarInformacaoAdicional call, so readers must check for null;
        /// ZerarValores does not clear it.
        /// </summary>
        public static List<InformacaoAdicional> InformacoesAdicionais { get; set; }

        public const string DescricaoTEFAdministrador = "TEFADMINISTRADOR";

        public static Guid IdFormaPagamentoTEF = new Guid();

        /// <summary>
        /// readonly fixes only the reference; items can still be added to or removed from the list
        /// at run time.
        /// </summary>
        public static readonly List<int> TiposMeiosReimpressao = new List<int>
        {
            57,58,70,71,72
        };

        /// <summary>
        /// Maps TipoCartao by its first two characters: "02" gives "C" and any other prefix gives
        /// "D". A null, empty or one-character value gives an empty string. Example: "02X" → "C",
        /// "7" → "".
        /// </summary>
        public static string ObterTipoCartaoSoftwareExpress()
        {
            // Checked first so that Length and Substring below never see a null.
            if (string.IsNullOrEmpty(TipoCartao))
            {
                return string.Empty;
            }

            string retorno = string.Empty;

            // A one-character value skips the switch and returns the empty retorno.
            if (TipoCartao.Length >= 2)
            {
                switch (TipoCartao.Substring(0, 2))
                {
                    case "00":
                    case "01":
                    case "03":
                    case "98":
                    case "99":
                        retorno = "D";
                        break;
                    case "02":
                        retorno = "C";
                        break;
                    default:
                        retorno = "D";
                        break;
                }
            }

            return retorno;
        }

        /// <summary>
        /// Maps the three-letter record type: "CCR" → "C", "CNC" → empty, and "CDB" or any other
        /// non-empty value → "D". FragmentarLogEstendidoUltimaTransacao uses "D" to decide whether
        /// to read the withdrawal amount.
        /// </summary>
        public static string ObterTipoCartaoDirecao()
        {
            if (string.IsNullOrEmpty(TipoCartao))
            {
                return string.Empty;
            }

            string retorno = string.Empty;

            // Exact, case-sensitive match, so "ccr" or "CCR " falls to the default "D".
            switch (TipoCartao)
            {
                case "CDB":
                    retorno = "D";
                    break;
                case "CCR":
                    retorno = "C";
                    break;
                case "CNC":
                    retorno = "";
                    break;
                default:
                    retorno = "D";
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// Exact one-letter match: "C" and "F" map to themselves and any other non-empty value maps
        /// to "D"; null or empty gives an empty string.
        /// </summary>
        public static string ObterTipoCartaoCapta()
        {
            if (string.IsNullOrEmpty(TipoCartao))
            {
                return string.Empty;
            }

            string retorno;

            // Case-sensitive, so a lowercase "c" maps to "D".
            switch (TipoCartao)
            {
                case "C":
                    retorno = "C";
                    break;
                case "F":
                    retorno = "F";
                    break;
                default:
                    retorno = "D";
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// "1" gives "C"; every other non-empty value, "2" and "3" included, gives "D"; null or
        /// empty gives an empty string.
        /// </summary>
        public static string ObterTipoCartaoPayGo()
        {
            if (string.IsNullOrEmpty(TipoCartao))
            {
                return string.Empty;
            }

            string retorno = string.Empty;

            // Compared as text, so " 1" or "01" falls to the default "D".
            switch (TipoCartao)
            {
                case "2":
                case "3":
                    retorno = "D";
                    break;
                case "1":
                    retorno = "C";
                    break;
                default:
                    retorno = "D";
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// Reads the twelve characters at offset 50 as an amount in hundredths and stores it,
        /// divided by 100, in the discount field.
        /// </summary>
        public static void FragmentarLogEstendidoGenerico(StringBuilder log)
        {
            decimal valorTratar;

            // A log shorter than 62 characters makes Substring throw, and nothing here catches it.
            // Text that does not parse leaves valorTratar at 0. Example: "000000001500" → 1500 →
            // 15.
            decimal.TryParse(log.ToString().Substring(50, 12), out valorTratar);

            // Zero and negative results both become 0.
            ValorDescontoCieloPremia = valorTratar > 0 ? valorTratar / 100 : 0;
        }

        /// <summary>
        /// Parses a 255-character last-transaction record and copies its slices into the static
        /// fields. Each assignment sits in its own try, so a missing slice (Find returns null and
        /// .Valor throws) leaves that field at its previous value while the rest still update.
        /// </summary>
        public static void FragmentarLogEstendidoUltimaTransacao(StringBuilder log)
        {
            // Outside any try: a record shorter than its layout makes Substring throw to the
            // caller. An unknown record type yields an empty list, so every field below keeps its
            // old value.
            List<ValorEstendido> valoresLog = ObterListaValoresLogUltimaTransacao(log);

            try
            {
                // Must run before the withdrawal block, because ObterTipoCartaoDirecao reads the
                // TipoCartao set here.
                TipoCartao = valoresLog.Find(i => i.Indice == IndiceLog.TipoRegistro).Valor;
            }
            catch { }

            try
            {
                decimal valorTratar = 0;

                if (ObterTipoCartaoDirecao() == "D")
                {
                    // Offset 214 lies in the 55-character reserved block of the CDB layout
                    // (positions 192 to 246), and of the three layouts only CDB maps to "D".
                    // Example: "000000002000" → 2000 → 20 → "20,00" or "20.00" depending on the
                    // current culture.
                    decimal.TryParse(log.ToString().Substring(214, 12), out valorTratar);
                }

                // When the direction is not "D", valorTratar stays 0, so the field becomes zero
                // formatted with N2 rather than empty.
                ValorSaqueCartao = (valorTratar > 0 ? valorTratar / 100 : 0).ToString("N2");
            }
            catch { }

            try
            {
                // The six-character NumeroControle slice sits at offset 160 in all three layouts.
                NSUHostAutorizador = valoresLog.Find(i => i.Indice == IndiceLog.NumeroControle).Valor;
            }
            catch { }

            try
            {
                decimal valorTratar = 0;

                // Example: "000000012345" → 12345 → ValorTransacaoDTef 123.45; text that does not
                // parse gives 0.
                decimal.TryParse(valoresLog.Find(i => i.Indice == IndiceLog.ValorTransacao).Valor, out valorTratar);

                ValorTransacaoDTef = valorTratar / 100;
            }
            catch { }

            try
            {
                CodigoAutorizador = valoresLog.Find(i => i.Indice == IndiceLog.NumeroAutorizacaoRede).Valor;
            }
            catch { }

            try
            {
                // Two characters at offset 59 in every layout.
                CodigoAdministradora = valoresLog.Find(i => i.Indice == IndiceLog.NumeroAutorizador).Valor;

                if (string.IsNullOrEmpty(CodigoAdministradora))
                {
                    CodigoAdministradora = valoresLog.Find(i => i.Indice == IndiceLog.NumeroAutorizador8).Valor;
                }
            }
            catch { }

            try
            {
                // A failed parse writes 0 into TotalParcelas, which the next check raises to 1;
                // "03" → 3. The CNC layout has no NumeroParcelas slice, so there the field keeps
                // its previous value.
                byte.TryParse(valoresLog.Find(i => i.Indice == IndiceLog.NumeroParcelas).Valor, out TotalParcelas);

                if (TotalParcelas == 0)
                {
                    TotalParcelas = 1;
                }
            }
            catch { }

            try
            {
                // Only the CNC layout has this slice (six characters at offset 106); for CCR and
                // CDB the old value stays.
                NumeroDocumentoCancelado = valoresLog.Find(i => i.Indice == IndiceLog.NumeroControleCancelado).Valor;
            }
            catch { }

            try
            {
                // No record type read here lays out this field, so Find returns null, the
                // exception is swallowed, and the previous value stays.
                DataDocumentoCancelado = valoresLog.Find(i => i.Indice == IndiceLog.DataControleCancelado).Valor;
            }
            catch { }
        }

        /// <summary>
        /// Cuts the record into ValorEstendido slices chosen by the type code at offset 10. Each
        /// layout advances qtddCaractereLog by the width of every slice, and all three end at 255,
        /// so a record must be at least that long. Reservado appears several times, and Find
        /// returns only the first.
        /// </summary>
        private static List<ValorEstendido> ObterListaValoresLogUltimaTransacao(StringBuilder log)
        {
            // Running start offset of the next slice; each Add is followed by advancing it by the
            // same width.
            int qtddCaractereLog = 0;

            List<ValorEstendido> valoresLog = new List<ValorEstendido>();

            // A log under 13 characters throws here; any code other than CCR, CDB or CNC matches
            // no case.
            string tipoTransacao = log.ToString().Substring(10, 3);

            switch (tipoTransacao)
            {
                // Each offset below is the sum of the widths before it; e.g. ValorTransacao starts
                // at 4+6+3+8+6+2+3+8+6 = 46.
                case "CCR":
                    {
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEmpresa, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroLoja, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        // The type was already read at offset 10, so this step only skips its
                        // three characters to keep later offsets aligned.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoRegistro, Valor = tipoTransacao });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Data, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Hora, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 3) });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroFiscalEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCupom, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        // Twelve digits in hundredths, read by
                        // FragmentarLogEstendidoUltimaTransacao into ValorTransacaoDTef.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoColetaCartao, Valor = log.ToString().Substring(qtddCaractereLog, 1) });
                        qtddCaractereLog += 1;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        // 37 characters at offset 61 in all three layouts.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCartao, Valor = log.ToString().Substring(qtddCaractereLog, 37) });
                        qtddCaractereLog += 37;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.VencimentoCartao, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoOperacao, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroParcelas, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 10) });
                        qtddCaractereLog += 10;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorParcela, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTaxaServico, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 9) });
                        qtddCaractereLog += 9;

                        // From CodigoResposta at 149 through MensagemErro at 172, all three
                        // layouts place the same tags at the same offsets, and again for
                        // CodigoOperadora at 247 and NumeroAutorizador8 at 251.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoResposta, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControleRede, Valor = log.ToString().Substring(qtddCaractereLog, 9) });
                        qtddCaractereLog += 9;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControle, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizacaoRede, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.MensagemErro, Valor = log.ToString().Substring(qtddCaractereLog, 20) });
                        qtddCaractereLog += 20;

                        // Only CCR has ValorTaxaEmbarque; its 12 characters plus the 43 reserved
                        // after it cover the same span that CDB and CNC reserve as one
                        // 55-character block.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTaxaEmbarque, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 43) });
                        qtddCaractereLog += 43;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoOperadora, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        // Last slice, ending at 255; the offset is not advanced further.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador8, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                    }
                    break;
                // Same widths as CCR for the first 58 characters, then different slots:
                // SequenciaParcela, DataDebito, TipoTransacao and CodigoSupervisor appear, while
                // TipoColetaCartao, VencimentoCartao and ValorTaxaEmbarque do not.
                case "CDB":
                    {
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEmpresa, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroLoja, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoRegistro, Valor = tipoTransacao });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Data, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Hora, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 3) });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroFiscalEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCupom, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        // Where CCR has TipoColetaCartao, CDB has a one-character reserved slot.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 1) });
                        qtddCaractereLog += 1;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCartao, Valor = log.ToString().Substring(qtddCaractereLog, 37) });
                        qtddCaractereLog += 37;

                        // Four reserved characters in the place CCR uses for VencimentoCartao.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoOperacao, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroParcelas, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.SequenciaParcela, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;
                        
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.DataDebito, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorParcela, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTaxaServico, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 1) });
                        qtddCaractereLog += 1;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoSupervisor, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoResposta, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControleRede, Valor = log.ToString().Substring(qtddCaractereLog, 9) });
                        qtddCaractereLog += 9;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControle, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizacaoRede, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.MensagemErro, Valor = log.ToString().Substring(qtddCaractereLog, 20) });
                        qtddCaractereLog += 20;

                        // Spans 192 to 246; FragmentarLogEstendidoUltimaTransacao reads the
                        // withdrawal amount from offsets 214 to 225 inside it.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 55) });
                        qtddCaractereLog += 55;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoOperadora, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador8, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                    }
                    break;
                // CNC keeps the card slots up to offset 102, then carries NumeroControleCancelado
                // and lacks TipoOperacao, NumeroParcelas, ValorParcela and both tax slices.
                case "CNC":
                    {
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEmpresa, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroLoja, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoRegistro, Valor = tipoTransacao });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Data, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Hora, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 3) });
                        qtddCaractereLog += 3;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroFiscalEquipamento, Valor = log.ToString().Substring(qtddCaractereLog, 8) });
                        qtddCaractereLog += 8;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCupom, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.ValorTransacao, Valor = log.ToString().Substring(qtddCaractereLog, 12) });
                        qtddCaractereLog += 12;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.TipoColetaCartao, Valor = log.ToString().Substring(qtddCaractereLog, 1) });
                        qtddCaractereLog += 1;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroCartao, Valor = log.ToString().Substring(qtddCaractereLog, 37) });
                        qtddCaractereLog += 37;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.VencimentoCartao, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        // Offset 106; this is the only layout that provides
                        // NumeroControleCancelado.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControleCancelado, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        // After this 37-character gap, the CNC layout rejoins the others at offset
                        // 149 for CodigoResposta.
                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 37) });
                        qtddCaractereLog += 37;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoResposta, Valor = log.ToString().Substring(qtddCaractereLog, 2) });
                        qtddCaractereLog += 2;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControleRede, Valor = log.ToString().Substring(qtddCaractereLog, 9) });
                        qtddCaractereLog += 9;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroControle, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizacaoRede, Valor = log.ToString().Substring(qtddCaractereLog, 6) });
                        qtddCaractereLog += 6;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.MensagemErro, Valor = log.ToString().Substring(qtddCaractereLog, 20) });
                        qtddCaractereLog += 20;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.Reservado, Valor = log.ToString().Substring(qtddCaractereLog, 55) });
                        qtddCaractereLog += 55;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.CodigoOperadora, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                        qtddCaractereLog += 4;

                        valoresLog.Add(new ValorEstendido { Indice = IndiceLog.NumeroAutorizador8, Valor = log.ToString().Substring(qtddCaractereLog, 4) });
                    }
                    break;
            }

            // Empty when the type code matched no case.
            return valoresLog;
        }

        /// <summary>
        /// Returns the per-operation fields to their initial values. NomeInstituicao,
        /// CodigoRedeAutorizadora, EndToEndId, the four static properties, InformacoesAdicionais
        /// and IdFormaPagamentoTEF are not touched, so clear them separately if they must not carry
        /// over.
        /// </summary>
        public static void ZerarValores()
        {
            Resposta = RetornoTelaMensagem.Nenhum;

            ValorCampoTEF = string.Empty;

            OpcaoGrid = -1;

            TipoCheque = string.Empty;

            Compensacao = string.Empty;

            Banco = string.Empty;

            Agencia = string.Empty;

            C1 = string.Empty;

            Conta = string.Empty;

            C2 = string.Empty;

            Cheque = string.Empty;

            C3 = string.Empty;

            CMC7 = string.Empty;

            ChequeFornecido = false;

            ChequeCapturado = false;

            ProcessaTransacaoOk = false;

            Comprovante1Via = string.Empty;

            Comprovante2Via = string.Empty;

            NSUHostAutorizador = string.Empty;

            CodigoAutorizador = string.Empty;

            FormaPagamentoTEF = string.Empty;

            ComunicacaoConfigurada = false;

            EnderecoServidor = string.Empty;

            IdentificacaoLoja = string.Empty;

            IdentificacaoTerminal = string.Empty;

            TipoPessoa = string.Empty;

            CpfCnpj = string.Empty;

            Data = new DateTime(1753, 01, 01);

            AutenticacaoCheque = string.Empty;

            ValorSaqueCartao = string.Empty;

            ValorDescontoCieloPremia = 0;

            ValorTotalTransacaoCieloPremia = 0;

            CodigoAdministradora = string.Empty;

            Administradora = string.Empty;

            CodigoBandeira = string.Empty;

            TipoCartao = string.Empty;

            TotalParcelas = 0;

            NumeroDocumentoCancelado = string.Empty;

            DataDocumentoCancelado = string.Empty;

            ValorTransacaoDTef = 0;

            OperacaoCanceladaOperador = false;
        }

        /// <summary>
        /// Creates the list on first use and appends to it; duplicate field types are kept as
        /// separate entries.
        /// </summary>
        public static void AdicionarInformacaoAdicional(int tipoCampo, string valor)
        {
            // The list is created here because the property has no initializer.
            if (InformacoesAdicionais == null)
            {
                InformacoesAdicionais = new List<InformacaoAdicional>();
            }

            InformacoesAdicionais.Add(new InformacaoAdicional(tipoCampo, valor));
        }
    }

    /// <summary>
    /// One slice of a log record: its IndiceLog tag and the raw text, padding included.
    /// </summary>
    class ValorEstendido
    {
        public IndiceLog Indice { get; set; }

        public string Valor { get; set; }
    }
}

/*
 * Gives the zero-based positions 0 through 33 of the fields in a log record. Each value is set
 * explicitly, so reordering the members changes no index.
 */
namespace ValnoNex.Fabrica
{
    internal enum IndiceLog : int
    {
        Reservado = 0,
        NumeroEmpresa = 1,
        NumeroLoja = 2,
        TipoRegistro = 3,
        Data = 4,
        Hora = 5,
        CodigoTransacao = 6,
        NumeroEquipamento = 7,
        NumeroFiscalEquipamento = 8,
        NumeroCupom = 9,
        ValorTransacao = 10,
        TipoColetaCartao = 11,
        NumeroAutorizador = 12,
        NumeroCartao = 13,
        VencimentoCartao = 14,
        TipoOperacao = 15,
        NumeroControleCancelado = 16,
        NumeroParcelas = 17,
        SequenciaParcela = 18,
        DataDebito = 19,
        ValorParcela = 20,
        ValorTaxaServico = 21,
        /// <summary>
        /// TipoTransacao (22) and NumeroControle (26) are log positions, separate from the
        /// IndiceTransacao positions 4 and 2 that share these names.
        /// </summary>
        TipoTransacao = 22,
        CodigoSupervisor = 23,
        CodigoResposta = 24,
        NumeroControleRede = 25,
        NumeroControle = 26,
        NumeroAutorizacaoRede = 27,
        MensagemErro = 28,
        ValorTaxaEmbarque = 29,
        Reservado3 = 30,
        CodigoOperadora = 31,
        NumeroAutorizador8 = 32,
        DataControleCancelado = 33
    }
}

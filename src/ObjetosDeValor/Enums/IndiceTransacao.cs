/*
 * Gives the field positions in the transaction string array. Transacao.GetArray writes positions 0
 * through 23 and its list constructor reads 2 through 23. Codigo (0) is written as "0" and
 * Mensagem (1) as empty, and the constructor ignores both.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum IndiceTransacao
    {
        Codigo = 0,
        Mensagem = 1,
        NumeroControle = 2,
        TipoTef = 3,
        TipoTransacao = 4,
        NsuHostAutorizador = 5,
        CodigoAutorizador = 6,
        Operador = 7,
        NumeroDocumentoFiscal = 8,
        Data = 9,
        ValorInicialTransacao = 10,
        ValorDesconto = 11,
        ValorSaque = 12,
        ComprovantePrimeiraVia = 13,
        ComprovanteSegundaVia = 14,
        TipoCartao = 15,
        CodigoAdministradora = 16,
        Administradora = 17,
        QuantidadeParcelas = 18,
        Concluida = 19,
        Status = 20,
        Cancelada = 21,
        CodigoBandeira = 22,
        Reimpressao = 23,
    }
}

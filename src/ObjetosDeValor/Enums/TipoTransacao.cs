/*
 * Lists transaction kinds as a byte from 0 through 8. Transacao stores them in its array as their
 * byte number. IniciarTransacaoCommand maps an administrative command to TefAdministrador (7) with
 * a zero amount, and its constructor casts an int argument to this type.
 */
using System.ComponentModel;

namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum TipoTransacao : byte
    {
        [Description("Menu com os Pagamentos")]
        Generico = 0,
        [Description("Pagamento com Cartão de Débito")]
        CartaoDebito = 1,
        [Description("Pagamento com Cartão de Crédito")]
        CartaoCredito = 2,
        [Description("Pagamento com Cheque Eletrônico")]
        Cheque = 3,
        [Description("Pagamento com Cartão Voucher")]
        Voucher = 4,
        [Description("Pagamento Dinheiro")]
        Dinheiro = 5,
        [Description("Pagamento com Outro Cartão")]
        OutroCartao = 6,
        [Description("TEF Administrador")]
        TefAdministrador = 7,
        [Description("Consulta de Transacoes Pendentes")]
        ConsultaTransacoesPendentes = 8
    }
}

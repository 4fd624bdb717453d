/*
 * Carries the data needed to start a transaction. Every field is read-only except the payment
 * amount, which code in the same assembly can change after construction. The constructor takes the
 * transaction type as an int. The implicit operator turns an administrative command into a
 * TefAdministrador request with an amount of zero.
 */
using System;
using ValnoNex;
using ValnoNex.Interfaces;
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.Aplicacao
{
    public class IniciarTransacaoCommand
    {
        public TipoTransacao TipoTransacao { get; }
        public DateTime DataHoraOperacao { get; }
        public int NumeroDocumentoFiscal { get; }
        public decimal ValorPagamento { get; internal set; }
        public string OperadorTef { get; }

        public IniciarTransacaoCommand(
            int tipoTransacao,
            DateTime dataHoraOperacao,
            int numeroDocumentoFiscal,
            decimal valorPagamento,
            string operadorTef)
        {
            // The cast goes through byte, so in the default unchecked context 263 becomes 7
            // (TefAdministrador), and a byte value with no enum member stays as an undefined enum
            // value.
            TipoTransacao = (TipoTransacao) (byte) tipoTransacao;
            DataHoraOperacao = dataHoraOperacao;
            NumeroDocumentoFiscal = numeroDocumentoFiscal;
            ValorPagamento = valorPagamento;
            OperadorTef = operadorTef;
        }

        public static implicit operator IniciarTransacaoCommand(AdministrarCommand servicoAdm)
        {
            // Only the date, fiscal document number and operator are copied from the source, and a
            // null source throws when these are read.
            return new IniciarTransacaoCommand((int) TipoTransacao.TefAdministrador, servicoAdm.DataHoraOperacao,
                servicoAdm.NumeroDocumentoFiscal, decimal.Zero, servicoAdm.OperadorTef);
        }
 
    }
}

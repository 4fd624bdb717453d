/*
 * Carries three read-only values, the operation date and time, the fiscal document number and the
 * TEF operator, which the constructor sets once with no checks or defaults.
 */
using System;

namespace ValnoNex.Aplicacao
{
    public class AdministrarCommand
    {
        public DateTime DataHoraOperacao { get; }

        public int NumeroDocumentoFiscal { get; }

        public string OperadorTef { get; }

        public AdministrarCommand(DateTime dataHoraOperacao, int numeroDocumentoFiscal, string operadorTef)
        {
            DataHoraOperacao = dataHoraOperacao;
            NumeroDocumentoFiscal = numeroDocumentoFiscal;
            OperadorTef = operadorTef;
        }
    }
}

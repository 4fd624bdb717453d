/*
 * Mutable bundle of host NSU, fiscal document number as text, operation time, administrator name
 * and code, and a send type, all settable after construction.
 */
using ValnoNex.ObjetosDeValor.Enums;
using System;

namespace ValnoNex.Aplicacao
{
    public class EnvioTransacaoCommand
    {
        public TipoEnvioFinaliza TipoEnvio { get; set; }

        public string NsuHostAutorizador { get; set; }

        public string NumeroDocumentoFiscal { get; set; }

        public DateTime DataHoraOperacao { get; set; }

        public string CodigoAdministradora { get; set; }

        public string Administradora { get; set; }

        public EnvioTransacaoCommand() { }

        /// <summary>
        /// TipoEnvio is not set here and keeps the enum's default value until assigned.
        /// </summary>
        public EnvioTransacaoCommand(string nsuHostAutorizador, string numeroDocumentoFiscal, DateTime dataOperacao, string administradora, string codigoAdministradora)
        {
            NsuHostAutorizador = nsuHostAutorizador;
            NumeroDocumentoFiscal = numeroDocumentoFiscal;
            DataHoraOperacao = dataOperacao;
            Administradora = administradora;
            CodigoAdministradora = codigoAdministradora;
        }
    }
}

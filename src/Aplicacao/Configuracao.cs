/*
 * Holds the TEF settings and converts them from the encrypted ConfiguracaoXml form. The implicit
 * operator decrypts each stored string and parses the two numeric ones. A getter copies the
 * connection fields into the derived configuration class when IP, store and PDV are all present,
 * and GetTipoTef turns that result into the TEF kind or throws. Validar only adjusts values; it is
 * virtual, and the derived class calls it before its own checks.
 */
using ValnoNex.Interfaces;
using ValnoNex.ObjetosDeValor.Enums;
using ValnoNex.Services;
using System;

namespace ValnoNex.Aplicacao
{
    public class Configuracao : IBase
    {
        public int MinutosEmEspera { get; set; }
        public int QuantidadeLimiteTransacoes { get; set; }
        public string IpServidor { get; set; } = String.Empty;
        public string Loja { get; set; } = String.Empty;
        public string CnpjLoja { get; set; } = String.Empty;
        public string CnpjAutomacaoComercial { get; set; } = String.Empty;
        public string DiretorioCupom { get; set; } = String.Empty;
        public string Cnpj { get; set; } = String.Empty;
        public string ChaveAutenticacao { get; set; } = String.Empty;
        public string DiretorioRequisicao { get; set; } = String.Empty;
        public string DiretorioResposta { get; set; } = String.Empty;
        public string Pdv { get; set; } = String.Empty;
        public string TipoComunicacaoExterna { get; set; } = "LOCAL";
        public string TokenRegistro { get; set; } = "1111-2222-3333-4444";

        public virtual void Validar()
        {
            // A limit of zero or less becomes 1, e.g. -3 → 1; positive values are kept.
            if (QuantidadeLimiteTransacoes <= 0)
                QuantidadeLimiteTransacoes = 1;
        }

        public ConfiguracaoSoftwareExpress GetConfiguracaoSoftwareExpress()
        {
            // A null or empty IP, store or PDV returns null. Only these three plus the minutes and
            // limit are copied, so the CNPJ, key and directory fields are not carried into the new
            // object.
            if (String.IsNullOrEmpty(IpServidor) || String.IsNullOrEmpty(Loja) || String.IsNullOrEmpty(Pdv))
                return null;
            return new ConfiguracaoSoftwareExpress(IpServidor, Loja, Pdv, MinutosEmEspera, QuantidadeLimiteTransacoes);
        }

        public TipoTEF GetTipoTef()
        {
            if (GetConfiguracaoSoftwareExpress() != null)
                return TipoTEF.SoftwareExpress;

            // Reached only when the connection fields are incomplete; the plain Exception thrown
            // here is not a TEFException.
            throw new Exception("TEF com configuração inconsistente. Tente reconfigurar!!!");
        }
        public static implicit operator Configuracao(ConfiguracaoXml configuracao)
        {
            // Int32.Parse throws FormatException if a decrypted number is not numeric. CnpjLoja,
            // CnpjAutomacaoComercial, TipoComunicacaoExterna and TokenRegistro have no stored
            // counterpart and keep their property defaults.
            return new Configuracao
            {
                IpServidor = Encriptador.Decriptar(configuracao.IpServidor),
                Loja = Encriptador.Decriptar(configuracao.Loja),
                MinutosEmEspera = Int32.Parse(Encriptador.Decriptar(configuracao.MinutosEmEspera)),
                DiretorioCupom = Encriptador.Decriptar(configuracao.DiretorioCupom),
                Cnpj = Encriptador.Decriptar(configuracao.Cnpj),
                ChaveAutenticacao = Encriptador.Decriptar(configuracao.ChaveAutenticacao),
                DiretorioRequisicao = Encriptador.Decriptar(configuracao.DiretorioRequisicao),
                DiretorioResposta = Encriptador.Decriptar(configuracao.DiretorioResposta),
                Pdv = Encriptador.Decriptar(configuracao.Pdv),
                QuantidadeLimiteTransacoes = Int32.Parse(Encriptador.Decriptar(configuracao.QuantidadeLimiteTransacoes))
            };
        }
    }
}

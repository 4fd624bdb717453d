/*
 * All-string, encrypted mirror of Configuracao for storage. Each property holds the output of
 * Encriptador.Encriptar, and the implicit operator here and the one on Configuracao convert
 * between the two forms.
 */
using ValnoNex.Services;

namespace ValnoNex.Aplicacao
{
    public class ConfiguracaoXml
    {
        public string IpServidor { get; set; }

        public string Loja { get; set; }

        public string MinutosEmEspera { get; set; }

        public string DiretorioCupom { get; set; }

        public string Cnpj { get; set; }

        public string ChaveAutenticacao { get; set; }

        public string DiretorioRequisicao { get; set; }

        public string DiretorioResposta { get; set; }

        public string Pdv { get; set; }

        public string QuantidadeLimiteTransacoes { get; set; }

        /// <summary>
        /// The five optional text fields are coalesced to empty before encrypting, while
        /// IpServidor, Loja and Pdv are passed as they are. The two numbers are stored as their
        /// ToString text so that the reverse operator's Int32.Parse can read them back, e.g. 5 →
        /// "5" → 5.
        /// </summary>
        public static implicit operator ConfiguracaoXml(Configuracao configuracao)
        {
            return new ConfiguracaoXml
            {
                IpServidor = Encriptador.Encriptar(configuracao.IpServidor),
                Loja = Encriptador.Encriptar(configuracao.Loja),
                MinutosEmEspera = Encriptador.Encriptar(configuracao.MinutosEmEspera.ToString()),
                DiretorioCupom = Encriptador.Encriptar(configuracao.DiretorioCupom ?? string.Empty),
                Cnpj = Encriptador.Encriptar(configuracao.Cnpj ?? string.Empty),
                ChaveAutenticacao = Encriptador.Encriptar(configuracao.ChaveAutenticacao ?? string.Empty),
                DiretorioRequisicao = Encriptador.Encriptar(configuracao.DiretorioRequisicao ?? string.Empty),
                DiretorioResposta = Encriptador.Encriptar(configuracao.DiretorioResposta ?? string.Empty),
                Pdv = Encriptador.Encriptar(configuracao.Pdv),
                QuantidadeLimiteTransacoes = Encriptador.Encriptar(configuracao.QuantidadeLimiteTransacoes.ToString())
            };
        }
    }
}

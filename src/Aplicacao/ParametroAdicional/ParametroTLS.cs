/*
 * Holds two TLS string settings that are nested under the top-level configuration and emitted in
 * attribute order. A null or empty setting adds no pair.
 */
using ValnoNex.ObjetosDeValor.Atributos;

namespace ValnoNex.Aplicacao.ParametroAdicional
{
    public class ParametroTLS : ParametroAdicionalBase
    {
        [NomeParametroAdicional("TipoComunicacaoExterna")]
        [OrdemParametroAdicional(1)]
        public string TipoComunicacaoExterna { get; set; }
        
        [NomeParametroAdicional("TokenRegistro")]
        [OrdemParametroAdicional(2)]
        public string TokenRegistro { get; set; }
    }
}

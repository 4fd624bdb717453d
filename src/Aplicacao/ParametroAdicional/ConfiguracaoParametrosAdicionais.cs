/*
 * Defines the top-level additional-parameter object. The constructor creates the dictionary and
 * the TLS object, so neither is null when parameters are generated.
 */
using System.Collections.Generic;
using ValnoNex.ObjetosDeValor.Atributos;

namespace ValnoNex.Aplicacao.ParametroAdicional
{
    public class ConfiguracaoParametrosAdicionais : ParametroAdicionalBase
    {
        [OrdemParametroAdicional(1)]
        [NomeParametroAdicional("ParmsClient")]
        public Dictionary<string, string> ParmsClient { get; private set; }

        [NomeParametroAdicional("VersaoAutomacaoCielo")]
        [OrdemParametroAdicional(2)]
        public string VersaoAutomacaoCielo { get; set; }
        
        /// <summary>
        /// The empty name makes the TLS pairs appear as separate top-level entries instead of one
        /// prefixed pair.
        /// </summary>
        [NomeParametroAdicional("")]
        [OrdemParametroAdicional(3)]
        public ParametroTLS ParametroTLS { get; set; }
        
        public ConfiguracaoParametrosAdicionais()
        {
            // Keys compare case-insensitively, so "Porta" and "porta" are the same entry. The
            // private setter means callers fill this dictionary rather than replace it.
            ParmsClient = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
            ParametroTLS = new ParametroTLS();
        }
    }
}

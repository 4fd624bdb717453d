/*
 * Configuration subtype built from IP, store, PDV, wait minutes and transaction limit; its Validar
 * adds address, PDV and store checks on top of the base rules.
 */
using ValnoNex.Services;

namespace ValnoNex.Aplicacao
{
    public class ConfiguracaoSoftwareExpress : Configuracao
    {
        public ConfiguracaoSoftwareExpress() { }

        public ConfiguracaoSoftwareExpress(string ipServidor, string loja, string pdv, int minutosEmEspera, int quantidadeLimiteTransacoes)
        {
            IpServidor = ipServidor;
            Loja = loja;
            Pdv = pdv;
            MinutosEmEspera = minutosEmEspera;
            QuantidadeLimiteTransacoes = quantidadeLimiteTransacoes;
        }

        public override void Validar()
        {
            base.Validar();

            GestorAssertiva.ValidarIp(IpServidor);

            GestorAssertiva.ValidarPdvSoftwarExpress(Pdv);

            GestorAssertiva.AssegurarNaoVazio(Loja, "Número da LOJA");

            // Runs after base.Validar; a wait of zero or less becomes 5 minutes.
            if (MinutosEmEspera <= 0)
                MinutosEmEspera = 5;
        }        
    }
}

/*
 * Holds one message: an id, an int type code, and transaction, sending and configuration payloads
 * that may each be left null.
 */
namespace ValnoNex.Aplicacao
{
    public class Mensagem
    {
        public string Id { get; set; }
        public int Tipo { get; set; }
        public IniciarTransacaoCommand Transacao { get; set; }
        public EnvioTransacaoCommand EnvioTransacao { get; set; }
        public ConfiguracaoSoftwareExpress Configuracao { get; set; }
    }
}

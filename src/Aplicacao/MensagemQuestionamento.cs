/*
 * Defines a question message payload that System.Text.Json serializes with lowercase property
 * names, along with its cancellation flags. The constructor creates the flags object, so it
 * serializes as an object with both flags false rather than as null.
 */
using System.Text.Json.Serialization;

namespace ValnoNex.Aplicacao
{
    public class MensagemQuestionamento
    {
        [JsonPropertyName("tipo")]
        public int Tipo { get; set; }

        [JsonPropertyName("mensagem")]
        public string Mensagem { get; set; }
        
        [JsonPropertyName("opcoesLista")]
        public object OpcoesLista { get; set; }

        [JsonPropertyName("configuracaoAdicional")]
        public ConfiguracaoAdicionalMensagem ConfiguracaoAdicional { get; set; }
        
        public MensagemQuestionamento()
        {
            ConfiguracaoAdicional = new ConfiguracaoAdicionalMensagem();
        }
    }

    public class ConfiguracaoAdicionalMensagem
    {
        [JsonPropertyName("habilitarCancelamento")]
        public bool HabilitarCancelamento { get; set; }

        [JsonPropertyName("ehOperacaoCancelamento")]
        public bool EhOperacaoCancelamento { get; set; }
        
        /// <summary>
        /// Gives System.Text.Json a public parameterless constructor to use, because the class also
        /// declares a two-argument one.
        /// </summary>
        public ConfiguracaoAdicionalMensagem()
        {
            
        }

        public ConfiguracaoAdicionalMensagem(bool habilitarCancelamento, bool ehOperacaoCancelamento)
        {
            HabilitarCancelamento = habilitarCancelamento;
            EhOperacaoCancelamento = ehOperacaoCancelamento;
        }
    }
}

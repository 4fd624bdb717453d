/*
 * Common shape of every response: a success flag, a code and a message. ToJson turns it into
 * compact JSON and ToString gives a one-line summary.
 */
using Newtonsoft.Json;
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.ObjetosDeValor.Respostas
{
    public abstract class RespostaBase
    {
        public bool Sucesso { get; set; }

        public CodigoResposta Codigo { get; set; }

        public string Mensagem { get; set; }

        /// <summary>
        /// Serialises the object's runtime type, so subclass properties such as Valor or Comando
        /// are included in the JSON.
        /// </summary>
        public virtual string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        public override string ToString()
        {
            return $"Sucesso: {Sucesso} - {Codigo}: {Mensagem}";
        }
    }
}

/*
 * Failure response for an unrecognised command, with a fixed code and message. The optional
 * Comando holds the command text that was rejected.
 */
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.ObjetosDeValor.Respostas
{
    public class ComandoInvalido : ErroResposta
    {
        public ComandoInvalido()
        {
            Codigo = CodigoResposta.ComandoInvalido;

            Mensagem = "Comando inválido!";
        }

        public ComandoInvalido(string comando) : this()
        {
            Comando = comando;
        }

        public string Comando { get; set; }
    }
}

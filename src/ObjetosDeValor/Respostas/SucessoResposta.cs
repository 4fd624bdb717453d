/*
 * Default success response with the success flag and success code set and a fixed confirmation
 * message, which Resposta<T> inherits.
 */
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.ObjetosDeValor.Respostas
{
    public class SucessoResposta : RespostaBase
    {
        public SucessoResposta()
        {
            Codigo = CodigoResposta.Sucesso;

            Sucesso = true;

            Mensagem = "Executado com sucesso!";
        }
    }
}

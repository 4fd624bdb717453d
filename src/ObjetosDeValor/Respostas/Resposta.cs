/*
 * Success response that carries a typed payload in Valor. The parameterless constructor leaves
 * Valor at the default for T.
 */
namespace ValnoNex.ObjetosDeValor.Respostas
{
    public class Resposta<T> : SucessoResposta
    {
        public Resposta()
        {
        }

        public Resposta(T valor)
        {
            Valor = valor;
        }

        public T Valor { get; set; }
    }
}

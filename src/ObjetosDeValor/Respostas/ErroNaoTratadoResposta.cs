/*
 * Failure response for unexpected exceptions, with a fixed code and message. The caught exception
 * is kept whole in Exception instead of being copied into Mensagem.
 */
using ValnoNex.ObjetosDeValor.Enums;
using System;

namespace ValnoNex.ObjetosDeValor.Respostas
{
    public class ErroNaoTratadoResposta : ErroResposta
    {
        public ErroNaoTratadoResposta()
        {
            Mensagem = "Erro não tratado!";

            Codigo = CodigoResposta.ErroNaoTratado;
        }

        public ErroNaoTratadoResposta(Exception erro) : this()
        {
            Exception = erro;
        }

        public Exception Exception { get; set; }
    }
}

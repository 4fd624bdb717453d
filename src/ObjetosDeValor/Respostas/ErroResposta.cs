/*
 * Base type for failure responses. Every constructor sets Sucesso to false, and the overloads that
 * take an exception or a message also set the generic error code.
 */
using ValnoNex.ObjetosDeValor.Enums;
using System;

namespace ValnoNex.ObjetosDeValor.Respostas
{
    public class ErroResposta : RespostaBase
    {
        public ErroResposta()
        {
            Sucesso = false;
        }

        /// <summary>
        /// Keeps only the exception's Message; its type and stack trace are not kept. erro must not
        /// be null.
        /// </summary>
        public ErroResposta(Exception erro) : this()
        {
            Mensagem = erro.Message;

            Codigo = CodigoResposta.Erro;
        }

        public ErroResposta(string mensagem) : this()
        {
            Mensagem = mensagem;

            Codigo = CodigoResposta.Erro;
        }
    }
}

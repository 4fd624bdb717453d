/*
 * Lists the log entry categories passed to ILogger.Write, numbered 0 through 5.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum LogNivel
    {
        Inicializacao = 0,
        Historico = 1,
        Informacao = 2,
        Erro = 3,
        ComandoEnviado = 4,
        ComandoRecebido = 5,
    }
}

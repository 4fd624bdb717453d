/*
 * Lists result codes, where zero means success and every failure code is negative.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum CodigoResposta
    {
        Sucesso = 0,
        Erro = -1,
        ErroNaoTratado = -2,
        BalancaNaoConfigurada = -3,
        BalancaInstavel = -4,
        ComandoInvalido = -5,
    }
}

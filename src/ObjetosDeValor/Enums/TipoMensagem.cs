/*
 * Lists message kinds numbered 1 through 6. There is no zero member, so default(TipoMensagem) is
 * undefined.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum TipoMensagem
    {
        TestePlugin = 1,
        EncerrarAplicacao = 2,
        AbrirConfiguracaoTEF = 3,
        VerificarConfiguracaoTEF = 4,
        IniciarTEF = 5,
        LogEventos = 6,

    }
}

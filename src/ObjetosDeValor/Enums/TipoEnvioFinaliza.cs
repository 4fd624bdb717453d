/*
 * Defines a two-state value: zero for not confirmed and one for confirmed.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum TipoEnvioFinaliza
    {
        NaoConfirmado = 0,
        Confirmado = 1,
    }
}

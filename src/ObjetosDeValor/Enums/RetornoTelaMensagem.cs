/*
 * Lists the reply values of a message screen, numbered 0 through 7 in a plain int enum.
 */
namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum RetornoTelaMensagem
    {
        Ok = 0,
        Sim = 1,
        Nao = 2,
        Cancelar = 3,
        Retornar = 4,
        Enter = 5,
        Confirmar = 6,
        Nenhum = 7,
    }
}

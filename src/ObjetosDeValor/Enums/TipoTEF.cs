/*
 * Lists the TEF kinds, stored as a byte from 1 to 4. Zero is undefined, so a Transacao built
 * without arguments starts with an undefined TipoTef.
 */
using System.ComponentModel;

namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum TipoTEF : byte
    {
        [Description("Software Express")]
        SoftwareExpress = 1,
        [Description("Direção")]
        Direcao = 2,
        [Description("Capta")]
        Capta = 3,
        [Description("Pay & GO")]
        PayGo = 4,
    }
}

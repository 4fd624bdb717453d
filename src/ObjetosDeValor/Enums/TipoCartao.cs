/*
 * Defines the card type as a byte. Transacao.SetTipoCartao maps "C" to Credito and any other
 * non-empty code to Debito.
 */
using System.ComponentModel;

namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum TipoCartao : byte
    {
        [Description("Indefinido")]
        Indefinido = 0,
        [Description("Débito")]
        Debito = 1,
        [Description("Crédito")]
        Credito = 2,
    }
}

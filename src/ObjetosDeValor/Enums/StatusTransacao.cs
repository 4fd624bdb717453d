/*
 * Defines transaction confirmation states, stored as a byte and starting at 1. Transacao defaults
 * to Nenhum, and the Description attributes hold display labels.
 */
using System.ComponentModel;

namespace ValnoNex.ObjetosDeValor.Enums
{
    public enum StatusTransacao : byte
    {
        [Description("Status sem confirmação")]
        Nenhum = 1,
        [Description("Pendente")]
        Pendente = 2,
        [Description("Confirmada")]
        Confirmada = 3,
        [Description("Desfeita")]
        Desfeita = 4,
    }
}

/*
 * Defines an internal log sink, with a Persistente flag and a Write method taking a level, a
 * timestamp and text.
 */
using System;
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.Interfaces
{
    internal interface ILogger
    {
        bool Persistente { get; }
        void Write(LogNivel nivel, DateTime datahora, string conteudo);
    }
}

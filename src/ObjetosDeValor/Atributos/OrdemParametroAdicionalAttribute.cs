/*
 * Marks a property with an integer order that is fixed when the attribute is applied and read
 * through Ordem; it is allowed only on properties.
 */
using System;

namespace ValnoNex.ObjetosDeValor.Atributos
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OrdemParametroAdicionalAttribute : Attribute
    {
        public int Ordem { get; }

        public OrdemParametroAdicionalAttribute(int ordem)
        {
            Ordem = ordem;
        }
    }
}

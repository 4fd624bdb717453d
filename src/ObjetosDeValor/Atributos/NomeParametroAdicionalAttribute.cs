/*
 * Marks a property with a name that is given when the attribute is applied and read back through
 * Nome; it is allowed only on properties.
 */
using System;

namespace ValnoNex.ObjetosDeValor.Atributos
{
    [AttributeUsage(AttributeTargets.Property)]
    public class NomeParametroAdicionalAttribute : Attribute
    {
        public string Nome { get; }

        public NomeParametroAdicionalAttribute(string nome)
        {
            Nome = nome;
        }
    }
}

using System.Text.RegularExpressions;

namespace ValnoNex.ObjetosDeValor.Extensoes
{
    public static class ExtensoesString
    {
        /// <summary>
        /// Tira os caracteres de máscara ('.', '/', '-' e espaços), por exemplo
        /// "11.222.333/0001-81" vira "11222333000181". Qualquer outro caractere fica.
        /// </summary>
        public static string RemoverMascara(this string valor)
        {
            return Regex.Replace(valor, "[./\\- ]", string.Empty);
        }
    }
}

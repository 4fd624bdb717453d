/*
 * Turns the public properties of a derived settings object into text made of bracketed name=value
 * pairs, using reflection. GerarParametros calls BuildPairs on the instance and wraps each
 * resulting pair in square brackets. BuildPairs walks the properties in attribute order and
 * recurses into nested ParametroAdicionalBase properties. Null values and unsupported property
 * types add nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ValnoNex.ObjetosDeValor.Atributos;

namespace ValnoNex.Aplicacao.ParametroAdicional
{
    public abstract class ParametroAdicionalBase
    {
        public string GerarParametros()
        {
            var pares = BuildPairs(this);
            // When there are no pairs the result is an empty string rather than "[]".
            if (!pares.Any())
                return string.Empty;

            var sb = new StringBuilder();
            // For example, the pairs "ParmsClient=a=1" and "TipoComunicacaoExterna=x" produce
            // "[ParmsClient=a=1][TipoComunicacaoExterna=x]".
            foreach (var par in pares)
                sb.Append($"[{par}]");

            return sb.ToString();
        }

        private List<string> BuildPairs(object instancia)
        {
            var pairs = new List<string>();
            if (instancia == null)
                return pairs;

            // Properties without an order attribute get the key int.MaxValue, so they sort after
            // all ordered ones. OrderBy is stable, so ties keep the order in which reflection
            // returned them.
            var propriedades = instancia.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .OrderBy(p => p.GetCustomAttribute<OrdemParametroAdicionalAttribute>()?.Ordem ?? int.MaxValue);

            foreach (var prop in propriedades)
            {
                var atributoNome = prop.GetCustomAttribute<NomeParametroAdicionalAttribute>();
                // A missing or blank name becomes empty. A simple value is then written as
                // "=value", while a nested object has its pairs flattened.
                var temNome = !string.IsNullOrWhiteSpace(atributoNome?.Nome);
                var nome = temNome ? atributoNome.Nome : string.Empty;

                var valor = prop.GetValue(instancia);
                if (valor == null)
                    continue;

                string pair = null;
                var tipoPropriedade = prop.PropertyType;

                // Value types always produce text (0 gives "0", false gives "False"), so only null
                // values and empty strings are skipped. Because strings are handled here, they
                // never reach the IEnumerable branch below.
                if (tipoPropriedade == typeof(string) || tipoPropriedade.IsValueType || tipoPropriedade.IsEnum)
                {
                    var strValor = valor.ToString();
                    if (string.IsNullOrEmpty(strValor))
                        continue;

                    pair = $"{nome}={strValor}";
                }
                else if (typeof(ParametroAdicionalBase).IsAssignableFrom(tipoPropriedade))
                {
                    var sub = (ParametroAdicionalBase)valor;
                    // The recursion reads the nested object's own properties and attributes. For
                    // example, nested pairs "a=1" and "b=2" under the name "X" become "X=a=1;b=2".
                    var subPares = BuildPairs(sub);

                    if (subPares.Any())
                    {
                        // se tem nome, coloca o prefixo "<nome>="; caso contrário, cada sub-par entra como um par próprio
                        if (temNome)
                            pair = $"{nome}={String.Join(";", subPares)}";
                        else
                            pairs.AddRange(subPares);
                    }
                }
                else if (valor is IDictionary dict)
                {
                    // Dictionary<K,V> também implementa IDictionary
                    var pairsDict = new List<string>();
                    // Entries follow the dictionary's enumeration order. A null value formats as
                    // empty text, which gives "key=".
                    foreach (var key in dict.Keys)
                    {
                        var item = dict[key];
                        pairsDict.Add(String.Format("{0}={1}", key, item));
                    }

                    if (pairsDict.Any())
                        pair = $"{nome}={String.Join(";", pairsDict)}";
                }
                else if (valor is IEnumerable enumerable)
                {
                    var pairsEnum = new List<string>();
                    var todosSaoKeyValuePairStringString = true;

                    foreach (var item in enumerable)
                    {
                        // Null items are skipped. Any other item that is not a KeyValuePair<,>,
                        // whatever its type arguments, stops the loop and discards the whole
                        // property.
                        if (item == null) continue;

                        var itType = item.GetType();

                        if (itType.IsGenericType && itType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
                        {
                            var k = itType.GetProperty("Key");
                            var v = itType.GetProperty("Value");
                            var kk = k.GetValue(item)?.ToString();
                            var vv = v.GetValue(item)?.ToString();
                            pairsEnum.Add(kk + "=" + vv);
                        }
                        else
                        {
                            todosSaoKeyValuePairStringString = false;
                            break;
                        }
                    }

                    if (todosSaoKeyValuePairStringString && pairsEnum.Any())
                        pair = $"{nome}=" + String.Join(";", pairsEnum);
                }

                // Flattened nested pairs were already added directly above, so pair stays null for
                // them and nothing more is added here.
                if (!string.IsNullOrEmpty(pair))
                    pairs.Add(pair);
            }

            return pairs;
        }
    }
}

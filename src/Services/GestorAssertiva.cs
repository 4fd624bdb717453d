/*
 * Validation helpers that return nothing on success and throw a plain Exception whose message
 * names the problem. They cover IP text, PDV, CNPJ check digits and directory existence.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using ValnoNex.ObjetosDeValor.Extensoes;

namespace ValnoNex.Services
{
    public class GestorAssertiva
    {
        internal static void ValidarIp(string endereco)
        {
            AssegurarNaoVazio(endereco.Trim(), "IP Servidor");

            if (!Regex.IsMatch(endereco, "^[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}$"))
                throw new Exception("Endereço de IP INVÁLIDO!!!");
        }

        internal static void ValidarPdvSoftwarExpress(string pdv)
        {
            AssegurarNaoVazio(pdv.Trim(), "PDV");
        }        

        internal static void ValidarCnpj(string cnpj, bool permiteValorZerado = false)
        {
            cnpj = cnpj.RemoverMascara();

            // This check is needed because fourteen zeros would pass the digit test: both sums are
            // 0, the remainder 0 expects check digit 0, and both digits are 0.
            if (cnpj == "00000000000000")
                throw new Exception("NÃO é permitido CNPJ ZERADO!!!");           

            int[] digitos = new int[14];
            int[] soma = new int[2] { 0, 0 };
            int[] resultado = new int[2] { 0, 0 };
            bool[] cnpjOk = new bool[2] { false, false };

            try
            {
                // The first check digit weights digits 0–11 by the weight string from its second
                // character on; the second weights digits 0–12 by all thirteen characters. For
                // 11222333000181, the first sum is 102 and 102 mod 11 is 3, so the digit is 11 − 3
                // = 8. The second sum is 120, remainder 10, so the digit is 1. Both match.
                for (int nCount = 0; nCount < 14; nCount++)
                {
                    digitos[nCount] = int.Parse(cnpj.Substring(nCount, 1));
                    if (nCount <= 11)
                        soma[0] += digitos[nCount] *
                          int.Parse("6543298765432".Substring(nCount + 1, 1));
                    if (nCount <= 12)
                        soma[1] += digitos[nCount] *
                          int.Parse("6543298765432".Substring(nCount, 1));
                }
                for (int nCount = 0; nCount < 2; nCount++)
                {
                    resultado[nCount] = (soma[nCount] % 11);
                    if ((resultado[nCount] == 0) || (resultado[nCount] == 1))
                        cnpjOk[nCount] = (digitos[12 + nCount] == 0);
                    else
                        cnpjOk[nCount] = (digitos[12 + nCount] == (11 - resultado[nCount]));
                }
                if (!cnpjOk[0] || !cnpjOk[1])
                    throw new Exception("CNPJ INVÁLIDO");                
            }
            catch
            {
                // Non-digits, or fewer than 14 characters, make Parse or Substring throw, and that
                // is reported with the same message. Characters after the fourteenth are ignored.
                throw new Exception("CNPJ INVÁLIDO");
            }
        }

        internal static void AssegurarDiretorioExiste(string diretorioCupom)
        {
            DirectoryInfo dirCupom;
            // A null, empty or malformed path throws in the constructor and gets the INVÁLIDO
            // message. A well-formed path that does not exist gets NÃO EXISTE.
            try
            {
                dirCupom = new DirectoryInfo(diretorioCupom);
            }
            catch
            {
                throw new Exception($"Diretório '{diretorioCupom}' INVÁLIDO!!!");
            }

            if (dirCupom is null || !dirCupom.Exists)
                throw new Exception($"Diretório '{diretorioCupom}' NÃO EXISTE!!!");
        }

        internal static void AssegurarNaoVazio(string valor, string nomeCampo)
        {
            // Only null and empty values fail. Whitespace passes unless the caller trims first, as
            // ValidarIp and the PDV check do.
            if (string.IsNullOrEmpty(valor))
                throw new Exception($"{nomeCampo} deve ser informado!!!");
        }
    }
}

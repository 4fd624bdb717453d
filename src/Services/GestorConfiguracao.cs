/*
 * Reads and writes the configuration as ConfiguracaoTEF.xml beside the calling assembly.
 * SerializadorXml handles ConfiguracaoXml, and explicit casts convert to and from Configuracao.
 */
using System;
using System.IO;
using System.Reflection;
using ValnoNex.Aplicacao;

namespace ValnoNex.Services
{
    public class GestorConfiguracao
    {
        /// <summary>
        /// Falls back to the current directory when the assembly location has no directory part.
        /// </summary>
        public static string ObterCaminhoCompletoDoArquivo() => Path.Combine(new FileInfo(Assembly.GetCallingAssembly().Location).DirectoryName ?? Environment.CurrentDirectory, "ConfiguracaoTEF.xml");

        public Configuracao Ler()
        {
            var arquivo = ObterCaminhoCompletoDoArquivo();

            if (!File.Exists(arquivo))
                throw new FileNotFoundException($"Arquivo '{arquivo}' NÃO encontrado!");

            return (Configuracao)SerializadorXml.Desserializar<ConfiguracaoXml>(new FileInfo(arquivo));
        }

        public void Escrever(Configuracao configuracao)
        {
            var arquivo = ObterCaminhoCompletoDoArquivo();
            SerializadorXml.Serializar((ConfiguracaoXml)configuracao, new FileInfo(arquivo));
        }
    }
}

/*
 * Holds the data of one payment transaction and converts it to and from a 24-entry string array
 * whose positions follow IndiceTransacao. GetArray writes the array and the IList constructor
 * parses it back, so the two must keep the same index layout and value formats.
 * SetNsuHostAutorizador and SetTipoCartao update fields from raw input and ignore empty values.
 * GetValorFinalTransacao derives the final amount, and Validar, the IBase check, throws on a null
 * NSU or a negative amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValnoNex.Interfaces;
using ValnoNex.ObjetosDeValor.Enums;

namespace ValnoNex.Aplicacao
{
    public class Transacao : IBase
    {
        public int NumeroControle { get; set; }
        public TipoTEF TipoTef { get; set; }
        public TipoTransacao TipoTransacao { get; set; }
        public string NsuHostAutorizador { get; set; }
        public string CodigoAutorizador { get; set; } = string.Empty;
        public string Operador { get; set; } = string.Empty;
        public string NumeroDocumentoFiscal { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to the local time at construction, and the list constructor overwrites it.
        /// </summary>
        public DateTime Data { get; set; } = DateTime.Now;
        public decimal ValorInicialTransacao { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorSaque { get; set; }
        public string NumeroDocumentoCancelado { get; set; } = string.Empty;
        public string DataDocumentoCancelado { get; set; } = string.Empty;
        public string ComprovantePrimeiraVia { get; set; } = string.Empty;
        public string ComprovanteSegundaVia { get; set; } = string.Empty;
        public TipoCartao TipoCartao { get; set; }
        public string CodigoAdministradora { get; set; } = string.Empty;
        public string Administradora { get; set; } = string.Empty;
        public int QuantidadeParcelas { get; set; }
        public bool Concluida { get; set; } = false;
        public StatusTransacao StatusTransacao { get; set; } = StatusTransacao.Nenhum;
        public bool Cancelada { get; set; } = false;
        public string CodigoBandeira { get; set; } = string.Empty;
        public string NomeInstituicao { get; set; } = string.Empty;
        public string CodigoRedeAutorizadora { get; set; } = string.Empty;
        public bool Reimpressao { get; set; } = false;
        public string EndToEndId { get; set; }
        /// <summary>
        /// This list has no initializer, so it stays null until assigned. Neither it nor
        /// EndToEndId, PDV, NomeInstituicao, CodigoRedeAutorizadora, NumeroDocumentoCancelado or
        /// DataDocumentoCancelado is part of the array layout.
        /// </summary>
        public List<InformacaoAdicional> InformacoesAdicionais { get; set; }
        public string PDV { get; set; }

        public Transacao()
        {
        }

        public Transacao(TipoTEF tipoTef, TipoTransacao tipoTransacao)
        {
            TipoTef = tipoTef;
            TipoTransacao = tipoTransacao;
        }

        /// <summary>
        /// Reads positions 2 through 23 and ignores 0 and 1. The Parse calls use the current
        /// culture, so text from GetArray reads back only under the same culture.
        /// </summary>
        public Transacao(IList<string> args)
        {
            try
            {
                NumeroControle = int.Parse(args[2]);
                // Enum positions are parsed as bytes, so "1" gives SoftwareExpress, while "256" or
                // "-1" fails to parse.
                TipoTef = (TipoTEF) byte.Parse(args[3]);
                TipoTransacao = (TipoTransacao) byte.Parse(args[4]);
                NsuHostAutorizador = args[5];
                CodigoAutorizador = args[6];
                Operador = args[7];
                NumeroDocumentoFiscal = args[8];
                Data = DateTime.Parse(args[9]);
                ValorInicialTransacao = decimal.Parse(args[10]);
                ValorDesconto = decimal.Parse(args[11]);
                ValorSaque = decimal.Parse(args[12]);
                ComprovantePrimeiraVia = args[13];
                ComprovanteSegundaVia = args[14];
                TipoCartao = (TipoCartao) byte.Parse(args[15]);
                CodigoAdministradora = args[16];
                Administradora = args[17];
                QuantidadeParcelas = int.Parse(args[18]);
                Concluida = bool.Parse(args[19]);
                // The status is parsed as an int and then cast. GetArray writes the status as its
                // byte number, so "3" reads back as Confirmada.
                StatusTransacao = (StatusTransacao) int.Parse(args[20]);
                Cancelada = bool.Parse(args[21]);
                CodigoBandeira = args[22];
                Reimpressao = bool.Parse(args[23]);
            }
            catch (Exception erro)
            {
                // Every failure, including a list with fewer than 24 entries, is rethrown as a
                // plain Exception that carries only the original message, with no inner exception
                // attached.
                throw new Exception($"Algum dos parâmetros não foi corretamento inicializados. Exceção: {erro.Message}");
            }
        }

        public void SetNsuHostAutorizador(string nsuHostAutorizador)
        {
            // A null or empty input keeps the previous NSU instead of clearing it.
            if (!string.IsNullOrEmpty(nsuHostAutorizador))
                NsuHostAutorizador = nsuHostAutorizador;
        }

        public decimal GetValorFinalTransacao()
        {
            // Signs of the withdrawal and discount amounts are ignored, so the withdrawal always
            // adds and the discount always subtracts. For example, 100 + |-20| - |5| = 115.
            return ValorInicialTransacao + Math.Abs(ValorSaque) - Math.Abs(ValorDesconto);
        }

        public void SetTipoCartao(string valor)
        {
            // A null or empty code leaves the current card type unchanged.
            if (string.IsNullOrEmpty(valor))
                return;
            switch (valor)
            {
                case "D":
                    TipoCartao = TipoCartao.Debito;
                    break;
                case "C":
                    TipoCartao = TipoCartao.Credito;
                    break;
                // Matching is exact and case-sensitive, so "c" or "X" also yield Debito.
                default:
                    TipoCartao = TipoCartao.Debito;
                    break;
            }
        }

        public void Validar()
        {
            // Only null fails here, so an empty NSU passes.
            if (NsuHostAutorizador == null)
                throw new Exception("NSU do Host Autorizador é um campo OBRIGATÓRIO!!!");
            // Each check is strictly below zero, so zero amounts and zero installments pass.
            if (ValorInicialTransacao < decimal.Zero)
                throw new Exception("Valor Inicial NÃO pode ser ZERO ou NEGATIVO!!!");
            if (ValorDesconto < decimal.Zero)
                throw new Exception("Valor Desconto NÃO pode ser NEGATIVO!!!");
            if (ValorSaque < decimal.Zero)
                throw new Exception("Valor de Saque NÃO pode ser NEGATIVO!!!");
            if (QuantidadeParcelas < 0)
                throw new Exception("Total de Parcelas NÃO pode ser NEGATIVO!!!");
        }

        /// <summary>
        /// Builds 24 entries, indices 0 through 23, in the layout that the constructor reads back.
        /// </summary>
        public string[] GetArray()
        {
            // Index 0 holds "0" and index 1 is empty. Amounts use "N2", which gives two decimals
            // with the current culture's separators (1234.5 becomes "1,234.50" under en-US). Dates
            // use the general "G" format. Enums are written as byte numbers and bools as "True" or
            // "False", which the constructor's parsers accept.
            var resultado = new List<string>
            {
                "0",
                string.Empty,
                NumeroControle.ToString(),
                ((byte) TipoTef).ToString(),
                ((byte) TipoTransacao).ToString(),
                NsuHostAutorizador,
                CodigoAutorizador,
                Operador,
                NumeroDocumentoFiscal,
                Data.ToString("G"),
                ValorInicialTransacao.ToString("N2"),
                ValorDesconto.ToString("N2"),
                ValorSaque.ToString("N2"),
                ComprovantePrimeiraVia,
                ComprovanteSegundaVia,
                ((byte) TipoCartao).ToString(),
                CodigoAdministradora,
                Administradora,
                QuantidadeParcelas.ToString(),
                Concluida.ToString(),
                ((byte) StatusTransacao).ToString(),
                Cancelada.ToString(),
                CodigoBandeira,
                Reimpressao.ToString()
            };

            return resultado.ToArray();
        }
    }
}

/*
 * Pairs an integer field type with its text value; Global.AdicionarInformacaoAdicional collects
 * these.
 */
namespace ValnoNex.Aplicacao
{
    public class InformacaoAdicional
    {
        public int TipoCampo { get; set; }

        public string Valor { get; set; }

        public InformacaoAdicional(int tipoCampo, string valor)
        {
            TipoCampo = tipoCampo;
            Valor = valor;
        }
    }
}

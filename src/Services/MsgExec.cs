/*
 * Entry points that open the configuration window or the log form and return a response object
 * instead of letting exceptions escape. AbrirConfiguracao turns a missing file or a TEFException
 * into an ErroResposta carrying their message. Any other failure, in either method, becomes an
 * ErroNaoTratadoResposta.
 */
using ValnoNex.ObjetosDeValor;
using ValnoNex.ObjetosDeValor.Respostas;
using System.IO;

namespace ValnoNex.Services
{
    public static class MsgExec
    {
        public static RespostaBase AbrirConfiguracao()
        {
            try
            {
                var configWindow = FormConfiguracao.CriarNovaInstancia();

                // Dispatcher.Invoke is synchronous and rethrows, so exceptions raised while
                // showing the window reach the catches below.
                configWindow.Dispatcher.Invoke(() => configWindow.ShowAboveTaskbar());
                return new SucessoResposta();
            }
            catch (FileNotFoundException ex)
            {
                // Puts a fixed not-found message first, then the exception's own text on a new
                // line.
                return new ErroResposta($"Arquivo de configuração não localizado!\n{ex.Message}");
            }
            catch (Exceptions.TEFException ex)
            {
                return new ErroResposta(ex.Message);
            }
            catch (System.Exception ex)
            {
                return new ErroNaoTratadoResposta(ex);
            }
        }

        public static RespostaBase AbrirLog()
        {
            try
            {
                // Runs on the thread where FormLogger created FrmLog; exceptions from
                // Program.Invoke fall into the generic catch.
                Program.Invoke(() =>
                {
                    FormLogger.Instancia.Show();
                    FormLogger.Instancia.Focus();
                });

                return new SucessoResposta();
            }
            catch (System.Exception ex)
            {
                return new ErroNaoTratadoResposta(ex);
            }
        }
    }
}

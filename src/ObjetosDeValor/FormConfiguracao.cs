/*
 * Creates and hands out a ConfigWindow that lives on its own STA background thread with a running
 * dispatcher, so code on other threads must reach the window through its Dispatcher. Instancia
 * reuses the stored window unless it is null or no longer loaded. CriarNovaInstancia always builds
 * a fresh window and replaces the static reference, leaving any earlier window on its own thread.
 */
using ValnoNex.ObjetosDeValor.Respostas;
using ValnoNex.Windows;
using System.Threading;
using System.Windows.Threading;

namespace ValnoNex.ObjetosDeValor
{
    public class FormConfiguracao
    {
        private static ConfigWindow _instancia;

        public static ConfigWindow Instancia
        {
            get
            {
                if (_instancia == null || !_instancia.IsLoaded)
                    CreateWPFWindow();

                return _instancia;
            }
        }

        public static ConfigWindow CriarNovaInstancia()
        {
            CreateWPFWindow();
            return _instancia;
        }

        private static Thread _wpfThread;

        /// <summary>
        /// Blocks the caller until the new thread has constructed the window, so _instancia is
        /// already set when this returns. Dispatcher.Run then keeps that thread pumping messages
        /// until its dispatcher shuts down.
        /// </summary>
        private static void CreateWPFWindow()
        {
            //WaitHandle
            var resetEvent = new AutoResetEvent(false);

            _wpfThread = new Thread(() =>
            {
                _instancia = new ConfigWindow();

                // Signal the WaitHandle, notifing the original thread that we are done
                resetEvent.Set();

                //If you don't call Run, the window will not pump windows messages
                Dispatcher.Run();
            });

            // WPF windows need a single-threaded apartment. Marking the thread as background means
            // it does not keep the process running at exit.
            _wpfThread.SetApartmentState(ApartmentState.STA);
            _wpfThread.IsBackground = true;
            _wpfThread.Start();

            //WaitHandler
            resetEvent.WaitOne();
        }
    }
}

/*
 * Starts one background instance: a named mutex turns away a second copy, a hidden form gives the
 * UI thread a window handle for marshalling, ProtocolHandler and IconeTaskbar are initialized,
 * command-line arguments are dispatched, SocketServer.Executar runs, and a message loop keeps the
 * process alive with no visible window. Any exception in that sequence is turned by
 * DescreverException into a diagnostic report, which is logged and shown.
 */
using ValnoNex.ObjetosDeValor.Enums;
using ValnoNex.Services;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Threading;

namespace ValnoNex
{
    static class Program
    {
        public static Form MainForm { get; private set; }

        /// <summary>
        /// Created without initial ownership. Main acquires it and nothing here releases it, so it
        /// stays held until this process exits.
        /// </summary>
        private static Mutex mutex = new Mutex(false, "Talrotec_Service");

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Waits up to one second for the mutex. A false result means another process holds
                // the name, so this copy returns quietly. If the previous owner exited without
                // releasing it, WaitOne throws AbandonedMutexException instead, and that lands in
                // the catch below.
                if (!mutex.WaitOne(TimeSpan.FromSeconds(1), false))
                {
                    return;
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Calling Show and then Hide forces the form's handle to be created, which Invoke
                // needs, while leaving nothing on screen.
                MainForm = new Form();

                MainForm.Show();
                MainForm.Hide();

                //Inicializa componentes do serviço
                ProtocolHandler.Inicializar();
                IconeTaskbar.Inicializar();

                //Tratamento dos parâmetros
                if (args != null && args.Length > 0)
                {
                    // Arguments are handled after initialization. REGISTER, UNREGISTER and the
                    // unregister link end the process through Environment.Exit, so in those cases
                    // SocketServer and the message loop never start.
                    CmdExec.ProcessarArgumentos(args);
                }

                SocketServer.Executar();

                Log.Write(LogNivel.Inicializacao, "Plugin TEF iniciado", false, true);
                // Runs the message loop with no main form, so it keeps going until
                // Application.Exit is called or the process ends.
                Application.Run();
            }
            catch (Exception ex)
            {
                string errorDescription = DescreverException(ex);
                Log.Write(LogNivel.Erro, errorDescription, true, false);
                MessageBox.Show(errorDescription, "Erro", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds a plain-text report. It starts with a heading naming the exception type's short
        /// name, then tab-separated process and environment details, then the full type name and
        /// each public property read through reflection.
        /// </summary>
        internal static string DescreverException(Exception ex)
        {
            StringBuilder txt = new StringBuilder();
            txt.AppendLine($"Uma excessão sem tratamento do tipo {ex.GetType().Name} acarretou o fechamento inesperado da aplicação!");
            txt.AppendLine();

            Process proccess = Process.GetCurrentProcess();

            #region Detalhes da versão do Sistema Operacional

            txt.AppendLine($"Versão da aplicação: \t{Assembly.GetExecutingAssembly().GetName().Version}");
            txt.AppendLine($"Data/Hora que o processo foi inciado: \t{proccess?.StartTime ?? new DateTime()}");
            txt.AppendLine($"Data/Hora do erro: \t{DateTime.Now}");
            // Ticks divided by frequency give seconds. For example, a timestamp of 36,000,000,000
            // at 10,000,000 ticks per second prints as 01:00:00.
            txt.AppendLine($"Tempo desde última inicilização do Windows: {TimeSpan.FromSeconds((double)Stopwatch.GetTimestamp() / Stopwatch.Frequency)}");
            txt.AppendLine($"Localização do executável: \t{proccess?.MainModule?.FileName}");
            txt.AppendLine($"Host: \t{Environment.MachineName}");
            txt.AppendLine($"Domínio: \t{Environment.UserDomainName}");
            txt.AppendLine($"Usuário: \t{Environment.UserName}");
            txt.AppendLine($"Usuário é um serviço ou usuário do sistema operacional? (exemplo: IIS): \t{(Environment.UserInteractive ? "Não" : "Sim")}");
            txt.AppendLine($"Diretório de trabalho: \t{Environment.CurrentDirectory}");
            txt.AppendLine($"Linha de comando do processo: {Environment.CommandLine}");
            txt.AppendLine($"Sistema Operacional: \t{Environment.OSVersion}");
            txt.AppendLine($"Sistema de x64: \t{(Environment.Is64BitOperatingSystem ? "Sim" : "Não")}");
            txt.AppendLine($"Processo de x64: \t{(Environment.Is64BitProcess ? "Sim" : "Não")}");
            txt.AppendLine($"Foi solicitado desligamento do sistema: \t{(Environment.HasShutdownStarted ? "Sim" : "Não")}");
            txt.AppendLine($"Memória de paginação: \t{Environment.SystemPageSize}");
            txt.AppendLine($"Processador: \t{Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER")}");
            txt.AppendLine($"Arquitetura do Processador: \t{Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE")}");
            txt.AppendLine($"Nível do Processador: \t{Environment.GetEnvironmentVariable("PROCESSOR_LEVEL")}");
            txt.AppendLine($"Variante do Windows: \t{Environment.GetEnvironmentVariable("VSSKUEDITION")}");
            txt.AppendLine($"Processadores lógicos: \t{Environment.ProcessorCount}");
            txt.AppendLine($"Diretório do sistema: \t{Environment.GetEnvironmentVariable("SystemRoot")}");

            #endregion

            txt.AppendLine();
            txt.AppendLine();

            txt.AppendLine("DETALHES DA EXCESSÃO:");
            txt.AppendLine(new string('=', 30));

            //type the type name of exception
            txt.AppendLine("--> TYPE:");
            txt.AppendLine(ex.GetType().FullName);

            //write every single property of exception
            foreach (var info in ex.GetType().GetProperties())
            {
                txt.AppendLine();
                txt.AppendLine("--> " + info.Name);
                // Message, StackTrace, InnerException and the other properties are written through
                // ToString. An inner exception's ToString includes its own message and stack, and
                // null values print as (null).
                txt.AppendLine(info.GetValue(ex)?.ToString() ?? "(null)");
            }

            txt.AppendLine();
            txt.AppendLine("*** Fim do arquivo de log ***");

            return txt.ToString();
        }

        /// <summary>
        /// Blocks the caller while the action runs on MainForm's thread. It needs the handle that
        /// Main creates.
        /// </summary>
        internal static void Invoke(Action p)
        {
            MainForm.Invoke(p);
        }

        /// <summary>
        /// Searches for another process with the same name as this one that runs from this
        /// executable's path.
        /// </summary>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            // Other processes are matched by their MainModule path as an exact string, after
            // forward slashes become backslashes, so a difference only in letter case is not a
            // match.
            Process[] processes = Process.GetProcessesByName(current.ProcessName);

            //Loop through the running processes in with the same name
            foreach (Process process in processes)
            {
                //Ignore the current process
                if (process.Id != current.Id)
                {
                    //Make sure that the process is running from the exe file. 
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        //Return the other process instance.
                        return process;
                    }
                }
            }
            //No other instance was found, return null.
            return null;
        }


    }
}

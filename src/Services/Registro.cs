/*
 * Writes and deletes per-user URL scheme keys under HKCU Software Classes. The scheme's icon and
 * open command point at the file of the running assembly.
 */
using Microsoft.Win32;

namespace ValnoNex.Services
{
    public static class Registro
    {
        public static void RegistrarProtocolo(string schema, string descricao, bool sobreescrever = false)
        {
            var registro = Registry.CurrentUser.OpenSubKey($@"SOFTWARE\Classes\{schema}", true);

            // An existing key is left as it is unless overwriting is requested.
            if (registro != null && !sobreescrever)
                return;

            if (registro == null)
                registro = Registry.CurrentUser.CreateSubKey($@"SOFTWARE\Classes\{schema}");

            var executavel = typeof(Program).Assembly.Location;

            // Windows treats a Classes key as a URL scheme when it has the empty URL Protocol
            // value; the default value holds the display description.
            registro.SetValue("", $"URL:{descricao}");
            registro.SetValue("URL Protocol", "");

            using (var iconKey = registro.CreateSubKey("DefaultIcon"))
            {
                // The ",1" suffix selects icon index 1 inside the executable.
                iconKey.SetValue("", $"{executavel},1");
            }

            using (var shellKey = registro.CreateSubKey(@"shell\open\command"))
            {
                // Windows replaces %1 with the clicked URL, which the executable receives quoted
                // as its first argument.
                shellKey.SetValue("", $"\"{executavel}\" \"%1\"");
            }

            registro.Dispose();
        }

        public static void DesregistrarProtocolo(string schema)
        {
            // Passing false means a missing key is not treated as an error.
            Registry.CurrentUser.DeleteSubKeyTree($@"SOFTWARE\Classes\{schema}", false);
        }
    }
}

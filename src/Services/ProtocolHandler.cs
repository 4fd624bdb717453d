/*
 * Registers the talrotec URL scheme for the current user, overwriting any existing entry, and
 * removes it again when uninstalling.
 */
namespace ValnoNex.Services
{
    public class ProtocolHandler
    {
        public static void Inicializar()
        {
            Registro.RegistrarProtocolo("talrotec", "ValnoNex Protocolo", true);
        }

        public static void Desinstalar()
        {
            Registro.DesregistrarProtocolo("talrotec");
        }
    }
}

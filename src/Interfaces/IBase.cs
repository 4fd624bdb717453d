/*
 * Declares a single validation method, which Transacao implements by throwing on invalid fields.
 */
namespace ValnoNex.Interfaces
{
    public interface IBase
    {
        void Validar();
    }
}

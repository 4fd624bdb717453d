/*
 * Holds one bindable string and raises PropertyChanged for it through OnPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValnoNex.ViewModels
{
    public class ConfigViewModel : INotifyPropertyChanged
    {
        private string _tipoComunicacaoTLS;

        public string TipoComunicacaoTLS
        {
            get { return _tipoComunicacaoTLS; }
            set
            {
                // Skips the event when the new value is equal, so assigning the same text again
                // notifies no bindings.
                if (_tipoComunicacaoTLS != value)
                {
                    _tipoComunicacaoTLS = value;
                    OnPropertyChanged(nameof(TipoComunicacaoTLS));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Holds six public strings, one for each MDF-e service named from recepcao to recepcaoSinc, with
 * no logic and no defaults.
 */
namespace MDFeLib.Util
{
    class EnderecosServicos
    {
        public string recepcao;
        public string retRecepcao;
        public string recepcaoEvento;
        public string consulta;
        public string statusServico;
        public string recepcaoSinc;
    }
}

/*
 * Collects the permission checks for one operation and tracks which of them have been granted.
 * AdicionarLiberacao registers a requirement for each permission and origin, ConfirmarLiberacao
 * grants it, and IsLiberado and GetListaNaoLiberados report what is still pending. The list lives
 * only in this instance.
 */
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public class Liberacao
    {
        private List<DadosLiberacao> _listaDadosLiberacoes;
        public Liberacao()
        {
            _listaDadosLiberacoes = new List<DadosLiberacao>();
        }
        public bool IsLiberado()
        {
            // An instance with no requirements counts as granted.
            return _listaDadosLiberacoes.Count(row => row.IsLiberado == false) == 0;
        }
        public void AdicionarLiberacao(int idPermissao, int idOrigem, string descOrigem)
        {
            // Each triple of permission, origin id and description is stored once; a new origin
            // for the same permission adds a separate entry.
            if (_listaDadosLiberacoes.Count(row => row.IdPermissao == idPermissao && row.IdOrigem == idOrigem && row.DescOrigem == descOrigem) == 0)
            {
                _listaDadosLiberacoes.Add(new DadosLiberacao(idPermissao, idOrigem, descOrigem));
            }
        }
        public List<int> GetListaNaoLiberados()
        {
            // An id that is pending for several origins appears once per origin.
            return _listaDadosLiberacoes.Where(row => row.IsLiberado == false).Select(row => row.IdPermissao).ToList();
        }
        public void ConfirmarLiberacao(int idPermissao, string motivo)
        {
            // Grants every entry with this permission, whatever its origin; an unknown id changes
            // nothing.
            foreach (DadosLiberacao dadosLiberacao in _listaDadosLiberacoes.Where(row => row.IdPermissao == idPermissao))
            {
                dadosLiberacao.IsLiberado = true;
                dadosLiberacao.Motivo = motivo;
            }
        }

        private class DadosLiberacao
        {
            public DadosLiberacao(int idPermissao, int idOrigem, string descOrigem)
            {
                IdPermissao = idPermissao;
                IdOrigem = idOrigem;
                DescOrigem = descOrigem;
                IsLiberado = false;
            }
            public int IdPermissao { get; set; }
            public int IdOrigem { get; set; }
            public string DescOrigem { get; set; }
            public bool IsLiberado { get; set; }
            public string Motivo { get; set; }
        }
    }
}

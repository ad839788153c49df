/*
 * Error shape read from JSON error bodies; InnerError nests further RespostaErro entries, so
 * errors can form a tree.
 */
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class RespostaErro
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string Target { get; set; }
        public List<RespostaErro> InnerError { get; set; }
        public string[] Details { get; set; }

    }
}

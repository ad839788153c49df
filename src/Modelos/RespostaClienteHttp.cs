/*
 * Result returned by ClienteHttp; IsValido is true exactly when Erros is null.
 */
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class RespostaClienteHttp<T>
    {
        public T? Result { get; set; }

        public List<RespostaErro>? Erros { get; set; }

        public bool IsValido => Erros == null;
    }
}

/*
 * Result returned by ClienteApi: IsValido is true exactly when Erros is null, and Location holds
 * the response's Location header.
 */
using System;
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class RespostaClienteApi<T>
    {
        public T? Result { get; set; }

        public List<RespostaErro>? Erros { get; set; }

        public bool IsValido => Erros == null;

        public Uri? Location { get; set; }
    }
}

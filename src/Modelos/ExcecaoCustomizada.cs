/*
 * A plain Exception subclass that only forwards a message and an optional inner exception to the
 * base.
 */
using System;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class ExcecaoCustomizada : System.Exception
    {
        public ExcecaoCustomizada(string mensagem) : base(mensagem)
        {
        }

        public ExcecaoCustomizada(string mensagem, Exception innerException) : base(mensagem, innerException)
        {
        }
    }
}

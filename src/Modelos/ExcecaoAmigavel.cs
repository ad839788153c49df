/*
 * An exception that carries a message type, INFO or ALERTA; only the four-argument constructor
 * sets it, and every other constructor uses INFO.
 */
using System;
using System.Runtime.Serialization;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    [Serializable()]
    public class ExcecaoAmigavel : Exception
    {
        public enum Tipo
        {
            INFO,
            ALERTA
        }

        public Tipo TipoMensagem { get; private set; }

        public ExcecaoAmigavel()
        {
            TipoMensagem = Tipo.INFO;
        }
        public ExcecaoAmigavel(string message) : base(message)
        {
            TipoMensagem = Tipo.INFO;
        }
        public ExcecaoAmigavel(string message, Exception inner) : base(message, inner)
        {
            TipoMensagem = Tipo.INFO;
        }

        public ExcecaoAmigavel(string message, Exception inner, Tipo tipoMensagem) : base(message, inner)
        {
            TipoMensagem = tipoMensagem;
        }

        /// <summary>
        /// TipoMensagem is not read from the serialization data, so after this constructor it keeps
        /// its default, INFO.
        /// </summary>
        protected ExcecaoAmigavel(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

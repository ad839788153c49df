/*
 * A tree node: a Type and a list of strings, plus child nodes of the same class in ListaOutroTipo.
 */
using System;
using System.Collections.Generic;

namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class TipoEntidadeFilho
    {
        public Type Tipo { get; set; }
        public List<string> ListaIncludes { get; set; }
        public List<TipoEntidadeFilho> ListaOutroTipo { get; set; }
    }
}

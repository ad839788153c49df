/*
 * Builds dotted property-path strings for a type from a tree of TipoEntidadeFilho descriptors.
 * GerarIncludes reads the properties of the base type, or of its element type when the base is a
 * generic enumerable. For each matching property it emits the property's name, the names from
 * ListaIncludes under it, and the paths from a recursive call for ListaOutroTipo, each prefixed
 * with that property's name.
 */
using AutoMapper.Internal;
using System.Collections;
using System.Reflection;
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public class EntidadeIncludes
    {
        public static List<string> GerarIncludes(Type tipoBase, List<TipoEntidadeFilho> listaTipoFilho)
        {
            try
            {
                Type tipoTratado = GetTipoEnumerable(tipoBase);
                List<string> listaInclude = new List<string>();
                PropertyInfo[] propertyInfos = tipoTratado.GetProperties();

                foreach (var tipoBusca in listaTipoFilho)
                {
                    // The property type must equal Tipo exactly, so a List<X> property matches
                    // only when Tipo is List<X>, not X. A type listed twice yields duplicate
                    // paths.
                    foreach (PropertyInfo propertyInfo in propertyInfos.Where(propertyInfo => tipoBusca.Tipo == propertyInfo.PropertyType))
                    {
                        listaInclude.Add(propertyInfo.Name);

                        if (tipoBusca.ListaIncludes != null)
                        {
                            foreach (string item in tipoBusca.ListaIncludes)
                            {
                                // Example: property Itens with ListaIncludes ["Produto"] adds
                                // "Itens" and then "Itens.Produto".
                                listaInclude.Add($"{propertyInfo.Name}.{item}");
                            }
                        }

                        if (tipoBusca.ListaOutroTipo != null)
                        {
                            // Recurses on Tipo, which GetTipoEnumerable unwraps, so the properties
                            // of a collection child's elements come back as paths like
                            // "Itens.Sub".
                            List<string> listaIncludeAdicional = GerarIncludes(tipoBusca.Tipo, tipoBusca.ListaOutroTipo);
                            foreach (string item in listaIncludeAdicional)
                            {
                                listaInclude.Add($"{propertyInfo.Name}.{item}");
                            }
                        }
                    }
                }

                return listaInclude;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        private static Type GetTipoEnumerable(Type tipoBase)
        {
            try
            {

                Type tipoTratado = tipoBase;

                // string implements IEnumerable<char> but has no generic arguments, so it passes
                // through unchanged. For a type such as Dictionary<K,V>, the first argument K is
                // taken.
                if (tipoBase.ImplementsGenericInterface(typeof(IEnumerable<>)))
                {
                    if (tipoBase.GenericTypeArguments.Length > 0)
                    {
                        // Se for um IEnumerable procura o tipo interno
                        tipoTratado = tipoBase.GenericTypeArguments[0];
                    }
                }

                return tipoTratado;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

/*
 * Turns a route and a list of name/value pairs into a route with a URL-encoded query string. Null
 * values are skipped, and DateTime values are formatted by DataHora.ToStringJsonFormat. Any
 * exception is passed through Excecao.LancarExcecao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class ClienteApi_Montador
    {
        public static string MontarQueryHttp(string rota, List<ClienteHttp_Parametro> listaParametro)
        {
            try
            {
                #region Validacoes
                if (string.IsNullOrEmpty(rota))
                {
                    throw new NullReferenceException("A rota não pode ser vazia ou nula.");
                }

                // A null or empty list returns rota untouched, with no "?"; the ?. operator keeps
                // the count check from throwing on null even though the null test comes second.
                if (listaParametro?.Count == 0 || listaParametro == null)
                {
                    return rota;
                }
                #endregion



                List<string> listaQuery = new List<string>();

                foreach (var item in listaParametro)
                {
                    if (string.IsNullOrEmpty(item.Nome))
                    {
                        // The index comes from IndexOf, which finds the first entry equal to item.
                        throw new NullReferenceException($"O nome do parametro não pode ser vazio ou nulo (index: {listaParametro.IndexOf(item)}).");
                    }
                    else if (item.Valor != null)
                    {
                        // Names and values are URL-encoded, so & = + and spaces reach the server whole.
                        string? valor = item.Valor.ToString();

                        if (item.Valor is DateTime valorData)
                        {
                            valor = DataHora.ToStringJsonFormat(valorData);
                        }

                        listaQuery.Add($"{Uri.EscapeDataString(item.Nome)}={Uri.EscapeDataString(valor ?? "")}");
                    }
                }


                string query = string.Join("&", listaQuery);
                // If every value was null the query is empty and rota is returned alone; otherwise
                // ("busca", "x y") and ("pagina", 2) give "rota?busca=x%20y&pagina=2".
                return rota + (string.IsNullOrEmpty(query) ? null : "?" + query);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

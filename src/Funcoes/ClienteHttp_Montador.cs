/*
 * Builds a route plus a URL-encoded query string from name/value pairs. Null values are skipped
 * and DateTime values are formatted through DataHora.ToStringJsonFormat; exceptions go through
 * Excecao.LancarExcecao.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class ClienteHttp_Montador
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
                #endregion



                // There is no null or empty check on listaParametro: a null list fails in the
                // loop, while an empty one returns rota with no "?".
                List<string> listaQuery = new List<string>();

                foreach (var item in listaParametro)
                {
                    if (string.IsNullOrEmpty(item.Nome))
                    {
                        // IndexOf reports the first entry equal to item.
                        throw new NullReferenceException($"O nome do parametro não pode ser vazio ou nulo (index: {listaParametro.IndexOf(item)}).");
                    }
                    else if (item.Valor != null)
                    {
                        // Names and values are URL-encoded where the pair is added.
                        string? valor = item.Valor.ToString();

                        if (item.Valor is DateTime valorData)
                        {
                            valor = DataHora.ToStringJsonFormat(valorData);
                        }

                        listaQuery.Add($"{Uri.EscapeDataString(item.Nome)}={Uri.EscapeDataString(valor ?? "")}");
                    }
                }


                string query = string.Join("&", listaQuery);
                // Pairs are joined by "&"; for example ("ativo", true) gives "rota?ativo=True",
                // because bool.ToString capitalizes.
                return rota + (string.IsNullOrEmpty(query) ? null : "?" + query);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

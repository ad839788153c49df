/*
 * Offers blocking HTTP calls that return a RespostaClienteHttp. GET, POST, PUT and PATCH each have
 * a second overload that first adds a query string through ClienteHttp_Montador.MontarQueryHttp
 * and then delegates to the route-only overload. Each route-only method creates its own client
 * with CriarClienteHttp, waits on the request, and turns the response into Result or Erros with
 * CriarRespostaClienteHttp. A given token goes in a Bearer Authorization header, and failures
 * after a response arrives are wrapped by MontarException with the status.
 */
using System;
using ValriRex.Utilitarios.Backend.Modelos;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Threading.Tasks;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class ClienteHttp
    {
        /// <summary>
        /// listaParametro must not be null here, because the query builder iterates it directly; an
        /// empty list leaves rota unchanged.
        /// </summary>
        public static RespostaClienteHttp<T> Get<T>(string baseAddress, string rota, List<ClienteHttp_Parametro> listaParametro, string token = null)
        {
            try
            {
                string rotaComFiltro = ClienteHttp_Montador.MontarQueryHttp(rota, listaParametro);
                return Get<T>(baseAddress, rotaComFiltro, token);
            }
            catch (Exception)
            {
                // The catch only rethrows, so exceptions from the builder and from the request
                // reach the caller unchanged.
                throw;
            }
        }


        public static RespostaClienteHttp<T> Get<T>(string baseAddress, string rota, string token = null)
        {
            // Null until the response arrives; MontarException uses that to decide whether to add
            // status details.
            HttpResponseMessage result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    // Blocks until the request finishes; transport failures surface from .Result
                    // as an AggregateException.
                    result = Task.Run(() => httpClient.GetAsync(rota)).Result;
                    return CriarRespostaClienteHttp<T>(result);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        public static RespostaClienteHttp<TSaida> Post<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro> listaParametro, string token = null)
        {
            try
            {
                string rotaComFiltro = ClienteHttp_Montador.MontarQueryHttp(rota, listaParametro);
                return Post<TEntrada, TSaida>(baseAddress, rotaComFiltro, entrada, token);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static RespostaClienteHttp<TSaida> Post<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, string token = null)
        {
            HttpResponseMessage result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    result = Task.Run(() => httpClient.PostAsJsonAsync(rota, entrada)).Result;
                    return CriarRespostaClienteHttp<TSaida>(result);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        public static RespostaClienteHttp<TSaida> Put<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro> listaParametro, string token = null)
        {
            try
            {
                string rotaComFiltro = ClienteHttp_Montador.MontarQueryHttp(rota, listaParametro);
                return Put<TEntrada, TSaida>(baseAddress, rotaComFiltro, entrada, token);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static RespostaClienteHttp<TSaida> Put<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, string token = null)
        {
            HttpResponseMessage result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    result = Task.Run(() => httpClient.PutAsJsonAsync(rota, entrada)).Result;
                    return CriarRespostaClienteHttp<TSaida>(result);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }
        public static RespostaClienteHttp<TSaida> Patch<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro> listaParametro, string token = null)
        {
            try
            {
                string rotaComFiltro = ClienteHttp_Montador.MontarQueryHttp(rota, listaParametro);
                return Patch<TEntrada, TSaida>(baseAddress, rotaComFiltro, entrada, token);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// SerializadorJson serializes entrada into UTF-8 application/json content; a null entrada
        /// sends the PATCH with no body.
        /// </summary>
        public static RespostaClienteHttp<TSaida> Patch<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, string token = null)
        {
            HttpContent httpContent;
            HttpResponseMessage result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    httpContent = null;
                    if (entrada != null)
                    {
                        string jsonEntrada = SerializadorJson.SerializarJson(entrada);
                        httpContent = new StringContent(jsonEntrada, Encoding.UTF8, "application/json");
                    }

                    result = Task.Run(() => httpClient.PatchAsync(rota, httpContent)).Result;

                    return CriarRespostaClienteHttp<TSaida>(result);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        public static RespostaClienteHttp<object> Delete(string baseAddress, string rota, string id, string token = null)
        {
            HttpResponseMessage result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    // id is appended after a single slash with no query string, so rota "pedidos"
                    // and id "3" request "pedidos/3".
                    result = Task.Run(() => httpClient.DeleteAsync(rota + "/" + id)).Result;
                    return CriarRespostaClienteHttp<object>(result);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        /// <summary>
        /// Converte a resposta do HttpClient em uma classe genérica
        /// </summary>
        /// <typeparam name="T">Tipo generico</typeparam>
        /// <param name="result">Resposta da chamada</param>
        /// <returns>Retorna uma resposta no formato generico da classe</returns>
        private static RespostaClienteHttp<T> CriarRespostaClienteHttp<T>(HttpResponseMessage result)
        {
            // Unlike CriarRespostaClienteApi there is no custom parser, no fallback and no
            // Location. Any failure to read or parse a body propagates to the calling method,
            // whose catch wraps it with the status.
            RespostaClienteHttp<T> retorno = new RespostaClienteHttp<T>();

            #region Erro
            if (!result.IsSuccessStatusCode)
            {
                // A zero or missing Content-Length gives one error with the numeric status as Code
                // and the reason phrase as Message, for example Code "404" and Message "Not
                // Found".
                if ((result.Content.Headers.ContentLength ?? 0) == 0)
                {
                    List<RespostaErro> listaErro = new List<RespostaErro>()
                    {
                        new RespostaErro()
                        {
                            Code = ((int)result.StatusCode).ToString(),
                            Message = result.ReasonPhrase
                        }
                    };
                    retorno.Erros = listaErro;
                }
                else
                {
                    // A non-empty error body must be a JSON array of RespostaErro.
                    List<RespostaErro> listaErro = result.Content.ReadFromJsonAsync<List<RespostaErro>>().Result;
                    retorno.Erros = listaErro;
                }
            }
            #endregion
            else if ((result.Content.Headers.ContentLength ?? 0) != 0)
            {
                // A success body is read only when Content-Length is declared and non-zero;
                // otherwise Result keeps its default.
                retorno.Result = result.Content.ReadFromJsonAsync<T>().Result;
            }

            return retorno;
        }

        private static HttpClient CriarClienteHttp(string baseAddress, string token)
        {
            // No Accept header is set here, unlike ClienteApi; a relative or malformed baseAddress
            // makes new Uri throw.
            HttpClient httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseAddress)
            };

            // A null or empty token sends no Authorization header; any other value is sent as
            // "Bearer" followed by the token.
            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            return httpClient;
        }

        /// <summary>
        /// Same rule as in ClienteApi: with a response, the exception is nested under a status
        /// message like "404 (NotFound) - " plus the request; otherwise it is returned as is.
        /// </summary>
        private static Exception MontarException(Exception ex, HttpResponseMessage result)
        {
            if (result != null)
            {
                return new Exception($"{(int)result.StatusCode} ({result.StatusCode}) - {result.RequestMessage}", ex);
            }

            return ex;
        }

    }
}

/*
 * Wraps HttpClient GET, POST, PUT, PATCH and DELETE calls in blocking methods that return a
 * RespostaClienteApi. Each request method builds a new client with CriarClienteHttp and adds a
 * query string via ClienteApi_Montador.MontarQueryHttp; Delete appends "/" and the id instead. It
 * then waits for the response and passes it to CriarRespostaClienteApi, which fills Result or
 * Erros, plus Location. Error bodies are parsed by a caller-supplied MontarRespostaErro or,
 * without one, as a JSON list of RespostaErro, and failures are rethrown through MontarException.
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
    public static class ClienteApi
    {
        /// <summary>
        /// Returning null from this delegate makes CriarRespostaClienteApi build a single error
        /// from the status code and body text instead.
        /// </summary>
        public delegate List<RespostaErro>? MontarRespostaErro(HttpResponseMessage result);

        public static RespostaClienteApi<TSaida> Get<TSaida>(string baseAddress, string rota, List<ClienteHttp_Parametro>? listaParametro = null, DadosToken? token = null, MontarRespostaErro? montarRespostaErro = null)
        {
            // Declared outside the try so the catch knows whether a response arrived; it is still
            // null when the request itself fails.
            HttpResponseMessage? result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    string rotaComFiltro = ClienteApi_Montador.MontarQueryHttp(rota, listaParametro);

                    // Blocks the calling thread until the request completes; a failure in the
                    // request reaches the catch wrapped in an AggregateException.
                    result = Task.Run(() => httpClient.GetAsync(rotaComFiltro)).Result;
                    return CriarRespostaClienteApi<TSaida>(result, montarRespostaErro);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        public static RespostaClienteApi<TSaida> Post<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro>? listaParametro = null, DadosToken? token = null, MontarRespostaErro? montarRespostaErro = null)
        {
            string? rotaComFiltro;
            HttpResponseMessage? result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    rotaComFiltro = ClienteApi_Montador.MontarQueryHttp(rota, listaParametro);

                    result = Task.Run(() => httpClient.PostAsJsonAsync(rotaComFiltro, entrada)).Result;
                    return CriarRespostaClienteApi<TSaida>(result, montarRespostaErro);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        public static RespostaClienteApi<TSaida> Put<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro>? listaParametro = null, DadosToken? token = null, MontarRespostaErro? montarRespostaErro = null)
        {
            string rotaComFiltro;
            HttpResponseMessage? result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    rotaComFiltro = ClienteApi_Montador.MontarQueryHttp(rota, listaParametro);

                    result = Task.Run(() => httpClient.PutAsJsonAsync(rotaComFiltro, entrada)).Result;
                    return CriarRespostaClienteApi<TSaida>(result, montarRespostaErro);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        /// <summary>
        /// Unlike Post and Put, the body is built here: SerializadorJson serializes entrada into
        /// UTF-8 application/json content, and a null entrada sends the PATCH with no body.
        /// </summary>
        public static RespostaClienteApi<TSaida> Patch<TEntrada, TSaida>(string baseAddress, string rota, TEntrada entrada, List<ClienteHttp_Parametro>? listaParametro = null, DadosToken? token = null, MontarRespostaErro? montarRespostaErro = null)
        {
            HttpResponseMessage? result = null;
            try
            {
                string? rotaComFiltro;
                HttpContent? httpContent;

                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    httpContent = null;
                    if (entrada != null)
                    {
                        string jsonEntrada = SerializadorJson.SerializarJson(entrada);
                        httpContent = new StringContent(jsonEntrada, Encoding.UTF8, "application/json");
                    }

                    rotaComFiltro = ClienteApi_Montador.MontarQueryHttp(rota, listaParametro);

                    result = Task.Run(() => httpClient.PatchAsync(rotaComFiltro, httpContent)).Result;
                    return CriarRespostaClienteApi<TSaida>(result, montarRespostaErro);
                }
            }
            catch (Exception ex)
            {
                throw MontarException(ex, result);
            }
        }

        /// <summary>
        /// The id is joined to rota with a single slash and no query string, so rota "clientes" and
        /// id "7" request "clientes/7"; any success body is read as object.
        /// </summary>
        public static RespostaClienteApi<object> Delete(string baseAddress, string rota, string id, DadosToken? token = null, MontarRespostaErro? montarRespostaErro = null)
        {
            HttpResponseMessage? result = null;
            try
            {
                using (HttpClient httpClient = CriarClienteHttp(baseAddress, token))
                {
                    result = Task.Run(() => httpClient.DeleteAsync(rota + "/" + id)).Result;
                    return CriarRespostaClienteApi<object>(result, montarRespostaErro);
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
        /// <typeparam name="TResposta">Tipo generico</typeparam>
        /// <param name="result">Resposta da chamada</param>
        /// <returns>Retorna uma resposta no formato generico da classe</returns>
        private static RespostaClienteApi<TResposta> CriarRespostaClienteApi<TResposta>(HttpResponseMessage result, MontarRespostaErro? montarRespostaErro = null)
        {
            // A non-success status always sets Erros and leaves Result at its default; a success
            // fills Result only when a non-zero Content-Length is declared. Exceptions are passed
            // to Excecao.LancarExcecao, and its return value is thrown.
            try
            {
                RespostaClienteApi<TResposta> retorno = new RespostaClienteApi<TResposta>();

                #region Erro
                if (!result.IsSuccessStatusCode)
                {
                    // A caller-supplied parser takes precedence; otherwise
                    // MontarRespostaErro_Padrao returns null when the body is not a JSON error
                    // list.
                    List<RespostaErro>? listaErro = montarRespostaErro != null ? montarRespostaErro(result) : MontarRespostaErro_Padrao(result);
                    if (listaErro == null)
                    {
                        string? txtErro = null;
                        // A missing Content-Length counts as zero, so such a body is not read as
                        // error text.
                        if ((result.Content.Headers.ContentLength ?? 0) > 0)
                        {
                            txtErro = result.Content.ReadAsStringAsync().Result;
                        }

                        listaErro = new List<RespostaErro>()
            {
                new RespostaErro()
                {
                    // Message is the first non-empty value of body text, reason phrase and status
                    // name: a 404 with an empty body and reason "Not Found" gives Code "404" and
                    // Message "Not Found".
                    Code = ((int)result.StatusCode).ToString(),
                    Message = !string.IsNullOrEmpty(txtErro) ? txtErro : (!string.IsNullOrEmpty(result.ReasonPhrase) ? result.ReasonPhrase : result.StatusCode.ToString())
                }
            };

                    }

                    // Non-null here, so IsValido is false for every non-success status.
                    retorno.Erros = listaErro;
                }
                #endregion
                else if ((result.Content.Headers.ContentLength ?? 0) != 0)
                {
                    // A body that fails to parse as TResposta is ignored: Result stays at its
                    // default and IsValido stays true. A missing Content-Length skips the read
                    // entirely.
                    try
                    {
                        var resultado = result.Content.ReadFromJsonAsync<TResposta>().Result;
                        retorno.Result = resultado;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Copied on success and error alike.
                retorno.Location = result.Headers.Location;

                return retorno;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }

        private static HttpClient CriarClienteHttp(string baseAddress, DadosToken? token)
        {
            // Relative routes resolve against BaseAddress by Uri rules: a base ending in "/api"
            // without a trailing slash drops the "api" segment, while "/api/" keeps it. A relative
            // or malformed baseAddress throws here.
            HttpClient httpClient = new HttpClient
            {
                BaseAddress = new Uri(baseAddress)
            };

            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (token != null)
            {
                // Key names the header and Token is its value, so with the default key the header
                // itself is named "Bearer".
                httpClient.DefaultRequestHeaders.Add(token.Key, token.Token);
            }

            return httpClient;
        }

        /// <summary>
        /// When a response exists, the original exception becomes the inner exception of a new one
        /// whose message reads like "500 (InternalServerError) - " plus the request description;
        /// without a response the exception is returned unchanged.
        /// </summary>
        private static Exception MontarException(Exception ex, HttpResponseMessage? result)
        {
            if (result != null)
            {
                return new Exception($"{(int)result.StatusCode} ({result.StatusCode}) - {result.RequestMessage}", ex);
            }

            return ex;
        }

        /// <summary>
        /// Any read or JSON failure is swallowed and yields null, which makes the caller build its
        /// own single error.
        /// </summary>
        private static List<RespostaErro>? MontarRespostaErro_Padrao(HttpResponseMessage result)
        {
            try
            {
                List<RespostaErro>? listaErro = null;

                try
                {
                    listaErro = result.Content.ReadFromJsonAsync<List<RespostaErro>>().Result;
                }
                catch (Exception)
                {
                }

                return listaErro;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }

        /// <summary>
        /// A null token maps to null so the result can go straight into the token parameters.
        /// </summary>
        public static DadosToken? CreateDadosToken(string token)
        {
            if (token != null)
            {
                return new DadosToken(token);
            }
            return null;
        }



    }
}

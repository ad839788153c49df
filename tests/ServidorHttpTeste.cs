/*
 * Runs a small HTTP server for the client tests, together with the Eco record it echoes. The
 * constructor finds a free loopback port, starts an HttpListener on it and serves requests in a
 * background loop. Each request is recorded in UltimoPedido before the reply is chosen by path
 * suffix and method. Dispose closes the listener, which makes the pending wait fail and ends the
 * loop.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace ValriRex.Utilitarios.Backend.Testes
{
    /// <summary>
    /// What the test server saw of one request; success replies carry it back as JSON.
    /// </summary>
    public record Eco(string Metodo, string Caminho, Dictionary<string, string?> Query, string Corpo, string? Bearer, string? Authorization);

    /// <summary>
    /// HTTP server on 127.0.0.1 for the REST client tests. "/erro-lista" answers 400 with a JSON
    /// list of RespostaErro, "/erro-texto" 400 with plain text, "/erro-vazio" 404 with no body;
    /// POST answers 201 with a Location, anything else 200 with the Eco.
    /// </summary>
    public sealed class ServidorHttpTeste : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string BaseAddress { get; }
        public Eco? UltimoPedido { get; private set; }

        public ServidorHttpTeste()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped right
            // away so that HttpListener can take that port.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();

            BaseAddress = $"http://127.0.0.1:{porta}/";
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            Task.Run(Atender);
        }

        private async Task Atender()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext contexto;
                try
                {
                    // After Close, this await throws, and returning here ends the loop.
                    contexto = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }

                HttpListenerRequest pedido = contexto.Request;
                // The whole body is read as UTF-8 before any reply is written.
                string corpo = new StreamReader(pedido.InputStream, Encoding.UTF8).ReadToEnd();
                Eco eco = new Eco(pedido.HttpMethod, pedido.Url!.AbsolutePath,
                    pedido.QueryString.AllKeys.ToDictionary(chave => chave ?? "", chave => pedido.QueryString[chave]),
                    corpo, pedido.Headers["Bearer"], pedido.Headers["Authorization"]);
                // Recorded before the reply is sent, so the test can read it once the client call
                // returns.
                UltimoPedido = eco;

                HttpListenerResponse resposta = contexto.Response;
                string texto = JsonSerializer.Serialize(eco);
                resposta.ContentType = "application/json";
                // The checks use EndsWith, so any prefix before the error path still triggers the
                // error reply.
                if (eco.Caminho.EndsWith("/erro-lista"))
                {
                    resposta.StatusCode = 400;
                    texto = "[{\"code\":\"E1\",\"message\":\"Nome obrigatório\"}]";
                }
                else if (eco.Caminho.EndsWith("/erro-texto"))
                {
                    resposta.StatusCode = 400;
                    resposta.ContentType = "text/plain";
                    texto = "Corpo inválido";
                }
                else if (eco.Caminho.EndsWith("/erro-vazio"))
                {
                    resposta.StatusCode = 404;
                    texto = "";
                }
                else if (eco.Metodo == "POST")
                {
                    resposta.StatusCode = 201;
                    resposta.AddHeader("Location", BaseAddress + "api/clientes/7");
                }

                byte[] bytes = Encoding.UTF8.GetBytes(texto);
                // The length is set from the encoded bytes, which can differ from the character
                // count for accented text.
                resposta.ContentLength64 = bytes.Length;
                resposta.OutputStream.Write(bytes);
                // Closing the response sends it, and the loop then waits for the next request.
                resposta.Close();
            }
        }

        public void Dispose()
        {
            // Stops the listener; the background loop sees the failed wait and returns.
            _listener.Close();
        }
    }
}

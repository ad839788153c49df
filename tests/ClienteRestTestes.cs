/*
 * Tests ClienteApi and ClienteHttp against an in-process ServidorHttpTeste. The server's Eco reply
 * sends back the method, path, query, body and headers it received, so each assertion checks what
 * actually reached the server. The tests cover each verb with and without a parameter list, and
 * how failure responses become RespostaErro lists or exceptions. They also check query building by
 * both Montador classes and that SerializarJson matches web-default JSON. Each test starts its own
 * server on a fresh port and disposes it at the end.
 */
using System.Text.Json;
using ValriRex.Utilitarios.Backend.Funcoes;
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Testes
{
    public record Cliente(string Nome, int Idade);

    public class ClienteRestTestes
    {
        /// <summary>
        /// Holds &amp;, = and +, which must be percent-escaped in a query; the tests expect it back
        /// unchanged from the server's parsed query.
        /// </summary>
        private const string TextoEspecial = "João & Maria=1+1";
        private static readonly Cliente _cliente = new Cliente("Ana", 30);
        private static readonly DateTime _data = new DateTime(2024, 5, 6, 10, 0, 0, DateTimeKind.Local);

        private static List<ClienteHttp_Parametro> Parametros()
        {
            return new List<ClienteHttp_Parametro> { new("nome", TextoEspecial), new("data", _data), new("vazio", null) };
        }

        [Fact]
        public void ClienteApi_VerbosChegamAoServidorERetornamTipado()
        {
            using ServidorHttpTeste servidor = new ServidorHttpTeste();
            // BaseAddress ends with "/", so url + "api/clientes/7" matches the Location header the
            // server adds to POST replies.
            string url = servidor.BaseAddress;

            RespostaClienteApi<Eco> get = ClienteApi.Get<Eco>(url, "api/clientes", Parametros(), ClienteApi.CreateDadosToken("abc"));
            Assert.True(get.IsValido);
            Assert.Equal(2, get.Result!.Query.Count);
            Assert.Equal(TextoEspecial, get.Result.Query["nome"]);
            Assert.Equal(DataHora.ToStringJsonFormat(_data), get.Result.Query["data"]);
            Assert.Equal("abc", get.Result.Bearer);

            RespostaClienteApi<Eco> post = ClienteApi.Post<Cliente, Eco>(url, "api/clientes", _cliente);
            // The 201 reply's Location header is expected to surface on the response object.
            Assert.Equal(url + "api/clientes/7", post.Location!.ToString());
            Assert.Equal("{\"nome\":\"Ana\",\"idade\":30}", post.Result!.Corpo);

            RespostaClienteApi<Eco> put = ClienteApi.Put<Cliente, Eco>(url, "api/clientes", _cliente);
            Assert.Equal(("PUT", post.Result.Corpo), (put.Result!.Metodo, put.Result.Corpo));

            RespostaClienteApi<Eco> patch = ClienteApi.Patch<Cliente, Eco>(url, "api/clientes", _cliente);
            Assert.Equal(("PATCH", post.Result.Corpo), (patch.Result!.Metodo, patch.Result.Corpo));

            // The id passed to Delete is expected to be appended as a path segment, which the
            // server records as /api/clientes/5.
            Assert.True(ClienteApi.Delete(url, "api/clientes", "5").IsValido);
            Assert.Equal(("DELETE", "/api/clientes/5"), (servidor.UltimoPedido!.Metodo, servidor.UltimoPedido.Caminho));
        }

        [Fact]
        public void ClienteApi_FalhaPreencheErrosOuRelancaTransporte()
        {
            string url;
            using (ServidorHttpTeste servidor = new ServidorHttpTeste())
            {
                url = servidor.BaseAddress;

                RespostaClienteApi<Eco> lista = ClienteApi.Get<Eco>(url, "erro-lista");
                Assert.False(lista.IsValido);
                // A 400 reply with a JSON list is parsed into Erros entry by entry.
                Assert.Equal(("E1", "Nome obrigatório"), (lista.Erros![0].Code, lista.Erros[0].Message));

                RespostaClienteApi<Eco> texto = ClienteApi.Get<Eco>(url, "erro-texto");
                // A plain-text 400 reply becomes one error with the status code as Code and the
                // body as Message.
                Assert.Equal(("400", "Corpo inválido"), (texto.Erros![0].Code, texto.Erros[0].Message));

                // A caller-supplied montarRespostaErro replaces the default mapping; this one
                // reads the body synchronously through .Result.
                RespostaClienteApi<Eco> doChamador = ClienteApi.Get<Eco>(url, "erro-texto", montarRespostaErro: resposta =>
                    new List<RespostaErro> { new RespostaErro { Code = "Chamador", Message = resposta.Content.ReadAsStringAsync().Result } });
                Assert.Equal(("Chamador", "Corpo inválido"), (doChamador.Erros![0].Code, doChamador.Erros[0].Message));
            }

            // With nothing listening, the transport failure is expected to arrive as an
            // AggregateException wrapping HttpRequestException, not as a filled Erros list.
            AggregateException ex = Assert.Throws<AggregateException>(() => ClienteApi.Get<Eco>(url, "api/clientes"));
            Assert.IsType<HttpRequestException>(ex.InnerException);
        }

        [Fact]
        public void ClienteHttp_VerbosComESemListaDeParametros()
        {
            using ServidorHttpTeste servidor = new ServidorHttpTeste();
            string url = servidor.BaseAddress;
            string corpo = "{\"nome\":\"Ana\",\"idade\":30}";

            Eco get = ClienteHttp.Get<Eco>(url, "api/clientes", Parametros(), "abc").Result!;
            Assert.Equal((TextoEspecial, "Bearer abc"), (get.Query["nome"], get.Authorization));
            // With the query already in the path and no token, the server sees id=3 and no
            // Authorization header.
            Eco getSemLista = ClienteHttp.Get<Eco>(url, "api/clientes?id=3").Result!;
            Assert.Equal(("3", null), (getSemLista.Query["id"], getSemLista.Authorization));

            Eco[] comLista =
            {
                ClienteHttp.Post<Cliente, Eco>(url, "api/clientes", _cliente, Parametros()).Result!,
                ClienteHttp.Put<Cliente, Eco>(url, "api/clientes", _cliente, Parametros()).Result!,
                ClienteHttp.Patch<Cliente, Eco>(url, "api/clientes", _cliente, Parametros()).Result!
            };
            Eco[] semLista =
            {
                ClienteHttp.Post<Cliente, Eco>(url, "api/clientes", _cliente).Result!,
                ClienteHttp.Put<Cliente, Eco>(url, "api/clientes", _cliente).Result!,
                ClienteHttp.Patch<Cliente, Eco>(url, "api/clientes", _cliente).Result!
            };
            Assert.Equal(new[] { "POST", "PUT", "PATCH" }, comLista.Select(eco => eco.Metodo));
            Assert.Equal(new[] { "POST", "PUT", "PATCH" }, semLista.Select(eco => eco.Metodo));
            Assert.All(comLista, eco => Assert.Equal((corpo, TextoEspecial), (eco.Corpo, eco.Query["nome"])));
            // Without a parameter list, the body is still sent but the server sees an empty query.
            Assert.All(semLista, eco => Assert.Equal((corpo, 0), (eco.Corpo, eco.Query.Count)));

            Assert.True(ClienteHttp.Delete(url, "api/clientes", "5").IsValido);
            Assert.Equal(("DELETE", "/api/clientes/5"), (servidor.UltimoPedido!.Metodo, servidor.UltimoPedido.Caminho));
        }

        [Fact]
        public void ClienteHttp_FalhaPreencheErros()
        {
            using ServidorHttpTeste servidor = new ServidorHttpTeste();

            RespostaClienteHttp<Eco> lista = ClienteHttp.Get<Eco>(servidor.BaseAddress, "erro-lista");
            Assert.False(lista.IsValido);
            Assert.Equal(("E1", "Nome obrigatório"), (lista.Erros![0].Code, lista.Erros[0].Message));

            RespostaClienteHttp<Eco> vazio = ClienteHttp.Get<Eco>(servidor.BaseAddress, "erro-vazio");
            // A 404 with an empty body falls back to the status code and its reason phrase.
            Assert.Equal(("404", "Not Found"), (vazio.Erros![0].Code, vazio.Erros[0].Message));

            // A body that is not a JSON list of RespostaErro throws, with the status in the message.
            Exception ex = Assert.ThrowsAny<Exception>(() => ClienteHttp.Get<Eco>(servidor.BaseAddress, "erro-texto"));
            // The expected message starts with the numeric status followed by the enum name in
            // parentheses.
            Assert.StartsWith("400 (BadRequest)", ex.Message);
        }

        [Fact]
        public void MontarQueryHttp_EscapaValoresDescartaNulosEFormataDatas()
        {
            DateTime data = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            List<ClienteHttp_Parametro> parametros = new() { new("a", "x&y=z+1"), new("b", null), new("d", data), new("c&d", 1) };
            // Worked example: "x&y=z+1" becomes x%26y%3Dz%2B1, the null "b" is left out, and the
            // UTC date is written as round-trip text ending in Z with its colons escaped as %3A.
            // The key "c&d" is escaped too, and the order of the input list is kept.
            string esperado = "api/x?a=x%26y%3Dz%2B1&d=2024-01-02T03%3A04%3A05.0000000Z&c%26d=1";

            Assert.Equal(esperado, ClienteApi_Montador.MontarQueryHttp("api/x", parametros));
            Assert.Equal(esperado, ClienteHttp_Montador.MontarQueryHttp("api/x", parametros));
            // A null list returns the path unchanged, with no "?".
            Assert.Equal("api/x", ClienteApi_Montador.MontarQueryHttp("api/x", null!));

            Func<string, List<ClienteHttp_Parametro>, string>[] montadores = { ClienteApi_Montador.MontarQueryHttp, ClienteHttp_Montador.MontarQueryHttp };
            foreach (var montar in montadores)
            {
                // Both builders are expected to react alike: an empty path or an empty key throws
                // an exception whose inner exception is a NullReferenceException.
                Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => montar("", parametros)).InnerException);
                Assert.IsType<NullReferenceException>(Assert.ThrowsAny<Exception>(() => montar("api/x", new() { new("", 1) })).InnerException);
            }
        }

        [Fact]
        public void SerializarJson_GeraOMesmoJsonQuePostEPut()
        {
            // The expected JSON comes straight from JsonSerializer with JsonSerializerOptions.Web,
            // so any drift in options shows here.
            Assert.Equal(JsonSerializer.Serialize(_cliente, JsonSerializerOptions.Web), SerializadorJson.SerializarJson(_cliente));
        }
    }
}

/*
 * Unit tests of the library's local helpers, with no network involved. They cover cloning,
 * conversions, DataTable building, encryption, e-mail checks, include-path generation, exception
 * wrapping, error formatting, release confirmation and pagination. The nested classes are small
 * sample models, and FalhaNoConstrutor exists so that an exception helper is called from inside a
 * constructor.
 */
using System.Data;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using ValriRex.Utilitarios.Backend.Funcoes;
using ValriRex.Utilitarios.Backend.Modelos;

namespace ValriRex.Utilitarios.Backend.Testes
{
    public class FuncoesTestes
    {
        public class Cidade
        {
            public string? Nome { get; set; }
        }

        public class Item
        {
            public Cidade? Origem { get; set; }
        }

        public class FalhaNoConstrutor
        {
            public Exception Erro { get; }

            public FalhaNoConstrutor(Exception causa)
            {
                // Runs inside a constructor, so the helper sees a constructor as its caller.
                Erro = Excecao.LancarExcecaoInnerException(causa);
            }
        }

        public class Pedido
        {
            public int? Numero { get; set; }
            public Cidade? Cidade { get; set; }
            public List<Item>? Itens { get; set; }
        }

        [Fact]
        public void ClonarObjeto_CopiaRasa()
        {
            Pedido original = new Pedido { Numero = 5, Cidade = new Cidade { Nome = "Recife" } };

            // The copy is shallow: the value-typed Numero is copied, while the Cidade reference is
            // shared with the original.
            Pedido clone = new ClonadorObjeto().ClonarObjeto(original);

            Assert.NotSame(original, clone);
            Assert.Equal(5, clone.Numero);
            Assert.Same(original.Cidade, clone.Cidade);
        }

        [Fact]
        public void Conversor_ConverteEFalhaEmTexto()
        {
            Assert.Equal(12, "12".ToInt());
            // Null and empty input convert to zero, not to an exception.
            Assert.Equal(0, ((object)null!).ToInt());
            Assert.Equal(1.5m, 1.5.ToDecimal());
            Assert.Equal(0m, "".ToDecimal());
            // Non-numeric text throws, and the FormatException is kept as the inner exception.
            Assert.IsType<FormatException>(Assert.ThrowsAny<Exception>(() => "abc".ToInt()).InnerException);
            // ToDataFim keeps the date and sets the time to 23:59:59, dropping the original 08:30.
            Assert.Equal(new DateTime(2024, 3, 1, 23, 59, 59), new DateTime(2024, 3, 1, 8, 30, 0).ToDataFim());

            // The int? property becomes a plain int column, since DataTable does not accept
            // Nullable column types, and the null Numero becomes DBNull.Value.
            DataTable tabela = new List<Pedido> { new Pedido { Numero = 7 }, new Pedido() }.ToDataTable();
            Assert.Equal(typeof(int), tabela.Columns["Numero"]!.DataType);
            Assert.Equal(new object[] { 7, DBNull.Value }, tabela.Rows.Cast<DataRow>().Select(linha => linha["Numero"]));
        }

        [Fact]
        public void Criptografia_IdaEVoltaEErros()
        {
            string encriptado = Criptografia.EncriptarTexto("Texto secreto", "chave");

            // The ciphertext is expected to be uppercase hexadecimal.
            Assert.Matches("^[0-9A-F]+$", encriptado);
            Assert.Equal("Texto secreto", Criptografia.DecriptarTexto(encriptado, "chave"));
            // A wrong key, blank text and an empty key are each expected to throw.
            Assert.ThrowsAny<Exception>(() => Criptografia.DecriptarTexto(encriptado, "outra"));
            Assert.ThrowsAny<Exception>(() => Criptografia.EncriptarTexto(" ", "chave"));
            Assert.ThrowsAny<Exception>(() => Criptografia.EncriptarTexto("Texto", ""));
            // Malformed ciphertext fails with a message containing "inválido".
            Assert.Contains("inválido", Assert.ThrowsAny<Exception>(() => Criptografia.DecriptarTexto("ABC", "chave")).Message);
        }

        [Fact]
        public void Email_ValidaFormato()
        {
            Assert.True("ana.souza@empresa.com.br".IsEmailValido());
            // A domain without a dot is rejected, and null gives false rather than throwing.
            Assert.False("ana@empresa".IsEmailValido());
            Assert.False(((string)null!).IsEmailValido());
        }

        [Fact]
        public void GerarIncludes_DesembrulhaListasETiposAninhados()
        {
            List<TipoEntidadeFilho> filhos = new()
            {
                new TipoEntidadeFilho { Tipo = typeof(Cidade), ListaIncludes = new() { "Estado" } },
                new TipoEntidadeFilho { Tipo = typeof(List<Item>), ListaOutroTipo = new() { new TipoEntidadeFilho { Tipo = typeof(Cidade) } } }
            };

            // Worked example: IEnumerable<Pedido> is unwrapped to Pedido. The Cidade entry matches
            // property Cidade and adds "Cidade" and then "Cidade.Estado" from its ListaIncludes.
            // List<Item> matches Itens, and the nested Cidade entry matches Item.Origem by type,
            // not by name, giving "Itens.Origem".
            List<string> includes = EntidadeIncludes.GerarIncludes(typeof(IEnumerable<Pedido>), filhos);

            Assert.Equal(new[] { "Cidade", "Cidade.Estado", "Itens", "Itens.Origem" }, includes);
        }

        [Fact]
        public void Excecao_EmbrulhaMantemAmigavelEConverteErros()
        {
            Exception interna = new InvalidOperationException("causa");
            Exception embrulhada = Excecao.LancarExcecao(interna, "info");
            Assert.Same(interna, embrulhada.InnerException);
            // The wrapped message ends with the extra text in quotes followed by the inner
            // exception's message.
            Assert.EndsWith("\"info\": causa", embrulhada.Message);

            ExcecaoAmigavel amigavel = new ExcecaoAmigavel("aviso");
            // An ExcecaoAmigavel is returned as the same instance, not wrapped.
            Assert.Same(amigavel, Excecao.LancarExcecao(amigavel));
            Assert.Same(amigavel, Excecao.LancarExcecaoInnerException(amigavel));
            // The deepest exception's message is expected at the end, two levels below the outer
            // one.
            Assert.EndsWith(": causa", Excecao.LancarExcecaoInnerException(new Exception("fora", new Exception("meio", interna))).Message);
            // Called from a constructor, the caller's frame holds a ConstructorInfo.
            Assert.Same(interna, new FalhaNoConstrutor(interna).Erro.InnerException);

            Assert.Equal("msg", Excecao.LancarExceptionCustomizada("msg").Message);
            Assert.Equal("ok", Excecao.ValidarNullAndThrow<string>("ok"));
            // ValidarNullAndThrow returns a non-null value unchanged and throws ExcecaoCustomizada
            // on null.
            Assert.Throws<ExcecaoCustomizada>(() => Excecao.ValidarNullAndThrow<string>(null!));

            List<RespostaErro> erros = new() { new RespostaErro { Code = "Alerta", Message = "Saldo baixo" } };
            // Code "Alerta" maps to an ExcecaoAmigavel that carries the entry's message.
            Assert.Equal("Saldo baixo", Assert.IsType<ExcecaoAmigavel>(erros.ToException()).Message);
            erros[0].Code = "500";
            // Any other code, here "500", maps to a plain Exception whose message is the whole
            // formatted list.
            Assert.Equal(erros.ToStringRespostaErro(), Assert.IsType<Exception>(erros.ToException()).Message);
        }

        [Fact]
        public void FormatarErro_MontaEFormataRespostas()
        {
            // Each inner exception becomes a nested InnerError entry, and the formatted text lists
            // those under "Erros internos".
            List<RespostaErro> deExcecao = FormatarErro.RespostaErro(new Exception("fora", new Exception("dentro")));
            Assert.Equal("fora", deExcecao[0].Message);
            Assert.Equal("dentro", deExcecao[0].InnerError[0].Message);
            Assert.Contains("Erros internos: Código: " + deExcecao[0].InnerError[0].Code + " Mensagem: dentro", deExcecao.ToStringRespostaErro());

            ModelStateDictionary modelState = new ModelStateDictionary();
            modelState.AddModelError("Nome", "Nome obrigatório");
            // Model-state errors become one 400 entry with "Bad Request" as its message and each
            // field message in Details.
            List<RespostaErro> deModelo = FormatarErro.RespostaErro(modelState);
            Assert.Equal("400", deModelo[0].Code);
            Assert.Equal(new[] { "Nome obrigatório" }, deModelo[0].Details);
            Assert.StartsWith("Código: 400" + Environment.NewLine + "Mensagem: Bad Request" + Environment.NewLine + "Detalhes:Nome obrigatório", deModelo.ToStringRespostaErro());

            // A null list formats to a fixed fallback text rather than throwing.
            Assert.Equal("Erro desconhecido.", ((List<RespostaErro>)null!).ToStringRespostaErro());
        }

        [Fact]
        public void Liberacao_SoLiberaQuandoTodasConfirmadas()
        {
            Liberacao liberacao = new Liberacao();
            liberacao.AdicionarLiberacao(1, 10, "Pedido");
            liberacao.AdicionarLiberacao(1, 10, "Pedido");
            liberacao.AdicionarLiberacao(2, 11, "Desconto");

            Assert.False(liberacao.IsLiberado());
            Assert.Equal(new[] { 1, 2 }, liberacao.GetListaNaoLiberados());
            liberacao.ConfirmarLiberacao(1, "Gerente");
            // Confirming id 1 leaves only id 2 pending; IsLiberado turns true only after both are
            // confirmed.
            Assert.Equal(new[] { 2 }, liberacao.GetListaNaoLiberados());
            liberacao.ConfirmarLiberacao(2, "Gerente");
            Assert.True(liberacao.IsLiberado());
        }

        [Fact]
        public void RespostaPaginada_ArredondaTotalDePaginas()
        {
            Assert.Equal(3, new RespostaPaginada<string>(21, 1, 10, new List<string>()).TotalPaginas);
            // A page size of zero yields zero pages instead of a division error.
            Assert.Equal(0, new RespostaPaginada<string>(21, 1, 0, new List<string>()).TotalPaginas);
        }
    }
}

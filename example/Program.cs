/*
 * Runs a short console demo of the library from top-level statements. It encrypts a text and
 * decrypts it with the same key, then builds a query string from parameters that hold an escaped
 * value, a UTC date and a null. It also adds business days, checks an e-mail address, counts pages
 * and formats an error list, printing each result.
 */
using ValriRex.Utilitarios.Backend.Funcoes;
using ValriRex.Utilitarios.Backend.Modelos;

// A few of the library's calls, as a back-end program makes them.
string encriptado = Criptografia.EncriptarTexto("Olá, mundo", "minha-chave");
Console.WriteLine($"Encriptado: {encriptado}");
Console.WriteLine($"Decriptado: {Criptografia.DecriptarTexto(encriptado, "minha-chave")}");

List<ClienteHttp_Parametro> parametros = new() { new("nome", "João & Maria"), new("desde", new DateTime(2024, 6, 7, 0, 0, 0, DateTimeKind.Utc)), new("vazio", null) };
Console.WriteLine($"Query: {ClienteApi_Montador.MontarQueryHttp("api/clientes", parametros)}");

DateTime sexta = new DateTime(2024, 6, 7);
Console.WriteLine($"3 dias úteis após {sexta:dd/MM/yyyy}: {DataHora.DiasUteisAdicionar(sexta, 3):dd/MM/yyyy}");
Console.WriteLine($"ana@empresa.com.br válido: {"ana@empresa.com.br".IsEmailValido()}");
// 21 rows at 10 per page round up to 3 pages, the same count the tests expect.
Console.WriteLine($"Páginas para 21 linhas de 10: {new RespostaPaginada<string>(21, 1, 10, new List<string>()).TotalPaginas}");
Console.WriteLine(new List<RespostaErro> { new RespostaErro { Code = "400", Message = "Nome obrigatório" } }.ToStringRespostaErro());

/*
 * One query-string pair: a null Valor is skipped when the query is built, while an empty Nome
 * makes the build throw.
 */
namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class ClienteHttp_Parametro
    {
        public string? Nome { get; set; }
        public object? Valor { get; set; }

        public ClienteHttp_Parametro(string? nome, object? valor)
        {
            Nome = nome;
            Valor = valor;
        }


    }
}

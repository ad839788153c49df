/*
 * Holds a token and the header name ClienteApi sends it under; Key falls back to "Bearer" when
 * null or omitted.
 */
namespace ValriRex.Utilitarios.Backend.Modelos
{
    public class DadosToken
    {
        public string Token { get; private set; }
        public string Key { get; private set; }
        public DadosToken(string token)
            : this(token, null)
        {

        }

        public DadosToken(string token, string? key)
        {
            Token = token;
            Key = key ?? "Bearer";
        }
    }
}

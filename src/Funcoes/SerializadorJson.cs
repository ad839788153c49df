using System.Text.Json;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class SerializadorJson
    {
        /// <summary>
        /// Same JSON that PostAsJsonAsync and PutAsJsonAsync send (web defaults: camelCase names).
        /// </summary>
        public static string SerializarJson<TEntrada>(TEntrada entrada)
        {
            try
            {
                return JsonSerializer.Serialize(entrada, JsonSerializerOptions.Web);
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

/*
 * Converts exceptions and ASP.NET Core model-state errors into RespostaErro lists, and renders
 * such lists as plain text. Excecao.ToException puts this text into the exceptions it creates.
 */
using Microsoft.AspNetCore.Mvc.ModelBinding;
using ValriRex.Utilitarios.Backend.Modelos;
using System.Text;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class FormatarErro
    {
        public static List<RespostaErro> RespostaErro(Exception ex)
        {
            // Null input returns null rather than an empty list, and that is also what ends the
            // recursion below.
            List<RespostaErro> respostaErro = null;

            if (ex != null)
            {
                respostaErro = new List<RespostaErro>();
                // Each level is a one-item list, so the InnerException chain becomes nested
                // InnerError lists. Code holds the HResult in decimal.
                respostaErro.Add(new RespostaErro()
                {
                    Code = ex.HResult.ToString(),
                    Message = ex.Message,
                    InnerError = RespostaErro(ex.InnerException)
                });
            }

            return respostaErro;
        }
        public static List<RespostaErro> RespostaErro(ModelStateDictionary modelState)
        {
            List<RespostaErro> respostaErro = new List<RespostaErro>();

            // All fields' messages are flattened into one 400 entry, so the field each message
            // came from is not kept.
            var errors = modelState.Values.SelectMany(row => row.Errors);
            respostaErro.Add(new RespostaErro()
            {
                Code = "400",
                Message = "Bad Request",
                Details = errors.Select(row => row.ErrorMessage).ToArray()
            });
             
            return respostaErro;
        }
        public static string ToStringRespostaErro(this List<RespostaErro> respostaErros)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // A null list prints "Erro desconhecido.", while an empty list returns an empty
                // string.
                if (respostaErros != null)
                {
                    foreach (RespostaErro erro in respostaErros)
                    {
                        sb.AppendLine($"Código: {erro.Code}");
                        sb.AppendLine($"Mensagem: {erro.Message ?? "Não informada"}");

                        if (!string.IsNullOrEmpty(erro.Target))
                            sb.AppendLine($"Campo alvo: {erro.Target}");

                        if (erro.InnerError != null)
                        {
                            // Only the first level of InnerError is printed; errors nested deeper
                            // are not written.
                            foreach (var errorInner in erro.InnerError)
                            {
                                sb.Append("Erros internos: Código: " + errorInner.Code + " Mensagem: " + errorInner.Message);
                                sb.AppendLine();
                            }
                        }

                        if (erro.Details != null && erro.Details.Length > 0)
                        {
                            sb.Append("Detalhes:");
                            foreach (string item in erro.Details)
                            {
                                sb.Append(item ?? "Não informada");
                                sb.Append(" ");
                            }
                            // AppendLine("\n") ends the details line and adds a blank line.
                            // Without details, a single line break separates entries.
                            sb.AppendLine("\n");
                        }
                        else
                            sb.AppendLine();
                    }
                }
                else
                    sb.Append("Erro desconhecido.");

                return sb.ToString();
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
    }
}

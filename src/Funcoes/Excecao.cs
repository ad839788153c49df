/*
 * Turns exceptions and error lists into Exception objects for callers to throw. LancarExcecao and
 * LancarExcecaoInnerException return, rather than throw, a new Exception that keeps the original
 * as InnerException. Its message names the method that called them, read from the stack. An
 * ExcecaoAmigavel is handed back untouched, so its own message is kept. ToException maps a
 * RespostaErro list to an ExcecaoAmigavel or to an Exception holding formatted text.
 */
using ValriRex.Utilitarios.Backend.Modelos;
using System.Diagnostics;
using System.Reflection;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class Excecao
    {
        public static Exception LancarExcecao(Exception ex, string infoAdicional = null)
        {
            // This is an exact type check, so a subclass of ExcecaoAmigavel is wrapped like any
            // other exception.
            if (ex.GetType() == typeof(ExcecaoAmigavel))
                return ex;

            string mensagemRetorno = "";
            string nomeMetodo = null;
            string nomeClasse = null;

            StackTrace st = new StackTrace();
            if (st.GetFrames().Length > 1)
            {
                // Frame 0 is this method, so frame 1 is the method whose catch block called it. An
                // error rethrown through several such catches therefore gains one " -> " message
                // per layer.
                var metodoAtual = st.GetFrame(1)?.GetMethod();
                nomeMetodo = metodoAtual?.Name;
                nomeClasse = metodoAtual?.DeclaringType?.Name;

                // Runtime constructor objects derive directly from ConstructorInfo; for them the
                // method name is blanked and only the class is reported.
                if (typeof(ConstructorInfo) == metodoAtual?.GetType().BaseType)
                    nomeMetodo = null;//Construtor.
            }

            //--
            if (string.IsNullOrWhiteSpace(infoAdicional))
                mensagemRetorno = $" -> Erro ao executar {nomeMetodo} ({nomeClasse}): {ex.Message}";
            else
                mensagemRetorno = $" -> Erro ao executar {nomeMetodo} ({nomeClasse}). \"{infoAdicional}\": {ex.Message}";

            return new Exception(mensagemRetorno, ex);
        }
        public static Exception LancarExcecaoInnerException(Exception ex, string infoAdicional = null)
        {
            if (ex.GetType() == typeof(ExcecaoAmigavel))
                return ex;

            MethodBase? metodoAtual = new StackTrace().GetFrame(1)?.GetMethod();
            string? nomeMetodo = metodoAtual?.Name;
            string? nomeClasse = metodoAtual?.DeclaringType?.Name;

            #region Alteração OCT/2024 -> Sistema apresentando mensagens incorretas de erro mais interno.
            int qtdeRoolback = 0;
            Exception targetException = ex;
            // Takes the message from at most three levels down, since the loop stops after the
            // third InnerException step. The wrapped exception is still the original ex.
            while (targetException.InnerException != null)
            {
                targetException = targetException.InnerException;

                qtdeRoolback++;

                if (qtdeRoolback > 2)
                    break;
            }
            #endregion

            //--
            string mensagemRetorno = "";
            if (string.IsNullOrWhiteSpace(infoAdicional))
                mensagemRetorno = $" -> Erro ao executar {nomeMetodo} ({nomeClasse}): {targetException.Message}";
            else
                mensagemRetorno = $" -> Erro ao executar {nomeMetodo} ({nomeClasse}). \"{infoAdicional}\": {targetException.Message}";

            return new Exception(mensagemRetorno, ex);
        }
        public static ExcecaoCustomizada LancarExceptionCustomizada(string mensagem)
        {
            return new ExcecaoCustomizada(mensagem);
        }
        public static T ValidarNullAndThrow<T>(object variavel)
        {
            // The (T) cast throws InvalidCastException when the value is not a T.
            if (variavel == null)
                throw LancarExceptionCustomizada("O campo não pode ser nulo.");

            return (T)variavel;
        }
        public static Exception ToException(this List<RespostaErro> erros)
        {
            // A null erros list gives null here, and the call falls through to the formatter,
            // which prints "Erro desconhecido.".
            RespostaErro? alerta = erros?.FirstOrDefault(erro => erro.Code == "Alerta");
            if (alerta != null && !string.IsNullOrEmpty(alerta.Message))
                return new ExcecaoAmigavel(alerta.Message);

            return new Exception(FormatarErro.ToStringRespostaErro(erros));
        }
    }
}

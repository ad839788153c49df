/*
 * Checks with one regular expression whether a string has the form of an e-mail address, through
 * an extension method on string.
 */
using System;
using System.Text.RegularExpressions;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class Email
    {
        /// <summary>
        /// Validar o formato do e-mail.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public static bool IsEmailValido(this string email)
        {
            try
            {
                // The local part is either quoted text or characters that start with a letter or
                // digit and never contain two dots in a row. The domain is either a bracketed
                // dotted number group or labels ending in a 2-6 letter suffix.
                const string expressao = @"^(?("")("".+?""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Zz]|[_,-])@))" +
                                    @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$";

                Regex regexExpression = new Regex(expressao);
                // Null or empty input returns false without running the regex.
                if (!string.IsNullOrEmpty(email) && regexExpression.IsMatch(email))
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex, "Erro ao validar email.");
            }
        }
    }
}

/*
 * Encrypts and decrypts text with Rijndael and carries the ciphertext as an uppercase hex string.
 * Both public methods build the cipher through CriarInstanciaRijndael. That method derives the key
 * from the MD5 hex digest of the passphrase and sets the same fixed IV on every call, so the same
 * text and passphrase always give the same hex output, and decryption needs only the passphrase.
 * Each method passes its failures through Excecao.LancarExcecao, so an error raised in a helper
 * reaches the caller wrapped once per method it passes through.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValriRex.Utilitarios.Backend.Funcoes
{
    public static class Criptografia
    {   
        /// <summary>
        /// IV shared by every call; its 16 bytes match Rijndael's default 128-bit block size.
        /// </summary>
        private static readonly byte[] _listaByteIV =
        {
            0x50, 0x08, 0xF1, 0xDD, 0xDE, 0x3C, 0xF2, 0x18,
            0x44, 0x74, 0x19, 0x2C, 0x53, 0x49, 0xAB, 0xBC
        };

        #region public

        public static string EncriptarTexto(string textoNormal, string chave)
        {
            try
            {
                // Whitespace-only text is rejected here, as well as null and empty text.
                if (string.IsNullOrWhiteSpace(textoNormal))
                    throw new Exception("O conteúdo a ser encriptado não pode ser uma string vazia.");
                //----------
                using Rijndael rijndael = CriarInstanciaRijndael(chave);
                ICryptoTransform encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV);
                //----------
                using MemoryStream msEncrypt = new MemoryStream();
                // The writer and the crypto stream must be disposed before msEncrypt is read,
                // because closing the CryptoStream writes the final padded block; reading earlier
                // would lose that block.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    // StreamWriter encodes the text as UTF-8 before it reaches the cipher, and the
                    // StreamReader in DecriptarTexto decodes it back.
                    swEncrypt.Write(textoNormal);
                }
                //---------- Retornando o array de bytes criptografado para hexadecimal.
                return ConvertArrayBytesToHexString(msEncrypt.ToArray());
            }
            catch (Exception ex)
            {
                // Excecao.LancarExcecao returns a new exception naming this method, or the same
                // exception if it is an ExcecaoAmigavel.
                throw Excecao.LancarExcecao(ex);
            }
        }
        public static string DecriptarTexto(string textoEncriptado, string chave)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(textoEncriptado))
                    throw new Exception("O conteúdo a ser decriptado não pode ser uma string vazia.");
                //----------
                if (textoEncriptado.Length % 2 != 0)
                    throw new Exception("O conteúdo a ser decriptado é inválido.");
                //----------
                using Rijndael rijndael = CriarInstanciaRijndael(chave);
                ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);

                string result = null;
                //----------
                using (MemoryStream msDecrypt = new MemoryStream(ConvertHexStringToArrayBytes(textoEncriptado)))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    // A wrong passphrase or altered ciphertext can fail here with a
                    // CryptographicException while the final block is unpadded.
                    result = srDecrypt.ReadToEnd();
                }
                //----------
                return result;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        #endregion

        #region Métodos Privados
        private static Rijndael CriarInstanciaRijndael(string chave)
        {
            try
            {
                // Only null and empty are rejected here, so a whitespace passphrase is accepted.
                if(string.IsNullOrEmpty(chave))
                    throw new Exception("A chave de criptografia não pode ser vazia.");
                string chaveHash = ConvertTextoToHash(chave);

                Rijndael rijndael = Rijndael.Create();
                // The 16-byte MD5 digest is written as 32 hex characters, and their ASCII bytes
                // make a 32-byte, 256-bit key. The key length therefore never varies with the
                // passphrase.
                rijndael.Key = Encoding.ASCII.GetBytes(chaveHash);
                rijndael.IV = _listaByteIV;
          
                return rijndael;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        private static string ConvertArrayBytesToHexString(byte[] conteudo)
        {
            try
            {
                // Each byte becomes two uppercase hex digits, e.g. 0x0A -> "0A", so the output is
                // twice as long as the byte array.
                return string.Concat(Array.ConvertAll(conteudo, delegate (byte b) { return b.ToString("X2"); }));
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        private static byte[] ConvertHexStringToArrayBytes(string conteudo)
        {
            try
            {
                // Reads the string in two-character pairs, e.g. "0AFF" -> {0x0A, 0xFF}. Base-16
                // Convert.ToByte accepts either letter case.
                int tamanhoConteudo = conteudo.Length / 2;
                byte[] bytesConvertido = new byte[tamanhoConteudo];

                for (int i = 0; i < tamanhoConteudo; i++)
                {
                    bytesConvertido[i] = Convert.ToByte(conteudo.Substring(i * 2, 2), 16);
                }

                return bytesConvertido;
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        private static string ConvertTextoToHash(string texto)
        {
            try
            {
                using (MD5 md = MD5.Create())
                {
                    //-- Estanciar uma variável para guardar os bytes da conversão.
                    StringBuilder valorGerado = new StringBuilder();
                    //-- Tranformando o texto em bytes.
                    byte[] bytes = Encoding.ASCII.GetBytes(texto);
                    //-- Gerando através do método os bytes do MD5.
                    byte[] valorGeradoMetodo = md.ComputeHash(bytes);
                    //-- For para colocar os bytes gerados pelo MD5, na variável valorGerado de string.
                    for (int i = 0; i < valorGeradoMetodo.Length; i++)
                    {
                        // The lowercase "x2" forms the key bytes, so changing its case would
                        // change every key and make existing ciphertexts unreadable.
                        valorGerado.Append(valorGeradoMetodo[i].ToString("x2"));
                    }
                    //---------- Retornando o valor gerado em hexadecimal.
                    return valorGerado.ToString();
                }
            }
            catch (Exception ex)
            {
                throw Excecao.LancarExcecao(ex);
            }
        }
        #endregion
    }
}

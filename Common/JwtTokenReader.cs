/*
 * Decodes a JWT into a typed model, checking it through the JWT library's validator, and turns any
 * failure into a default value.
 */
using JWT;
using System;
using System.Text;

namespace Tool.Common
{
    /// <summary>
    /// JWT解密
    /// </summary>
    internal class JwtTokenReader
    {
        private JwtDecoder Decoder { get; }
        internal JwtTokenReader(IJsonSerializer serializer, IBase64UrlEncoder urlEncoder)
        {
            var validator = new JwtValidator(serializer, new UtcDateTimeProvider());
            Decoder = new JwtDecoder(serializer, validator, urlEncoder);
        }

        internal T GetModel<T>(string token, string key)
        {
            try
            {
                // The true argument asks the decoder to verify the token against key.
                return Decoder.DecodeToObject<T>(token, key, true);
            }
            catch (Exception)
            {
                // Any failure, whether a bad signature, an expired token or malformed input,
                // yields null for reference types, so callers cannot tell the cases apart.
                return default(T);
            }
        }
    }
}

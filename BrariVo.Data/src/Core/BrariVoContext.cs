/*
 * Holds the session's Token and JWTToken as settable strings that start empty; FromUser copies
 * both from a user.
 */
namespace BrariVo.Data.Core
{
    public class BrariVoContext
    {
        public string Token { get; set; } = string.Empty;

        public string JWTToken { get; set; } = string.Empty;

        public BrariVoContext()
        {
        }

        public BrariVoContext(string token)
        {
            Token = token;
        }

        public BrariVoContext(string token, string jwtToken)
        {
            Token = token;
            JWTToken = jwtToken;
        }

        /// <summary>
        /// A null user throws NullReferenceException on the first property read.
        /// </summary>
        public static BrariVoContext FromUser(ZalbeVo.BrariVoUser user)
        {
            return new BrariVoContext(user.Token, user.JWTToken);
        }
    }
}

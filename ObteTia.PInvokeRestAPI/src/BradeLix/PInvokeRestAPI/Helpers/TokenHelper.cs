/*
 * Issues a signed JWT for a user id. The token holds a single "id" claim and lasts one day from
 * the current UTC time. It is signed with HMAC-SHA256 using a fixed key kept in code.
 */
using Microsoft.IdentityModel.Tokens;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;

namespace BradeLix.PInvokeRestAPI.Helpers
{
    public class TokenHelper
    {
        public static string GenerateToken(string userId)
        {
            // A null id returns null instead of a token; an empty string still gets a token.
            if (userId == null) return null;
            var tokenHandler = new JwtSecurityTokenHandler();
            var key = Encoding.ASCII.GetBytes("REPLACE_WITH_JWT_SIGNING_KEY_OF_AT_LEAST_32_CHARS");
            var tokenDescriptor = new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new Claim[]
                {
                    new Claim("id", userId)
                }),
                Expires = DateTime.UtcNow.AddDays(1),
                SigningCredentials = new SigningCredentials(
                        new SymmetricSecurityKey(key),
                        SecurityAlgorithms.HmacSha256Signature
                    )
            };
            var token = tokenHandler.CreateToken(tokenDescriptor);
            return tokenHandler.WriteToken(token);
        }
    }
}

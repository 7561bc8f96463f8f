/*
 * A refresh token string keyed by a long and tied to a user's long key, plus a GUID-identified
 * holder that groups such tokens.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SharedKernel.Data.Models
{
    public class RefreshToken : BaseEntity
    {
        [Key]
        public long Key { get; set; }
        public string Token { get; set; }
        public long UserKey { get; set; }
    }


    public class UserRefreshToken : BaseEntity<string>
    {
        public ICollection<RefreshToken> RefreshTokens { get; set; }
    }
}

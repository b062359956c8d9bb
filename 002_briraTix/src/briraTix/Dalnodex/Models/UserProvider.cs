/*
 * A user's link to a provider: its own GUID, the provider GUID, access and refresh tokens,
 * permission and expiration.
 */
using System;

namespace briraTix.Dalnodex.Models
{
    public class UserProvider
    {
        public string Guid { get; set; }

        public string ProviderGuid { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string Permission { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}

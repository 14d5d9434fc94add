using System.Linq;
using System.Web;

namespace DALDAVEL.API.Models
{
    /// <summary>
    /// Login Token api model class for get request generation.
    /// </summary>
    public class GetTokenResponse
    {
        /// <summary>
        /// Lowercase names with underscores match the OAuth token response fields.
        /// </summary>
        public string access_token { get; set; }
        public string token_type { get; set; }
        /// <summary>
        /// Token lifetime as sent by the service, usually in seconds.
        /// </summary>
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
    }

    /// <summary>
    /// Error body shape for a failed token or service call.
    /// </summary>
    public class StatusMessage
    {
        public string error { get; set; }
        public string message { get; set; }
        public string error_description { get; set; }
    }

    /// <summary>
    /// Represents a token verification from DALDAVEL server.
    /// </summary>
    public class TokenValidation
    {
        /// <summary>
        /// Gets or sets the grant type
        /// </summary>
        public string grant_type { get; set; }
        /// <summary>
        /// Gets or sets the client id used for access showing, client id should come from DALDAVEL server.
        /// </summary>
        public string client_id { get; set; }

        /// <summary>
        /// Gets or sets the client secrent key hash for commutication between daldavel and server, client secret key should come from DALDAVEL server.
        /// </summary>
        public string client_secret { get; set; }

        /// <summary>
        /// Gets or sets the daldavel account username or id number(email) etc.
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Gets or sets the daldavel account password.
        /// </summary>
        public string password { get; set; }
    }
}

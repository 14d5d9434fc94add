using System;
using System.Web;

namespace DALDAVEL.API
{
    /// <summary>
    /// Represents a cookie helper class.
    /// </summary>
    public static class DALDAVELCookieHelper
    {
        /// <summary>
        /// Gets the context.
        /// </summary>
        private static HttpContext _context => HttpContext.Current;

        /// <summary>
        /// The duration of cookie.
        /// </summary>
        private static int _cookieDuration { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating cookie is http or not.
        /// </summary>
        private static bool _cookieIsHttp { get; set; }

        /// <summary>
        /// Initializes the <see cref="DALDAVELCookieHelper"></see> class.
        /// </summary>
        static DALDAVELCookieHelper()
        {
            // Cookies last 30 days and are HttpOnly by default, so client script cannot read them.
            _cookieDuration = 30;
            _cookieIsHttp = true;
        }        

        /// <summary>
        /// Sets the cookie.
        /// </summary>
        /// <param name="key">The key name of cookie.</param>
        /// <param name="value">The value of cookie.</param>
        public static void Set(string key, string value)
        {
            // Expiry is in server local time, counted from the moment the cookie is set.
            HttpCookie cook = new HttpCookie(key)
            {
                Value = value,
                Expires = DateTime.Now.AddDays(_cookieDuration),
                HttpOnly = _cookieIsHttp
            };
            _context.Response.Cookies.Add(cook);
        }

        /// <summary>
        /// Gets cookie.
        /// </summary>
        /// <param name="key">The name of cookie.</param>
        /// <returns></returns>
        public static string Get(string key)
        {
            string cookieValue = String.Empty;
            // Returns an empty string when there is no current request or no cookie with that key.
            HttpCookie cook = _context?.Request?.Cookies[key];
            if (cook != null)
            {
                // The value is HTML-encoded and trimmed, so it can differ from what Set stored.
                cookieValue = _context.Server.HtmlEncode(cook.Value).Trim();
            }

            return cookieValue;
        }

        /// <summary>
        /// Checks if cookie is available or not.
        /// </summary>
        /// <param name="key">The name of cookie.</param>
        /// <returns></returns>
        public static bool Exists(string key)
        {
            return _context.Request.Cookies[key] != null;
        }

        /// <summary>
        /// Delete cookie with specific key.
        /// </summary>
        /// <param name="key">The name of cookie.</param>
        public static void Delete(string key)
        {
            if (Exists(key))
            {
                // A browser drops a cookie when it gets the same name with an expiry in the past.
                HttpCookie cook = new HttpCookie(key)
                {
                    Expires = DateTime.Now.AddDays(-1d)
                };
                _context.Response.Cookies.Add(cook);
            }
        }

        /// <summary>
        /// Deletes all cookies.
        /// </summary>
        public static void DeleteAll()
        {
            int counter = 0;
            // Walks the request cookies by index and sends an expired copy of each one in the
            // response. The count is taken once: each Delete also appends its expired cookie to
            // the request collection.
            int count = _context.Request.Cookies.Count;
            while (counter <= count - 1)
            {
                if (_context.Request.Cookies[counter] != null)
                    Delete(_context.Request.Cookies[counter].Name);
                counter++;
            }
        }
    }
}

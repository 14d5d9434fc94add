/*
 * Wraps calls to a remote REST service. The GET, POST, XML upload, PUT and DELETE helpers put a
 * base URL from the stored configuration in front of the given path and send a bearer token. Each
 * request helper first fetches a new token through GetAuthorizeToken, which posts the stored
 * client and user credentials as a password grant; no token is kept between calls. The base URL
 * sits in a static field shared by all instances, while GetAuthorizeToken reads the configuration
 * anew each time. Failures are mostly logged and returned as null, error text or a status code.
 */
using EPiServer.Logging;
using Newtonsoft.Json;
using RestSharp;
using DALDAVEL.API.Models;
using DALDAVEL.Constants;
using DALDAVEL.Models;
using DALDAVEL.DALDAVELContext;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;

namespace DALDAVEL.HelperRepository
{
    public class RWSAPIHelper
    {
        private static readonly ILogger _logger = LogManager.GetLogger();
        /// <summary>
        /// Shared by all instances; filled by the first call and kept until the process restarts.
        /// </summary>
        static string baseURL = string.Empty;
        /// <summary>
        /// A new repository and context on each use, since a context is not thread-safe.
        /// </summary>
        private static DALDAVELRepository db => new DALDAVELRepository(new DALDAVEL_DbContext());

        /// <summary>
        /// Returns the body on success; on an HTTP error returns the body too and copies it to
        /// ErrorMsg; null if the request throws, with the exception's message in ErrorMsg as
        /// {"Message": ...}.
        /// </summary>
        public string GetCallService(string url, out string ErrorMsg)
        {
            ErrorMsg = string.Empty;
            string result = null;
            try
            {
                // Loads the base URL only while it is empty; with no configuration rows it stays
                // empty, and the next call tries again.
                if (string.IsNullOrEmpty(baseURL))
                {
                    var configuration = db.GetConfigurations();
                    if (configuration != null && configuration.Count() != 0)
                    {
                        baseURL = configuration[0].BaseUrl;
                    }
                }
                // Any url containing "https" anywhere is used as given. Otherwise it is appended
                // to the base URL with no separator added, so a base of X and a path of /projects
                // gives X/projects.
                url = url.Contains("https") ? url : $"{baseURL}{url}";
                try
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        // The GET is sent even when the token request failed; the header then
                        // carries whatever Message holds.
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetAuthorizeToken().Message);
                        // GetAwaiter().GetResult() blocks and rethrows the original exception
                        // rather than an AggregateException, so the inner catch sees the real
                        // error.
                        var response = httpClient.GetAsync(url).GetAwaiter().GetResult();
                        result = response.Content.ReadAsStringAsync().Result;
                        if (response.IsSuccessStatusCode)
                        {
                            return result;
                        }
                        else
                        {
                            ErrorMsg = response.Content.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                    // The result stays null, and ErrorMsg holds a JSON object with a single
                    // Message property.
                    ErrorMsg = JsonConvert.SerializeObject(new { Message = ex.Message });
                }
            }

            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Posts JSON to a path under the base URL and returns the response body, or null if the
        /// service refuses it or the call throws.
        /// </summary>
        public string PostCallService(string url, string content)
        {
            HttpResponseMessage contentResponseMsg = new HttpResponseMessage();
            string responseValue = string.Empty;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    // Loads the base URL while it is still empty, as the GET does.
                    if (string.IsNullOrEmpty(baseURL)) baseURL = db.GetConfigurations()?.FirstOrDefault()?.BaseUrl;
                    // The url must be a path under the base URL; unlike the GET, an absolute
                    // address is not recognised and would still be prefixed.
                    url = baseURL + url;
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetAuthorizeToken().Message);
                    var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                    // Wait blocks until the response arrives; a failed request surfaces as an
                    // AggregateException, which the catch logs before returning null. The body is
                    // read before the status is checked but is dropped on failure.
                    var response = httpClient.PostAsync(url, stringContent);
                    response.Wait();
                    responseValue = response.Result.Content.ReadAsStringAsync().Result;
                    contentResponseMsg = response.Result;
                    if (!contentResponseMsg.IsSuccessStatusCode)
                    {
                        _logger.Error(MessageConstants.TranslatorNameInLog + "Failed to retrieve the API response");
                        return null;
                    }
                }


            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                return null;
            }
            return responseValue;
        }
        /// <summary>
        /// Uploads one file as XML multipart; on success returns the body, otherwise the error
        /// text, also in ErrorMsg: the service's, or the exception's message as {"Message": ...}.
        /// </summary>
        public string PostXMLCallService(string url, [FromBody] FileUpload file, out string ErrorMsg)
        {
            ErrorMsg = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(baseURL)) baseURL = db.GetConfigurations()?.FirstOrDefault()?.BaseUrl;
                var nclient = new RestClient(baseURL + url);
                // A Timeout of -1 lets RestSharp wait with no time limit.
                nclient.Timeout = -1;
                var nRequest = new RestRequest(Method.POST);
                nRequest.AddHeader("Authorization", "bearer " + GetAuthorizeToken().Message);
                nRequest.AddParameter("fileName", file.fileName);
                nRequest.AddParameter("mimeType", "application/xml");
                nRequest.AddFile("file", file.file);
                IRestResponse response = nclient.Execute(nRequest);

                // Only 201 Created counts as success; a 200 response, for example, is handled as
                // an error and its body returned as ErrorMsg.
                if (response.StatusCode == HttpStatusCode.Created)
                {
                    return response.Content;
                }
                else
                {
                    _logger.Error(MessageConstants.CommonErrorMessage + " :  " + response.Content);
                    ErrorMsg = response.Content;
                    // The error text is both returned and placed in ErrorMsg, so callers tell
                    // failure apart by a non-empty ErrorMsg, not by the return value.
                    return ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
                ErrorMsg = JsonConvert.SerializeObject(new { Message = ex.Message });
                return ErrorMsg;
            }
        }
        /// <summary>
        /// Returns the raw response; one with status InternalServerError when the call throws.
        /// </summary>
        public HttpResponseMessage PutCallService(string url, string content)
        {
            // The base URL is loaded and the url built outside the try, so errors here are not
            // turned into a 500 response.
            if (string.IsNullOrEmpty(baseURL)) baseURL = db.GetConfigurations()?.FirstOrDefault()?.BaseUrl;
            url = $"{baseURL}{url}";
            var contentResponseMsg = new HttpResponseMessage();

            try
            {
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetAuthorizeToken().Message);
                        var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                        Task<HttpResponseMessage> task = httpClient.PutAsync(url, stringContent);
                        task.Wait();

                        if (task != null)
                        {
                            contentResponseMsg = task.Result;
                        }
                        if (!contentResponseMsg.IsSuccessStatusCode)
                            _logger.Error(MessageConstants.TranslatorNameInLog + "Failed to retrieve the API response" + contentResponseMsg.Content?.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " Error message :  " + ex.Message);
                // Exceptions become a made-up 500 response, so callers can rely on
                // IsSuccessStatusCode whether the call failed remotely or locally.
                contentResponseMsg = new HttpResponseMessage(HttpStatusCode.InternalServerError);
            }
            return contentResponseMsg;
        }
        /// <summary>
        /// Returns "True" or "False", from bool.ToString(), for the response status, or null when
        /// the request throws.
        /// </summary>
        public string DeleteCallService(string url)
        {
            if (string.IsNullOrEmpty(baseURL)) baseURL = db.GetConfigurations()?.FirstOrDefault()?.BaseUrl;
            url = $"{baseURL}{url}";
            string output = null;
            try
            {
                using (HttpClient httpClient = new HttpClient())
                {
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GetAuthorizeToken().Message);
                    var response = httpClient.DeleteAsync(new Uri(url)).Result;
                    output = response.IsSuccessStatusCode.ToString();
                    if (!response.IsSuccessStatusCode)
                        _logger.Error(MessageConstants.TranslatorNameInLog + "Failed to retrieve the API response" + response.Content?.ToString());
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :  " + ex.Message);
            }
            return output;
        }

        /// <summary>
        /// Returns Status true with the access token in Message on HTTP 200, and Status false with
        /// the service's error_description on any other status. It returns an empty message, Status
        /// false and Message null, when no configuration row exists or anything throws, including a
        /// body that is not valid JSON.
        /// </summary>
        public DALDAVELStatusMessage GetAuthorizeToken()
        {
            DALDAVELStatusMessage statusMessage = new DALDAVELStatusMessage();
            try
            {
                DALDAVEL_DbContext dbContext = new DALDAVEL_DbContext();
                // Uses a new context, disposed once read, so it reads the current stored settings.
                var dbconfigs = dbContext.Configurations.FirstOrDefault();
                dbContext.Dispose();
                if (dbconfigs != null)
                {
                    // The token endpoint is the stored BaseUrl followed by /auth/token, so a
                    // BaseUrl ending in a slash gives a double slash.
                    var client = new RestClient(" " + dbconfigs.BaseUrl + "/auth/token");
                    client.Timeout = -1;
                    var request = new RestRequest(Method.POST);
                    AddHeader(dbconfigs, request);
                    IRestResponse response = client.Execute(request);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return new DALDAVELStatusMessage
                        {
                            Message = JsonConvert.DeserializeObject<GetTokenResponse>(response.Content).access_token,
                            Status = true
                        };
                    }
                    else
                    {
                        return new DALDAVELStatusMessage
                        {
                            Message = JsonConvert.DeserializeObject<StatusMessage>(response.Content).error_description,
                            Status = false
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + ":Error message :  " + ex.Message);
            }
            return statusMessage;
        }

        /// <summary>
        /// Sends the fields of an OAuth 2.0 password grant as a form-encoded body, taking the
        /// client and user credentials from the stored configuration row.
        /// </summary>
        private void AddHeader(Entity.DALDAVELConfigurations dbconfigs, RestRequest request)
        {
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("grant_type", "password");
            request.AddParameter("client_id", dbconfigs.ClientID);
            request.AddParameter("client_secret", dbconfigs.ClientSecret);
            request.AddParameter("username", dbconfigs.UserName);
            request.AddParameter("password", dbconfigs.Password);
        }

        /// <summary>
        /// async void: callers cannot await it or see its failures; a refusal and exceptions are
        /// only logged here.
        /// </summary>
        public async void UpdateStatusMarkAsCompleteCallService(string url, string projectId)
        {
            HttpResponseMessage contentResponseMsg = new HttpResponseMessage();
            string resMessage = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(baseURL))
                {
                    // Unlike the other helpers, a null from GetConfigurations throws here, and the
                    // call ends in the catch.
                    var configuration = db.GetConfigurations().FirstOrDefault();
                    if (configuration != null)
                    {
                        baseURL = configuration.BaseUrl;
                    }
                }
                url = url.Contains("https") ? url : $"{baseURL}{url}";
                using (HttpClient httpClient = new HttpClient())
                {
                    // The project ID is appended after a slash; for example, a path /projects and
                    // ID 7 become the base URL followed by /projects/7.
                    using (var request = new HttpRequestMessage(new HttpMethod("DELETE"), url + "/" + projectId))
                    {
                        // TryAddWithoutValidation adds the headers without checking their format.
                        request.Headers.TryAddWithoutValidation("Accept", "application/json");
                        request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + GetAuthorizeToken().Message);
                        contentResponseMsg = await httpClient.SendAsync(request);
                    }

                }
                // The body is read in both branches but only logged on failure; nothing is passed
                // back to the caller.
                if (contentResponseMsg.IsSuccessStatusCode)
                {
                    resMessage = await contentResponseMsg.Content.ReadAsStringAsync();
                }
                else
                {
                    resMessage = await contentResponseMsg.Content.ReadAsStringAsync();
                    _logger.Error(MessageConstants.TranslatorNameInLog + " :Error message :  " + resMessage);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(MessageConstants.TranslatorNameInLog + " :Error message :  " + ex.Message);
            }
        }

    }
}

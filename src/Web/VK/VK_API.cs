/*
 * Signs in to the VK API with a login and password and posts messages to the user's wall.
 * AuthAsync sends a password-grant GET to the token address from app settings, reads the token and
 * user id out of the reply into fields, and records the outcome in IsAuthorized. WhenPosted
 * refuses to run until that flag is true. It then POSTs the message form-encoded to wall.post,
 * with the stored token and API version in a query string built by POSTFormat and GetParameters.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using System.Configuration;

namespace Kindler.Web.VK
{
    public class VK_API : iWebServiceAuthorizator, iWallPoster
    {
        /// <summary>
        /// Set on every exit of AuthAsync and checked by WhenPosted; the public setter can change
        /// it without touching the stored token.
        /// </summary>
        bool _isAuthorized;
        public bool IsAuthorized
        {
            get { return _isAuthorized; }
            set { _isAuthorized = value; }
        }

        /// <summary>
        /// Авторизует пользователя.
        /// </summary>
        /// <param name="login">Логин пользователя</param>
        /// <param name="password">Пароль пользователя</param>
        /// <param name="accessFlags">Права доступа приложения</param>
        /// <returns>Удалось ли получить Access Token и UserID - данные, необходимые для работы с API.</returns>
        public async Task<bool> AuthAsync(string login, string password, params Enum[] accessFlags)
        {
            #region Contract
            Contract.Requires(!string.IsNullOrWhiteSpace(login));
            Contract.Requires(!string.IsNullOrWhiteSpace(password));
            #endregion

            // Login and password are URL-encoded; the scope text and the constructor values are
            // inserted as they are.
            string vkGetTokenRequest = ConfigurationManager.AppSettings["VkTokenAddress"] + string.Format("?grant_type=password&client_id={0}&client_secret={1}&username={2}&password={3}&scope={4}&v={5}",
                _clientID, _clientSecret, WebUtility.UrlEncode(login), WebUtility.UrlEncode(password), GetScope(accessFlags), _apiVersion);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(vkGetTokenRequest);
            request.Method = "GET";

            HttpWebResponse response = null;
            try
            {
                response = (HttpWebResponse)(await Task.Factory.FromAsync<WebResponse>(request.BeginGetResponse, request.EndGetResponse, null));
            }
            catch (WebException)
            {
                // HttpWebRequest reports error status codes as a WebException, so a rejected login
                // ends here.
                return IsAuthorized = false;
            }
            
            if (response.StatusCode == HttpStatusCode.OK)
            {
                string vkAuthorizeResponse;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    vkAuthorizeResponse = await reader.ReadToEndAsync();
                }

                if (GetAccessToken(vkAuthorizeResponse))
                {
                    return IsAuthorized = true;
                }
                else
                {
                    return IsAuthorized = false;
                }
            }

            return IsAuthorized = false;
        }

        /// <summary>
        /// Получает права приложения и формирует строку для отправки на сервер VK.
        /// </summary>
        /// <param name="accessFlags">Права доступа приложения</param>
        /// <returns></returns>
        string GetScope(Enum[] accessFlags)
        {
            StringBuilder result = new StringBuilder();
            // Joins the flags' ToString forms with ", ": for example, two flags Wall and Offline
            // give "Wall, Offline", and no flags give an empty scope.
            for (byte i = 0; i < accessFlags.Length; i++)
            {
                if (i == 0)
                    result.Append(string.Format("{0}", accessFlags[i]));
                else
                    result.Append(string.Format(", {0}", accessFlags[i]));
            }
            return result.ToString();
        }

        /// <summary>
        /// _accessToken and _userID are filled only by a successful GetAccessToken and stay null
        /// until then.
        /// </summary>
        string _clientID, _clientSecret, _apiVersion, _accessToken, _userID;

        /// <summary>
        /// The values are stored as given and are read only when requests are built.
        /// </summary>
        public VK_API(string clientID = "YOUR_CLIENT_ID", string clientSecret = "YOUR_CLIENT_SECRET", string apiVersion = "5.40")
        {
            _clientID = clientID;
            _clientSecret = clientSecret;
            _apiVersion = apiVersion;
        }

        public string AccessToken { get { return _accessToken; } }
        public string UserID { get { return _userID; } }

        /// <summary>
        /// Запись в стену пользователя
        /// </summary>
        /// <param name="message">Сообщение</param>
        public async Task<bool> WhenPosted(string message)
        {
            #region Contract
            Contract.Requires(!string.IsNullOrWhiteSpace(message));
            #endregion

            if (IsAuthorized)
            {
                // The token and version go in the URL; only the message travels in the body.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(POSTFormat("wall.post", 
                        new KeyValuePair<string, string>("access_token", _accessToken),
                        new KeyValuePair<string, string>("v", _apiVersion)));
                request.Method = "POST";
                request.Timeout = 10000;

                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must equal the UTF-8 byte count, not the character count, because
                // exactly these bytes are written below.
                var requestParameters = Encoding.UTF8.GetBytes("&message=" + WebUtility.UrlEncode(message));
                request.ContentLength = requestParameters.Length;
                using (var stream = await request.GetRequestStreamAsync())
                {
                    await stream.WriteAsync(requestParameters, 0, requestParameters.Length);
                }

                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)(await Task.Factory.FromAsync<WebResponse>(request.BeginGetResponse, request.EndGetResponse, null));
                }
                catch
                {
                    // Any failure to get the response, including a timeout or an error status,
                    // yields false rather than an exception.
                    return false;
                }

                string vkPostResponse;
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    vkPostResponse = await reader.ReadToEndAsync();
                }

                // Success is judged only by the absence of the substring "error" anywhere in the
                // body.
                if (vkPostResponse.Contains("error"))
                    return false;
                else
                    return true;
            }
            else
            {
                throw new System.InvalidOperationException("Authorization required.");
            }
        }

        /// <summary>
        /// Получает AccessToken и UserID из ответа VK.
        /// </summary>
        /// <param name="vkResponse">Ответ VK</param>
        /// <returns>Удалось ли получить AccessToken и UserID.</returns>
        bool GetAccessToken(string vkResponse)
        {
            // Any reply containing "error" counts as failure and leaves the previous token fields
            // untouched.
            if (vkResponse.Contains("error"))
            {
                return false;
            }
            else
            {
                // Depends on the field order of the JSON reply: for
                // {"access_token":"abc","expires_in":0,"user_id":123}, splitting on quotes gives
                // part 3 "abc" and part 8 ":123}", whose first and last characters are cut to
                // leave "123".
                var responseParts = vkResponse.Split('"');
                _accessToken = responseParts[3];
                _userID = responseParts[8].Substring(1, responseParts[8].Length - 2);
                return true;
            }
        }

        /// <summary>
        /// Форматирует запрос к API VK.
        /// </summary>
        /// <param name="methodName">Метод API</param>
        /// <param name="parameters">Параметры запроса</param>
        /// <returns>Запрос к API VK</returns>
        static string POSTFormat(string methodName, params KeyValuePair<string, string>[] parameters)
        {
            if (!parameters.IsNull())
            {
                // For example, method wall.post with access_token=T and v=5.40 gives
                // <VkApiAddress>wall.post?access_token=T&v=5.40; keys and values are not encoded
                // here.
                return string.Format("{0}{1}?{2}",
                    ConfigurationManager.AppSettings["VkApiAddress"],
                    methodName,
                    GetParameters(parameters));
            }
            else
                throw new Exception("access_token?");
        }

        /// <summary>
        /// Получает параметры запроса к API VK.
        /// </summary>
        /// <param name="parameters">Параметры запроса</param>
        /// <returns>Параметры запроса</returns>
        static string GetParameters(KeyValuePair<string, string>[] parameters)
        {
            StringBuilder Parameters = new StringBuilder();
            for (byte i = 0; i < parameters.Length; i++)
            {
                string key = parameters[i].Key;
                string value = parameters[i].Value;
                // The first pair is written without a leading ampersand, and every later pair with
                // one.
                if (i == 0)
                {
                    Parameters.AppendFormat("{0}={1}", key, value);
                }
                else
                {
                    Parameters.AppendFormat("&{0}={1}", key, value);
                }
            }
            return Parameters.ToString();
        }
    }
}

/*
 * Sends calls and other requests to a server's RESTful API over HTTPS and checks phone number
 * formats. Connection settings and the API token sit in static fields shared by all methods.
 * RestfulPost, RestfulGet and MakeCall each go through checkLogin first, which can open the
 * Setting dialog and fetch a token. They then call MakePost or MakeGet, which build the full URL
 * from server and attach the token header. Errors are reported through the static message fields
 * rather than exceptions.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace frsip_plugin_for_2016
{
    class frSIPManager
    {
        /// <summary>
        /// Set by RequestToken and MakeCall with the last failure text, or "Call Initiated" on a
        /// successful call.
        /// </summary>
        public static string MakeCall_ErrMsg;

        // check phone number format
        public static string CheckPhoneNumber(string number)
        {
            string normalNumber;

            if (Regex.Match(number, @"^[+]{0,1}[0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[(][0-9]{0,7}[)][0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[+][(][0-9]{1,7}[)][0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[(][+][0-9]{1,7}[)][0-9 -]*[0-9]$").Success == true)
            {
                normalNumber = number;
            }
            else
            {
                normalNumber = "";
            }

            return normalNumber;

        }

        // check phone number
        public static bool isSMSNumber(string number)
        {
            bool ret;

            if (Regex.Match(number, @"^[+][0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[(][0-9]{1,7}[)][0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[+][(][0-9]{1,7}[)][0-9 -]*[0-9]$").Success == true ||
                Regex.Match(number, @"^[(][+][0-9]{1,7}[)][0-9 -]*[0-9]$").Success == true)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;

        }

        /// <summary>
        /// Returns the MD5 of the input as 32 lowercase hex characters. The input bytes come from
        /// Encoding.Default, so non-ASCII text hashes according to that encoding.
        /// </summary>
        private static string GetMd5Hash(string input)
        {
            // Use input string to calculate MD5 hash
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.Default.GetBytes(input);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shared connection settings; an empty server, username or password makes checkLogin open
        /// the Setting dialog.
        /// </summary>
        static public string server = "";
        static public string username = "";
        static public string password = "";
        /// <summary>
        /// An empty token means none has been obtained. MakeGet and MakePost send the header only
        /// when this is non-empty.
        /// </summary>
        static public string token = "";
        public static string RestfulErrMsg = "";


        /// <summary>
        /// Posts the username, a double MD5 of the password with a fixed suffix, and the value from
        /// Storage.Encrypt to the token endpoint. On success it stores the returned token. The body
        /// is parsed as JSON before the status is checked, so a non-JSON reply or a missing
        /// "success" key throws. That exception is caught, and its message lands in
        /// MakeCall_ErrMsg.
        /// </summary>
        public static bool RequestToken()
        {
            //request token first
            string url = "/RESTful/index.php/v1//post/api/token/request";
            string passStr = GetMd5Hash(GetMd5Hash(password) + "@taldaro");
            string res = "username=" + WebUtility.UrlEncode(username) + "&data=" + passStr + "&" + "res=" + WebUtility.UrlEncode(Storage.Encrypt(Storage.password, password));

            try
            {
                using HttpWebResponse resp = MakePost(url, res);
                string jsonStr = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                JObject jsonObj = JObject.Parse(jsonStr);
                if (resp.StatusCode != HttpStatusCode.OK)
                {
                    MakeCall_ErrMsg = "Http request fail: code:" + resp.StatusCode.ToString();
                    return false;
                }

                // A JSON boolean true converts to the string "True", so this matches only a real
                // true value.
                if (jsonObj["success"].ToString() == "True")
                {
                    token = jsonObj["token"].ToString();
                    return true;
                }
                MakeCall_ErrMsg = "Request token fail:" + jsonStr;
                return false;
            }
            catch (Exception ex)
            {
                MakeCall_ErrMsg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the header straight into the WebHeaderCollection's non-public InnerCollection,
        /// found by reflection. If that property is not found, nothing is set and no error is
        /// raised.
        /// </summary>
        public static void SetHeaderValue(WebHeaderCollection header, string name, string value)
        {
            var property = typeof(WebHeaderCollection).GetProperty("InnerCollection", BindingFlags.Instance | BindingFlags.NonPublic);
            if (property != null)
            {
                var collection = property.GetValue(header, null) as NameValueCollection;
                collection[name] = value;
            }
        }


        /// <summary>
        /// Shows the modal Setting dialog if any setting is empty but does not check them again
        /// afterwards. It then tries to get a token at most twice and returns false only if both
        /// attempts fail. Once a token is held, no request is made.
        /// </summary>
        public static bool checkLogin()
        {
            if (server == "" || username == "" || password == "") //need input configuration first
            {
                Setting f = new Setting();
                f.ShowDialog();
            }

            if (token == "")
            {
                //request token first
                if (RequestToken() == false)
                {
                    if (RequestToken() == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static string RestfulPost(string url, string para)
        {
            // A login failure returns "" without touching RestfulErrMsg; the reason is in
            // MakeCall_ErrMsg.
            if (checkLogin() == false)
            {
                return "";
            }

            RestfulErrMsg = "";
            try
            {
                using HttpWebResponse resp = MakePost(url, para);

                if (resp.StatusCode != HttpStatusCode.OK)
                {
                    RestfulErrMsg = "Http request fail: code:" + resp.StatusCode.ToString();
                }
                return new StreamReader(resp.GetResponseStream()).ReadToEnd();
            }
            catch (Exception ex)
            {
                RestfulErrMsg = ex.Message;
                // For an HTTP error with a response, the server's error body is returned instead
                // of "", so callers get text either way and must check RestfulErrMsg.
                if (ex is WebException && (ex as WebException).Response != null)
                {
                    using (var stream = (ex as WebException).Response)
                    {
                        string err = "";
                        using (var data = stream.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            err = reader.ReadToEnd();
                        }
                        return err;
                    }
                }


                return "";
            }

        }

        /// <summary>
        /// Adds a "_dc" Unix-seconds query value to vary each URL, joined with '?' or '&amp;'
        /// depending on the url. The para text is appended after it, so it should start with
        /// '&amp;'. For example, url "/x" and para "&amp;a=1" give "/x?_dc=123&amp;a=1".
        /// </summary>
        public static string RestfulGet(string url, string para)
        {
            string s = "";
            try
            {
                if (checkLogin() == false)
                {
                    return "";
                }

                string datenow = "_dc=" + DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                if (url.Contains("?"))
                {
                    datenow = "&" + datenow;
                }
                else
                {
                    datenow = "?" + datenow;
                }
                HttpWebResponse resp = MakeGet(url, datenow + para);
                using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                {
                    s = sr.ReadToEnd();
                }
                return s;
            }
            catch (Exception ex)
            {
                RestfulErrMsg = ex.Message;
                if (ex is WebException && (ex as WebException).Response != null)
                {
                    using (var stream = (ex as WebException).Response)
                    {
                        string err = "";
                        using (var data = stream.GetResponseStream())
                        using (var reader = new StreamReader(data))
                        {
                            err = reader.ReadToEnd();
                        }
                        return err;
                    }
                }

                return "";
            }

        }

        public static HttpWebResponse MakeGet(string url, string para)
        {
            string s;
            if (server.StartsWith("http://") || server.StartsWith("https://"))
            {
                s = server;
            }
            else
            {
                s = "https://" + server;
            }
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(s + url + para);

            // Sets the process-wide protocol to TLS 1.2 before the request is sent, so it affects
            // all later connections.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            req.Method = "GET";

            if (token != "")
            {
                SetHeaderValue(req.Headers, "X-frSIP-API-Token", token);
            }


            // GetResponse throws WebException for error status codes, which the callers' catch
            // blocks turn into error text.
            return (HttpWebResponse)req.GetResponse();
        }

        public static HttpWebResponse MakePost(string url, string postdata)
        {
            string s;
            if (server.StartsWith("http://") || server.StartsWith("https://")) {
                s = server;
            } else
            {
                s = "https://" + server;
            }

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(s + url);

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // ASCII bytes suffice because callers URL-encode their values. The length must be set
            // before GetRequestStream is opened.
            byte[] byteArray = Encoding.ASCII.GetBytes(postdata);
            req.ContentLength = byteArray.Length;
            if (token != "")
            {
                SetHeaderValue(req.Headers, "X-frSIP-API-Token", token);
            }
            using (Stream dataStream = req.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
            }

            return (HttpWebResponse)req.GetResponse();
        }

        /// <summary>
        /// Posts the callee number, URL-encoded, to the call endpoint after making sure a token
        /// exists. It returns true only when the reply's "success" is true, and sets
        /// MakeCall_ErrMsg in every outcome except a failed login.
        /// </summary>
        public static bool MakeCall(string calleeNumber)
        {
            if (checkLogin() == false)
            {
                return false;
            }
            else
            {
                try
                {
                    string url = "/RESTful/index.php/v1//post/frsipswitchboard/call/make";
                    string parameters = "to=" + WebUtility.UrlEncode(calleeNumber);

                    using HttpWebResponse resp = MakePost(url, parameters);

                    if (resp.StatusCode != HttpStatusCode.OK)
                    {
                        MakeCall_ErrMsg = "Http request fail: code:" + resp.StatusCode.ToString();
                        return false;
                    }
                    string jsonStr = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                    JObject jsonObj = JObject.Parse(jsonStr);
                    if (jsonObj["success"].ToString() == "True")
                    {
                        MakeCall_ErrMsg = "Call Initiated";
                        return true;
                    }

                    MakeCall_ErrMsg = "Make call fail:" + jsonStr;
                    return false;
                }
                catch (Exception ex)
                {
                    MakeCall_ErrMsg = ex.Message;
                    return false;
                }
            }

        }


    }

}

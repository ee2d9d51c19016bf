/*
 * Wraps HttpWebRequest for a caller that fetches pages, saves responses to disk and posts
 * multipart file uploads. Per-instance settings such as proxy, timeout, referer and user agent,
 * and a cookie container, are applied to every request this instance creates. Each public transfer
 * method first clears the error state and builds its request through create_request; on failure it
 * returns an empty string and leaves the details in Error. download_file and Upload report
 * percentage progress through EchangeProc and check Stop after each chunk, so setting Stop ends
 * the copy. A static DES helper pair turns strings into Base64 ciphertext and back.
 */
using System;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Specialized;

namespace Multi_Lang_Blaster.Misc
{
    public class Download
    {
        
        /// <summary>
        /// Raised with a whole percentage (0 to 100) when the progress of download_file or Upload
        /// changes; handlers run synchronously on the thread doing the transfer.
        /// </summary>
        public event ChangeProc EchangeProc;
        public delegate void ChangeProc(int proc);
        
        public double ResponseTime = 0;
        public string Error = "";
        /// <summary>
        /// Set by download from the Location header of the last response, or of the error response.
        /// It is null when that header is absent.
        /// </summary>
        public string Location = "";
        /// <summary>
        /// Name of the status of the last successful download, such as OK. ResetVars does not clear
        /// it, so it keeps its old value after a failed call.
        /// </summary>
        public string ResponseStatus = "";

        public bool isTranslate = false;
        public bool AutoRedirect = true;
        
        public string Referer = "";
        private NameValueCollection Headers = new NameValueCollection();

        public WebProxy Proxy = null;
        public CookieCollection ResponseCookies = null;
        /// <summary>
        /// Milliseconds; create_request applies it to both the response time-out and the stream
        /// read/write time-out.
        /// </summary>
        public int Timeout = 15000; //15 secs

        public string UserAgent = "Mozilla/5.0 (Windows NT 6.3; WOW64; rv:36.0) Gecko/20100101 Firefox/36.0";
        
        /// <summary>
        /// Checked after each chunk by download_file and Upload. ResetVars clears it at the start
        /// of every call, so it only takes effect when set while a transfer runs.
        /// </summary>
        public bool Stop = false;
        /// <summary>
        /// Shared by every request this instance creates, so cookies set by one response are sent
        /// on later calls.
        /// </summary>
        public CookieContainer myContainer = new CookieContainer();

        // When set, every request goes to this address instead, the original host as the first
        // path segment: scheme://host/path?query becomes <BLASTER_SERVICE_URL>/host/path?query.
        private static readonly string ServiceUrl = Environment.GetEnvironmentVariable("BLASTER_SERVICE_URL");

        public Download(int timeout = 15000, WebProxy proxy = null)
        {
            Timeout = timeout;
            Proxy = proxy;
        }

        private HttpWebRequest create_request(string url)
        {
            if (!string.IsNullOrEmpty(ServiceUrl))
            {
                Uri original = new Uri(url);
                url = ServiceUrl.TrimEnd('/') + "/" + original.Host + original.PathAndQuery;
            }
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.CookieContainer = myContainer;
            req.Proxy = Proxy;
            req.Timeout = Timeout;
            req.ReadWriteTimeout = Timeout;
            req.Referer = Referer;
            req.UserAgent = UserAgent;

            // Each name in Headers is copied with its value; a name holding several values arrives
            // as one comma-joined string from the indexer.
            foreach (var header in Headers)
                req.Headers.Add((string)header, Headers[(string)header]);

            return req;
        }
             

        /// <summary>
        /// DES in ECB mode with zero padding, keyed with the UTF-8 bytes of a fixed literal. The
        /// UTF-8 input is padded to a multiple of 8 bytes and the ciphertext is returned as Base64;
        /// Decrypt reverses this.
        /// </summary>
        public static string Encrypt(string strString)
        {
            System.Security.Cryptography.DESCryptoServiceProvider desCrypt = new System.Security.Cryptography.DESCryptoServiceProvider();
            desCrypt.Key = Encoding.UTF8.GetBytes("CHANGEME");
            desCrypt.Mode = System.Security.Cryptography.CipherMode.ECB;
            desCrypt.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            System.Security.Cryptography.ICryptoTransform desEncrypt = desCrypt.CreateEncryptor();
            byte[] dataByteArray = Encoding.UTF8.GetBytes(strString);
            return Convert.ToBase64String(desEncrypt.TransformFinalBlock(dataByteArray, 0, dataByteArray.Length));
        }

        /// <summary>
        /// Input must be Base64 produced by Encrypt; a FormatException or CryptographicException
        /// reaches the caller because nothing is caught here.
        /// </summary>
        public static string Decrypt(string strString)
        {
            System.Security.Cryptography.DESCryptoServiceProvider desCrypt = new System.Security.Cryptography.DESCryptoServiceProvider();
            desCrypt.Key = Encoding.UTF8.GetBytes("CHANGEME");
            desCrypt.Mode = System.Security.Cryptography.CipherMode.ECB;
            desCrypt.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            System.Security.Cryptography.ICryptoTransform desEncrypt = desCrypt.CreateDecryptor();
            byte[] dataByteArray = Convert.FromBase64String(strString);
            return ASCIIEncoding.UTF8.GetString(desEncrypt.TransformFinalBlock(dataByteArray, 0, dataByteArray.Length));
        }

        //reset essential variables for a new download
        private void ResetVars()
        {
            Stop = false;
            Error = "";
            ResponseCookies = null;
        }

        /// <summary>
        /// Streams the response of url into file, which is created or overwritten. Returns "good"
        /// on success. On failure it returns "" with Error holding the exception text, and on Stop
        /// it returns ""; in both cases it first tries to delete the partial file. Redirects are
        /// always followed here, whatever AutoRedirect says.
        /// </summary>
        public string download_file(string url, string data, bool post, string file)
        {
            ResetVars();

            try
            {
                HttpWebRequest req = create_request(url);

                req.CookieContainer = myContainer;

                req.Accept = "text/html, application/xml;q=0.9, application/xhtml+xml, image/png, image/webp, image/jpeg, image/gif, image/x-xbitmap, */*;q=0.1";
                if (post == true)
                {
                    // Turns off the Expect: 100-continue handshake for this host's service point
                    // so the body is sent at once.
                    req.ServicePoint.Expect100Continue = false;

                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.AllowAutoRedirect = true;
                    req.KeepAlive = true;
                }
                else
                {
                    req.AllowAutoRedirect = true;
                    req.Method = "GET";
                    req.KeepAlive = true;
                }

                //save post data
                if (post == true)
                {
                    // The body is sent as the UTF-8 bytes of data as given, so it must already be
                    // form-urlencoded.
                    byte[] PostDataBytes = ASCIIEncoding.UTF8.GetBytes(data);
                    req.ContentLength = PostDataBytes.Length;
                    using (Stream ReqStream = req.GetRequestStream())
                    {
                        ReqStream.Write(PostDataBytes, 0, PostDataBytes.Length);
                    }
                }

                // GetResponse throws WebException for error statuses, which sends control to the
                // catch that deletes the file.
                using (HttpWebResponse Response = (HttpWebResponse)req.GetResponse())
                    using (Stream stream = Response.GetResponseStream())
                    {
                        using (FileStream fs = new FileStream(file, FileMode.Create))
                        {
                            // Copied in 10,000-byte chunks; the final read returns 0, writes
                            // nothing and ends the do-while.
                            byte[] buffer = new byte[10000];
                            int last_proc = 0;
                            int bytesRead = 0;

                            do
                            {
                                bytesRead = stream.Read(buffer, 0, buffer.Length);
                                fs.Write(buffer, 0, bytesRead);

                                // Without a known, non-zero length there is no share to report.
                                int prc = Response.ContentLength > 0 ? (int)(100 * (fs.Length) / Response.ContentLength) : last_proc;
                                // Example: with ContentLength 50,000 and fs.Length 20,000 after
                                // two chunks, 100 * 20,000 / 50,000 = 20. The event fires only
                                // when this whole percentage changes, so it fires at most about
                                // 100 times per file.
                                if (prc != last_proc)
                                {
                                    last_proc = prc;
                                    if (EchangeProc != null)
                                    {
                                        EchangeProc(last_proc);
                                    }
                                }

                                // Stop ends the copy early; the using blocks close the file before
                                // the check after the try deletes it.
                                if (Stop == true)
                                {
                                    break;
                                }
                            } while (bytesRead > 0);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Deletion errors are ignored so that Error keeps the original exception.
                try { File.Delete(file); }
                catch (Exception e) { }

                Error = ex.ToString();
                return "";
            }

            if (Stop == true)
            {
                try { File.Delete(file); }
                catch (Exception e) { }

                return "";
            }

            // Callers comparing with "" treat both failure and Stop as no file.
            return "good";
        }

        /// <summary>
        /// Accepts a server certificate only when the platform reported no SSL policy errors, such
        /// as a name mismatch or an untrusted chain.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Returns the response body as text. On any failure it returns "", with Error set to the
        /// server's error body when there is one and otherwise to the exception message. POST sends
        /// data as form-urlencoded; GET adds browser-like Accept and Accept-Language headers.
        /// AutoRedirect decides whether 3xx responses are followed; when it is false, the target
        /// can be read from Location afterwards.
        /// </summary>
        public string download(string url, string data = "", bool post = false)
        {
            ResetVars();
            string result = "";
            Location = "";
            try
            {

                // Process-wide setting: it affects every later HttpWebRequest, not just this one.
                ServicePointManager.Expect100Continue = false;

                HttpWebRequest req = create_request(url);
                req.Headers.Add(HttpRequestHeader.AcceptCharset, "UTF-8");
                 // The handler is added to the process-wide callback on every call, and it accepts
                 // a certificate only when there are no policy errors.
                 ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;

                if (post == true)
                {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.AllowAutoRedirect = AutoRedirect;
                    req.KeepAlive = true;
                }
                else
                {
                    req.Method = "GET";
                    req.AllowAutoRedirect = AutoRedirect;
                    req.KeepAlive = true;
                    req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
                    req.Headers.Add("Accept-Language", "en-US,en;q=0.5");
                }

                //save post data
                if (post == true)
                {
                    byte[] PostDataBytes = ASCIIEncoding.UTF8.GetBytes(data);
                    req.ContentLength = PostDataBytes.Length;
                    using (Stream ReqStream = req.GetRequestStream())
                    {
                        ReqStream.Write(PostDataBytes, 0, PostDataBytes.Length);
                    }
                }

                using (HttpWebResponse Response = (HttpWebResponse)req.GetResponse())
                {
                    try
                    {
                        ResponseStatus = Response.StatusCode.ToString();
                    }
                    catch (Exception e)
                    { }

                    try
                    {
                        Location = Response.Headers["Location"];
                    }
                    catch (Exception e)
                    { }

                    using (var streamResponse = Response.GetResponseStream())
                    {
                        // StreamReader picks the encoding from a byte-order mark and otherwise
                        // uses UTF-8; the response's charset header is not consulted.
                        using (StreamReader streamReader = new StreamReader(streamResponse))
                        {
                            result = streamReader.ReadToEnd();
                            ResponseCookies = Response.Cookies;

                            // A successful empty body becomes a single space so that callers can
                            // tell it from the "" returned on failure.
                            if (result == "") result = " ";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure with no HTTP response, or one that is not a WebException, throws here
                // on the null; that exception is caught, and Error falls back to the message
                // below.
                try
                {
                    try { Location = (ex as WebException).Response.Headers["Location"]; }
                    catch (Exception e) { }

                    using (StreamReader reader = new StreamReader((ex as WebException).Response.GetResponseStream()))
                    {
                        this.Error = reader.ReadToEnd();
                    }
                }
                catch (Exception e)
                { }

                if (Error == "") Error = ex.Message;

                return "";
            }

            return result;
        }
        
        //uploads the file to the supplied URL. Returns server response
        public string Upload(string url, string files, NameValueCollection nvc, string FileIDName)
        {
            // Sends a multipart/form-data POST with each nvc entry as a text field, followed by
            // files as a part named FileIDName. Returns the server's body. It returns "" when the
            // server answered with an error status (Error then holds its body) or on any other
            // exception (Error then holds its text).
            ResetVars();

            try
            {
                string response = "";

                // The boundary is a run of dashes followed by the current tick count in hex, so it
                // differs per call.
                string boundary = "----------------------------" +
                    DateTime.Now.Ticks.ToString("x");

                HttpWebRequest request = create_request(url); 

                request.ContentType = "multipart/form-data; boundary=" + boundary;
                request.Method = "POST";
                request.KeepAlive = true;
                // Upload sets its own very long time-outs here, overriding Timeout while the body
                // is sent.
                request.Timeout = 998889999;
                request.ReadWriteTimeout = 998999899;

                // Everything before the file bytes is assembled in memory first so that its length
                // is known for ContentLength.
                Stream memStream = new MemoryStream();

                byte[] b1 = System.Text.Encoding.ASCII.GetBytes(
                    "\r\n--" + boundary + "\r\n");
                byte[] b2 = System.Text.Encoding.ASCII.GetBytes(
                    "\r\n--" + boundary + "--\r\n");

                // Each field starts with CRLF and a delimiter line, so the body begins with CRLF
                // before the first boundary; the field value follows the blank line.
                string formdataTemplate = "\r\n--" + boundary +
                    "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}";

                foreach (string key in nvc.Keys)
                {
                    string formitem = string.Format(formdataTemplate, key, nvc[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    memStream.Write(formitembytes, 0, formitembytes.Length);
                }

                // b1 opens the file part; b2 later closes the whole body with the terminating
                // --boundary-- line.
                memStream.Write(b1, 0, b1.Length);

                string contentType = GetContentType(files);

                string headerTemplate =
                    "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n" + "Content-Type: " + contentType + "\r\n\r\n";

                string header = string.Format(headerTemplate, FileIDName, Path.GetFileName(files));
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                memStream.Write(headerbytes, 0, headerbytes.Length);

                memStream.Position = 0;
                byte[] tempBuffer = new byte[memStream.Length];
                memStream.Read(tempBuffer, 0, tempBuffer.Length);
                memStream.Close();

                using (FileStream fileStream = new FileStream(files, FileMode.Open, FileAccess.Read))
                {

                    // ContentLength is the prefix plus the file plus the trailer. With a 300-byte
                    // prefix and a 20,000-byte file, it is 20,300 plus the length of b2.
                    request.ContentLength = tempBuffer.Length + b2.Length + fileStream.Length;

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.WriteTimeout = 998999899;
                        requestStream.Write(tempBuffer, 0, tempBuffer.Length);

                        int bytesRead = 0;
                        // Starting at -1 makes the first chunk always report, even at 0%. An empty
                        // file never enters the loop and reports nothing.
                        int proc = -1;
                        long copiedBytes = 0;
                        byte[] buffer = new byte[10240];

                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            copiedBytes += bytesRead;
                            requestStream.Write(buffer, 0, bytesRead);

                            // Example: 5,120 of 20,480 bytes copied gives 25; the cap keeps the
                            // value at most 100.
                            int nproc = (int)((float)copiedBytes * 100.0 / (float)fileStream.Length);
                            if (nproc > 100) nproc = 100;
                            if (proc != nproc && EchangeProc != null)
                            {
                                EchangeProc(nproc);
                                proc = nproc;
                            }

                            if (Stop == true)
                            {
                                break;
                            }
                        }

                        requestStream.Write(b2, 0, b2.Length);
                        requestStream.Flush();
                    }
                }
                try
                {
                    using (WebResponse webResponse = request.GetResponse())
                    {
                        using (System.IO.Stream responseStream = webResponse.GetResponseStream())
                        {
                            // Timeout from the instance applies only here, to reading the reply.
                            responseStream.ReadTimeout = Timeout;
                            responseStream.WriteTimeout = Timeout;

                            using (StreamReader responseReader = new StreamReader(responseStream))
                            {
                                response = responseReader.ReadToEnd();
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    // A time-out or an unknown host brings no response: the outer catch keeps it.
                    if (ex.Response == null) throw;
                    // An error status from the server is not rethrown: its body goes to Error, and
                    // Upload still returns the empty response.
                    using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        this.Error = reader.ReadToEnd();
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                this.Error = ex.ToString();
                return "";
            }
        }

        /// <summary>
        /// Looks up the lower-cased extension's Content Type value under HKEY_CLASSES_ROOT, so the
        /// result depends on the Windows machine. Extensions with no such value fall back to
        /// application/octet-stream.
        /// </summary>
        private string GetContentType(string fileName)
        {
            string ContentType = "application/octet-stream";

            string fileExtension = System.IO.Path.GetExtension(fileName).ToLower();
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(fileExtension))
                if (registryKey != null && registryKey.GetValue("Content Type") != null)
                    ContentType = registryKey.GetValue("Content Type").ToString();
            return ContentType;

        }
    }
}

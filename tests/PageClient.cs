/*
 * Plays a browser against the running site for the integration tests. One HttpClient with a cookie
 * container keeps the session between calls, and Send stores each response as Html, Url, Response
 * and Body. PostBack builds its form from the hidden fields of the last page and posts it to that
 * page's URL, so a Get must come before it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace BackOffice.Tests
{
    /// <summary>Drives the running site as a browser does: GET a page, then post it back with its hidden fields.</summary>
    public class PageClient
    {
        public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/";

        readonly HttpClient http;
        public string Html { get; private set; }
        public string Url { get; private set; }
        public HttpResponseMessage Response { get; private set; }
        public byte[] Body { get; private set; }

        public PageClient()
        {
            // The cookie container carries the sign-in cookie from SignIn to every later request
            // of this client; redirects are followed.
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true };
            http = new HttpClient(handler) { BaseAddress = new Uri(Site), Timeout = TimeSpan.FromMinutes(3) };
        }

        /// <summary>Signs in through Login.aspx (the seeded administrator unless told otherwise).</summary>
        public PageClient SignIn(string user = "admin", string password = "admin")
        {
            // The login page is fetched first so that its hidden fields go back with the
            // credentials.
            Get("Login.aspx");
            PostBack(new Dictionary<string, string> { { "txtUserName", user }, { "txtPassword", password } }, button: "btnLogin");
            return this;
        }

        public string Get(string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, path));
        }

        /// <summary>Posts the current page back: its hidden fields, the given fields, and the event target or button.</summary>
        public string PostBack(IDictionary<string, string> fields = null, string eventTarget = null, string eventArgument = null,
            string button = null, IDictionary<string, (string name, byte[] data)> files = null)
        {
            // Merge order sets precedence: page hidden fields, then event target and argument,
            // then the button, then the caller's fields, so a later entry with the same name
            // replaces an earlier one; button "btnLogin" adds btnLogin=x.
            var form = HiddenFields(Html);
            form["__EVENTTARGET"] = eventTarget ?? "";
            form["__EVENTARGUMENT"] = eventArgument ?? "";
            if (button != null) form[button] = "x";
            if (fields != null) foreach (var f in fields) form[f.Key] = f.Value;
            HttpContent content;
            // With files, every form field and each file go into one multipart body, the
            // dictionary key as field name and the tuple's name as file name.
            if (files == null)
                content = new FormUrlEncodedContent(form);
            else
            {
                var multi = new MultipartFormDataContent();
                foreach (var f in form) multi.Add(new StringContent(f.Value), f.Key);
                foreach (var f in files) multi.Add(new ByteArrayContent(f.Value.data), f.Key, f.Value.name);
                content = multi;
            }
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = content });
        }

        string Send(HttpRequestMessage request)
        {
            // After redirects the response's request URI is the last one, so a later PostBack
            // targets the page actually shown.
            Response = http.SendAsync(request).GetAwaiter().GetResult();
            Body = Response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            Url = Response.RequestMessage.RequestUri.ToString();
            Html = System.Text.Encoding.UTF8.GetString(Body);
            return Html;
        }

        public static Dictionary<string, string> HiddenFields(string html)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html ?? "", "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
            {
                var name = Regex.Match(m.Value, "name=\"([^\"]*)\"");
                var value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                // A tag without a value attribute stores an empty string, since a failed match's
                // group value is empty; value="a&amp;b" yields a&b.
                if (name.Success) form[name.Groups[1].Value] = WebUtility.HtmlDecode(value.Groups[1].Value);
            }
            return form;
        }
    }
}

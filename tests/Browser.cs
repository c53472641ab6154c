/*
 * Drives the web application over HTTP as a browser would, so tests can check markup, redirects
 * and mail. A Browser sends Basic authentication with its account on every request, keeps its own
 * cookies, and never follows redirects, so a test sees each 302 and its Location. Post rebuilds a
 * form from the markup of an earlier Page with Fields, lays the typed values and the clicked
 * control over it, and sends it to the form's action, resolved against that page's URL. Mail reads
 * the messages the SMTP server stored as files under the "new" folder of a Maildir, and can stop
 * and restart that server around an action.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace SiteProjects.Tests
{
    /// <summary>A page as the browser got it: status, redirect target and markup.</summary>
    public class Page
    {
        /// <summary>
        /// The address requested; Post resolves a relative form action against it.
        /// </summary>
        public Uri Url;
        /// <summary>
        /// Error statuses are kept too, because Send takes the response out of the WebException.
        /// </summary>
        public int Status;
        /// <summary>
        /// Null when the response has no Location header.
        /// </summary>
        public string Location;
        public string Html;
        /// <summary>
        /// The raw bytes, for binary downloads such as a zip archive.
        /// </summary>
        public byte[] Body;
    }

    /// <summary>
    /// A browser signed in as one seeded account: it gets pages, and posts a page's form back with its fields,
    /// the values typed in, and the clicked button, as a browser does.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// Can be overridden with SITE_URL; Get resolves paths against it.
        /// </summary>
        public static readonly string Site = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080";
        readonly string account;
        /// <summary>
        /// Each Browser has its own container, so session cookies persist per account and are not
        /// shared between accounts.
        /// </summary>
        readonly CookieContainer cookies = new CookieContainer();

        public Browser(string account) { this.account = account; }

        /// <summary>
        /// A full URL, such as a Location value, replaces Site entirely, so a test can get a
        /// redirect target as it is.
        /// </summary>
        public Page Get(string path) { return Send(new Uri(new Uri(Site), path), null); }

        /// <summary>Posts the page's form; button is the name of an image button, or the target of a postback link.</summary>
        public Page Post(Page page, string button, Dictionary<string, string> values = null, string argument = "")
        {
            // Starts from what the page would submit unchanged, so hidden fields such as view
            // state go with the post.
            Dictionary<string, string> fields = Fields(page.Html);
            foreach (KeyValuePair<string, string> v in values ?? new Dictionary<string, string>()) fields[v.Key] = v.Value;
            // The markup decides how the button is sent: an image button sends its click
            // coordinates as name.x and name.y. The pattern needs type written right before name.
            if (Regex.IsMatch(page.Html, "<input type=\"image\" name=\"" + Regex.Escape(button) + "\""))
            {
                fields[button + ".x"] = "1";
                fields[button + ".y"] = "1";
            }
            else if (Regex.IsMatch(page.Html, "<input type=\"submit\" name=\"" + Regex.Escape(button) + "\""))
                fields[button] = "x";
            else
            {
                // Anything else is treated as a postback link, whose target and argument ASP.NET
                // reads from these fields; a grid pager, for example, gets "Page$2".
                fields["__EVENTTARGET"] = button;
                fields["__EVENTARGUMENT"] = argument;
            }
            // Decoded because the markup writes '&' as "&amp;". With no form the match is empty,
            // and the post goes to page.Url itself.
            string action = HttpUtility.HtmlDecode(Regex.Match(page.Html, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value);
            string body = string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
            return Send(new Uri(page.Url, action), body);
        }

        Page Send(Uri url, string form)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.AllowAutoRedirect = false;
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            // The server takes only the part before ':', so "any" is just filler for the password.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(account + ":any"));
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] data = Encoding.UTF8.GetBytes(form);
                using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            // A status of 400 or more raises a WebException that carries the response, and it is
            // kept; a timeout or a refused connection has no response and propagates.
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
            using (response)
            using (MemoryStream body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                return new Page { Url = url, Status = (int)response.StatusCode, Location = response.Headers["Location"], Body = body.ToArray(), Html = Encoding.UTF8.GetString(body.ToArray()) };
            }
        }

        /// <summary>The fields a browser sends: hidden and text inputs, checked boxes, text areas, selected options.</summary>
        static Dictionary<string, string> Fields(string html)
        {
            // A later field with the same name overwrites an earlier one, so only the last value
            // of a repeated name is sent.
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(html, "<input [^>]*>"))
            {
                string type = Attribute(input.Value, "type"), name = Attribute(input.Value, "name");
                // Skips unnamed inputs, every button (Post adds only the clicked one) and boxes
                // that are not checked. The "checked" test is a substring search over the whole
                // tag.
                if (name == null || type == "image" || type == "submit" || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked"))) continue;
                // A checked box with no value sends "on", as browsers do.
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            // Drops one leading line break after the opening tag, as HTML parsing does.
            foreach (Match area in Regex.Matches(html, "<textarea [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[HttpUtility.HtmlDecode(area.Groups[1].Value)] = HttpUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (Match select in Regex.Matches(html, "<select [^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                MatchCollection options = Regex.Matches(select.Groups[2].Value, "<option [^>]*>");
                // Falls back to the first option, as a browser does when none is selected; a
                // select with no options is left out.
                Match chosen = options.Cast<Match>().FirstOrDefault(o => o.Value.Contains("selected")) ?? options.Cast<Match>().FirstOrDefault();
                if (chosen != null) fields[HttpUtility.HtmlDecode(select.Groups[1].Value)] = Attribute(chosen.Value, "value");
            }
            return fields;
        }

        static string Attribute(string tag, string name)
        {
            // The required whitespace keeps "type" from matching inside "data-type". Only
            // double-quoted values are found, and a missing attribute gives null.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    /// <summary>A mail that the mail server stored in the Maildir.</summary>
    public class Mail
    {
        public string To, Subject, Body;

        /// <summary>
        /// Defaults to a "mail" folder one level above the test binaries.
        /// </summary>
        static readonly string dir = Environment.GetEnvironmentVariable("MAIL_DIR")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "mail");

        /// <summary>The mails with this subject, waiting up to 15 seconds for the number expected (none: no wait).</summary>
        public static List<Mail> WithSubject(string subject, int expected = 1)
        {
            List<Mail> found = new List<Mail>();
            // Reads at least once, then up to 30 reads 500 ms apart (about 15 s) until the
            // expected count is reached. For example, a mail stored after 2 s is found on the
            // fifth read.
            for (int i = 0; i == 0 || (i < 30 && found.Count < expected); i++)
            {
                if (i > 0) Thread.Sleep(500);
                // Rereads every file on each pass and keeps only exact matches on the decoded
                // subject.
                found = Directory.GetFiles(Path.Combine(dir, "new")).Select(f => Parse(File.ReadAllText(f))).Where(m => m.Subject == subject).ToList();
            }
            return found;
        }

        static Mail Parse(string raw)
        {
            // The headers end at the first blank line, so the stored file must use bare '\n' line
            // endings.
            int split = raw.IndexOf("\n\n", StringComparison.Ordinal);
            // Unfolds continuation lines so that each header sits on one line.
            string headers = Regex.Replace(raw.Substring(0, split), "\n[ \t]+", " ");
            string body = raw.Substring(split + 2);
            // Gives "" for a missing header. The name is matched without regard to case, and the
            // first match wins.
            Func<string, string> header = name => Regex.Match(headers, "^" + name + ": (.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            string encoding = header("Content-Transfer-Encoding").ToLowerInvariant();
            // Other transfer encodings, such as 7bit, leave the body as stored.
            if (encoding == "base64") body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\n", "")));
            else if (encoding == "quoted-printable") body = QuotedPrintable(body);
            return new Mail { To = header("To"), Subject = Words(header("Subject")), Body = body };
        }

        static string Words(string text)
        {
            // Decodes encoded words of the form =?charset?B|Q?text?= as UTF-8, whatever the
            // charset. Trailing whitespace is consumed so adjacent words join; for example,
            // "=?utf-8?B?SGk=?=" becomes "Hi".
            return Regex.Replace(text, @"=\?[^?]+\?([BbQq])\?([^?]*)\?=\s*", m => m.Groups[1].Value.ToUpperInvariant() == "B"
                ? Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value))
                : QuotedPrintable(m.Groups[2].Value.Replace('_', ' ')));
        }

        static string QuotedPrintable(string text)
        {
            text = Regex.Replace(text, "=\r?\n", "");
            // Each =XX becomes one byte before UTF-8 decoding, so "=C3=A9" becomes the single
            // character "é".
            byte[] bytes = Regex.Replace(text, "=([0-9A-Fa-f]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString()).Select(c => (byte)c).ToArray();
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>Stops the mail server for the action given, then starts it again as the start script does.</summary>
        public static void WhileServerStopped(Action action)
        {
            string pidFile = Path.Combine(dir, "..", "run", "smtp.pid");
            // Reads the pid that the last start wrote to the run folder beside the mail folder.
            Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim())).Kill();
            Thread.Sleep(500);
            // Restarts the server even when the action or one of its assertions throws.
            try { action(); }
            finally
            {
                Process server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox \"" + dir + "\"") { UseShellExecute = false });
                // Records the new pid so the next stop can find the server.
                File.WriteAllText(pidFile, server.Id.ToString());
                // Gives the server time to start listening before the next test sends mail.
                Thread.Sleep(1500);
            }
        }
    }
}

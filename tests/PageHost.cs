/*
 * Starts the example site, kept under "site" beside the test binaries, as an ASP.NET application
 * in its own application domain and runs page requests against it, returning the rendered text.
 * Instance builds the host on first use and caches it; Get runs one request, and Callback wraps an
 * argument as a client callback to Default.aspx.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using EvreTix.Framework.Ixveren.Jsons.WebControls;

namespace EvreTix.Tests
{
    /// <summary>
    /// hosts the example site in-process as ASP.NET does, and answers its requests.
    /// </summary>
    public class PageHost : MarshalByRefObject
    {
        /// <summary>
        /// Set on the first read of Instance and then reused, so the site is created once for all
        /// tests.
        /// </summary>
        private static PageHost host;

        public static PageHost Instance
        {
            get
            {
                if (host == null)
                {
                    //only bin/ of the site is probed
                    string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site");
                    // Both assemblies are copied into site/bin, replacing older copies, so the new
                    // domain can load PageHost and the page's base class.
                    Directory.CreateDirectory(Path.Combine(site, "bin"));
                    foreach (Type type in new Type[] { typeof(PageHost), typeof(EvreTixAjaxBase) })
                    {
                        File.Copy(type.Assembly.Location, Path.Combine(site, "bin", Path.GetFileName(type.Assembly.Location)), true);
                    }
                    // The result is a proxy into the new domain; the cast holds because PageHost
                    // derives from MarshalByRefObject.
                    host = (PageHost)ApplicationHost.CreateApplicationHost(typeof(PageHost), "/", site);
                }

                return host;
            }
        }

        public string Get(string page, string query)
        {
            StringWriter writer = new StringWriter();
            // SimpleWorkerRequest writes the response body into writer, and all of it is returned.
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, writer));
            return writer.ToString();
        }

        /// <summary>
        /// the browser's callback: Method;arg1;arg2
        /// </summary>
        public string Callback(string argument)
        {
            // The argument is URL-encoded so that ';' and '%' inside it survive; for example
            // "Greet;a%3Bb" is sent as Greet%3ba%253Bb.
            return this.Get("Default.aspx", "__EVENTTARGET=&__CALLBACKID=ajax&__CALLBACKPARAM=" + HttpUtility.UrlEncode(argument));
        }

        /// <summary>
        /// Returning null gives the remote object no lease timeout, so the cached proxy stays
        /// usable between tests.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

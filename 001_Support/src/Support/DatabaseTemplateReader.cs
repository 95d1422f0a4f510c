/*
 * Downloads template data over HTTP. TemplateSource fetches either a list of template URLs, one
 * per line, from a source chosen by the settings, or the content of one template.
 * RemoteTemplateReader wraps a single fetch for one URL and serves it from memory afterwards.
 * Every download goes through Download, which turns any failure into an ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.IO;

namespace Support
{
    /// <summary>
    /// Klasse zum Lesen der Datenbank-Vorlagen und Laden weiterer Inhalte.
    /// </summary>
    class RemoteTemplateReader : TemplateReader
    {
        string _url;
        /// <summary>
        /// Filled on the first OpenReader call. Later calls reuse it, whatever isStorageFile they
        /// pass.
        /// </summary>
        private string downloadcache;
        

        public RemoteTemplateReader(string url) : base()
        {
            this._url = url;
        }
    


        protected override TextReader OpenReader(bool isStorageFile)
        {
            if (downloadcache == null)
            {
                // FetchContent and Download never read settings, so the null passed here is not
                // dereferenced on this path.
                var h = new TemplateSource(null);
                downloadcache = h.FetchContent(_url, isStorageFile);
            }
            // A new StringReader is created each time, so every caller reads from the start of the
            // cached text.
            return new StringReader(downloadcache);
        }

   


    }


    class TemplateSource
    {
        IActivatableItem settings;

        public TemplateSource(IActivatableItem settings)
        {
            this.settings = settings;
        }

        internal string Source
        {
            get
            {
                // get the source, where we want use the downloaded templates
                if (settings.IsActive)
                {
                    // Active settings use a fixed string-table URL as the source; otherwise the
                    // item's DisplayName is downloaded as the source URL.
                    return StringTable.GetString(65983);
                }
                else
                {
                    return settings.DisplayName;
                }
            }
        }

        /// <summary>
        /// Die URLs aller DatabaseTemplates auslesen
        /// </summary>
        public IReadOnlyList<string> ReadLines()
        {
            List<string> urls = new List<string>();
            using (StringReader sr = new StringReader(Download(Source)))
            {

                // Einlesen der alle Datenbank-Vorlagen
                string line = sr.ReadLine();
                // Blank lines are kept as empty entries; only the end of the text (null) stops the
                // loop.
                while (line != null)
                    {
                    urls.Add(line);
                    line = sr.ReadLine();
                }
            }
            return urls;
        }


        /// <summary>
        /// Lädt die URL herunter und liefert den Inhalt als String
        /// </summary>
        public string FetchContent(string url, bool isStorageFile)
        {
            if (!isStorageFile)
            {
                // For non-storage files, a string-table suffix is appended to the URL before
                // downloading.
                url += StringTable.GetString(1596);
            }

            return Download(url);
        }

        /// <summary>
        /// Downloadet eine URL
        /// </summary>
        private string Download(string url)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    // Requests that take longer than 30 seconds fail and end up in the catch
                    // below.
                    client.Timeout = new TimeSpan(0, 0, 30);

                    var response = client.GetAsync(url).Result;
                    response.EnsureSuccessStatusCode();

                    return response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception e)
            {
                // Catches timeouts, network errors and non-success status codes raised by
                // EnsureSuccessStatusCode. The caught exception, often an AggregateException from
                // .Result, becomes the inner exception, and the URL is put into the message.
                throw new ApplicationException(StringTable.GetString(97870) + url + StringTable.GetString(97892), e);
            }
        }
    }
}

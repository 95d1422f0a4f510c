/*
 * Represents a database template located by URL. Its Name is derived from the URL's last path
 * segment at construction. Description and the version numbers are read lazily through a
 * RemoteTemplateReader on first access and kept afterwards. Name and DefaultNewDatabaseFilename
 * never trigger a download.
 */
using CymeNex.DatabaseTemplate.Base;
using Support;
using System;
using System.IO;

namespace CymeNex.DatabaseTemplate.Web
{
    public class DatabaseTemplateWeb : DatabaseTemplateVersioned
    {

        public override string Name { get { return name; } }
        /// <summary>
        /// Each of these three getters calls PreloadCache first, so the int.MaxValue defaults are
        /// replaced by the template's values before they are returned.
        /// </summary>
        public override string Description { get { PreloadCache(); return description; } }
        internal override int MajorVersion { get { PreloadCache(); return majorVersion; } }
        internal override int MinorVersion { get { PreloadCache(); return minorVersion; } }

        /// <summary>
        /// URL, bei dem das Template abgerufen wird.
        /// </summary>
        public string Url { get { return url; } }     


        public override string DefaultNewDatabaseFilename
        {
            get
            {
                // check for "name (...)" pattern => remove (...)
                string fileName = Name;
                // Example: the name "Sales Report (v2)" becomes "Sales Report"; a name without '('
                // is returned unchanged.
                int indexBracket = fileName.IndexOf('(');
                if(indexBracket >= 0)
                {
                    fileName = fileName.Substring(0, indexBracket).Trim();
                }
                return fileName;
            }
        }
        
        private string url;

        private string name;
        private bool cachefilled = false;
        private string description;
        private TemplateReader reader;
        private int majorVersion = int.MaxValue;
        private int minorVersion = int.MaxValue;

        protected override TemplateReader CreateDatabaseTemplateReader()
        {
            var reader = new RemoteTemplateReader(url);
            return reader;
        }


        internal DatabaseTemplateWeb(string url) : base()
        {
            // url must be set before createName runs and before the reader is created, since both
            // read it.
            this.url = url;
            this.name = createName();
            reader = CreateDatabaseTemplateReader();
        }

        internal override void ApplyTo(DatabaseContext storage, int rowcount, int nestingDepth)
        {
            base.ApplyTo(storage, rowcount, nestingDepth);
        }

        private string createName()
        {
            // Example: "templates/Sales_Report.json" gives the segments "templates" and "Sales
            // Report.json", and so the name "Sales Report". A URL made only of slashes yields no
            // segments and is used as the name unchanged.
            string[] names = Url.Replace('_', ' ').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if(names.Length == 0)
            {
                return Url;
            }
            return Path.GetFileNameWithoutExtension(names[names.Length - 1]);
        }


        private void PreloadCache()
        {
            if (cachefilled) return;

            // If ReadTemplate throws, cachefilled stays false, so the next getter call tries the
            // read again.
            reader.ReadTemplate(out majorVersion, out minorVersion, out description, null);

            cachefilled = true;  // do just once
                                 // Cache is filled
        }
    }
}

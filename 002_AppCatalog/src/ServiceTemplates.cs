/*
 * Turns template sources into import steps. RemoteListLoader fetches a list of URLs through
 * HttpTextFetcher, makes one RemoteFileItem per line and lets ItemCatalog append the built-in
 * steps. A RemoteFileItem reads its code and versions lazily through RemoteFileReader, so the
 * first read of StepCode, MajorVersion or MinorVersion triggers the download. A local file goes
 * through TemplateFileReader, which reads its settings and returns a TemplateItem holding them.
 * TemplateSettings holds the template key names and formats and parses version numbers.
 */
namespace App.Catalog
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Net.Http;

  /// <summary>
  /// Loads the list of remote template files and turns it into import steps.
  /// </summary>
  internal class RemoteListLoader
  {
    /// <summary>
    /// Only the list download is guarded: on failure the exception is logged, items is null and
    /// false is returned. On success every line, blank ones included, becomes a RemoteFileItem in
    /// file order, followed by the built-in steps.
    /// </summary>
    public bool TryLoadItems(INamedToggle source, out IReadOnlyList<ImportStepBase> items)
    {
      var fetcher = new HttpTextFetcher(source);
      IReadOnlyList<string> urls;
      try
      {
        urls = fetcher.ReadLines();
      }
      catch (Exception ex)
      {
        SessionLogger.Current.LogException(ex);
        items = null;
        return false;
      }

      var list = new List<ImportStepBase>();
      foreach (string url in urls)
      {
        list.Add(new RemoteFileItem(url));
      }
      ItemCatalog.RegisterItems(list);
      items = list;
      return true;
    }
  }

  /// <summary>
  /// Import step whose configuration is downloaded from a URL.
  /// </summary>
  internal class RemoteFileItem : VersionedStepBase
  {
    private string sourceUrl;
    private string name;
    private bool configLoaded;
    private string code;
    private ConfigReaderBase configReader;
    /// <summary>
    /// Start values until EnsureConfigLoaded runs; ReadConfig must assign its out arguments on a
    /// normal return, so these are replaced by a successful load.
    /// </summary>
    private int majorVersion = int.MaxValue;
    private int minorVersion = int.MaxValue;

    protected override ConfigReaderBase CreateConfigStep()
    {
      return new RemoteFileReader(sourceUrl);
    }

    /// <summary>
    /// sourceUrl is assigned first because GetNameFromUrl and CreateConfigStep both read it; no
    /// download happens here.
    /// </summary>
    internal RemoteFileItem(string sourceUrl)
    {
      this.sourceUrl = sourceUrl;
      name = GetNameFromUrl();
      configReader = CreateConfigStep();
    }

    public string SourceUrl
    {
      get { return sourceUrl; }
    }

    public override string StepName
    {
      get { return name; }
    }

    public override string StepCode
    {
      get
      {
        EnsureConfigLoaded();
        return code;
      }
    }

    internal override int MajorVersion
    {
      get
      {
        EnsureConfigLoaded();
        return majorVersion;
      }
    }

    internal override int MinorVersion
    {
      get
      {
        EnsureConfigLoaded();
        return minorVersion;
      }
    }

    /// <summary>
    /// Example: a name of "Sales Plan (2)" gives "Sales Plan"; a name without '(' is returned
    /// whole.
    /// </summary>
    public override string StepDescription
    {
      get
      {
        string text = StepName;
        int index = text.IndexOf('(');
        if (index >= 0)
        {
          return text.Substring(0, index).Trim();
        }
        return text;
      }
    }

    internal override void Apply(DataSession session, int major, int minor)
    {
      base.Apply(session, major, minor);
    }

    /// <summary>
    /// Example: a URL ending in "/files/Sales_Plan (2).cfg" gives "Sales Plan (2)". Underscores
    /// become spaces, the last non-empty segment after '/' is kept and its extension dropped. A URL
    /// with no segments, such as "" or "//", is returned unchanged.
    /// </summary>
    private string GetNameFromUrl()
    {
      string[] parts = SourceUrl.Replace('_', ' ').Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length == 0)
      {
        return SourceUrl;
      }
      return Path.GetFileNameWithoutExtension(parts[parts.Length - 1]);
    }

    /// <summary>
    /// configLoaded is set only after ReadConfig returns, so a read that throws is tried again on
    /// the next access.
    /// </summary>
    private void EnsureConfigLoaded()
    {
      if (configLoaded)
      {
        return;
      }
      configReader.ReadConfig(out majorVersion, out minorVersion, out code, null);
      configLoaded = true;
    }
  }

  /// <summary>
  /// Reads a configuration downloaded once from a URL.
  /// </summary>
  internal class RemoteFileReader : ConfigReaderBase
  {
    private string url;
    private string content;

    /// <summary>
    /// Downloads on the first call and keeps the text; later calls return a new StringReader over
    /// the same text, so the first call's fullContent decides what is kept.
    /// </summary>
    protected override TextReader OpenReader(bool fullContent)
    {
      if (content == null)
      {
        // A null source is fine here because DownloadContent never reads ContentUrl.
        var fetcher = new HttpTextFetcher(null);
        content = fetcher.DownloadContent(url, fullContent);
      }
      return new StringReader(content);
    }

    public RemoteFileReader(string url)
    {
      this.url = url;
    }
  }

  /// <summary>
  /// Downloads text over HTTP.
  /// </summary>
  internal class HttpTextFetcher
  {
    private INamedToggle source;

    public HttpTextFetcher(INamedToggle source)
    {
      this.source = source;
    }

    internal string ContentUrl
    {
      // A hidden source uses the fixed resource URL, otherwise the source's Label is the URL;
      // source must not be null when this is read.
      get
      {
        if (source.IsHidden)
        {
          return ResourceStrings.dgw(103541);
        }
        return source.Label;
      }
    }

    /// <summary>
    /// Lines are kept in order; a trailing line break adds no empty last entry, because ReadLine
    /// then returns null.
    /// </summary>
    public IReadOnlyList<string> ReadLines()
    {
      var lines = new List<string>();
      using (var reader = new StringReader(GetString(ContentUrl)))
      {
        string line = reader.ReadLine();
        while (line != null)
        {
          lines.Add(line);
          line = reader.ReadLine();
        }
      }
      return lines;
    }

    public string DownloadContent(string url, bool fullContent)
    {
      if (!fullContent)
      {
        // When fullContent is false, a fixed resource suffix is appended to the URL before the
        // request.
        url += ResourceStrings.dgw(40833);
      }
      return GetString(url);
    }

    /// <summary>
    /// Each call uses a new HttpClient with a 30 second timeout and blocks on both results. A
    /// non-success status, a timeout or a network error is rethrown as an ApplicationException
    /// whose message contains the URL.
    /// </summary>
    private string GetString(string url)
    {
      try
      {
        using (var client = new HttpClient())
        {
          client.Timeout = new TimeSpan(0, 0, 30);
          HttpResponseMessage response = client.GetAsync(url).Result;
          response.EnsureSuccessStatusCode();
          return response.Content.ReadAsStringAsync().Result;
        }
      }
      catch (Exception ex)
      {
        throw new ApplicationException(ResourceStrings.dgw(104356) + url + ResourceStrings.dgw(104378), ex);
      }
    }
  }

  /// <summary>
  /// Adds the built-in import steps to a list.
  /// </summary>
  internal static class ItemCatalog
  {
    /// <summary>
    /// Always adds two steps. When DataFolderChanged is true it also adds a dashboard installer and
    /// six RowCountBenchmark steps from 100 to 250000 rows, for nine in all.
    /// </summary>
    public static void RegisterItems(List<ImportStepBase> items)
    {
      items.Add(new CatalogModule());
      items.Add(new DefaultStep());
      if (AppEnvironment.Instance.DataFolderChanged)
      {
        items.Add(new DashboardInstaller());
        items.Add(new RowCountBenchmark(100));
        items.Add(new RowCountBenchmark(500));
        items.Add(new RowCountBenchmark(1000));
        items.Add(new RowCountBenchmark(10000));
        items.Add(new RowCountBenchmark(50000));
        items.Add(new RowCountBenchmark(250000));
      }
    }
  }

  /// <summary>
  /// Import step read from a local template file.
  /// </summary>
  internal class TemplateItem : VersionedStepBase
  {
    private string name;
    private string code;
    private string description;
    private int majorVersion;
    private int minorVersion;

    public override string StepName
    {
      get { return name; }
    }

    public override string StepCode
    {
      get { return code; }
    }

    public override string StepDescription
    {
      get { return description; }
    }

    internal override int MajorVersion
    {
      get { return majorVersion; }
    }

    internal override int MinorVersion
    {
      get { return minorVersion; }
    }

    public string SourcePath { get; private set; }

    public static string TemplateFileFilter
    {
      get { return ResourceStrings.dgw(107696); }
    }

    public static string TemplateFileSearchPattern
    {
      get { return ResourceStrings.dgw(107724); }
    }

    protected override ConfigReaderBase CreateConfigStep()
    {
      return new TemplateFileReader(SourcePath);
    }

    /// <summary>
    /// SourcePath is set before name because the name is the file name without extension; "Budget
    /// (1.2).tpl" gives name "Budget (1.2)" and description "Budget".
    /// </summary>
    internal TemplateItem(string sourcePath, string code, int majorVersion, int minorVersion)
    {
      SourcePath = sourcePath;
      this.majorVersion = majorVersion;
      this.minorVersion = minorVersion;
      name = Path.GetFileNameWithoutExtension(SourcePath);
      this.code = code;
      description = StripSuffix(name);
    }

    private string StripSuffix(string text)
    {
      int index = text.IndexOf('(');
      if (index >= 0)
      {
        return text.Substring(0, index).Trim();
      }
      return text;
    }
  }

  /// <summary>
  /// Reads the configuration of a local template file.
  /// </summary>
  internal class TemplateFileReader : ConfigReaderBase
  {
    private string path;

    /// <summary>
    /// Opens a new StreamReader on the path for each call; fullContent is not used.
    /// </summary>
    protected override TextReader OpenReader(bool fullContent)
    {
      return new StreamReader(path);
    }

    public TemplateFileReader(string path)
    {
      this.path = path;
    }

    /// <summary>
    /// Reads the file's settings and builds a TemplateItem from the same path with the code and
    /// versions just read.
    /// </summary>
    public TemplateItem ReadTemplateInfo()
    {
      int major, minor;
      string code;
      ReadConfig(out major, out minor, out code, null);
      return new TemplateItem(path, code, major, minor);
    }
  }

  /// <summary>
  /// Keys and version formatting used in template files.
  /// </summary>
  internal class TemplateSettings : DataFormat
  {
    public const string TemplatePrefix = "template_";
    public const string MajorVersionKey = "template_major_version";
    public const string MinorVersionKey = "template_minor_version";
    public const string DescriptionKey = "template_description";
    public const string DatabaseSettingsKey = "template_database_settings";
    public const string TableSettingsKey = "template_table_settings";
    public const string ViewKey = "template_view";
    public const string FormKey = "template_form";

    public static string FormatVersion(int version)
    {
      return integerField.FormatInt(version);
    }

    /// <summary>
    /// Throws InvalidCastException with the rejected text appended when the shared integer field
    /// reports that parsing failed.
    /// </summary>
    public static int ParseVersion(string text)
    {
      bool ok;
      int? value = integerField.ParseInt(text, out ok);
      if (!ok)
      {
        throw new InvalidCastException(ResourceStrings.dgw(107739) + text);
      }
      return value.Value;
    }

    /// <summary>
    /// Shared by FormatVersion and ParseVersion so both use the same integer formatting.
    /// </summary>
    private static IntegerFieldDefinition integerField = new IntegerFieldDefinition();
  }
}

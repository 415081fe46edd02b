/*
 * Keeps local copies of two add-on index feeds, one with externals and one without, and turns them
 * into parsed XML documents and title-keyed lookups. It answers add-on questions such as revision,
 * dependencies and zip URL, and downloads the add-on zips. Reads are lazy and chained: a lookup is
 * built from its XML index, the index is loaded from its local file, and the file is fetched
 * through UpdateIndexFile when it is missing. All cached state is static and guarded by one lock;
 * setting CacheDirty or CacheEmpty to true deletes both files and drops every derived cache, so
 * the next read rebuilds everything. WithExternals picks which index FilesIndex, FilesLookup and
 * ProviderAddon reflect, and a separate mirror list is read from a cached text file or fetched
 * asynchronously.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.GZip;
using PelriRex.Properties;
using System.Deployment.Application;

namespace PelriRex {
  static class BriraLinFilesServer {
    /// <summary>
    /// The local index and mirror files all live in the application's temp directory, next to each
    /// other.
    /// </summary>
    static readonly string LOCAL_EXT_IDX_FILE = Path.Combine(FileSystem.TempDirectory, INDEX_EXT_FILE_NAME);
    static readonly string LOCAL_MIRROR_FILE = Path.Combine(FileSystem.TempDirectory, MIRROR_FILE_NAME);
    static readonly string LOCAL_NOEXT_IDX_FILE = Path.Combine(FileSystem.TempDirectory, INDEX_NOEXT_FILE_NAME);

    const string FILES_SERVER_DEFAULT = @"http://files.briralin.com/";
    const string INDEX_EXT_FILE_NAME = @"latest.xml";
    const string INDEX_NOEXT_FILE_NAME = @"latest-noext.xml";
    const string MIRROR_FILE_NAME = @"mirrors.txt";
    static readonly Uri MIRROR_FILE_HOST = new Uri(@"http://svn1.briralin.com/");
    /// <summary>
    /// The host URI's string form ends in a slash, so appending the file name gives the full mirror
    /// file URL.
    /// </summary>
    static readonly Uri MIRROR_FILE_URL = new Uri(MIRROR_FILE_HOST + MIRROR_FILE_NAME);

    /// <summary>
    /// Non-null only while an asynchronous mirror download is running; GetMirrors checks it so it
    /// never starts a second one, and MirrorsUpdated clears it.
    /// </summary>
    static WebClient _mirrorUpdateWC = null;

    /// <summary>
    /// C# lock is reentrant on the same thread, which this class depends on: for example,
    /// FilesIndex holds the lock and then reads CacheEmpty and WithExtFilesIndex, which take it
    /// again.
    /// </summary>
    static readonly object oLock = new object(); // only one thread at a time
    static bool _bWithExternals = true;
    /// <summary>
    /// Set by CheckIndexCache once the index is too old, and cleared only through the CacheDirty
    /// setter.
    /// </summary>
    static bool _cacheDirty = false;
    static SortedDictionary<string, rssAddonItem> _FilesLookup = null;
    static XmlDocument _FilesModeIndex = null;
    static XmlDocument _FilesWithExtIndex = null;
    static XmlDocument _FilesWithoutExtIndex = null;
    /// <summary>
    /// Starts with just the default server; GetMirrors treats a length of one as "not yet loaded
    /// from the mirror file".
    /// </summary>
    static string[] _MirrorList = new string[] { FILES_SERVER_DEFAULT };
    static SortedDictionary<string, rssAddonItem> _WithExtFilesLookup = null;
    static SortedDictionary<string, rssAddonItem> _WithoutExtFilesLookup = null;

    /// <summary>
    /// Age limit in minutes for the cached index before CheckIndexCache marks it dirty.
    /// </summary>
    public static int CACHE_MIN_MINUTES = 10;

    /// <summary>
    /// The age is taken only from the with-externals index file's write time. A missing file gives
    /// TimeSpan.MaxValue, so any age check counts it as stale.
    /// </summary>
    public static TimeSpan CacheAge {
      get {
        TimeSpan cacheAge;

        if (File.Exists(LOCAL_EXT_IDX_FILE)) {
          DateTime dtModLocal = File.GetLastWriteTimeUtc(LOCAL_EXT_IDX_FILE);
          cacheAge = DateTime.UtcNow - dtModLocal;
        } // if cacheFile
        else {
          cacheAge = TimeSpan.MaxValue;
        } // else cacheFile

        return cacheAge;
      } // get
    } // CacheAge

    /// <summary>
    /// Reading first runs the age check, then reports dirty if the flag is set or either index file
    /// is missing. Setting true also empties the cache.
    /// </summary>
    public static bool CacheDirty {
      get {
        bool bIsDirty;

        lock (oLock) {
          CheckIndexCache();
          bIsDirty = _cacheDirty || CacheEmpty;
        } // lock oLock

        return bIsDirty;
      } // get
      set {
        lock (oLock) {
          _cacheDirty = value;
          if (_cacheDirty) {
            // This deletes both local index files and drops every in-memory index, lookup and
            // provider map.
            CacheEmpty = true;
          }
        } // lock oLock
      } // set
    } // CacheDirty

    public static bool CacheEmpty {
      get {
        bool bIsEmpty;

        lock (oLock) {
          // The cache is empty if either of the two index files is missing, even if the other one
          // is present.
          bIsEmpty = !File.Exists(LOCAL_EXT_IDX_FILE) || !File.Exists(LOCAL_NOEXT_IDX_FILE);
        } // lock oLock

        return bIsEmpty;
      } // get
      set {
        if (value) {
          lock (oLock) {
            try {
              // Delete errors such as a locked file are only logged; the in-memory caches below
              // are cleared either way.
              File.Delete(LOCAL_EXT_IDX_FILE);
              File.Delete(LOCAL_NOEXT_IDX_FILE);
            } catch (Exception ex) {
              Program.LogDbg(ex.ToString());
            }

            _FilesLookup = null;
            _providerList = null;
            _WithExtFilesLookup = null;
            _WithoutExtFilesLookup = null;
            _FilesWithoutExtIndex = null;
            _FilesWithExtIndex = null;
            _FilesModeIndex = null;
          } // lock oLock
        } // if value
      } // set
    } // CacheEmpty

    public static XmlDocument FilesIndex {
      get {
        XmlDocument theIndex;

        lock(oLock) {
          // Only missing files trigger a fetch here. A present but stale file is reloaded only
          // once something reads CacheDirty and triggers UpdateIndexFile.
          if (CacheEmpty) {
            UpdateIndexFile();
          }

          // Remembers whichever per-mode index the current WithExternals setting picks; the
          // WithExternals setter resets it when the mode changes.
          if (_FilesModeIndex == null) {
            if (WithExternals) {
              _FilesModeIndex = WithExtFilesIndex;
            } // if WithExternals
            else {
              _FilesModeIndex = WithoutExtFilesIndex;
            } // else WithExternals
          } // if _FilesModeIndex == null

          theIndex = _FilesModeIndex;
        } // lock oLock
        return theIndex;
      } // get
    } // FilesIndex

    internal static SortedDictionary<string, rssAddonItem> FilesLookup {
      get {
        SortedDictionary<string, rssAddonItem> theLookup;

        lock (oLock) {
          // Same mode-selection cache as FilesIndex, but for the title-keyed lookup.
          if (_FilesLookup == null) {
            if (WithExternals) {
              _FilesLookup = WithExtFilesLookup;
            } // if WithExternals
            else {
              _FilesLookup = WithoutExtFilesLookup;
            } // else WithExternals
          } // if _FilesLookup == null

          theLookup = _FilesLookup;
        } // lock oLock

        return theLookup;
      } // get
    } // FilesLookup

    // for debugging
    internal static void ForceServerCacheMiss(Uri url) {
      // Sends a no-cache request header so intermediate caches revalidate, then logs the response
      // body.
      using (WebClient wc = GetWebConfiguredWebClient()) {
        wc.Headers.Add(HttpRequestHeader.CacheControl, @"no-cache");
        Program.LogDbg(wc.DownloadString(url));
      } // using wc
    } // ForceServerCacheMiss()

    /// <summary>
    /// Not guarded by the lock, unlike the index state.
    /// </summary>
    public static string[] MirrorList {
      get {
        return _MirrorList;
      }
      set {
        _MirrorList = value;
      }
    }

    /// <summary>
    /// Maps each name listed in an add-on's provides list to the add-on that embeds it. Because
    /// FilesLookup is sorted by title, the first title in order wins when several add-ons provide
    /// the same name; later ones are ignored.
    /// </summary>
    public static SortedDictionary<string, rssAddonItem> ProviderAddon {
      get {
        lock (oLock) {
          if (_providerList == null) {
            _providerList = new SortedDictionary<string, rssAddonItem>();
            foreach (rssAddonItem addon in FilesLookup.Values) {
              if (addon.provides != null) {
                foreach (string prov in addon.provides) {
                  if (!_providerList.ContainsKey(prov)) _providerList.Add(prov, addon);
                } // foreach prov
              } // if addon.provides != null
            } // foreach addon
          } // if _providerList == null
          return _providerList;
        } // lock oLock
      } // get
    } // ProviderAddon

    /// <summary>
    /// Reset by the CacheEmpty setter and by a change of WithExternals, and rebuilt on the next
    /// ProviderAddon read.
    /// </summary>
    static SortedDictionary<string, rssAddonItem> _providerList;

    public static bool WithExternals {
      get {
        return _bWithExternals;
      } // get
      set {
        lock (oLock) {
          // Only the mode-dependent caches are cleared; both per-mode indexes and lookups stay,
          // since they do not depend on the mode.
          if (_bWithExternals != value) {
            _FilesLookup = null;
            _FilesModeIndex = null;
            _providerList = null;
          } // if _bWithExternals != value
          _bWithExternals = value;
        } // lock oLock
      } // set
    } // WithExternals

    public static XmlDocument WithExtFilesIndex {
      get {
        XmlDocument theIndex;

        lock (oLock) {
          // If the file cannot be parsed, LoadIndexFromLocalFile returns null and empties the
          // cache, so this getter returns null and the next read tries again.
          if (CacheEmpty) {
            UpdateIndexFile();
          }
          if (_FilesWithExtIndex == null) {
            _FilesWithExtIndex = LoadIndexFromLocalFile(LOCAL_EXT_IDX_FILE);
          } // if _FilesWithExtIndex == null
          theIndex = _FilesWithExtIndex;
        } // lock oLock

        return theIndex;
      } // get
    } // WithExtFilesIndex

    internal static SortedDictionary<string, rssAddonItem> WithExtFilesLookup {
      get {
        SortedDictionary<string, rssAddonItem> theLookup;

        lock (oLock) {
          if (_WithExtFilesLookup == null) {
            // A null index yields a null lookup, which is rebuilt on the next access.
            _WithExtFilesLookup = LoadIndexFromXML(WithExtFilesIndex);
          } // if _WithExtFilesLookup == null

          theLookup = _WithExtFilesLookup;
        } // lock oLock
        return theLookup;
      } // get
    } // WithExtFilesLookup

    public static XmlDocument WithoutExtFilesIndex {
      get {
        XmlDocument theIndex;

        lock(oLock) {
          if (CacheEmpty) {
            UpdateIndexFile();
          }
          if (_FilesWithoutExtIndex == null) {
            _FilesWithoutExtIndex = LoadIndexFromLocalFile(LOCAL_NOEXT_IDX_FILE);
          } // if _FilesWithoutExtIndex == null
          theIndex = _FilesWithoutExtIndex;
        } // lock oLock

        return theIndex;
      } // get
    } // WithoutExtFilesIndex

    internal static SortedDictionary<string, rssAddonItem> WithoutExtFilesLookup {
      get {
        SortedDictionary<string, rssAddonItem> theLookup;

        lock (oLock) {
          if (_WithoutExtFilesLookup == null) {
            _WithoutExtFilesLookup = LoadIndexFromXML(WithoutExtFilesIndex);
          } // if _WithoutExtFilesLookup == null

          theLookup = _WithoutExtFilesLookup;
        } // lock oLock

        return theLookup;
      } // get
    } // WithoutExtFilesLookup

    public static List<string>_GetAddonDependancies(string addonName) {
      // Throws KeyNotFoundException if the name is not a title in the current mode's lookup.
      return GetAddonDependancies(FilesLookup[addonName]);
    } // _GetAddonDependancies()

    public static VersionNumber _GetAddonRevision(string addonName) {
      // Any failure, including an unknown name, is swallowed and reported as NO_VERSION.
      VersionNumber revision = VersionNumber.NO_VERSION;
      try {
        revision = GetAddonRevision(FilesLookup[addonName]);
      } catch {
      } // try-catch
      return revision;
    } // _GetAddonRevision()

    public static void DownloadAddon(string addonName, string localZipPath) {
      DownloadFile(GetZipFileUrl(addonName), localZipPath);
    } // DownloadAddon()

    public static void DownloadAddon(rssAddonItem addonSource, string localZipPath) {
      DownloadFile(GetZipFileUrl(addonSource), localZipPath);
    } // DownloadAddon()

    public static void DownloadFile(string fileUrl, string localFileName) {
      // the caller is responsible for any file exists, delete or directory checks
      string lenStr;
      long lenInt = 0;

      // Deletes any old file, downloads synchronously, and compares the file size with the
      // Content-Length header. It repeats while the file is short: for example, a header of 5000
      // and a file of 4200 bytes triggers another attempt. With no header, or a header that does
      // not parse (lenInt 0), one attempt is made.
      using(WebClient wc = GetWebConfiguredWebClient()) {
        bool bNeedDownload;
        do {
          bNeedDownload = false;

          if (File.Exists(localFileName)) {
            File.Delete(localFileName);
          } // if File.Exists localFileName

          wc.DownloadFile(fileUrl, localFileName);

          WebHeaderCollection headers = wc.ResponseHeaders;
          Program.LogDbg(headers.ToString());
          lenStr = headers[HttpResponseHeader.ContentLength];

          if (!string.IsNullOrEmpty(lenStr)) {
            Int64.TryParse(lenStr, out lenInt);
            FileInfo finfo = new FileInfo(localFileName);
            Program.LogDbg(string.Format(@"Downloaded {0} size {1} filesize {2}", localFileName, lenInt, finfo.Length));
            // if we did not get all the data, try again
            if (finfo.Length < lenInt) {
              bNeedDownload = true;
            } // if finfo.Length < lenInt
          } // if valid headers

        } while (bNeedDownload);
      } // using wc

      // Only the last attempt's advertised length is added to bandwidth use, and only when the
      // header gave a positive value.
      if (lenInt > 0) {
        MainForm.AddBandwidthUsed(lenInt);
      }
    } // DownloadFile()

    public static List<string> GetAddonDependancies(rssAddonItem addonSource) {
      if (addonSource.dependencies == null) {
        // The same shared empty list instance is returned for every add-on without dependencies.
        return NO_DEPENDANCIES;
      } // if addonsource.dependancies == null

      List<string> depList = new List<string>();
      // A dependency that is a known add-on title is kept as is. One that is only provided by
      // another add-on is replaced by that add-on's title; for example, a library provided by
      // AddonA becomes AddonA. Anything else is dropped, and two libraries from the same embeddor
      // add its title twice.
      foreach(string dep in addonSource.dependencies) {
        if (FilesLookup.ContainsKey(dep)) {
          depList.Add(dep);
        }
        else if (ProviderAddon.ContainsKey(dep)) {
          // it's a library
          // return the name of the embeddor for dependancy purposes
          string embeddorDep = ProviderAddon[dep].title;
          depList.Add(embeddorDep);
          Program.LogDbg(@"Found "+dep+" in "+embeddorDep);
        } // else if ProviderAddon contains dep
      }

      return depList;
    } // GetAddonDependancies()

    public static VersionNumber GetAddonRevision(XmlNode xmlAddon) {
      VersionNumber.ExternalsType externals = VersionNumber.ExternalsType.UNKNOWN;
      string rev = null;
      string guid = null;
      // Reads the text of the guid and wowaddon:version child elements; if either repeats, the
      // last one wins.
      foreach (XmlNode node in xmlAddon.ChildNodes) {
        if (node.Name == @"guid") {
          guid = node.FirstChild.Value;
        }
        else if (node.Name == @"wowaddon:version") {
          rev = node.FirstChild.Value;
        }
      } // foreach node

      if (guid != null) {
        // A guid containing no-ext in any letter case marks the revision as without externals, any
        // other guid marks it with externals, and no guid leaves it UNKNOWN.
        if (guid.ToLowerInvariant().Contains(@"no-ext")) {
          externals = VersionNumber.ExternalsType.WITHOUT;
        }
        else {
          externals = VersionNumber.ExternalsType.WITH;
        } // else Contains no-ext
      } // if guid != null

      if (rev != null) {
        return VersionNumber.Parse(rev, externals);
      } // if rev != null

      return VersionNumber.NO_VERSION;
    } // GetAddonRevision()

    /// <summary>
    /// Same rules as the XmlNode overload, applied to a deserialized item, with empty strings
    /// treated like missing values.
    /// </summary>
    public static VersionNumber GetAddonRevision(rssAddonItem addonSource) {
      VersionNumber.ExternalsType externals = VersionNumber.ExternalsType.UNKNOWN;
      if (!string.IsNullOrEmpty(addonSource.guid)) {
        if (addonSource.guid.ToLowerInvariant().Contains(@"no-ext")) {
          externals = VersionNumber.ExternalsType.WITHOUT;
        }
        else {
          externals = VersionNumber.ExternalsType.WITH;
        } // else Contains no-ext
      } // if guid not empty

      if (!string.IsNullOrEmpty(addonSource.version)) {
        return VersionNumber.Parse(addonSource.version, externals);
      } // if version not empty

      return VersionNumber.NO_VERSION;
    } // GetAddonRevision()

    public static string GetComments(rssAddonItem addonSource) {
      return addonSource.comments;
    } // GetComments()

    public static rssAddonItem GetCurrentAddonSource(string addonName, VersionNumber localRev) {
      rssAddonItem item;
      // Looks the add-on up in the same flavour the local copy came from. An UNKNOWN externals
      // flag falls back to the current mode's lookup, and an absent name throws
      // KeyNotFoundException.
      if (localRev.Externals == VersionNumber.ExternalsType.WITH) {
        item = WithExtFilesLookup[addonName];
      }
      else if (localRev.Externals == VersionNumber.ExternalsType.WITHOUT) {
        item = WithoutExtFilesLookup[addonName];
      }
      else {
       item = FilesLookup[addonName];
      } // if localRev Externals
      return item;
    }

    public static string GetLink(rssAddonItem addonSource) {
      return addonSource.link;
    } // GetLink()

    public static void GetMirrors() {
      // if we have a cached mirror file if is is new enough, use it
      if (_MirrorList.Length == 1 && File.Exists(LOCAL_MIRROR_FILE)) {
        _MirrorList = File.ReadAllLines(LOCAL_MIRROR_FILE);
        DateTime dtModLocal = File.GetLastWriteTimeUtc(LOCAL_MIRROR_FILE);
        TimeSpan cacheAge = DateTime.UtcNow - dtModLocal;
        Program.LogDbg(@"Cached Mirror List is "+cacheAge.TotalHours+@" hours old");
        // A file more than five days old (for example six) or an empty file is deleted, so a later
        // call fetches a new one; the list just read stays in use until then.
        if (cacheAge.TotalDays > 5 || _MirrorList.Length == 0) {
          File.Delete(LOCAL_MIRROR_FILE);
        }
      } // if file.exists
      else if (_mirrorUpdateWC == null) {
        // if not, get a new mirror list asynchronously
        FileSystem.EnsureDirExists(FileSystem.TempDirectory);
        // MirrorsUpdated installs the new list when the download finishes; until then the current
        // list stays in place.
        _mirrorUpdateWC = GetWebConfiguredWebClient();
        _mirrorUpdateWC.DownloadFileCompleted += MirrorsUpdated;
        _mirrorUpdateWC.DownloadFileAsync(MIRROR_FILE_URL, LOCAL_MIRROR_FILE);
      } // if !file.exists
    } // GetMirrors()

    /// <summary>
    /// Built once and reused for every item, since each call deserializes one item element's outer
    /// XML.
    /// </summary>
    static readonly XmlSerializer _AddonItemSerializer = new XmlSerializer(typeof(rssAddonItem));

    public static rssAddonItem GetItemFromSource(XmlNode addonSource) {
      rssAddonItem rssItem = null;
      try {
        // On failure the error is logged and null is returned; LoadIndexFromXML skips such items.
        rssItem = (rssAddonItem)_AddonItemSerializer.Deserialize(new StringReader(addonSource.OuterXml));
      }
      catch (Exception ex) {
        Program.LogDbg(ex.ToString());
      }
      return rssItem;
    } // GetItemFromSource()

    public static string GetNameFromSource(rssAddonItem addonSource) {
      return addonSource.title;
    } // GetNameFromSource()

    public static string GetNameFromSource(XmlNode addonSource) {
      string addonName = null;
      // Returns the text of the last title child, or null if there is none.
      foreach(XmlNode xn in addonSource.ChildNodes) {
        if (xn.Name == @"title") {
          addonName = xn.FirstChild.Value;
        } // if xn.Name == title
      } // foreach xn childnotes
      return addonName;
    } // GetNameFromSource()

    public static string GetZipFileName(string addonName, VersionNumber revision) {
      // The revision is formatted through its string form after an r; for example, add-on Foo with
      // a revision that prints as 1234 gives Foo-r1234.zip.
      return string.Format(@"{0}-r{1}.zip", addonName, revision);
    } // GetZipFileName()

    public static string GetZipFileUrl(string addonName) {
      return GetZipFileUrl(FilesLookup[addonName]);
    } // GetZipFileUrl()

    public static string GetZipFileUrl(rssAddonItem addonSource) {
      return addonSource.enclosure.url;
    } // GetZipFileUrl()

    public static void UpdateIndexFile(bool forceDownload) {
      lock (oLock) {
        // _UpdateIndexFile expects the caller to hold the lock; this public entry takes it.
        _UpdateIndexFile(forceDownload);
      } // lock oLock
    } // UpdateIndexFile()

    public static void UpdateIndexFile() {
      UpdateIndexFile(false);
    } // UpdateIndexFile()

    static void _UpdateIndexFile(bool forceDownload) {
      // Reading CacheDirty also runs the age check, so an index older than CACHE_MIN_MINUTES is
      // fetched again here.
      if (forceDownload || CacheDirty) {
        using (WebClient wc = GetWebConfiguredWebClient())
        using (WebClient wc2 = GetWebConfiguredWebClient()) {
          Program.LogDbg(@"Downloading New Indexes");
          // Compressed responses are requested, so a saved index may be gzip data; this is why
          // LoadIndexFromLocalFile tries a GZip stream before plain XML.
          wc.Headers.Add(@"Accept-Encoding:  gzip, deflate");
          wc2.Headers.Add(@"Accept-Encoding:  gzip, deflate");

          FileSystem.EnsureDirExists(FileSystem.TempDirectory);

          // This also deletes both local files and clears every parsed cache, so no data from the
          // old files survives once the new ones arrive.
          CacheDirty = true; // avoid reentrance

          string indexUrl = string.Format(@"{0}/{1}", Settings.Default.AceFilesPath, INDEX_EXT_FILE_NAME);
          wc.DownloadProgressChanged += MainForm.wc_DownloadProgressChanged;
          wc.DownloadFileAsync(new Uri(indexUrl), LOCAL_EXT_IDX_FILE);

          indexUrl = string.Format(@"{0}/{1}", Settings.Default.AceFilesPath, INDEX_NOEXT_FILE_NAME);
          wc2.DownloadProgressChanged += MainForm.wc2_DownloadProgressChanged;
          wc2.DownloadFileAsync(new Uri(indexUrl), LOCAL_NOEXT_IDX_FILE);

          wc.DownloadFileCompleted += MainForm.wc_DownloadFileCompleted;
          wc2.DownloadFileCompleted += MainForm.wc2_DownloadFileCompleted;
          // Pumps the Windows message loop until both asynchronous downloads finish, so their
          // progress and completion events can run while this thread waits holding the lock.
          while (wc.IsBusy || wc2.IsBusy) {
            Application.DoEvents();
          }
        } // using wc

        // Cleared whether or not the downloads succeeded; a missing file still makes CacheEmpty,
        // and so CacheDirty, report true.
        CacheDirty = false;
      } // if forceDownload or cacheDirty
    } // _UpdateIndexFile()

    static void CheckIndexCache() {
      TimeSpan cacheAge = CacheAge;
      Program.LogDbg(@"Cached Index is "+cacheAge.TotalMinutes+@" minutes old");

      // Strictly greater: with the default of 10, an age of 10.5 minutes marks the cache dirty and
      // exactly 10 does not. This never clears the flag.
      if (cacheAge.TotalMinutes > CACHE_MIN_MINUTES) {
        _cacheDirty = true;
      } // if cacheAge.TotalMinutes > CACHE_MIN_MINUTES
    } // CheckIndexCache()

    /// <summary>
    /// A named type for a title-keyed add-on dictionary; it adds no members.
    /// </summary>
    internal class ServerAddonCollection : SortedDictionary<string, rssAddonItem> {
    } // ServerAddonCollection

    static WebClient GetWebConfiguredWebClient() {
      WebClient wc = new WebClient();
      // Every client in this class comes from here, so each request carries the product name and
      // version as its User-Agent.
      wc.Headers.Add("User-Agent", string.Format("{0}/{1}", Application.ProductName, Application.ProductVersion));
      return wc;
    } // GetWebConfiguredWebClient()

    static readonly List<string> NO_DEPENDANCIES = new List<string>(0);

    static XmlDocument LoadIndexFromLocalFile(string fname) {
      XmlDocument retVal;
      lock(oLock) {
        retVal = new XmlDocument();

        // first, try a gzip stream
        try {
          // Gzip is tried first and plain XML second, each with a fresh file stream, because the
          // server may send either format.
          using (FileStream indexFile = new FileStream(fname, FileMode.Open))
          using (GZipInputStream gzi = new GZipInputStream(indexFile)) {
            retVal.Load(gzi);
          }
          return retVal;
        }
        catch (Exception) {
          try {
            using (FileStream indexFile = new FileStream(fname, FileMode.Open)) {
              retVal.Load(indexFile);
            }
            return retVal;
          }
          catch (Exception) {
            // If neither format parses, both index files are deleted and all caches are cleared,
            // so the next read downloads again; callers get null.
            CacheEmpty = true;
            retVal = null;
          }
        } // try-catch gzipstream vs text
      } // lock oLock
      return retVal;
    } // LoadIndexFromLocalFile()

    static SortedDictionary<string, rssAddonItem> LoadIndexFromXML(XmlDocument x) {
      // x is literally always _FilesWithExtIndex, _FilesWithoutExtIndex or null
      if (x == null) {
        return null;
      }
      // The log label only tells whether the argument is the same object as the with-externals
      // index.
      Program.LogDbg(string.Format(@"Rebuilding Lookup {0}", Object.ReferenceEquals(x, _FilesWithExtIndex)?@"WithExt":@"NoExt"));
      XmlNodeList xl = x.GetElementsByTagName("item");
      SortedDictionary<string, rssAddonItem> item_list = new SortedDictionary<string, rssAddonItem>();
      rssAddonItem nextItem;
      foreach(XmlNode xn in xl) {
        nextItem = GetItemFromSource(xn);
        // Keys are titles; Add throws ArgumentException if two items share a title, while items
        // that failed to deserialize are skipped.
        if (nextItem != null) item_list.Add(nextItem.title, nextItem);
      } // foreach xn
      return item_list;
    } // LoadIndexFromXML

    static void MirrorsUpdated(object sender, AsyncCompletedEventArgs e) {
      // Clears the in-flight marker first, so a later GetMirrors can start a new fetch even after
      // a failed one.
      _mirrorUpdateWC = null;
      // The list is replaced only on success with the file present; otherwise the previous list
      // stays in use.
      if (e.Error == null && File.Exists(LOCAL_MIRROR_FILE)) {
        _MirrorList = File.ReadAllLines(LOCAL_MIRROR_FILE);
      }
    }
  } // BriraLinFilesServer
}

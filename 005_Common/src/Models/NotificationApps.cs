/*
 * Keeps the list of apps whose notifications are sent to one paired accessory, identified by a
 * Bluetooth address. A static list of installed notification apps is built once from the accessory
 * manager: it is filtered by a blacklist, ordered, and ids without braces are swapped for product
 * ids read over a separate RPC connection. Each instance holds the chosen apps in Collection and
 * mirrors the first eight into UiCollection. Each Add or UpdateCollection writes the '#'-joined
 * ids to the accessory and to local settings. The app-name cache is loaded in the constructor, and
 * Initialize fills the static app list.
 */
using Common.Utils;
using Common.WirelessCharger;
using Microsoft.Phone.AccessoryManager.AbstractionLayer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Storage;
using Windows.Storage.Streams;
using DeviceHub.ServiceWrapper;

namespace Common.Models
{
  public class NotificationApps : global::Utils.NotifyPropertyChanged
  {
    /// <summary>
    /// Each app id is compared against these entries by exact, case-sensitive equality in
    /// GetAllNotificationApps, and a matching app is left out of the list.
    /// </summary>
    private static readonly string[] AppBlacklist = new[] { "{5b04b775-356b-4aa0-aaf8-6491ffea560a}", "{5b04b775-356b-4aa0-aaf8-6491ffea5646}", "{5b04b775-356b-4aa0-aaf8-6491ffea568c}", "{2c89d909-7691-4d36-a53d-b5fd425a0c19}", "{5b04b775-356b-4aa0-aaf8-6491ffea5683}", "{5b04b775-356b-4aa0-aaf8-6491ffea564d}", "{5b04b775-356b-4aa0-aaf8-6491ffea5615}", "{5b04b775-356b-4aa0-aaf8-6491ffea5633}", "nokiacorporation.nokiatreasuretag_6d0q6r3z979nw", "{5b04b775-356b-4aa0-aaf8-6491ffea5686}", "{5b04b775-356b-4aa0-aaf8-6491ffea561b}", "{5b04b775-356b-4aa0-aaf8-6491ffea5660}", "{5b04b775-356b-4aa0-aaf8-6491ffea561e}" };
    /// <summary>
    /// Used both as the name of the local settings container and as the key inside it that holds
    /// the serialized app-name cache.
    /// </summary>
    private const string ContainerName = "NotificationApps";
    /// <summary>
    /// Key in the same container for the '#'-joined id list that PersistCollection writes and
    /// InitializeCollection reads.
    /// </summary>
    private const string ActiveApps = "ActiveApps";
    private const string AppIconFolderName = "AppIcons";
    private readonly RPCInterface _rpc;
    private readonly ulong _bluetoothAddress;
    /// <summary>
    /// The static fields below are shared by every instance in the process. After Initialize, this
    /// field and _cachedResult refer to the same list object, because GetAllNotificationApps
    /// returns the cached list itself.
    /// </summary>
    private static IList<AppNotificationInfo> _packages;
    private static ApplicationDataContainer _appNameContainer;
    /// <summary>
    /// Filled from the stored string by the ToDictionary extension, using "=" and "|" as
    /// separators.
    /// </summary>
    private static IDictionary<string, string> _appNameCache;
    private static IList<AppNotificationInfo> _cachedResult;

    /// <summary>
    /// Raised after InitializeCollection and after every PersistCollection. When it is null,
    /// nothing is raised.
    /// </summary>
    public Action CollectionChanged { get; set; }

    /// <summary>
    /// The Collection handler is attached before any item is added, so UiCollection follows every
    /// change from the start.
    /// </summary>
    public NotificationApps(RPCInterface rpc, ulong bluetoothAddress)
    {
      if (rpc == null)
        throw new ArgumentNullException("rpc");
      this.Collection = new ObservableCollection<ApplicationItem>();
      this.Collection.CollectionChanged += this.Collection_CollectionChanged;
      this.UiCollection = new ObservableCollection<ApplicationItem>();
      this._rpc = rpc;
      this._bluetoothAddress = bluetoothAddress;
      this.InitAppNameCache();
    }

    ~NotificationApps()
    {
    }

    /// <summary>
    /// After this runs, changes to Collection no longer rebuild UiCollection, and persisting raises
    /// no callback.
    /// </summary>
    public void Dispose()
    {
      if (this.Collection != null)
        this.Collection.CollectionChanged -= this.Collection_CollectionChanged;
      this.CollectionChanged = null;
    }

    /// <summary>
    /// Rebuilds UiCollection on every change. With 10 items in Collection it holds items 0–7; with
    /// 3 it holds all 3.
    /// </summary>
    private void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      List<ApplicationItem> list = this.Collection.Take(8).ToList();
      this.UiCollection.Clear();
      foreach (ApplicationItem applicationItem in list)
        this.UiCollection.Add(applicationItem);
    }

    /// <summary>
    /// The work is posted to the UI thread as a fire-and-forget lambda, and the
    /// TaskCompletionSource carries its result back to the awaiting caller. The result is false
    /// when background access is denied, when consent is missing (after the settings dialog
    /// closes), or when an exception is thrown. It is true once the app list is loaded.
    /// </summary>
    public async Task<bool> Initialize()
    {
      TaskCompletionSource<bool> completionSource = new TaskCompletionSource<bool>();
      Execute.OnUiThread(async () =>
      {
        BackgroundAccessStatus accessStatus = await BackgroundExecutionManager.RequestAccessAsync();
        // Only Denied stops here; every other status goes on to registration.
        if (accessStatus == BackgroundAccessStatus.Denied)
        {
          completionSource.SetResult(false);
          return;
        }
        try
        {
          string registryId = AccessoryManager.RegisterAccessoryApp();
          Tracer.Trace("registry id=" + registryId, TRACE_ZONE.ALL);
          bool userConsent = AccessoryManager.GetUserConsent();
          Tracer.Trace("user consent=" + userConsent, TRACE_ZONE.ALL);
          if (userConsent)
          {
            // The list build calls the accessory manager and RPC synchronously, so it runs in
            // Task.Run, and the result is set there once the list is stored.
            await Task.Run(() =>
            {
              NotificationApps._packages = NotificationApps.GetAllNotificationApps();
              NotificationApps.IsInitialized = true;
              completionSource.SetResult(true);
            });
          }
          else
          {
            await WirelessChargerDialogs.ShowGoToAccessoryAppSettingsDialog(this._rpc);
            NotificationApps.IsInitialized = false;
            completionSource.SetResult(false);
          }
        }
        catch (Exception ex)
        {
          Tracer.Trace("Can't initialize App Notification list, ex=" + ex.Message, TRACE_ZONE.EXCEPTION);
          NotificationApps.IsInitialized = false;
          completionSource.SetResult(false);
        }
      });
      return await completionSource.Task;
    }

    public ObservableCollection<ApplicationItem> UiCollection { get; private set; }

    public ObservableCollection<ApplicationItem> Collection { get; private set; }

    public static bool IsInitialized { get; set; }

    public void Add(ApplicationItem item)
    {
      this.Collection.Add(item);
      this.PersistCollection();
    }

    /// <summary>
    /// Appends every item without clearing or checking for duplicates. UiCollection is rebuilt
    /// after each item, but persisting happens only once.
    /// </summary>
    public void UpdateCollection(IList<ApplicationItem> items)
    {
      foreach (ApplicationItem applicationItem in items)
        this.Collection.Add(applicationItem);
      this.PersistCollection();
    }

    /// <summary>
    /// The container is created once per process, but the name cache is reloaded by every
    /// constructor. With no stored value the cache is empty, so GetAppName falls back to the app
    /// list.
    /// </summary>
    private void InitAppNameCache()
    {
      if (NotificationApps._appNameContainer == null)
      {
        ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
        NotificationApps._appNameContainer = localSettings.CreateContainer(ContainerName, ApplicationDataCreateDisposition.Always);
      }
      if (NotificationApps._appNameContainer.Values.ContainsKey(ContainerName))
      {
        string input = (string) NotificationApps._appNameContainer.Values[ContainerName];
        NotificationApps._appNameCache = input.ToDictionary("=", "|");
      }
      else
        NotificationApps._appNameCache = new Dictionary<string, string>();
    }

    /// <summary>
    /// Opens its own RPC connection and splits the app list on '#'. Each cached app whose id does
    /// not start with '{' takes the text before its first '_' and looks for the first entry that
    /// contains it. The id is then replaced by that entry's text before its first '|'. Example: id
    /// "abc_x" and entry "{11}|abc.y" give the prefix "abc" and the new id "{11}".
    /// </summary>
    private static void GetAppProductId()
    {
      Tracer.Trace(">>>", TRACE_ZONE.ALL);
      RPCInterface rpcInterface = new RPCInterface();
      int openResult = rpcInterface.Open(false);
      Tracer.Trace("rpc open=" + openResult, TRACE_ZONE.ALL);
      // A non-zero result means the open failed, and the cached ids keep their original form.
      if (openResult != 0)
      {
        Tracer.Trace("failed to open rpc", TRACE_ZONE.ERROR);
        return;
      }
      string allApps = rpcInterface.GetAllApps();
      if (allApps == string.Empty)
      {
        Tracer.Trace("no app found", TRACE_ZONE.ERROR);
      }
      else
      {
        List<string> list = allApps.Split('#').ToList();
        foreach (AppNotificationInfo appNotificationInfo in NotificationApps._cachedResult)
        {
          Tracer.Trace("id=" + appNotificationInfo.Id, TRACE_ZONE.ALL);
          if (appNotificationInfo.Id.IndexOf("{") == 0)
          {
            Tracer.Trace("this is valid product id", TRACE_ZONE.ALL);
          }
          else
          {
            foreach (string s in list)
            {
              if (s.IndexOf(appNotificationInfo.Id.Substring(0, appNotificationInfo.Id.IndexOf("_"))) != -1)
              {
                Tracer.Trace("found match product id=" + s, TRACE_ZONE.ALL);
                string str = s.Substring(0, s.IndexOf("|"));
                Tracer.Trace("parsed id=" + str, TRACE_ZONE.ALL);
                appNotificationInfo.Id = str;
                // The first matching entry wins.
                break;
              }
            }
          }
        }
        int closeResult = rpcInterface.Close();
        Tracer.Trace("rpc close=" + closeResult, TRACE_ZONE.ALL);
        Tracer.Trace("<<<", TRACE_ZONE.ALL);
      }
    }

    /// <summary>
    /// Built only when the cache is empty; later calls return the same list object, including every
    /// change made to it.
    /// </summary>
    public static IList<AppNotificationInfo> GetAllNotificationApps()
    {
      if (NotificationApps._cachedResult == null)
      {
        // The list is sorted by name, then apps are moved: Phone to 0, Messaging to 1, Messaging+
        // to 1 (which pushes Messaging to 2), then mail to 2 (which pushes Messaging to 3). The
        // result starts Phone, Messaging+, Mail, Messaging, followed by the rest by name.
        NotificationApps._cachedResult = AccessoryManager.GetApps().Values.Where(app => !NotificationApps.AppBlacklist.Any(filter => filter.Equals(app.Id))).OrderBy(app => app.Name).ToList();
        List<AppNotificationInfo> phoneApps = NotificationApps._cachedResult.Where(app => app.Name == "Phone").ToList();
        foreach (AppNotificationInfo appNotificationInfo in phoneApps)
        {
          Tracer.Trace("phone app=" + appNotificationInfo.Name + ", " + appNotificationInfo.Id, TRACE_ZONE.ALL);
          NotificationApps._cachedResult.Remove(appNotificationInfo);
          NotificationApps._cachedResult.Insert(0, appNotificationInfo);
        }
        List<AppNotificationInfo> messagingApps = NotificationApps._cachedResult.Where(app => app.Name.Equals("Messaging")).ToList();
        foreach (AppNotificationInfo appNotificationInfo in messagingApps)
        {
          Tracer.Trace("message app=" + appNotificationInfo.Name + ", " + appNotificationInfo.Id, TRACE_ZONE.ALL);
          NotificationApps._cachedResult.Remove(appNotificationInfo);
          NotificationApps._cachedResult.Insert(1, appNotificationInfo);
        }
        List<AppNotificationInfo> messagingPlusApps = NotificationApps._cachedResult.Where(app => app.Name.Equals("Messaging+")).ToList();
        foreach (AppNotificationInfo appNotificationInfo in messagingPlusApps)
        {
          Tracer.Trace("message+ app=" + appNotificationInfo.Name + ", " + appNotificationInfo.Id, TRACE_ZONE.ALL);
          NotificationApps._cachedResult.Remove(appNotificationInfo);
          NotificationApps._cachedResult.Insert(1, appNotificationInfo);
        }
        List<AppNotificationInfo> mailApps = NotificationApps._cachedResult.Where(app =>
        {
          // The id test ignores case through ToLower, but the "Mail" name test is case-sensitive.
          string lower = app.Id.ToLower();
          if (!app.Name.Contains("Mail"))
            return lower.Contains("windowscommunicationsapps");
          return true;
        }).ToList();
        foreach (AppNotificationInfo appNotificationInfo in mailApps)
        {
          Tracer.Trace("mail app=" + appNotificationInfo.Name + ", " + appNotificationInfo.Id, TRACE_ZONE.ALL);
          NotificationApps._cachedResult.Remove(appNotificationInfo);
          NotificationApps._cachedResult.Insert(2, appNotificationInfo);
        }
        // When no mail app is found, a fixed entry named "Mail" takes slot 2, so the head order
        // stays the same.
        if (mailApps.Count == 0)
          NotificationApps._cachedResult.Insert(2, new AppNotificationInfo("{5b04b775-356b-4aa0-aaf8-6491ffea5614}", "Mail"));
        // Product ids are swapped in only here, when the cache is first built.
        NotificationApps.GetAppProductId();
      }
      return NotificationApps._cachedResult;
    }

    /// <summary>
    /// Cache keys match regardless of case, and an empty cached value counts as missing. Next comes
    /// an exact id match in the app list, which may build that list. When both fail, the result is
    /// an empty string.
    /// </summary>
    public static string GetAppName(string guid)
    {
      KeyValuePair<string, string> keyValuePair = NotificationApps._appNameCache.FirstOrDefault(i => i.Key.Equals(guid, StringComparison.CurrentCultureIgnoreCase));
      if (!string.IsNullOrEmpty(keyValuePair.Value))
        return keyValuePair.Value;
      AppNotificationInfo appNotificationInfo = NotificationApps.GetAllNotificationApps().FirstOrDefault(i => i.Id == guid);
      if (appNotificationInfo != null)
        return appNotificationInfo.Name;
      Tracer.Trace("Could not find appliation name for guid " + guid, TRACE_ZONE.ALL);
      return string.Empty;
    }

    /// <summary>
    /// Wraps the id in braces where they are missing: "abc" becomes "{abc}", while "{abc}" is left
    /// as it is.
    /// </summary>
    public static async Task<IRandomAccessStream> GetBitmapStream(string guid)
    {
      Tracer.Trace(">>>", TRACE_ZONE.ALL);
      string appId = guid;
      if (!appId.StartsWith("{"))
        appId = "{" + appId;
      if (!appId.EndsWith("}"))
        appId += "}";
      return await AccessoryManager.GetAppIcon(appId);
    }

    /// <summary>
    /// The icon file is named after the guid inside AppIcons. OpenIfExists creates a file that is
    /// not there, so the stream returned may be empty. If opening fails, the result is null.
    /// </summary>
    private static async Task<IRandomAccessStream> ReadAppIcon(string guid)
    {
      StorageFolder localFolder = ApplicationData.Current.LocalFolder;
      StorageFolder iconFolder = await localFolder.CreateFolderAsync(AppIconFolderName, CreationCollisionOption.OpenIfExists);
      try
      {
        StorageFile iconFile = await iconFolder.CreateFileAsync(guid, CreationCollisionOption.OpenIfExists);
        return await iconFile.OpenAsync(FileAccessMode.Read);
      }
      catch (Exception ex)
      {
        Tracer.Trace("Failed to write app icon to file. Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
      }
      return null;
    }

    /// <summary>
    /// Does nothing until Initialize has succeeded. The icon is fetched with a braced id but stored
    /// under the unbraced guid as the file name, so it matches ReadAppIcon. Failures are traced and
    /// not thrown.
    /// </summary>
    private static async Task StoreAppIcon(string guid)
    {
      if (!NotificationApps.IsInitialized)
        return;
      StorageFolder localFolder = ApplicationData.Current.LocalFolder;
      StorageFolder iconFolder = await localFolder.CreateFolderAsync(AppIconFolderName, CreationCollisionOption.OpenIfExists);
      try
      {
        StorageFile iconFile = await iconFolder.CreateFileAsync(guid, CreationCollisionOption.OpenIfExists);
        string appId = guid;
        if (!appId.StartsWith("{"))
          appId = "{" + appId;
        if (!appId.EndsWith("}"))
          appId += "}";
        IRandomAccessStream iconStream = await AccessoryManager.GetAppIcon(appId);
        IInputStream inputStream = iconStream.GetInputStreamAt(0UL);
        ulong size = iconStream.Size;
        using (DataReader reader = new DataReader(inputStream))
        {
          // DataReader can only read bytes it has loaded, so the whole stream, counted from
          // position 0, is loaded before ReadBytes.
          await reader.LoadAsync((uint) size);
          byte[] bytes = new byte[(int) size];
          reader.ReadBytes(bytes);
          await FileIO.WriteBytesAsync(iconFile, bytes);
        }
      }
      catch (Exception ex)
      {
        Tracer.Trace("Failed to write app icon to file. Exception: " + ex.ToString(), TRACE_ZONE.EXCEPTION);
      }
    }

    /// <summary>
    /// A null list means the saved ids are read from ActiveApps. A missing value gives an empty
    /// list, and empty entries are dropped: "a##b" gives ["a","b"]. Items are added without
    /// persisting, so the accessory is not updated here.
    /// </summary>
    public void InitializeCollection(IList<string> guids)
    {
      if (guids == null)
      {
        ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
        ApplicationDataContainer container = localSettings.CreateContainer(ContainerName, ApplicationDataCreateDisposition.Always);
        string str = (string) container.Values[ActiveApps] ?? string.Empty;
        guids = str.Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries).ToList();
      }
      foreach (string guid in guids)
      {
        ApplicationItem applicationItem = new ApplicationItem(guid, NotificationApps.GetAppName(guid));
        this.Collection.Add(applicationItem);
      }
      Action collectionChanged = this.CollectionChanged;
      if (collectionChanged == null)
        return;
      collectionChanged();
    }

    /// <summary>
    /// Joins the ids with '#' and no trailing separator: [a,b,c] gives "a#b#c", and an empty
    /// Collection gives "". The string is sent to the accessory first, then saved locally, and then
    /// the callback is raised.
    /// </summary>
    internal void PersistCollection()
    {
      string data = string.Empty;
      foreach (ApplicationItem applicationItem in this.Collection)
      {
        data += applicationItem.Guid;
        if (this.Collection.IndexOf(applicationItem) < this.Collection.Count - 1)
          data = data + "#";
      }
      this._rpc.SetAppNotify(this._bluetoothAddress, data);
      ApplicationDataContainer localSettings = ApplicationData.Current.LocalSettings;
      localSettings.CreateContainer(ContainerName, ApplicationDataCreateDisposition.Always).Values[ActiveApps] = data;
      Action collectionChanged = this.CollectionChanged;
      if (collectionChanged == null)
        return;
      collectionChanged();
    }
  }
}

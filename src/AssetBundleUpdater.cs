/*
 * At startup, loads the local bundle manifest, asks the server for a version XML and, when it
 * answers, compares bundle hashes, downloads changed bundles into persistent storage, then loads
 * every listed bundle and passes the "resources" and "tables" bundles to their initializers.
 * OnProgress reports one 0 to 1 value: downloads fill the first 0.9 when any bundle changed, and
 * loading fills the rest. m_BundleList is shared state: it starts as the local list, is replaced
 * by the server list after a successful check, and LoadBundles walks whichever list is current. A
 * large download can pause until ConfirmDownload is called.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleUpdater : MonoBehaviour
{
    public string m_VersionURL;
    /// <summary>
    /// When false, the confirmation is raised only on carrier data networks.
    /// </summary>
    public bool m_DownloadConfirmInWifi = false;
    /// <summary>
    /// Threshold in bytes (5 MiB = 5,242,880) above which confirmation is requested; zero or less
    /// turns confirmation off.
    /// </summary>
    public int m_DownloadConfirmSize = 1024 * 1024 * 5;
    public Delegates.FloatCallback OnProgress;
    public Delegates.VoidCallback OnComplete;
    public Delegates.IntCallback OnDownloadConfirm;
    public Delegates.ObjectCallback2<int, int> OnDownloadProgress;
    public Delegates.ObjectCallback<string> OnError;
    /// <summary>
    /// Set to true in Start; set to false when the app's own version string sorts above the
    /// server's version.
    /// </summary>
    private bool m_IsReleaseEnvironment;
    public bool IsReleaseEnvironment { get { return m_IsReleaseEnvironment; } }
    /// <summary>
    /// Set by ConfirmDownload, or by InvokeDownloadConfirm when no listener exists;
    /// CheckAssetBundles polls it every frame.
    /// </summary>
    private bool m_ConfirmDownload;
    /// <summary>
    /// Share of the progress bar given to downloading: 0.9 when bundles changed, otherwise 0 so
    /// loading covers the whole range.
    /// </summary>
    private float m_DownloadProgressScale;
    private AssetBundleDescList m_BundleList;
    /// <summary>
    /// Becomes true when AndroidUpdater.Check asks for a store upgrade; bundle loading and
    /// OnComplete are then skipped.
    /// </summary>
    public bool Break { get; set; }
    void Start()
    {
        this.Break = false;
        InvokeProgress(0.0f);
        m_IsReleaseEnvironment = true;
        StartCoroutine(CheckVersionAndUpdate());
    }

    IEnumerator CheckVersionAndUpdate()
    {
        // 加载本地bundle列表
        string path = GetLocalWWWPath("/AssetBundles/bundles");
        WWW www = new WWW(path);
        yield return www;
        // Null here, from a request error or bad JSON, makes CompareList treat every server bundle
        // as changed.
        m_BundleList = ParseAssetBundleDescList(www);
        // 检查更新
        string versionURL = m_VersionURL + "/" + Application.bundleIdentifier + ".xml?rnd=" + UnityEngine.Random.Range(0, int.MaxValue);
        www = new WWW(versionURL);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            XmlItem item = new XmlItem(www.text);
            string versionServer = item.FindTextWithTag("version");
            if (IsLocalVersionNewerThan(versionServer))
            {
                m_IsReleaseEnvironment = false;
            }
            // int.Parse throws on text that is not an integer, and the exception ends this
            // coroutine before LoadBundles runs.
            int bundleVersionCode = int.Parse(item.FindTextWithTag("bundleVersionCode"));
            string updateURL = item.FindTextWithTag("updateURL").Trim();
            if (AndroidUpdater.Check(bundleVersionCode, updateURL))
            {
                Break = true;
                // google play 独立强制升级
                yield break;
            }
            string assetBundlesURL = item.FindTextWithTag("assetBundlesURL");
            // Yielding the nested IEnumerator makes Unity finish the whole bundle check before
            // LoadBundles starts.
            yield return CheckAssetBundles(assetBundlesURL);
        }
        else
        {
            Debug.LogWarning("No version file:" + versionURL);
        }
        // Runs even when the version file could not be fetched, so the app still loads its local
        // bundle list.
        yield return LoadBundles();
    }

    /// <summary>
    /// Fetches the server manifest, compares it with m_BundleList, may wait for confirmation,
    /// downloads the changed bundles, saves the manifest and adopts it as the current list; if the
    /// manifest cannot be fetched or parsed, nothing changes.
    /// </summary>
    IEnumerator CheckAssetBundles(string serverBundlesURL)
    {
        WWW www = new WWW(serverBundlesURL);
        yield return www;
        AssetBundleDescList serverList = ParseAssetBundleDescList(www);
        if (serverList != null)
        {
            string serverDir;
            string serverBundleName;
            // For example, a manifest URL "a/b/bundles" gives the directory "a/b" and the file
            // name "bundles".
            SplitURL(serverBundlesURL, out serverDir, out serverBundleName);
            AssetBundleDescList diffList = CompareList(m_BundleList, serverList);
            int downloadSize = GetTotalBundleSize(diffList);
            // 弹出提示框选择是否下载
            if (m_DownloadConfirmSize > 0 && downloadSize > m_DownloadConfirmSize)
            {
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || m_DownloadConfirmInWifi)
                {
                    InvokeDownloadConfirm(downloadSize);
                    // The wait has no timeout: it ends only when ConfirmDownload is called or no
                    // confirm listener is set.
                    while (!m_ConfirmDownload)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            // 下载asset bundles
            yield return DownloadBundles(serverDir, diffList);
            if (diffList.bundles.Length > 0)
            {
                // Writes the manifest only when something changed, using this manifest request's
                // bytes, so GetLocalWWWPath picks it up on the next start.
                SaveToPersistent(serverBundleName, www.bytes);
            }

            // From here on, LoadBundles loads every server bundle: downloaded ones from persistent
            // storage, the rest from streaming assets.
            m_BundleList = serverList;
        }
    }

    IEnumerator DownloadBundles(string serverDir, AssetBundleDescList diffList)
    {
        // The 0.9 share is reserved only when there is something to download.
        m_DownloadProgressScale = (diffList.bundles.Length > 0) ? 0.9f : 0;
        int totalSize = GetTotalBundleSize(diffList);
        int loadSize = 0;
        foreach (AssetBundleDesc item in diffList.bundles)
        {
            string remoteURL = serverDir + "/" + item.name;
            WWW www = new WWW(remoteURL);
            while (!www.isDone)
            {
                // Progress combines finished bytes with the current request's fraction; e.g. total
                // 1000, a finished 400-byte bundle and a 600-byte bundle at 0.5 give 700, so p =
                // 0.7 and OnProgress receives 0.63.
                int size = loadSize + (int)(www.progress * item.size);
                float p = (float)size / (float)totalSize;
                InvokeProgress(m_DownloadProgressScale * p);
                InvokeDownloadProgress(size, totalSize);
                yield return new WaitForEndOfFrame();
            }
            loadSize += item.size;
            InvokeDownloadProgress(loadSize, totalSize);
            // Each bundle is written under its manifest name as soon as its request finishes.
            SaveToPersistent(item.name, www.bytes);
        }
    }

    void Reload()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Returns the server bundles whose hash differs from the client's hash for the same name;
    /// bundles that exist only on the client are left out, and a null client list returns the whole
    /// server list.
    /// </summary>
    AssetBundleDescList CompareList(AssetBundleDescList clientList, AssetBundleDescList serverList)
    {
        if (clientList == null)
            return serverList;
        AssetBundleDescList theResult = new AssetBundleDescList();
        List<AssetBundleDesc> outPutList = new List<AssetBundleDesc>();
        foreach (var item in serverList.bundles)
        {
            string clientFileHash = clientList.GetHash(item.name);
            if (clientFileHash != item.hash)
                outPutList.Add(item);
        }

        theResult.bundles = outPutList.ToArray();
        return theResult;
    }

    /// <summary>
    /// Loads each bundle through LoadFromCacheOrDownload keyed by its manifest hash, so a matching
    /// cached copy is reused; InvokeComplete runs at the end even when the list is null.
    /// </summary>
    IEnumerator LoadBundles()
    {
        if (m_BundleList != null)
        {
            int totalSize = GetTotalBundleSize(m_BundleList);
            int loadSize = 0;
            foreach (AssetBundleDesc item in m_BundleList.bundles)
            {
                string path = GetLocalWWWPath("/AssetBundles/" + item.name);
                WWW www = WWW.LoadFromCacheOrDownload(path, Hash128.Parse(item.hash));
                while (!www.isDone)
                {
                    int size = loadSize + (int)(www.progress * item.size);
                    float p = (float)size / (float)totalSize;
                    // Loading fills the range above the download share; with scale 0.9 and p 0.5
                    // the value is 0.9 + 0.1 * 0.5 = 0.95.
                    InvokeProgress(m_DownloadProgressScale + (1.0f - m_DownloadProgressScale) * p);
                    yield return new WaitForEndOfFrame();
                }
                loadSize += item.size;
                AssetBundle tmp = www.assetBundle;
                if (tmp != null)
                {
                    // Only these two names are passed to initializers; other bundles are only
                    // loaded.
                    if (item.name == "resources")
                    {
                        DynamicResources.Initialize(tmp);
                    }
                    else if (item.name == "tables")
                    {
                        DynamicTextAsset.Initialize(tmp);
                    }
                    Debug.Log("Load AssetBundle:" + path);
                }
            }
        }
        InvokeComplete();
    }

    /// <summary>
    /// Returns null on a request error or on a JSON exception; only the JSON case is logged.
    /// </summary>
    AssetBundleDescList ParseAssetBundleDescList(WWW www)
    {
        if (string.IsNullOrEmpty(www.error))
        {
            try
            {
                return JsonUtility.FromJson<AssetBundleDescList>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning(www.url + ":" + e.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Sums the sizes declared in the manifest, not the real byte counts.
    /// </summary>
    int GetTotalBundleSize(AssetBundleDescList list)
    {
        int size = 0;
        foreach (AssetBundleDesc item in list.bundles)
        {
            size += item.size;
        }
        return size;
    }

    /// <summary>
    /// Writes under persistentDataPath/AssetBundles and refuses names that resolve outside that
    /// folder, such as "../x".
    /// </summary>
    private void SaveToPersistent(string name, byte[] bytes)
    {
        string dirPath = Application.persistentDataPath + "/AssetBundles";
        string path = dirPath + "/" + name;
        if (!IsInsideDirectory(dirPath, path))
        {
            Debug.LogWarning("SaveToPersistent: invalid bundle name:" + name);
            return;
        }
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        File.WriteAllBytes(path, bytes);
        Debug.Log("SaveToPersistent:" + path);
    }

    private static bool IsInsideDirectory(string dirPath, string path)
    {
        // The trailing separator stops a sibling folder such as "AssetBundlesX" from passing the
        // prefix test.
        string fullDir = Path.GetFullPath(dirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullDir, StringComparison.Ordinal);
    }

    void InvokeProgress(float p)
    {
        if (OnProgress != null)
        {
            OnProgress(p);
        }
    }

    void InvokeError(string message)
    {
        if (OnError != null)
        {
            OnError(message);
        }
        Debug.LogWarning(message);
    }

    void InvokeComplete()
    {
        // Forces the progress value to 1 before OnComplete fires.
        InvokeProgress(1);
        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    void InvokeDownloadProgress(int downloadSize, int totalSize)
    {
        if (OnDownloadProgress != null)
        {
            OnDownloadProgress(downloadSize, totalSize);
        }
    }

    void InvokeDownloadConfirm(int size)
    {
        if (OnDownloadConfirm != null)
        {
            OnDownloadConfirm(size);
        }
        else
        {
            m_ConfirmDownload = true;
        }
    }

    bool IsLocalVersionNewerThan(string versionServer)
    {
        // This is a string comparison, not a numeric one, so "1.10" sorts below "1.9".
        return (Application.version.CompareTo(versionServer) > 0);
    }

    void SplitURL(string url, out string dir, out string name)
    {
        int lastSlashIndex = url.LastIndexOf('/');
        dir = url.Substring(0, lastSlashIndex);
        name = url.Substring(lastSlashIndex + 1);
    }

    string GetLocalWWWPath(string relativePath)
    {
        // A copy in persistent storage, from an earlier download, takes priority over the built-in
        // copy.
        if (File.Exists(Application.persistentDataPath + relativePath))
        {
            return "file:///" + Application.persistentDataPath + relativePath;
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.streamingAssetsPath + relativePath;
        }
        return "file:///" + Application.streamingAssetsPath + relativePath;
    }

    /// <summary>
    /// Called from the UI after OnDownloadConfirm to let the download proceed.
    /// </summary>
    public void ConfirmDownload()
    {
        m_ConfirmDownload = true;
    }
}

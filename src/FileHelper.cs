/*
 * Packs saved maps into tar.gz archives for upload, unpacks downloaded archives after checking
 * that every entry stays inside the target folder, and moves map files over HTTP. Downloads go
 * through one WebClient held in a field, which StopDownloadMapFile cancels and whose completion
 * raises DownloadFileCompleted. Uploads run as a coroutine that builds a multipart POST and moves
 * the shared progress bar toward 20. Saved games are listed from the Saved folder after a one-time
 * move of old top-level folders into Creative. A price list is kept on disk under Rijndael
 * encryption, and a small view class shows a free-coins store item and reports clicks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Tools.FileProcessing;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using UnityEngine;

using Object = System.Object;
using Environment = System.Environment;
using Path = System.IO.Path;

/// <summary>
/// Singleton component: the first Awake registers itself in Instance, and OnDestroy clears it and
/// disposes any running download client.
/// </summary>
public class FileHelper : MonoBehaviour
{
    public static FileHelper Instance { get; private set; }

    /// <summary>
    /// The client of the latest download started; a new download replaces the reference, and
    /// StopDownloadMapFile cancels whichever one is stored here.
    /// </summary>
    private WebClient _webClient;

    private bool _isRunCompleted;

    /// <summary>
    /// Raised from the tar progress handler for each progress call whose message is null.
    /// </summary>
    public event Action DecompressProgressEvent;

    /// <summary>
    /// Raised only when a download finishes without cancellation or error, with the file that was
    /// written.
    /// </summary>
    public event Action<FileInfo> DownloadFileCompleted;

    /// <summary>
    /// Carries WebClient's percentage, 0 to 100.
    /// </summary>
    public event Action<Int32> DownloadProgressChanged;

    /// <summary>
    /// Raised when the request body could not be fully sent, when reading the response throws, or
    /// when the response text is anything other than exactly OK.
    /// </summary>
    public event Action FileUploadFail;

    public event Action FileUploadOk;

    private void Awake()
    {
        // A second FileHelper in the scene throws here instead of silently replacing the first.
        if (Instance == null)
        {
            Instance = this;
        }
        else
            throw new InvalidOperationException();
    }

    private void OnDestroy()
    {
        Instance = null;
        if (_webClient != null)
            _webClient.Dispose();
        _webClient = null;
    }

    #region event invokers

    private void OnFileUploadFail()
    {
        if (FileUploadFail != null)
            FileUploadFail();
    }

    private void OnFileUploadOk()
    {
        if (FileUploadOk != null)
            FileUploadOk();
    }

    private void WebClientOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        if (DownloadProgressChanged != null)
            DownloadProgressChanged(e.ProgressPercentage);
    }

    private void WebClientOnDownloadDataCompleted(FileInfo downloadFileInfo)
    {
        if (DownloadFileCompleted != null)
            DownloadFileCompleted(downloadFileInfo);
    }

    #endregion

    /// <summary>
    /// Copies the map into PersistentDataPath/Upload/game, tars only level.dat and region/r.0.0.mcr
    /// from that copy into game.tar, then gzips the tar into game.tar.gz and returns that file. The
    /// intermediate .tar is left on disk.
    /// </summary>
    public FileInfo CompressMap(DirectoryInfo mapPath)
    {
        var tempCopyDir = new DirectoryInfo(string.Format("{0}/Upload/{1}", OptionsStorage.PersistentDataPath, "game"));
        mapPath.CopyTo(tempCopyDir, "r.0.0.mcr", ".dat");

        // Forward slashes keep the tar root path in the same form as the entry names built from
        // this path.
        var tempCopyPath = tempCopyDir.FullName.Replace(@"\", "/");
        var tarFile = new FileInfo(tempCopyPath + ".tar");

        using (var tarFileStream = tarFile.Create())
        using (var tarArchive = TarArchive.CreateOutputTarArchive(tarFileStream))
        {
            var rootPath = tempCopyPath;
            // TarEntry names are stored without a leading slash, so the root is trimmed the same
            // way for the prefix to match and be removed, leaving entries such as level.dat and
            // region/r.0.0.mcr.
            if (rootPath.StartsWith("/"))
            {
                rootPath = rootPath.TrimStart(new char[] { '/' });
            }
            tarArchive.RootPath = rootPath;

            TarEntry tarEntry = TarEntry.CreateEntryFromFile(tempCopyPath + "/level.dat");
            // false writes just this file and does not recurse into any children.
            tarArchive.WriteEntry(tarEntry, false);

            tarEntry = TarEntry.CreateEntryFromFile(tempCopyPath + "/region/" + "r.0.0.mcr");
            tarArchive.WriteEntry(tarEntry, false);
        }

        var gzipFile = new FileInfo(tarFile.FullName + ".gz");

        // Disposing the GZipOutputStream finishes the gzip data and closes the underlying file, so
        // gzipFile is complete once this block ends.
        using (var gzipStream = new GZipOutputStream(gzipFile.Create()))
        {
            using (FileStream tarFileStream = tarFile.OpenRead())
            {
                var buffer = new byte[4096];
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(tarFileStream, gzipStream, buffer);
            }
        }

        return gzipFile;
    }

    /// <summary>
    /// Expects a name like dir/map.tar.gz: it writes dir/map.tar beside it and extracts into the
    /// parent of dir/map, which is dir itself. Returns null when that parent does not exist (a root
    /// path) or when any entry would land outside dir; in the second case both archive files are
    /// deleted.
    /// </summary>
    public DirectoryInfo DecompressMap(FileInfo gzipFile)
    {
        var tarFileInfo = new FileInfo(Path.Combine(gzipFile.DirectoryName, Path.GetFileNameWithoutExtension(gzipFile.FullName)));
        // Example: gzip dir/map.tar.gz gives tar dir/map.tar, then the folder dir/map, whose
        // Parent is dir.
        var decompressedMapDir = new DirectoryInfo(Path.Combine(tarFileInfo.DirectoryName, Path.GetFileNameWithoutExtension(tarFileInfo.FullName))).Parent;
        if (decompressedMapDir == null)
        {
            Debug.LogError("Exception: decompressedMapDir doesn't exist!");
            return null;
        }
        using (var compressedStream = new GZipInputStream(File.OpenRead(gzipFile.FullName)))
        {
            using (var tarStream = File.Create(tarFileInfo.FullName))
            {
                var buffer = new byte[4096];
                ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(compressedStream, tarStream, buffer);
            }
        }

        // A first pass reads only the headers so that nothing is extracted unless every entry is
        // accepted.
        var hasEntryOutside = false;
        using (var tarInput = new TarInputStream(tarFileInfo.OpenRead()))
        {
            TarEntry checkedEntry;
            while ((checkedEntry = tarInput.GetNextEntry()) != null)
            {
                if (!IsEntryInsideDirectory(checkedEntry.Name, decompressedMapDir.FullName))
                {
                    hasEntryOutside = true;
                    break;
                }
            }
        }

        if (hasEntryOutside)
        {
            Debug.LogError("Exception: archive entry points outside of the map directory!");
            gzipFile.Delete();
            tarFileInfo.Delete();
            return null;
        }

        // The tar is opened again for the real extraction; existing files are overwritten and
        // bytes are written unchanged, with no text translation.
        using (var tarArchive = TarArchive.CreateInputTarArchive(tarFileInfo.OpenRead()))
        {
            tarArchive.SetKeepOldFiles(false);
            tarArchive.AsciiTranslate = false;
            tarArchive.ProgressMessageEvent += TarArchiveOnProgressMessageEvent;
            tarArchive.ExtractContents(decompressedMapDir.FullName);
        }

        // On success both archives are removed and only the extracted files remain.
        gzipFile.Delete();
        tarFileInfo.Delete();
        return decompressedMapDir;
    }

    /// <summary>
    /// Resolves where an entry would be written and checks that it falls under destDir. A leading
    /// root is stripped, so /etc/x is treated as etc/x under destDir. GetFullPath collapses ..
    /// segments, so with destDir /data/d the entry ../x becomes /data/x/ and fails. Both paths end
    /// with a separator, so a sibling such as /data/dd/ does not pass as a match for /data/d/. A
    /// null or empty name resolves to destDir itself and counts as inside.
    /// </summary>
    private static bool IsEntryInsideDirectory(string entryName, string destDir)
    {
        var name = entryName ?? String.Empty;
        if (Path.IsPathRooted(name))
            name = name.Substring(Path.GetPathRoot(name).Length);
        name = name.Replace('/', Path.DirectorySeparatorChar);

        var root = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(Path.Combine(destDir, name));
        if (!fullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            fullPath += Path.DirectorySeparatorChar;
        return fullPath.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Downloads map id into PersistentDataPath/Downloaded/{id}/ under the compressed world name.
    /// Before starting, the whole Downloaded folder is deleted, including other ids, and then
    /// Downloaded/{id} is recreated.
    /// </summary>
    public void DownLoadMapFile(Int32 id, ref Boolean isAccessError)
    {
        var fileFullName = String.Format("{0}/{1}", id, Constants.CompressedWorldName);
        var downloadFileInfo = new FileInfo(string.Format("{0}/Downloaded/{1}", OptionsStorage.PersistentDataPath, fileFullName));
        if (downloadFileInfo.Directory != null)
        {
            // An access-denied error sets isAccessError and returns without downloading; any other
            // error is only logged and the download still starts. isAccessError is never reset to
            // false here.
            try
            {
                // удаляем предыдущую скачку
                if (downloadFileInfo.Directory.Parent != null && downloadFileInfo.Directory.Parent.Exists)
                {
                    downloadFileInfo.Directory.Parent.Delete(true);
                }

                downloadFileInfo.Directory.Create();
            }
            catch (UnauthorizedAccessException uae)
            {
                Debug.LogException(uae);
                isAccessError = true;
                return;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        // The lambda captures this local client, so completion disposes the correct instance and
        // clears the field only if no newer download has replaced it.
        var webClient = new WebClient();
        this._webClient = webClient;
        this._webClient.DownloadProgressChanged += this.WebClientOnDownloadProgressChanged;
        this._webClient.DownloadFileCompleted += (sender, args) =>
                                                     {
                                                         webClient.Dispose();
                                                         if (this._webClient == webClient)
                                                             this._webClient = null;
                                                         // On cancellation or error nothing is raised, so
                                                         // listeners get no completion callback for that
                                                         // download.
                                                         if (!args.Cancelled && args.Error == null)
                                                             WebClientOnDownloadDataCompleted(downloadFileInfo);
                                                     };

        this._webClient.DownloadFileAsync(new Uri(Constants.WorldDownloadURL + fileFullName), downloadFileInfo.FullName);
    }

    /// <summary>
    /// Cancelling makes the completion handler run with Cancelled set, which disposes the client
    /// without raising DownloadFileCompleted.
    /// </summary>
    public void StopDownloadMapFile()
    {
        if (this._webClient == null)
            return;
        this._webClient.CancelAsync();
    }

    /// <summary>
    /// Returns saved games sorted newest first. On the first call with any subfolders, while
    /// CreativeGamesMoved is false, top-level folders are moved under Saved/Creative. If a valid
    /// Creative exists, everything except Survival is moved through tmp, so the old Creative ends
    /// up as Creative/Creative alongside the other folders. A valid Survival is moved into
    /// Creative. If Creative is invalid, only its loose files are deleted and the other folders are
    /// moved in. The flag is then set so this runs once.
    /// </summary>
    public List<SavedGame> GetSavedGames(bool onlyCreative = false)
    {
        var savedGamesPath = new DirectoryInfo(Path.Combine(OptionsStorage.PersistentDataPath, "Saved"));
        var returnSavedGames = new List<SavedGame>();

        if (savedGamesPath.Exists)
        {
            var res = savedGamesPath.GetDirectories();

            if (!OptionsStorage.CreativeGamesMoved && res.Length > 0)
            {
                var creativePath = new DirectoryInfo(Path.Combine(savedGamesPath.FullName, "Creative"));

                if (creativePath.Exists)
                {
                    if (SavedGame.CheckIsCorrect(creativePath))
                    {
                        var tmpMovePath = new DirectoryInfo(Path.Combine(savedGamesPath.ToString(), "tmp"));
                        MoveDirectories(tmpMovePath, res);
                        res = tmpMovePath.GetDirectories();
                        creativePath.Create();
                        MoveDirectories(creativePath, res);
                        tmpMovePath.Delete();

                        // The listing is refreshed because the earlier array still names folders
                        // that have been moved.
                        res = savedGamesPath.GetDirectories();
                    }
                    else
                    {
                        var corruptedFiles = creativePath.GetFiles();
                        if (corruptedFiles.Length > 0)
                        {
                            foreach (var file in corruptedFiles)
                            {
                                file.Delete();
                            }
                        }
                    }
                }
                else
                {
                    creativePath.Create();
                }

                var survivalPath = new DirectoryInfo(Path.Combine(savedGamesPath.FullName, "Survival"));

                if (survivalPath.Exists && SavedGame.CheckIsCorrect(survivalPath))
                {
                    survivalPath.MoveTo(Path.Combine(creativePath.FullName, survivalPath.Name));
                }

                MoveDirectories(creativePath, res);
                res = savedGamesPath.GetDirectories();
                OptionsStorage.CreativeGamesMoved = true;
            }
            GetSavedGames(res, returnSavedGames, onlyCreative);
        }

        return returnSavedGames.OrderByDescending(d => d.DateTime).ToList();
    }

    /// <summary>
    /// Moves each directory into destination under its own name, skipping the destination itself
    /// and any folder named Survival. DirectoryInfo.MoveTo throws if a folder with that name
    /// already exists there, which stops the loop.
    /// </summary>
    public void MoveDirectories(DirectoryInfo destination, IEnumerable<DirectoryInfo> directories)
    {
        if (!destination.Exists)
        {
            destination.Create();
        }

        foreach (DirectoryInfo from in directories)
        {
            if (destination.FullName == from.FullName)
                continue;

            if (from.Name == "Survival")
                continue;

            var folderCombine = Path.Combine(destination.FullName, from.Name);
            var toProcessDirectoryInfo = new DirectoryInfo(folderCombine);
            from.MoveTo(toProcessDirectoryInfo.FullName);
        }
    }

    #region Support Methods

    /// <summary>
    /// Recursively collects game folders, meaning folders with both a region subfolder and
    /// level.dat. A folder without region is searched through its children, or deleted with its
    /// files when it has no subfolders. A folder with region but no level.dat is deleted. For
    /// example, Saved/Creative/A is found by recursing from Creative. With onlyCreative, Survival
    /// games are skipped but not deleted.
    /// </summary>
    private static void GetSavedGames(IEnumerable<DirectoryInfo> savedGamesDirs, List<SavedGame> resultDirSet, bool onlyCreative)
    {
        foreach (var savedGame in savedGamesDirs)
        {
            var savedRegionDir = new DirectoryInfo(string.Format("{0}/{1}/", savedGame.FullName, "region"));
            if (!savedRegionDir.Exists)
            {
                var nestedDirs = savedGame.GetDirectories();
                if (nestedDirs.Count() > 0)
                {
                    GetSavedGames(nestedDirs, resultDirSet, onlyCreative);
                }
                else
                {
                    savedGame.Delete(true);
                }
                continue;
            }

            var level = new FileInfo(string.Format("{0}/{1}", savedGame.FullName, "level.dat"));
            if (!level.Exists)
            {
                savedGame.Delete(true);
                continue;
            }

            var saved = new SavedGame(savedGame, savedGame.Name);
            if (onlyCreative && saved.GameType == GameType.Survival)
                continue;

            resultDirSet.Add(saved);
        }
    }


    #endregion

    /// <summary>
    /// Coroutine that streams a multipart/form-data POST. Each form field and the file part are
    /// preceded by CRLF--boundary CRLF, and the body ends with CRLF--boundary--CRLF. The progress
    /// bar advances to 10, 12 and 15, then per chunk, then to 20, yielding a frame after each step.
    /// </summary>
    private System.Collections.IEnumerator HttpUploadFile(string url, string file, string paramName, string contentType,
        NameValueCollection nvc)
    {
        // The boundary comes from the current tick count in hex, so it differs between uploads.
        string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
        byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

        var wr = (HttpWebRequest)WebRequest.Create(url);
        wr.ContentType = "multipart/form-data; boundary=" + boundary;
        wr.Method = "POST";
        wr.KeepAlive = true;
        wr.Credentials = System.Net.CredentialCache.DefaultCredentials;

        Stream rs = null;
        FileStream fileStream = null;
        var isSent = false;
        // yield return is not allowed inside a try that has a catch, so a failure while sending is
        // handled in finally by isSent, which becomes true only after the trailer is written.
        try
        {
            rs = wr.GetRequestStream();

            foreach (string key in nvc.Keys)
            {
                rs.Write(boundarybytes, 0, boundarybytes.Length);
                string formitem = string.Format("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}", key, nvc[key]);
                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                rs.Write(formitembytes, 0, formitembytes.Length);
            }
            ProgressBar.Instance.SetProgress(10);
            yield return new WaitForEndOfFrame();

            rs.Write(boundarybytes, 0, boundarybytes.Length);
            ProgressBar.Instance.SetProgress(12);
            yield return new WaitForEndOfFrame();

            // filename carries the path string exactly as passed in, which UploadMapfile gives as
            // the full local path.
            string header = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n",
                                          paramName,
                                          file,
                                          contentType);
            byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
            rs.Write(headerbytes, 0, headerbytes.Length);
            ProgressBar.Instance.SetProgress(15);
            yield return new WaitForEndOfFrame();

            fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[4096];
            int bytesRead = 0;
            var startProgress = ProgressBar.Instance.Progress + 1;

            int counter = 1;
            // Chunks of 4096 bytes; an empty file skips the loop, so a totalSteps of zero is never
            // divided by.
            var totalSteps = Mathf.CeilToInt((Single) fileStream.Length / (Single) buffer.Length);
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                rs.Write(buffer, 0, bytesRead);
                // On the last chunk counter equals totalSteps, so progress reaches exactly 20
                // whatever startProgress was.
                ProgressBar.Instance.SetProgress(startProgress + ((20 - startProgress) * counter++) / totalSteps);
                yield return new WaitForEndOfFrame();
            }
            fileStream.Close();

            byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
            rs.Write(trailer, 0, trailer.Length);
            rs.Close();
            isSent = true;
        }
        finally
        {
            // This also runs if the coroutine is stopped early, closing the streams and reporting
            // failure.
            if (!isSent)
            {
                if (fileStream != null)
                    fileStream.Close();
                if (rs != null)
                    rs.Close();
                OnFileUploadFail();
            }
        }
        ProgressBar.Instance.SetProgress(20);
        yield return new WaitForEndOfFrame();

        WebResponse wresp = null;
        try
        {
            // GetResponse blocks the calling frame until the server answers.
            wresp = wr.GetResponse();
            Stream stream2 = wresp.GetResponseStream();
            StreamReader reader2 = new StreamReader(stream2);
            var responseText = reader2.ReadToEnd();
            Logger.Log(string.Format("File uploaded, server response is: {0}", responseText));
            if (responseText == "OK")
                OnFileUploadOk();
            else
                OnFileUploadFail();
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);

            OnFileUploadFail();
        }
        finally
        {
            if (wresp != null)
            {
                wresp.Close();
            }
        }
    }

    /// <summary>
    /// Warns about entries that are not regular files, meaning a type flag other than '0' or NUL,
    /// and logs each non-null message.
    /// </summary>
    private void TarArchiveOnProgressMessageEvent(TarArchive archive, TarEntry entry, string message)
    {
        if (entry.TarHeader.TypeFlag != '0' && entry.TarHeader.TypeFlag != 0)
        {
            Debug.LogWarning("Entry type " + (Char)entry.TarHeader.TypeFlag + " found!");
        }

        // вместо сообщения о запуке операции распаковки мы отсылаем событие начала распаковки
        if (message != null)
        {
            Debug.LogWarning(entry.Name + " " + message);
        }
        else if (DecompressProgressEvent != null)
        {
            DecompressProgressEvent();
        }
    }

    /// <summary>
    /// Sends the token as the form field uploadToken along with the file as a gzip part named file;
    /// the outcome comes only through FileUploadOk or FileUploadFail.
    /// </summary>
    public void UploadMapfile(FileInfo file, String token)
    {
        NameValueCollection nvc;
        nvc = new NameValueCollection();
        nvc.Add("uploadToken", token);
        StartCoroutine(HttpUploadFile(Constants.WorldUploadURL, file.FullName, "file", "gzip", nvc));
    }

    #region PriceList

    /// <summary>
    /// Returns the decrypted price list if its file exists, or an empty string if decryption fails,
    /// with no fallback in that case. Otherwise it loads the bundled purchases text, stores an
    /// encrypted copy, and returns the text; it returns empty if that resource is missing.
    /// </summary>
    public static String LoadPriceList()
    {
        string result = String.Empty;

        var fileDirectory = new DirectoryInfo(OptionsStorage.PersistentDataPath);
        if (!fileDirectory.Exists)
            fileDirectory.Create();

        if (File.Exists(Constants.PriceListFilePath))
        {
            result = DecryptPriceListFile();
        }
        else
        {
            var res = Resources.Load("purchases") as TextAsset;
            if (res != null)
            {
                FileHelper.RewritePriceList(res.text);
                result = res.text;
            }
        }

        return result;
    }

    /// <summary>
    /// Encrypts and overwrites the stored price list; failures are only logged.
    /// </summary>
    public static void RewritePriceList(String priceList)
    {
        EncryptPriceListFile(priceList);
    }

    /// <summary>
    /// Both key and IV are the UTF-8 bytes of the same constant. RijndaelManaged defaults to a
    /// 16-byte block, so the constant must encode to 16 bytes to be a valid IV and key; otherwise
    /// CreateEncryptor throws and the error is just logged. FileMode.Create truncates any old file,
    /// and disposing the CryptoStream writes the final padded block.
    /// </summary>
    private static void EncryptPriceListFile(String priceList)
    {
        try
        {
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                var encoding = Encoding.UTF8;
                byte[] key = encoding.GetBytes(Constants.PriceListFileCryptoKey);
                byte[] iv = encoding.GetBytes(Constants.PriceListFileCryptoKey);

                using (FileStream fileStream = new FileStream(Constants.PriceListFilePath, FileMode.Create))
                using (ICryptoTransform cryptoTransform = rijndael.CreateEncryptor(key, iv))
                using (CryptoStream cryptoStream = new CryptoStream(fileStream, cryptoTransform, CryptoStreamMode.Write))
                {
                    byte[] bytes = ObjectCodec.EncodeString(priceList);
                    cryptoStream.Write(bytes, 0, bytes.Length);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log(Logger.LogComponents.Purchases, "Error encrypting " + e);
        }
    }

    /// <summary>
    /// Reads the decrypted stream byte by byte until -1 and decodes the bytes with
    /// Encoding.Default. A missing file, wrong key or bad padding all end in the catch and return
    /// an empty string.
    /// </summary>
    private static String DecryptPriceListFile()
    {
        try
        {
            using (RijndaelManaged rijndael = new RijndaelManaged())
            {
                var encoding = Encoding.UTF8;
                byte[] key = encoding.GetBytes(Constants.PriceListFileCryptoKey);
                byte[] iv = encoding.GetBytes(Constants.PriceListFileCryptoKey);

                using (FileStream fileStream = new FileStream(Constants.PriceListFilePath, FileMode.Open))
                using (ICryptoTransform cryptoTransform = rijndael.CreateDecryptor(key, iv))
                using (CryptoStream cryptoStream = new CryptoStream(fileStream, cryptoTransform, CryptoStreamMode.Read))
                {
                    int indate;
                    var bytes = new List<byte>();
                    while ((indate = cryptoStream.ReadByte()) != -1)
                    {
                        bytes.Add((byte)indate);
                    }
                    return Encoding.Default.GetString(bytes.ToArray());
                }
            }
        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Downloads any address into tempFile through the shared client field. On success
    /// DownloadFileCompleted is raised before the client is disposed and the field is cleared.
    /// </summary>
    public void DownloadFile(String adres, FileInfo tempFile)
    {
        this._webClient = new WebClient();
        this._webClient.DownloadFileCompleted += (sender, args) =>
                                                     {
                                                         if (!args.Cancelled && args.Error == null)
                                                             WebClientOnDownloadDataCompleted(tempFile);
                                                         this._webClient.Dispose();
                                                         this._webClient = null;
                                                     };
        this._webClient.DownloadProgressChanged += (s, a) =>
                                                   {
                                                       if (DownloadProgressChanged != null)
                                                           DownloadProgressChanged(a.ProgressPercentage);
                                                   };
        this._webClient.DownloadFileAsync(new Uri(adres), tempFile.FullName);
    }
}

/// <summary>
/// Shows one free-coins store item and reports clicks with that item.
/// </summary>
public class FreeCoinsItemView : MonoBehaviour
{
    public UILabel Name;
    public UISprite Icon;

    public UILabel CoinsLabel;

    public UIButtonAdv Button;

    public event Action<FreeCoinsItem> Clicked;

    public FreeCoinsItem StoreItem { get; private set; }

    void Awake()
    {
        // Subscribed once in Awake; clicks before Init report a null StoreItem.
        Button.Clicked += this.OnItemClicked;
    }

    public void Init(FreeCoinsItem item)
    {
        var amount = item.PurchasedAmount;

        this.StoreItem = item;
        this.Name.text = item.Name;
        this.Icon.spriteName = item.Id;
        // The pattern adds group separators from the current culture, so 1500 becomes 1,500 where
        // the separator is a comma.
        this.CoinsLabel.text = amount.ToString("##,###");
    }

    private void OnItemClicked()
    {
        if (Clicked != null)
            Clicked(this.StoreItem);
    }
}

/*
 * Stores, downloads and loads the game's local files under a GameData folder in Unity's persistent
 * data path: JSON settings, localization, city lists and JPG images that become UI sprites. One
 * persistent instance is kept, and every nested coroutine here is started on it, so Awake must run
 * before any of these methods is called. Results are not returned. They are left in static buffers
 * (textFileBuffer, fileBytesBuffer, imageSpriteBuffer, isHashValid, imageSprites) that the caller
 * reads right after yielding, so two loads running at once overwrite each other's result. Image
 * loads go through CheckFileAndDownload, which fetches a file only when it is missing or fails its
 * MD5 check, then through LoadSpritesFromImages, which reads the file back from disk.
 */
using selrorex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class FileManager : MonoBehaviour
{
    static bool isLoaded = false;
    public Text debugTextBox;

    #region Static
    /// <summary>
    /// Set by CheckFileMD5Hash and read by CheckFileAndDownload right after yielding on that
    /// coroutine.
    /// </summary>
    static bool isHashValid = false;

    // flag and sprites list for images loaded from server
    static List<Sprite> imageSprites = new List<Sprite>();

    // single sprite for sprite which need temporary operations
    public static Sprite ImageSprite { get { return imageSpriteBuffer; } }

    /// <summary>
    /// Only the first Awake sets this. Every StartCoroutine call here goes through it, so it must
    /// exist before any static coroutine is used.
    /// </summary>
    public static FileManager instance;

    // main data directory for files storing in Application.persistentDataPath
    public static string dataDir;

    // static data for fast file path creation
    static string countryName;
    static string cityName;
    /// <summary>
    /// Set to "jpg" in Awake and used as the extension of every image path built here.
    /// </summary>
    static string imageFormat;

    /// <summary>
    /// Holds the sprite from the last LoadSpritesFromImages call, or null when that call failed;
    /// each image loader replaces it.
    /// </summary>
    static Sprite imageSpriteBuffer;
    /// <summary>
    /// Bytes from the last successful LoadFile; CheckFileMD5Hash sets it to null before loading.
    /// </summary>
    public static byte[] fileBytesBuffer;
    /// <summary>
    /// Text from the last successful LoadTextFile; a failed load leaves the previous text in place.
    /// </summary>
    public static string textFileBuffer;
    #endregion

    public static string LoadingPrefixText;

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys any later copy, so instance,
    /// dataDir and imageFormat are set once. Because SaveSettings is subscribed here, every
    /// onSettingsUpdate raise rewrites settings.ini.
    /// </summary>
    void Awake()
    {
        if (!instance)
        {
            instance = this;
            EventManager.onSettingsUpdate.Subscribe(SaveSettings);
            // For example, a persistent data path of /data/app gives /data/app/GameData, and every
            // path below is built under it.
            dataDir = Application.persistentDataPath + "/GameData";
            imageFormat = "jpg";
            DontDestroyOnLoad(transform.gameObject);
            Application.lowMemory += OnLowMemory;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Registered on Application.lowMemory in Awake, so Unity calls it when the device reports
    /// memory pressure.
    /// </summary>
    public static void OnLowMemory()
    {
        DgLog.Log("LOW MEMORY!!!");
        GameManagersScript.ClearMemory();
    }

    /// <summary>
    /// File.Create makes the file, or truncates an existing one to zero length. Dispose releases
    /// the handle before WriteAllBytes opens the file again. The directory must already exist,
    /// because nothing here creates it.
    /// </summary>
    public static void SaveFile(string filePath, byte[] bytes)
    {
        File.Create(filePath).Dispose();
        if (File.Exists(filePath))
        {
            DgLog.Log("File created");
            File.WriteAllBytes(filePath, bytes);
            DgLog.Log("File updated");
        }
    }

    #region Settings
    /// <summary>
    /// Must run before LoadLocalization, which reads Settings.language. On first launch there is no
    /// settings.ini, so SaveSettings writes default SettingParameters first and the read below
    /// finds a file. The file holds JSON despite its .ini extension.
    /// </summary>
    public static IEnumerator LoadSettings()
    {
        CheckAndCreateDir("Config");
        var settingFilePath = MakeFilePath("Config", "settings", "ini");
        if (!File.Exists(settingFilePath))
        {
            SaveSettings();
        }
        // Waits until the text is in textFileBuffer before the next line parses it.
        yield return instance.StartCoroutine(LoadTextFile(settingFilePath));
        GameManagersScript.Settings = JsonConvert.DeserializeObject<SettingParameters>(textFileBuffer);
        // Raises onSettingsUpdate, the event that Awake subscribed SaveSettings to.
        EventManager.onSettingsUpdate.Call();
    }

    /// <summary>
    /// Writes Config/settings.ini without creating Config, so that directory must already exist;
    /// LoadSettings creates it before calling this.
    /// </summary>
    public static void SaveSettings()
    {
        var setttingFilePath = MakeFilePath("Config", "settings", "ini");
        SettingParameters settingParameters;
        // Until the file exists, the in-memory settings are not written. A fresh SettingParameters
        // is serialized instead, so the first file always holds the defaults.
        if (File.Exists(setttingFilePath))
        {
            settingParameters = GameManagersScript.Settings;
        }
        else
        {
            settingParameters = new SettingParameters();
        }
        var settingText = JsonConvert.SerializeObject(settingParameters);
        SaveTextFile(setttingFilePath, settingText);
    }
    #endregion

    #region Localization
    public static IEnumerator LoadLocalization()
    {
        CheckAndCreateDir("Localization");
        // The file name comes from the language setting: a language value that prints as English
        // gives Localization/English.json.
        var filePath = MakeFilePath("Localization", GameManagersScript.Settings.language.ToString(), "json");
        // This runs on every load, not only when the file is missing, so the file is rewritten
        // from a new TextLocalization before it is read back.
        CreateLocalizationFile();
        yield return instance.StartCoroutine(LoadTextFile(filePath));
        GameManagersScript.Localization = TextLocalization.DeserializeText(textFileBuffer);
    }

    public static void CreateLocalizationFile()
    {
        var filePath = MakeFilePath("Localization", GameManagersScript.Settings.language.ToString(), "json");
        var localizationParameters = new TextLocalization();
        var outputText = TextLocalization.SerializeText(localizationParameters);
        SaveTextFile(filePath, outputText);
    }
    #endregion

    #region NewOpenCity
    /// <summary>
    /// Makes sure Config/NewOpenCityList.json exists, seeding it from a new NewOpenCityEntity, then
    /// reads it into textFileBuffer. Nothing here parses the text; the caller reads the buffer
    /// after yielding.
    /// </summary>
    public static IEnumerator LoadNewOpenCityList()
    {
        CheckAndCreateDir("Config");
        var filePath = MakeFilePath("Config", "NewOpenCityList", "json");
        if (!File.Exists(filePath))
        {
            SaveNewOpenCityListFile(new NewOpenCityEntity());
        }
        yield return instance.StartCoroutine(LoadTextFile(filePath));
    }

    public static void SaveNewOpenCityListFile(NewOpenCityEntity newOpenCityEntity)
    {
        var filePath = MakeFilePath("Config", "NewOpenCityList", "json");
        var outputText = newOpenCityEntity.Serialize();
        SaveTextFile(filePath, outputText);
    }
    #endregion

    #region OpenCity
    /// <summary>
    /// Works like LoadNewOpenCityList but for Config/OpenCityList.json; the seed is also a new
    /// NewOpenCityEntity.
    /// </summary>
    public static IEnumerator LoadOpenCityList()
    {
        CheckAndCreateDir("Config");
        var filePath = MakeFilePath("Config", "OpenCityList", "json");
        if (!File.Exists(filePath))
        {
            SaveOpenCityListFile(new NewOpenCityEntity());
        }
        yield return instance.StartCoroutine(LoadTextFile(filePath));
    }

    public static void SaveOpenCityListFile(NewOpenCityEntity newOpenCityEntity)
    {
        var filePath = MakeFilePath("Config", "OpenCityList", "json");
        var outputText = newOpenCityEntity.Serialize();
        SaveTextFile(filePath, outputText);
    }
    #endregion

    #region TextFile(XML, CSV, etc)
    public static void SaveTextFile(string fullFilePath, string text)
    {
        // Overwrites any existing file, and the directory must already exist.
        File.WriteAllText(fullFilePath, text);
    }
    #endregion

    #region FilePath, DirPath
    static string MakeFilePath(string targetLocalAppDir, string fileName, string fileFormat)
    {
        // Example: dataDir /d/GameData with ("Config", "settings", "ini") gives
        // /d/GameData/Config/settings.ini. The parts are joined as given, so a directory such as
        // Levels/XX/YY produces a nested path.
        return string.Format("{0}/{1}/{2}.{3}", dataDir, targetLocalAppDir, fileName, fileFormat);
    }

    static string MakeDirPath(string dirName)
    {
        return string.Format("{0}/{1}", dataDir, dirName);
    }

    /// <summary>
    /// Both paths are resolved with Path.GetFullPath, which collapses . and .. segments. The
    /// candidate must then start with the data directory plus a separator, and that separator stops
    /// a sibling such as GameData2 from matching. Example: dataDir /d/GameData and path
    /// /d/GameData/../x resolve to /d/x, which fails. dataDir itself also fails, since it lacks the
    /// trailing separator. The comparison is ordinal, so case differences count.
    /// </summary>
    static bool IsInsideDataDir(string path)
    {
        var basePath = Path.GetFullPath(dataDir).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        var fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    /// <summary>
    /// Если нужная папка не существует, создаёт её
    /// </summary>
    static void CheckAndCreateDir(string dirName)
    {
        string dirPath = MakeDirPath(dirName);
        // A directory that resolves outside dataDir is logged and not created. CreateDirectory
        // also creates missing parents, so Levels/XX/YY is made in one call.
        if (!IsInsideDataDir(dirPath))
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error: directory " + dirPath + " is outside of data directory\r\n");
            return;
        }
        if (!Directory.Exists(dirPath))
        {
			Directory.CreateDirectory(dirPath);
        }
    }
    #endregion

    #region Downloaders, download & check
    /// <summary>
    /// Grabbed file from local or from server by imageUrl and save it in dataDir
    /// </summary>
    /// <param name="imageUrl">Link to image file on server</param>
    /// <param name="hash">Expected MD5 hash of the file, skipped when empty</param>
    /// <param name="targetDir">Directory in dataDir where file will stored</param>
    /// <param name="fileName">Name of local file</param>
    /// <param name="fileFormat">Format of saved file</param>

    static IEnumerator CheckFileAndDownload(string imageUrl, string hash, string targetDir, string fileName, string fileFormat)
    {
        // Three cases are handled. With no local file, it downloads. With a file and a non-empty
        // hash, it checks the MD5 and downloads again only on a mismatch. With a file and an empty
        // hash, the existing file is kept as is. Download errors are only logged, so the file may
        // still be missing afterwards.
        CheckAndCreateDir(targetDir);
        var fullFilePath = MakeFilePath(targetDir, fileName, imageFormat);
        if (!File.Exists(fullFilePath))
        {
            yield return instance.StartCoroutine(DownloadImageFromServer(imageUrl, targetDir, fileName, fileFormat));
        }
        else
        {
            if (!string.IsNullOrEmpty(hash))
            {
                yield return instance.StartCoroutine(CheckFileMD5Hash(fullFilePath, hash));
                if (isHashValid)
                {
                    DgLog.Log("<color=yellow>[File Manager]</color> Hash is valid");
                }
                else
                {
                    DgLog.Log("<color=yellow>[File Manager]</color> Hash is invalid");
                    yield return instance.StartCoroutine(DownloadImageFromServer(imageUrl, targetDir, fileName, fileFormat));
                }
            }
        }
        // This flag is set whether or not a download succeeded.
        isLoaded = true;
        yield return null;
    }

    static IEnumerator FileDownload(string imageUrl, string hash, string targetDir, string fileName, string fileFormat)
    {
        // Downloads without looking for a local copy, so an existing file is overwritten when the
        // request succeeds.
        CheckAndCreateDir(targetDir);
        yield return instance.StartCoroutine(DownloadImageFromServer(imageUrl, targetDir, fileName, fileFormat));
    } 
    #endregion

    #region Downloaders, download images
    /// <summary>
    /// Download image from server and saving it locally
    /// </summary>
    static IEnumerator DownloadImageFromServer(string imageURL, string targetDir, string fileName, string fileFormat)
    {
        // The target path is checked against dataDir before any network request is made.
        if (!IsInsideDataDir(MakeFilePath(targetDir, fileName, fileFormat)))
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error: file " + fileName + " is outside of data directory\r\n");
            yield break;
        }
        WWW www = new WWW(imageURL);
        // Polls once per frame until the request completes.
        while (!www.isDone)
        {
            yield return null;
        }
        // Only a request without an error writes the file, replacing any earlier copy; on an error
        // nothing on disk changes.
        if (string.IsNullOrEmpty(www.error))
        {
            var filePath = MakeFilePath(targetDir, fileName, fileFormat);
            File.WriteAllBytes(filePath, www.bytes);
            DgLog.Log("<color=yellow>[File Manager]</color> File " + filePath + " loaded from server");
        }
        else
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error: " + www.error + "\r\n");
        }
    }
    #endregion

    #region Loaders
    /// <summary>
    /// For Localization, etc
    /// </summary>
    /// <param name="filePath">File.Full path</param>
    public static IEnumerator LoadTextFile(string filePath)
    {
        if (File.Exists(filePath))
        {
            var www = new WWW("file://" + filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                textFileBuffer = www.text;
                DgLog.Log("<color=yellow>[File Manager]</color> Text loaded from: " + filePath);
            }
            else
            {
                DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadTextFile: " + www.error + "\r\n");
            }
        }
        else
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadTextFile: file don't exist\r\n");
        }
    }

    #region CleanCity
    public static void CleanCityFolder(City city)
    {
        // Builds dataDir/Levels/<country>/<city>, the same layout LoadImage(Level) writes to, and
        // empties it only if it resolves inside dataDir.
        string path = FileManager.dataDir + "/Levels/" + city.RelatedCountry.Abbreviation + "/" + city.Abbreviation;
        if (!IsInsideDataDir(path))
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error: directory " + path + " is outside of data directory\r\n");
            return;
        }
        CleanFolder(path);
    }

    /// <summary>
    /// Deletes every file and every subdirectory, recursively, but keeps the folder itself; a
    /// missing folder does nothing. The dataDir check is left to callers, as CleanCityFolder does
    /// it.
    /// </summary>
    public static void CleanFolder(string folderPath)
    {
        if (Directory.Exists(folderPath))
        {
            string[] files = Directory.GetFiles(folderPath);
            string[] dirs = Directory.GetDirectories(folderPath);
            foreach (string file in files)
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
            foreach (string dir in dirs)
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }
    }
    #endregion

    #region MD5 Hash
    public static IEnumerator CheckFileMD5Hash(string filepath, string hash)
    {
        // Both values are cleared first so a failed LoadFile hashes null rather than bytes left
        // over from an earlier file. The result lands in isHashValid for the caller to read after
        // yielding.
        isHashValid = false;
        fileBytesBuffer = null;

        yield return instance.StartCoroutine(LoadFile(filepath));

        isHashValid = HashUtils.VerifyMd5Hash(fileBytesBuffer, hash);
    } 
    #endregion

    #region Load images from server
    /// <summary>
    /// Download all needed images for daily bonus from server,
    /// wich not stored on local filesystem
    /// </summary>
    public static IEnumerator LoadDailyImages()
    {
        // Emptying imageSprites first leaves it with one entry per DailyItems element, in the same
        // order. An entry is null where an image failed, because LoadSpritesFromImages resets the
        // buffer.
        ClearBufferSprites();
        var targetDir = "ItemImages";
        CheckAndCreateDir(targetDir);
        for (int index = 0; index < ServerInteractionScript.DailyItems.Length; index++)
        {
            yield return instance.StartCoroutine(LoadImage(ServerInteractionScript.DailyItems[index]));
            imageSprites.Add(imageSpriteBuffer);
        }
    }

    public static IEnumerator LoadStoreImages()
    {
        // Same pattern as LoadDailyImages, run over StoreItems.
        ClearBufferSprites();
        var targetDir = "ItemImages";
        CheckAndCreateDir(targetDir);
        for (int index = 0; index < ServerInteractionScript.StoreItems.Length; index++)
        {
            yield return instance.StartCoroutine(LoadImage(ServerInteractionScript.StoreItems[index]));
            imageSprites.Add(imageSpriteBuffer);
        }
    }

    public static IEnumerator LoadStoreVehicleImages()
    {
        // Same pattern as LoadDailyImages, run over StoreVehicles.
        ClearBufferSprites();
        var targetDir = "ItemImages";
        CheckAndCreateDir(targetDir);
        for (int index = 0; index < ServerInteractionScript.StoreVehicles.Length; index++)
        {
            yield return instance.StartCoroutine(LoadImage(ServerInteractionScript.StoreVehicles[index]));
            imageSprites.Add(imageSpriteBuffer);
        }
    }

    public static IEnumerator LoadWinBonusImages()
    {
        // Same pattern as LoadDailyImages, run over FirstBonusItems.
        ClearBufferSprites();
        var targetDir = "ItemImages";
        CheckAndCreateDir(targetDir);
        for (int index = 0; index < ServerInteractionScript.FirstBonusItems.Length; index++)
        {
            yield return instance.StartCoroutine(LoadImage(ServerInteractionScript.FirstBonusItems[index]));
            imageSprites.Add(imageSpriteBuffer);
        }
    }

    public static IEnumerator LoadFlag(Country country)
    {
        // The flag is stored as Levels/<country>/flag_<country>.jpg and checked against FlagMD5.
        var targetDir = "Levels/" + country.Abbreviation;
        var fileName = "flag_" + country.Abbreviation;
        yield return instance.StartCoroutine(CheckFileAndDownload(country.Flag, country.FlagMD5, targetDir, fileName, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, fileName, imageFormat)));
    }

    public static IEnumerator LoadImage(BonusItem dailyItem)
    {
        var targetDir = "ItemImages";
        // With an empty hash, an existing item image is never re-verified and is downloaded only
        // when missing. The item Name is the file name, so items that share a name share one file.
        yield return instance.StartCoroutine(CheckFileAndDownload(dailyItem.Image, string.Empty, targetDir, dailyItem.Name, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, dailyItem.Name, imageFormat)));
    }

    public static IEnumerator LoadImage(StoreItem storeItem)
    {
        var targetDir = "ItemImages";
        yield return instance.StartCoroutine(CheckFileAndDownload(storeItem.Image, string.Empty, targetDir, storeItem.Name, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, storeItem.Name, imageFormat)));
    }

    public static IEnumerator LoadImage(Vehicle vehicleItem)
    {
        var targetDir = "ItemImages";
        yield return instance.StartCoroutine(CheckFileAndDownload(vehicleItem.Image, string.Empty, targetDir, vehicleItem.Name, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, vehicleItem.Name, imageFormat)));
    }

    /// <summary>
    /// Download level from server and save it on local filesystem
    /// </summary>
    /// <param name="level">Level which image needed</param>
    public static IEnumerator LoadImage(Level level)
    {
        // ServerInteractionScript.CurrentCity must be set, because the folder comes from it rather
        // than from the level. The FULL_HD variant is used and checked against its hash.
        var targetDir = "Levels/" + ServerInteractionScript.CurrentCity.RelatedCountry.Abbreviation + "/" + ServerInteractionScript.CurrentCity.Abbreviation;
        var image = level.GetImage(ImageEntityType.FULL_HD);
        yield return instance.StartCoroutine(CheckFileAndDownload(image.Url, image.Hash, targetDir, level.Name, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, level.Name, imageFormat)));
    }

    public static IEnumerator LoadPreviewImage(Level level)
    {
        // Preview images go to a Preview subfolder with a _preview suffix, so they cannot collide
        // with the full image of the same level.
        var targetDir = "Levels/" + ServerInteractionScript.CurrentCity.RelatedCountry.Abbreviation + "/" + ServerInteractionScript.CurrentCity.Abbreviation + "/Preview";
        var fileName = level.Name + "_preview";
        var image = level.GetImage(ImageEntityType.PREVIEW_HD);
        yield return instance.StartCoroutine(CheckFileAndDownload(image.Url, image.Hash, targetDir, fileName, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, fileName, imageFormat)));
    }

    /// <summary>
    /// Загрузка произвольной картинки
    /// </summary>
    public static IEnumerator LoadImage(string imageUrl, string hash, string targetDirectory, string imageName)
    {
        // Loads an image from any URL into targetDirectory under dataDir; an empty hash skips
        // verification of an existing copy.
        yield return instance.StartCoroutine(CheckFileAndDownload(imageUrl, hash, targetDirectory, imageName, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDirectory, imageName, imageFormat)));
    }

    /// <summary>
    /// Download player avatar from server and save it on local filesystem
    /// </summary>
    /// <param name="user">User which avatar needed</param>
    public static IEnumerator LoadAvatar(User user)
    {
        // Every user maps to the same Profile/avatar.jpg. A file left by another user is replaced
        // only when ImageHash is non-empty and does not match it.
        var targetDir = "Profile";
        yield return instance.StartCoroutine(CheckFileAndDownload(user.Image, user.ImageHash, targetDir, "avatar", imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, "avatar", imageFormat)));
    }

    public static IEnumerator LoadTopUserAvatar(City city)
    {
        // Keeps one file per city, CityTopUserAvatar.jpg, in that city's TopUserAvatars folder.
        var targetDir = String.Format("{0}/{1}/{2}/{3}", "Levels", city.RelatedCountry.Abbreviation, city.Abbreviation, "TopUserAvatars");
        yield return instance.StartCoroutine(CheckFileAndDownload(city.RelatedBestUser.image, city.RelatedBestUser.imageHash, targetDir, "CityTopUserAvatar", imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, "CityTopUserAvatar", imageFormat)));
    }

    public static IEnumerator LoadTopUserAvatar(City city, Level level)
    {
        var targetDir = String.Format("{0}/{1}/{2}/{3}", "Levels", city.RelatedCountry.Abbreviation, city.Abbreviation, "TopUserAvatars");
        // The level name prefixes the file: level L1 gives L1_TopUserAvatar.jpg in the same
        // folder.
        var fileName = level.Name + "_TopUserAvatar";
        yield return instance.StartCoroutine(CheckFileAndDownload(level.RelatedBestUser.image, level.RelatedBestUser.imageHash, targetDir, fileName, imageFormat));
        yield return instance.StartCoroutine(LoadSpritesFromImages(MakeFilePath(targetDir, fileName, imageFormat)));
    }

    //makeing file bytes from local or from server
    public static IEnumerator LoadFile(string filePath)
    {
        //check where our url from
        WWW www = null;
        string pattern = @"^https://|^http://";
        if (Regex.IsMatch(filePath, pattern))
        {
            www = new WWW(filePath);
        }
        else
        {
            if (File.Exists(filePath))
            {
                www = new WWW("file://" + filePath);
            }
            else
            {
                DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadFile: file doesn't exist\r\n");
                yield break;
            }
        }

        yield return www;
        // On an error fileBytesBuffer keeps its previous value, which is why CheckFileMD5Hash sets
        // it to null beforehand.
        if (string.IsNullOrEmpty(www.error))
        {
            fileBytesBuffer = www.bytes;
            DgLog.Log("<color=yellow>[File Manager]</color> File loaded from: " + filePath);
        }
        else
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadFile: " + www.error + "\r\n");
        }
    }

    /// <summary>
    /// Loading images from local filesystem (as a Texture2D) and converting it to Sprite for UI
    /// </summary>
    /// <param name="imageFilePath">Exists image path</param>
    public static IEnumerator LoadSpritesFromImages(string imageFilePath)
    {
        // Reset first so that callers see null, not the previous sprite, when this load fails.
        imageSpriteBuffer = null;
        if (File.Exists(imageFilePath))
        {
            WWW www = new WWW("file://" + imageFilePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                // The 2x2 size is only a starting value, because LoadImageIntoTexture replaces the
                // texture's size with that of the image.
                UnityEngine.Texture2D texture2d = new UnityEngine.Texture2D(2, 2, UnityEngine.TextureFormat.ETC2_RGBA1, false);
                texture2d.filterMode = FilterMode.Bilinear;
                www.LoadImageIntoTexture(texture2d);
                texture2d.Apply();
                // The rect covers the whole texture, the pivot (0.5, 0.5) is its centre, and 100
                // pixels map to one world unit.
                imageSpriteBuffer = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), UnityEngine.Vector2.one * 0.5f, 100);
				DgLog.Log("<color=yellow>[File Manager]</color> Sprite loaded from: " + imageFilePath);
            }
            else
            {
                DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadSpritesFromImages: " + www.error + "\r\n");
            }
        }
        else
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Error in LoadSpritesFromImages: file don't exist\r\n");
        }
    }
    #endregion

    #region Async background load images
    /// <summary>
    /// Queues a FULL_HD download for each level whose local file is missing; existing files are not
    /// hash-checked. Paths follow LoadImage(Level) under the current city, and an empty array gives
    /// an empty list.
    /// </summary>
    public static List<ImagesDownloader.Request> CheckLocalImagesAndCreateDownLoadRequest(Level[] levels)
    {
        var requests = new List<ImagesDownloader.Request>();
        for (int i = 0; i < levels.Length; i++)
        {
            var targetDir = string.Format("{0}/{1}/{2}", "Levels", ServerInteractionScript.CurrentCity.RelatedCountry.Abbreviation, ServerInteractionScript.CurrentCity.Abbreviation);
            var image = levels[i].GetImage(ImageEntityType.FULL_HD);
            var fullFilePath = MakeFilePath(targetDir, levels[i].Name, imageFormat);
            if (!File.Exists(fullFilePath))
            {
                requests.Add(new ImagesDownloader.Request(image.Url, targetDir, levels[i].Name, imageFormat, true));
            }
        }
        return requests;
    }

    public static void StartBackgroundImageLoading()
    {
        //get all preloaded levels images
        var levels = ServerInteractionScript.Levels;
        var requests = CheckLocalImagesAndCreateDownLoadRequest(levels);
        // Starts the downloads without waiting for them, and the completion callback only logs.
        instance.StartCoroutine(ImagesDownloader.DownloadList(requests, delegate (List<string> res)
        {
            // rest images downloaded
            DgLog.Log("<color=Red>OTHER FILES DOWNLOADED</color>");
        }));
    }
    #endregion

    #region Get sprites list loaded from server by Images Downloader(prev)
    /// <summary>
    /// Returns a copy of imageSprites, so a later ClearBufferSprites does not empty the caller's
    /// list. It clears the single-sprite buffer, not the list.
    /// </summary>
    public static List<Sprite> GetLoadedSprites()
    {
        var resultSprites = new List<Sprite>();
        for (int index = 0; index < imageSprites.Count; index++)
        {
            resultSprites.Add(imageSprites[index]);
        }
        ClearBufferSprite();
        return resultSprites;
    }
    #endregion

    /// <summary>
    /// Called at the start of each batch loader so that imageSprites holds only the current batch.
    /// </summary>
    public static void ClearBufferSprites()
    {
        imageSprites.Clear();
        GameManagersScript.ClearMemory();
    }

    public static void ClearBufferSprite()
    {
        imageSpriteBuffer = null;
        GameManagersScript.ClearMemory();
    }
    #endregion
}

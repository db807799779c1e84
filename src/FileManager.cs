/*
 * Finds game data files in the persistent data folder, then in the streaming assets folder, and
 * reads or writes them either synchronously or through coroutines. For .txt, .xml and .json names,
 * an encrypted .wtf twin is preferred over the plain file. GetFilePath gives a disk path for the
 * same lookup that GetFileUrl turns into a URL. GetFileStream decrypts .wtf files with the
 * Rijndael settings from GetDecryptor, and the save methods write only into the persistent folder,
 * encrypting text formats with that same key and IV. The JSON readers and the writer build the
 * same converter set, so saved data round-trips only while those sets match.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using Newtonsoft.Json.Converters;
using System.Text;
using System.Security.Cryptography;
using System;

/// <summary>
/// FileManager class that handles all the IO access for the game assets/data
/// </summary>
public class FileManager : MonoBehaviour
{
    /// <summary>
    /// Passphrase that GetDecryptor uses for every encryption and decryption; a file written under
    /// one value can be read back only with the same value.
    /// </summary>
    private string _secretKey = "YOUR_SECRET_KEY";
    /// <summary>
    /// Callback for the async loads: gets the name as the caller passed it, plus the content, or
    /// null or default when the file cannot be located.
    /// </summary>
    public delegate void ContentRecievedDelegate<T>(string fileName, T fileContent);
    public delegate void VersionReceivedHandler(int version, bool upToDate);

    private static FileManager _instance;

    #region Singleton

    // ---------------------------------------------------------------------------
    // The gameobject this manager lives on, set to not be destroyed on load
    // ---------------------------------------------------------------------------
    private GameObject ManagerGameObject { get { return gameObject; } }

    /// <summary>
    /// The first instance to wake claims _instance and survives scene loads; any later copy
    /// destroys its own game object, so the coroutines always run on that one surviving object.
    /// </summary>
    void Awake()
    {
        // if the static instance has already been instantiated destroy the gameobject
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            // make the managed gameobject to be persistent
            DontDestroyOnLoad(gameObject);

            _instance = this;
        }
    }

    /// <summary>
    /// Stays null until some FileManager's Awake has run, because nothing here creates an instance.
    /// </summary>
    public static FileManager Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion


    #region Tools
    /// <summary>
    /// Builds a URL for WWW by checking four candidates in order: the persistent .wtf twin, the
    /// persistent file, the streaming-assets .wtf twin, then the streaming-assets file. Existence
    /// is tested on disk paths, but the result joins Utils.PersistentDataUrl or
    /// Utils.StreamingAssetsUrl with the relative name. Example: for "Content/items.json", when
    /// only streaming-assets Content/items.wtf exists, the result is StreamingAssetsUrl +
    /// "/Content/items.wtf". Returns null when no candidate exists.
    /// </summary>
    public static string GetFileUrl(string fileName)
    {
        string ext = System.IO.Path.GetExtension(fileName);
        // Relative name with its extension swapped, used only in the returned URL when an
        // encrypted twin is found.
        string encFileName = System.IO.Path.ChangeExtension(fileName, "wtf");
        string filePath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
        // The comparison is case-sensitive, so a name ending in ".JSON" is not treated as text and
        // never looks for a .wtf twin.
        bool isTextFormat = ext == ".txt" || ext == ".xml" || ext == ".json";

        if (isTextFormat)
        {
            string encryptedFilePath = System.IO.Path.ChangeExtension(filePath, "wtf");
            if (System.IO.File.Exists(encryptedFilePath))
                return string.Format("{0}/{1}", Utils.PersistentDataUrl, encFileName);
        }
        if (System.IO.File.Exists(filePath))
            return string.Format("{0}/{1}", Utils.PersistentDataUrl, fileName);
        filePath = string.Format("{0}/{1}", Application.streamingAssetsPath, fileName);
        if (isTextFormat)
        {
            string encryptedFilePath = System.IO.Path.ChangeExtension(filePath, "wtf");
            if (System.IO.File.Exists(encryptedFilePath))
                return string.Format("{0}/{1}", Utils.StreamingAssetsUrl, encFileName);
        }
        if (System.IO.File.Exists(filePath))
            return string.Format("{0}/{1}", Utils.StreamingAssetsUrl, fileName);

        return null;
    }


    public static string GetStreamedFileURL(string fileName)
    {
        return "jar:file://" + Application.dataPath + "!/assets/" + fileName.Substring(1);
    }

    /// <summary>
    /// Uses the same four-step lookup as GetFileUrl but returns the absolute disk path, which ends
    /// in .wtf when the encrypted twin won. GetFileStream relies on that extension to decide
    /// whether to decrypt. Returns null when nothing exists.
    /// </summary>
    public static string GetFilePath(string fileName)
    {
        var ext = System.IO.Path.GetExtension(fileName);
        var filePath = string.Format("{0}/{1}", Application.persistentDataPath, fileName);
        bool isTextFormat = ext == ".txt" || ext == ".xml" || ext == ".json";
        if (isTextFormat)
        {
            string encryptedFilePath = System.IO.Path.ChangeExtension(filePath, "wtf");
            if (System.IO.File.Exists(encryptedFilePath))
                return encryptedFilePath;
        }
        if (System.IO.File.Exists(filePath))
            return filePath;
        filePath = string.Format("{0}/{1}", Application.streamingAssetsPath, fileName);
        if (isTextFormat)
        {
            string encryptedFilePath = System.IO.Path.ChangeExtension(filePath, "wtf");
            if (System.IO.File.Exists(encryptedFilePath))
                return encryptedFilePath;
        }
        if (System.IO.File.Exists(filePath))
            return filePath;

        return null;
    }
    #endregion

    /// <summary>
    /// Derives the key and IV with PBKDF2 through Rfc2898DeriveBytes, using the passphrase's own
    /// UTF-8 bytes as salt, so a given passphrase always yields the same pair. The key bytes are
    /// drawn first and the IV bytes next from one derivation stream, so reordering the two calls
    /// changes both and existing files stop decrypting. The same object serves encryption as well.
    /// </summary>
    RijndaelManaged GetDecryptor(string _secretKey)
    {
        byte[] saltBytes = Encoding.UTF8.GetBytes(_secretKey);
        Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(_secretKey, saltBytes);
        RijndaelManaged decryptor = new RijndaelManaged();
        // KeySize and BlockSize are in bits, so dividing by 8 gives the byte counts the derivation
        // must produce.
        decryptor.Key = key.GetBytes(decryptor.KeySize / 8);
        decryptor.IV = key.GetBytes(decryptor.BlockSize / 8);
        decryptor.Padding = PaddingMode.PKCS7;
        return decryptor;
    }

    /// <summary>
    /// Coroutine to load a png from the game assets as an asynchronous texture
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="func"></param>
    /// <returns></returns>
    IEnumerator GetImageFileCoroutine(string fileName, ContentRecievedDelegate<Texture2D> func)
    {
        // The name's prefix picks the source: "@" reads from inside the application package, http
        // or https URLs are used as given, and anything else is looked up under Content/. Image
        // names never get a .wtf twin because .png is not a text extension.
        string fileUrl;
        if (fileName.StartsWith("@"))
            fileUrl = GetStreamedFileURL(fileName);
        else if (fileName.StartsWith("http:") || fileName.StartsWith("https:"))
            fileUrl = fileName;
        else
            fileUrl = GetFileUrl("Content/" + fileName);
        // No local file was found, so the callback gets null without a download; this runs inside
        // the StartCoroutine call before it returns.
        if (fileUrl == null)
        {
            if (func != null)
                func(fileName, null);
            yield break;
        }
        WWW srcImage = new WWW(fileUrl);
        yield return srcImage;
        // An error is only logged; the callback still runs with whatever texture the WWW object
        // holds.
        if(false == string.IsNullOrEmpty(srcImage.error))
        {
            Debug.Log("error of load : " + srcImage.error);
        }
        if (func != null)
        {
            func(fileName, srcImage.texture);
        }
    }

    /// <summary>
    /// Coroutine to load an asset bundle file from the game assets
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="func"></param>
    /// <returns></returns>
    static IEnumerator GetAssetBundleFileCoroutine(string fileName, ContentRecievedDelegate<AssetBundle> func)
    {
        // Only files under Content/ are considered, and bundles are loaded raw since their
        // extensions are not text formats.
        string fileUrl = GetFileUrl("Content/" + fileName);
        if (fileUrl == null)
        {
            if (func != null)
                func(fileName, null);
            yield break;
        }
        WWW srcImage = new WWW(fileUrl);
        yield return srcImage;
        if (func != null)
        {
            // A download error gives the callback null instead of reading assetBundle.
            if (!string.IsNullOrEmpty(srcImage.error))
                func(fileName, null);
            else
                func(fileName, srcImage.assetBundle);
        }
    }

    /// <summary>
    /// Asynchronously get an asset bundle file
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="func"></param>
    public void GetAssetBundleFileAsync(string fileName, ContentRecievedDelegate<AssetBundle> func)
    {
        StartCoroutine(GetAssetBundleFileCoroutine(fileName, func));
    }

    /// <summary>
    /// Synchronously get an asset bundle file
    /// </summary>
    /// <param name="fileName">File name anywhere in the game assets</param>
    /// <returns></returns>
    static public AssetBundle GetAssetBundleFile(string fileName)
    {
        // Loads from the disk path that GetFilePath resolves, checking the persistent folder
        // before streaming assets.
        AssetBundle bundle = AssetBundle.LoadFromFile(GetFilePath(fileName));
        return bundle;
    }

    /// <summary>
    /// Asynchronously get an image file from the game assets
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="func"></param>
    public void GetImageFileAsync(string fileName, ContentRecievedDelegate<Texture2D> func)
    {
        StartCoroutine(GetImageFileCoroutine(fileName, func));
    }

    /// <summary>
    /// Opens the resolved file for reading. A .wtf path is wrapped in a decrypting CryptoStream, so
    /// callers read plaintext either way. Returns null when the file is not found. Disposing the
    /// returned stream also closes the underlying FileStream.
    /// </summary>
    Stream GetFileStream(string file)
    {
        string strFile = GetFilePath(file);
        if (strFile == null)
            return null;
        var fs = new FileStream(strFile, FileMode.Open, FileAccess.Read);
        if (Path.GetExtension(strFile) == ".wtf")
        {
            RijndaelManaged decryptor = GetDecryptor(_secretKey);
            var transform = decryptor.CreateDecryptor();
            CryptoStream cryptoStream = new CryptoStream(fs, transform, CryptoStreamMode.Read);
            return cryptoStream;
        }
        return fs;
    }

    /// <summary>
    /// Always writes into the persistent data folder. Text formats are redirected to the .wtf twin
    /// and flagged for encryption, so saving "Content/a.json" creates Content/a.wtf, which every
    /// lookup then prefers over a plain a.json. FileMode.Create truncates an existing file, and the
    /// target directory must already exist or FileStream throws.
    /// </summary>
    FileStream CreateFileStream(string file, out bool needEncryption, bool noBackup = false)
    {
        var filePath = Application.persistentDataPath + "/" + file;
        var ext = Path.GetExtension(file);
        bool isTextFormat = ext == ".xml" || ext == ".json" || ext == ".txt";
        needEncryption = false;
        if (isTextFormat)
        {
            needEncryption = true;
            filePath = Path.ChangeExtension(filePath, "wtf");
        }

        FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        return fs;
    }

    /// <summary>
    /// Synchronously get content of a text file from the game assets
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public string GetTextFile(string fileName, bool content = true)
    {
        // When content is true, the name is resolved under Content/; passing false reads a path
        // relative to the data folders directly.
        if (content)
            fileName = "Content/" + fileName;
        // The stream comes from GetFileStream, so .wtf files are returned decrypted and read as
        // UTF-8.
        using (var str = GetFileStream(fileName))
        using (StreamReader reader = new StreamReader(str, Encoding.UTF8))
        {
            return reader.ReadToEnd();
        }
    }

    public void SaveTextFile(string fileName, string text, bool noBackup = false)
    {
        bool needEncryption;
        using (FileStream writeStream = CreateFileStream(fileName, out needEncryption))
        {
            // Encrypts the whole UTF-8 buffer in one TransformFinalBlock call, which applies PKCS7
            // padding. BinaryWriter.Write(byte[]) adds no length prefix, so the file holds bare
            // ciphertext that GetFileStream can decrypt. Example: 20 bytes of text become 32
            // bytes, two 16-byte blocks.
            if (needEncryption)
            {
                using (var writeText = new BinaryWriter(writeStream, Encoding.UTF8))
                {
                    RijndaelManaged decryptor = GetDecryptor(_secretKey);
                    var encryptor = decryptor.CreateEncryptor();
                    var txtBuff = Encoding.UTF8.GetBytes(text);
                    var encryptBytes = encryptor.TransformFinalBlock(txtBuff, 0, txtBuff.Length);
                    writeText.Write(encryptBytes);
                    writeText.Close();
                }
            }
            else
            {
                // Non-text formats are written as plain UTF-8 text with no encryption.
                using (var writeText = new StreamWriter(writeStream, Encoding.UTF8))
                {
                    writeText.Write(text);
                    writeText.Close();
                }
            }

            writeStream.Close();
        }
    }

    /// <summary>
    /// Serializes straight into the file, going through an encrypting CryptoStream when
    /// CreateFileStream flagged the name as a text format.
    /// </summary>
    public void SaveJSONObject<T>(string fileName, T content, bool noBackup = false)
    {
        bool needEncryption;
        using (var writeStream = CreateFileStream(fileName, out needEncryption))
        {
            // Enums are stored as names, and SecureValue fields of int, float, string and long go
            // through SecureValueConverter. Both readers build this same list, so a converter
            // added here must be added there too for data to round-trip.
            var serializer = JsonSerializer.Create(new JsonSerializerSettings());
            serializer.Converters.Add(new StringEnumConverter());
            serializer.Converters.Add(new SecureValueConverter<int>());
            serializer.Converters.Add(new SecureValueConverter<float>());
            serializer.Converters.Add(new SecureValueConverter<string>());
            serializer.Converters.Add(new SecureValueConverter<long>());
            if (needEncryption)
            {
                RijndaelManaged decryptor = GetDecryptor(_secretKey);
                var encryptor = decryptor.CreateEncryptor();
                var cryptoStream = new CryptoStream(writeStream, encryptor, CryptoStreamMode.Write);
                var writer = new StreamWriter(cryptoStream, Encoding.UTF8);
                serializer.Serialize(writer, content);
                // The writer is flushed first so all buffered JSON reaches the CryptoStream;
                // FlushFinalBlock then emits the last padded block.
                writer.Flush();
                cryptoStream.FlushFinalBlock();
                writer.Close();
            }
            else
            {
                var writer = new StreamWriter(writeStream, Encoding.UTF8);
                serializer.Serialize(writer, content);
                writer.Flush();
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Synchronous read. A missing file returns default(T), logging an error unless mayBeMissing is
    /// set. Any exception thrown while opening, decrypting or parsing is logged and also returns
    /// default(T), so callers get the same result for a missing file and a corrupt one.
    /// </summary>
    public T GetJSONObject<T>(string fileName, bool content = true, bool mayBeMissing = false)
    {
        if (content)
            fileName = "Content/" + fileName;
        try
        {
            using (var str = GetFileStream(fileName))
            {
                if (str == null)
                {
                    if (!mayBeMissing)
                        UnityEngine.Debug.LogError("File :" + fileName + " not found by GetJSONObject");
                    return default(T);
                }
                else
                {
                    using (var reader = new StreamReader(str, Encoding.UTF8))
                    {
                        var serializer = JsonSerializer.Create(new JsonSerializerSettings());
                        serializer.Converters.Add(new StringEnumConverter());
                        serializer.Converters.Add(new SecureValueConverter<int>());
                        serializer.Converters.Add(new SecureValueConverter<float>());
                        serializer.Converters.Add(new SecureValueConverter<string>());
                        serializer.Converters.Add(new SecureValueConverter<long>());
                        T result = (T)serializer.Deserialize(reader, typeof(T));
                        return result;
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            return default(T);
        }
    }

    /// <summary>
    /// Async counterpart that downloads through WWW by URL instead of opening a file. Decryption
    /// depends only on whether the resolved URL ends in .wtf and is applied to the downloaded bytes
    /// in memory. A download error gives the callback default(T).
    /// </summary>
    IEnumerator GetJSONObjectCoroutine<T>(string fileName, ContentRecievedDelegate<T> func, bool content = true)
    {
        string fileUrl = null;
        if (content)
            fileUrl = GetFileUrl("Content/" + fileName);
        else
            fileUrl = GetFileUrl(fileName);

        if (fileUrl == null)
        {
            func(fileName, default(T));
            yield break;
        }
        WWW www = new WWW(fileUrl);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            if (func != null)
                func(fileName, default(T));
            yield break;
        }
        // The decryptor is created even for plain files but is used only on the .wtf branch.
        RijndaelManaged rij = GetDecryptor(_secretKey);
        var decryptor = rij.CreateDecryptor();

        if (func != null)
        {
            var ser = JsonSerializer.Create(new JsonSerializerSettings());
            ser.Converters.Add(new StringEnumConverter());
            ser.Converters.Add(new SecureValueConverter<int>());
            ser.Converters.Add(new SecureValueConverter<float>());
            ser.Converters.Add(new SecureValueConverter<string>());
            ser.Converters.Add(new SecureValueConverter<long>());
            if (fileUrl.EndsWith(".wtf"))
            {
                using (var ms = new MemoryStream(www.bytes))
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        var result = (T)ser.Deserialize(new StreamReader(cs, Encoding.UTF8), typeof(T));
                        cs.Close();
                        func(fileName, result);
                    }
            }
            else
            using (var ms = new MemoryStream(www.bytes))
            {
                var result = (T)ser.Deserialize(new StreamReader(ms, Encoding.UTF8), typeof(T));
                ms.Close();
                func(fileName, result);
            }
        }
    }

    /// <summary>
    /// Runs the coroutine on this instance. func fires on a later frame once WWW finishes, or
    /// immediately, before this returns, when the file cannot be located.
    /// </summary>
    public void GetJSONObjectAsync<T>(string fileName, ContentRecievedDelegate<T> func, bool content = true)
    {
        StartCoroutine(GetJSONObjectCoroutine(fileName, func, content));
    }

    /// <summary>
    /// Synchronously check to see if a content file exists
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    static public bool ContentFileExist(string fileName)
    {
        string strFile = GetFilePath("Content/" + fileName);
        if (strFile != null)
        {
            if (strFile.EndsWith(".wtf") || strFile.EndsWith(".json") || strFile.EndsWith(".txt"))
            {
                return File.Exists(strFile);
            }
        }
        return false;
    }
}

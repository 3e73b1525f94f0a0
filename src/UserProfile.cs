/*
 * Holds the player's save as a JSON dictionary inside a JsonObject. Load gets text from
 * LoadFromDisk, which tries the save file in persistentDataPath, then a named older file, then a
 * PlayerPrefs copy, then AndroidFileHack, and falls back to "{}". A version mismatch sends the
 * data through ApplyMigrations. Save stamps VERSION, serializes with MiniJSON and hands the text
 * to SaveToDisk. SaveToDisk sends wrapped bytes to CloudSaveUtil, plain JSON to PlayerPrefs, bytes
 * to the file (or AndroidFileHack if the write throws), and both forms to OnSave. MergeData folds
 * another save's dictionary into this one.
 */
using System;
using System.IO;
using MiniJSON;
using System.Collections.Generic;
using System.Text;

public class UserProfile{

    private const string DEFAULT_FILENAME = "useless.junk";
    /// <summary>
    /// Save writes this into every profile, and MergeData rejects data with a higher number.
    /// </summary>
    public const int VERSION = 1;
    private static bool VERBOSE_LOG = false;
    private const string PREFS_BACKUP_KEY = "save_backup";

    private static UserProfile _instance;

    public string savePath;
    public string relativeFilename;

    public JsonObject data;

    /// <summary>
    /// Receives the JSON text and its wrapped bytes after the local writes have been attempted.
    /// </summary>
    public Action<string, byte[]> OnSave;
    
    public UserProfile(string filename)
    {
        this.relativeFilename = filename;
        this.savePath = GetFilename( filename );
    }

    /// <summary>
    /// Returns null until something assigns to this property. The first assignment builds a profile
    /// from DEFAULT_FILENAME and loads it; later assignments leave it unchanged.
    /// </summary>
    public static UserProfile instance{
        get{
            return _instance;
        }
        set{
            if(_instance == null){
                _instance = new UserProfile(DEFAULT_FILENAME);
                _instance.Load();
            }
        }
    }

    public static string GetFilename( string filename )
    {
        // For example, a filename of "a.json" becomes persistentDataPath, then the platform
        // separator, then "a.json".
        return UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + filename;
    }

    public void Load(string backupFile = null){

        string contents = LoadFromDisk(backupFile);

        try
        {
            // Null or empty text, such as an empty PlayerPrefs string, gives an empty profile.
            if( string.IsNullOrEmpty(contents) )
                data = new JsonObject( new Dictionary<string,object>() );
            else
            {
                // JSON whose top level is not an object fails the as-cast and yields null, which
                // ?? replaces with an empty dictionary.
                Dictionary<string, object> d = MiniJSON.Json.Deserialize( contents ) as Dictionary<string, object>;
                data = new JsonObject( d ?? new Dictionary<string,object>() );                
            }
        }
        catch(Exception e)
        {
            UnityEngine.Debug.LogError("An error occured while deserializing from " + savePath + ". Error=" + e + "   data=" + contents );
            // data is always non-null after this block, so the version check below can run.
            data = new JsonObject( new Dictionary<string,object>() );
        }

        // A profile without VERSION, including a fresh empty one, skips the migration step.
        if(data.Contains("VERSION"))
        {
            int v = data.GetInt("VERSION");
            if(VERBOSE_LOG) UnityEngine.Debug.Log(string.Format ("loaded version {0} from disk.", v));

            // Any differing version, higher or lower, is sent to ApplyMigrations. On failure the
            // loaded data is kept unchanged and only the error is reported.
            if(v != VERSION)
            {
                if(!ApplyMigrations(data.dictionary))
                {
                    UnityEngine.Debug.LogError("failed to apply UserProfile migrations on startup.");
                    AnalyticsTracker.OnError( "UserProfileLoadMigrationFail" );
                }
            }
        }
    }

    public string LoadFromDisk(string backupFile)
    {
        byte[] loadedBytes = null;

        try
        {
            if( System.IO.File.Exists(savePath) )
            {
                loadedBytes = System.IO.File.ReadAllBytes(savePath);
            }
            else if(!string.IsNullOrEmpty(backupFile))
            {
                // The backup name is resolved under persistentDataPath and is used only when the
                // main save file is absent.
                backupFile = GetFilename(backupFile);
                if( System.IO.File.Exists(backupFile) )
                {
                    UnityEngine.Debug.LogWarning("Using old save file: " + backupFile );
                    loadedBytes = System.IO.File.ReadAllBytes(backupFile);
                }
            }
        }
        catch(System.Exception e)
        {
            UnityEngine.Debug.LogError("An error occured while loading from " + savePath + ". Error=" + e);
        }
        // Returned when nothing is found, and Load parses it as an empty profile.
        string rawJSONData = "{}";

        if (loadedBytes != null) {
            // File bytes are unwrapped. The PlayerPrefs copy is used as is because SaveToDisk
            // stores plain JSON there.
            rawJSONData = UserProfileWrapper.Unwrap(loadedBytes);
        } else if(UnityEngine.PlayerPrefs.HasKey(PREFS_BACKUP_KEY)) {
            // OK It's PREFS time
            UnityEngine.Debug.Log("Found a save backup. Using that instead.");
            rawJSONData = UnityEngine.PlayerPrefs.GetString(PREFS_BACKUP_KEY);
        } else {
            // Fallback to trying Androids really weird save plan.
            try
            {
                // Reached only when neither file gave bytes and PlayerPrefs has no copy. An empty
                // unwrapped result keeps "{}".
                byte[] bytes = AndroidFileHack.LoadData(relativeFilename);
                if(bytes != null)
                {
                    string newContent = UserProfileWrapper.Unwrap(bytes);
                    if(!string.IsNullOrEmpty(newContent))
                    {
                        rawJSONData = newContent;
                    }
                }
            }
            catch(System.Exception e)
            {
                UnityEngine.Debug.LogException( new System.Exception("Failed to load using the backup plan because of " + e) );
            }
        }
        return rawJSONData;
    }

    public void Save()
    {
        // VERSION is stamped before serializing so every saved copy carries it.
        this.data.SetInt("VERSION", VERSION);
        string data = Json.Serialize( this.data.dictionary );
        SaveToDisk(data);
    }

    private void SaveToDisk(string data)
    {
        // File.WriteAllText fails silently.
        // There is a persistent error on iOS that people cannot save their game. This is a workaround.
        byte[] buffer = UserProfileWrapper.Wrap(data);

        // Cloud gets the data first, before any local write is attempted.
        CloudSaveUtil.OnSave( data, buffer );

        try
        {
            UnityEngine.PlayerPrefs.SetString(PREFS_BACKUP_KEY, data);
        }
        catch(System.Exception e2)
        {
            UnityEngine.Debug.LogException( new System.Exception("Failed to write playerprefs: " + e2) );
        }

        try
        {            
            // File.Create overwrites an existing save, so the old file is replaced by the new
            // buffer.
            var fs = System.IO.File.Create(savePath);
            fs.Write( buffer, 0, buffer.Length );
            fs.Close();
        }
        catch(System.Exception e)
        {
            // last ditch... For some reason on Android the main file system is ReadOnly.
            if( !AndroidFileHack.SaveData(DEFAULT_FILENAME, buffer) )
            {
                // The error is logged only if the fallback write also reports failure.
                UnityEngine.Debug.LogException( new System.Exception("Failed to write save data: " + e) );
            }
        }

        // Save To cloud if enabled
        if(OnSave != null)
        {
            OnSave(data, buffer);
        }
    }

    public static int GetVersion(Dictionary<string, object> data)
    {
        // Returns -1 when VERSION is absent; Convert.ToInt32 accepts the long values MiniJSON
        // produces for integers.
        return data.ContainsKey("VERSION") ? Convert.ToInt32(data["VERSION"]) : -1;
    }

    /// <summary>
    /// Merges theirData into myData in place and returns true when myData gained a key or a nested
    /// merge or a number comparison reported a difference.
    /// </summary>
    public static bool MergeData(Dictionary<string, object> myData, Dictionary<string, object> theirData, bool checkVersion = false)
    {
        bool changed = false;
        int myVersion    = UserProfile.GetVersion(myData);
        int theirVersion = UserProfile.GetVersion(theirData);
        if(VERBOSE_LOG) UnityEngine.Debug.Log( string.Format("attempting merge. myVersion={0} theirVersion={1}", myVersion, theirVersion));

        // Data from a newer version is refused outright and myData is untouched.
        if(theirVersion > VERSION)
        {
            AnalyticsTracker.OnError("MergeErrorOutdated");
            UnityEngine.Debug.LogError("Can't sync, other version is too new.");
            return false;
        }

        // Only their older data is migrated. Their data lacking VERSION (-1) against mine at
        // version 1 fails here, while two dictionaries without VERSION, as in nested merges, skip
        // migration.
        if(myVersion > theirVersion && !ApplyMigrations(theirData))
        {
            AnalyticsTracker.OnError("MergeErrorMigration");
            UnityEngine.Debug.LogError("Failed to apply UserProfile migrations.");
            return false;
        }

        foreach(var pair in theirData)
        {
            string key = pair.Key;
            if(myData.ContainsKey(key))
            {
                if(pair.Value is Dictionary<string, object>)
                {
                    if(MergeData( myData[key] as Dictionary<string, object>, pair.Value as Dictionary<string, object>, false ))
                    {
                        changed = true;
                    }
                }
                else if(pair.Value is int || pair.Value is long)
                {
                    // Numbers keep the larger value. Mine 3 and theirs 5 stores 5. Mine 5 and
                    // theirs 3 keeps 5. Both cases set changed because the values differed.
                    if(Convert.ToInt32(myData[key]) != Convert.ToInt32(pair.Value))
                    {
                        changed = true;
                    }

                    // Take the max of the two.
                    int max = UnityEngine.Mathf.Max( Convert.ToInt32(myData[key]),
                                                     Convert.ToInt32(pair.Value) );

                    if(VERBOSE_LOG) UnityEngine.Debug.Log( string.Format( "Migrating {0} from {1} to {2}", pair.Key, myData[key], max)); 

                    myData[key] = max;
                }
                else if(pair.Value.GetType() != myData[key].GetType())
                {
                    UnityEngine.Debug.LogError( string.Format("MergeConfict, type difference with key {0} we have {1} and they have {2}. values={3} and {4}",
                        key, myData[key].GetType().ToString(), pair.Value.GetType().ToString(), myData[key].ToString(), pair.Value.ToString()) );
                }
                else if(!object.Equals(pair.Value, myData[key]))
                {
                    UnityEngine.Debug.LogError( string.Format("MergeConfict for key {0} we have {1} and they have {2}. types={3} and {4}",
                        key, myData[key].ToString(), pair.Value.ToString(), myData[key].GetType().ToString(), pair.Value.GetType().ToString()) );
                }
            }
            else
            {
                // Keys only they have are copied in and count as a change.
                myData[key] = pair.Value;
                changed = true;
                if(VERBOSE_LOG) UnityEngine.Debug.Log( string.Format("Adding dict entry (key={0} value={1})", key.ToString(), pair.Value.ToString()) ); 
            }
        }
        return changed;
    }

    private static bool ApplyMigrations(Dictionary<string,object> theirData)
    {
        // Returns false only when VERSION is missing; the dictionary itself is not modified.
        int v = UserProfile.GetVersion(theirData);
        
        if(v == -1)
        {
            AnalyticsTracker.OnError("UserDataMigrationErrorCorrupt");
            return false;
        }

        return true;
    }
}

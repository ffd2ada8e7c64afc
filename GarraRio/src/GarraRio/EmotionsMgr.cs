/*
 * Resolves emoticon phrases to decoded GIF images. The phrase list is an XML document deserialized
 * as Emotions, read either from isolated storage or from the bundled Face.xml.
 * CheckAndUpdateEmotion copies new phrases into a local LINQ to SQL database, which
 * GetEmotionByPhraseInDB searches. GetEmotionByPhrase instead searches the allFaces and localFaces
 * dictionaries built from the bundled XML. Both lookups share the memFaces cache: they check it
 * first, then try a bundled "f_" GIF, and otherwise queue a download through ImageDLoader,
 * reporting the result only through the FaceLoaded callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using ImageDefine;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows.Resources;
using ImageTools;
using ImageTools.IO.Gif;
using Utils;
using App = System.Windows.Application;

namespace GarraRio
{
    /// <summary>
    /// Treats two emotions as equal when their Phrase strings match, so Distinct in
    /// UpdateEmotionDataBase keeps only the first emotion for each phrase.
    /// </summary>
    public class EmotionEquatity : IEqualityComparer<Emotion>
    {
        public bool Equals(Emotion x,Emotion y)
        {
            // x.Phrase must not be null or this throws; UpdateEmotionDataBase filters out empty
            // phrases before calling Distinct.
            if (x.Phrase.Equals(y.Phrase))
                return true;
            return false;
        }
        public int GetHashCode(Emotion obj)
        {
            return obj.Phrase.GetHashCode();
        }
    }
    public static class EmotionsMgr
    {
        public const string EmotionDir = "Emotions";
        public const string EmotionXMLFilePath = EmotionDir + @"\Emotions.xml";
        /// <summary>
        /// Key under which the MD5 of the last imported Emotions.xml in isolated storage is
        /// persisted.
        /// </summary>
        public const string EmotionXMLMD5 = "EmotionXMLMD5";
        const string dbConnStr = "Data Source=isostore:/Emotion.sdf";
        /// <summary>
        /// Persisted flag that is set once the bundled Face.xml has been copied into the database,
        /// so that the copy happens only once.
        /// </summary>
        const string isEmotionStoredToDB = "isEmotionStoredToDB";

        /// <summary>
        /// The deserialized bundled XML, filled lazily by LoadEmotions and then reused by
        /// LoadFacesDic.
        /// </summary>
        static Emotions emotions = null;
        /// <summary>
        /// Cache from phrase to decoded image, shared by both lookup methods. The database path
        /// trims one entry when the count passes 50; the dictionary path clears the whole cache
        /// instead.
        /// </summary>
        private static Dictionary<string, ExtendedImage> memFaces = null;
        /// <summary>
        /// allFaces maps every phrase with a URL to that URL; localFaces holds only the entries
        /// with no Category, which are tried as bundled GIFs before any download.
        /// </summary>
        static Dictionary<string, string> allFaces = null;
        static Dictionary<string, string> localFaces = null;
        /// <summary>
        /// Guards only the deserialization in LoadEmotions.
        /// </summary>
        static readonly object _syncFaceXml = new object();

        #region 数据库操作

        /// <summary>
        /// Runs before any member of the class is used, so every later DataContext finds the
        /// database and its tables already created.
        /// </summary>
        static EmotionsMgr()
        {
            using (EmotionDataContext db = new EmotionDataContext(dbConnStr))
            {
                if (!db.DatabaseExists())
                {
                    db.CreateDatabase();
                    db.SubmitChanges();
                }
                
            }
        }
        /// <summary>
        /// If Emotions\Emotions.xml exists in isolated storage, it is re-imported only when its MD5
        /// differs from the stored hash. Otherwise the bundled Face.xml is imported once, guarded
        /// by the isEmotionStoredToDB flag.
        /// </summary>
        public static void CheckAndUpdateEmotion()
        {
            using (IsolatedStorageFile userStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (userStorage.FileExists(EmotionXMLFilePath))
                {
                    using (IsolatedStorageFileStream xmlFile = new IsolatedStorageFileStream(EmotionXMLFilePath, FileMode.Open, userStorage))
                    {
                        // Hashing reads the stream to its end, which is why Position is reset to 0
                        // before deserializing.
                        string fileMd5 = MD5.GetMd5String(xmlFile);
                        //判断文件md5是否发生改变
                        string md5Old = Utils.PersistData.GetValueOrDefault<string>(EmotionXMLMD5, string.Empty);
                        if (!md5Old.Equals(fileMd5))
                        {
                            // The new hash is stored before the import, so if the import throws,
                            // the same file is not tried again until its content changes.
                            Utils.PersistData.AddOrUpdateValue(EmotionXMLMD5, fileMd5);
                            //重新加载Xml表情文件
                            XmlSerializer xsSerializer = new XmlSerializer(typeof(Emotions));
                            xmlFile.Position = 0;
                            object emotions = xsSerializer.Deserialize(xmlFile);
                            UpdateEmotionDataBase(emotions as Emotions);
                        }
                    }
                }
                else
                {
                    bool emotionStored = Utils.PersistData.GetValueOrDefault<bool>(isEmotionStoredToDB, false);
                    if (!emotionStored)
                    {
                        StreamResourceInfo sr = App.GetResourceStream(new Uri("/GarraRio;component/Face/Face.xml", UriKind.Relative));
                        if (sr == null)
                            return;
                        try
                        {
                            XmlSerializer xsSerializer = new XmlSerializer(typeof(Emotions));
                            object emotions = xsSerializer.Deserialize(sr.Stream);
                            UpdateEmotionDataBase(emotions as Emotions);
                            // The flag is set only after a successful import, so an import that
                            // throws is retried on the next call.
                            Utils.PersistData.AddOrUpdateValueNeedMenuSave(isEmotionStoredToDB, true);
                        }
                        finally
                        {
                            // Closes the resource stream even when deserialization throws; the
                            // exception still reaches the caller.
                            sr.Stream.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null entries and empty phrases are dropped and duplicates collapsed by phrase. Only
        /// phrases not yet in the database are inserted, existing rows are never changed, and
        /// everything is committed in a single SubmitChanges.
        /// </summary>
        static private void UpdateEmotionDataBase(Emotions emotions)
        {
            if (emotions == null || emotions._Emotions == null)
                return;
            using (EmotionDataContext db = new EmotionDataContext(dbConnStr))
            {
                IEnumerable<Emotion> emotionNew = emotions._Emotions.Where(p => p != null && !string.IsNullOrEmpty(p.Phrase)).Distinct(new EmotionEquatity());
                foreach (var e in emotionNew)
                {
                    // The phrase "[0]" is stored as "[o]", and this rewrite happens before the
                    // existence check that follows.
                    if (!string.IsNullOrEmpty(e.Phrase) && e.Phrase.Equals("[0]"))
                        e.Phrase = "[o]";
                    // Each candidate triggers its own query against the database.
                    if (!string.IsNullOrEmpty(e.Phrase) && db.Emotions.FirstOrDefault(p => p.Phrase.Equals(e.Phrase)) == null)
                    {
                        db.Emotions.InsertOnSubmit(e);
                    }
                }
                db.SubmitChanges();
            }
        }
        /// <summary>
        /// Returns the first row whose phrase matches, or null; any exception while opening or
        /// querying the database also yields null.
        /// </summary>
        public static Emotion GetEmotionInDB(string emotion)
        {
            try
            {
                using (EmotionDataContext db = new EmotionDataContext(dbConnStr))
                {
                    return db.Emotions.FirstOrDefault(p => p.Phrase.Equals(emotion));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// 从数据库中加载表情
        /// </summary>
        /// <param name="phrase"></param>
        /// <param name="loadedBack"></param>
        public static void GetEmotionByPhraseInDB(string phrase, FaceLoaded loadedBack)
        {
           
            // A null callback makes the method return silently; an empty phrase calls back with
            // false. A cache hit calls back synchronously. On a miss, the method looks up the row,
            // tries the bundled GIF, and falls back to a download.
            ExtendedImage img = null;
            if (string.IsNullOrEmpty(phrase) || loadedBack == null)
            {
                if (loadedBack != null)
                    loadedBack(false, phrase, null);
                return;
            }
            try
            {
                //如果内存中有则直接加载
                if (memFaces == null)
                {
                    // The cache is created here on first use, so the download callback below can
                    // rely on it existing.
                    memFaces = new Dictionary<string, ExtendedImage>();
                }
                if (memFaces != null && memFaces.ContainsKey(phrase))
                {
                    img = memFaces[phrase];
                    loadedBack(true, phrase, img);
                }
                else
                {
                    //鉴于此方法一般用在开机启动的情况，这里将局部表情优先
                    bool isSuccess = false;
                    // The bundled image is chosen from the database row's Url, not from the phrase
                    // itself.
                    Emotion emotion = GetEmotionInDB(phrase);
                    if (emotion != null)
                    {
                        string url = emotion.Url;
                        string fileName = System.IO.Path.GetFileName(url);
                        // The bundled image is named after the last segment of the Url. For
                        // example, a Url ending in "abc.gif" maps to
                        // "/GarraRio;component/Face/f_abc.gif".
                        string strUri = string.Format("/GarraRio;component/Face/f_{0}", fileName);

                        StreamResourceInfo fileStream = Application.GetResourceStream(new Uri(strUri, UriKind.Relative));
                        if (fileStream != null)
                        {
                            // The using block disposes the stream even if decoding throws; the
                            // explicit Close that follows is harmless repetition.
                            using (Stream stream = fileStream.Stream)
                            {
                                img = new ExtendedImage();
                                GifDecoder decoder = new GifDecoder();
                                decoder.Decode(img, fileStream.Stream);
                                fileStream.Stream.Close();
                                if (img != null)
                                {
                                    memFaces.Add(phrase, img);
                                    //只保存50张
                                    if (memFaces != null && memFaces.Count() > 50)
                                    {
                                        // Keeps at most 50 entries after each add. Which entry is
                                        // evicted depends on the dictionary's enumeration order,
                                        // not on when it was added.
                                        memFaces.Remove(memFaces.First().Key);
                                    }

                                    loadedBack(true, phrase, img);
                                    isSuccess = true;
                                }
                            }
                        }
                    }
                    // Reached when there is no database row, no bundled resource, or no decoded
                    // image.
                    if (!isSuccess)
                    {
                        if (emotion != null)
                        {
                            string url = emotion.Url;
                            // The callback runs later, when the queued task completes. Only a
                            // non-null ExtendedImage leads to a success callback, and an exception
                            // while caching reports failure.
                            ImageDLoader.InserToPool(new ImageDLoader.ImageTask
                            {
                                url = url,
                                type = DImageType.Content,
                                loadCompleted = (id, path, image, stream) =>
                                {
                                    ExtendedImage m = image as ExtendedImage;
                                    try
                                    {
                                        if (m != null)
                                        {
                                            if (!memFaces.ContainsKey(phrase))
                                            {
                                                memFaces.Add(phrase, m);
                                            }
                                            if (memFaces != null && memFaces.Count() > 50)
                                            {
                                                memFaces.Remove(memFaces.First().Key);
                                            }
                                            loadedBack(true, phrase, m);
                                        }
                                    }
                                    catch
                                    {
                                        loadedBack(false, phrase, null);
                                    }
                                }
                            });
                        }
                        else
                        {
                            // No database row exists for the phrase, so failure is reported
                            // immediately.
                            loadedBack(false, phrase, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing allFaces makes the next GetEmotionByPhrase or isEmotionExist rebuild
                // the dictionaries. The exception is logged and the caller receives a failure
                // callback.
                allFaces = null;
                Utils.Logger.Fatal("Exception in GetEmotionByPhrase,message:" + ex.Message);
                loadedBack(false, phrase, null);
            }


        }
        #endregion  //数据库操作
        #region  // 非数据库处理

        // 载入表情文件
        private static void LoadEmotions()
        {
            // The lock keeps concurrent callers from deserializing Face.xml at the same time. If
            // the resource is missing, emotions stays null and callers treat that as having no
            // data.
            lock (_syncFaceXml)
            {
                Utils.Logger.Info("Load emotions");
                StreamResourceInfo sr = App.GetResourceStream(new Uri("/GarraRio;component/Face/Face.xml", UriKind.Relative));
                if (sr == null)
                    return;
                XmlSerializer xsSerializer = new XmlSerializer(typeof(Emotions));
                object obj = xsSerializer.Deserialize(sr.Stream);
                sr.Stream.Close();
                emotions = obj as Emotions;
            }
        }
        /// <summary>
        /// 从表情xml文件中加载phrase及对应的url
        /// </summary>
        static void LoadFacesDic()
        {
            // Rebuilds both dictionaries from emotions, loading the XML first if needed. It
            // returns without changes when the XML or its entry array is missing.
            Utils.Logger.Info("Load allfaces");
            if (emotions == null)
                LoadEmotions();
            if (emotions == null)
                return;
            Emotion[] faces = emotions._Emotions;
            if (faces == null)
                return;
            if (allFaces != null)
                allFaces.Clear();
            // The dictionary is sized to the entry count. Entries with an empty phrase or URL are
            // skipped, and if a phrase repeats, the indexer keeps the last URL; for example, "[a]"
            // with urls u1 then u2 leaves u2.
            allFaces = new Dictionary<string, string>(faces.Count());
            // localFaces is reset and created only when an entry without a Category appears, so it
            // stays null if every entry has a category.
            localFaces = null;
            for (int i = 0; i < faces.Count(); i++)
            {
                Emotion face = faces[i];
                if (!string.IsNullOrEmpty(face.Phrase) && !string.IsNullOrEmpty(face.Url))
                {
                    allFaces[face.Phrase] = face.Url;
                    if (string.IsNullOrEmpty(face.Category))
                    {
                        if (localFaces == null)
                            localFaces = new Dictionary<string, string>();
                        localFaces.Add(face.Phrase, face.Url);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the dictionaries lazily and checks allFaces, so phrases that have a category also
        /// count as existing.
        /// </summary>
        public static bool isEmotionExist(string emotion)
        {
            if (string.IsNullOrEmpty(emotion))
                return false;
            if (allFaces == null)
                LoadFacesDic();
            if (allFaces == null)
            {
                Utils.Logger.Warn("allFaces is null.");
                return false;
            }
            return allFaces.ContainsKey(emotion);
        }
        /// <summary>
        /// 根据Key(Emotion Name)获得URL中的图片
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="loadedBack"></param>
        public delegate void FaceLoaded(bool success, string phrase, ExtendedImage faceImage);
        /// <summary>
        /// Follows the same flow as GetEmotionByPhraseInDB, but looks phrases up in the
        /// dictionaries built from the bundled XML instead of the database.
        /// </summary>
        static public void GetEmotionByPhrase(string phrase, FaceLoaded loadedBack)
        {
            ExtendedImage img = null;
            if (string.IsNullOrEmpty(phrase) || loadedBack == null)
            {
                if (loadedBack != null)
                    loadedBack(false, phrase, null);
                return;
            }
            try
            {
                //如果内存中有则直接加载
                if (memFaces != null && memFaces.ContainsKey(phrase))
                {
                    img = memFaces[phrase];
                    loadedBack(true, phrase, img);
                }
                else
                {
                    //鉴于此方法一般用在开机启动的情况，这里将局部表情优先
                    bool isSuccess = false;
                    // Rebuilds when either dictionary is null, which also covers the reset done in
                    // the catch block below.
                    if (allFaces == null || localFaces == null)
                        LoadFacesDic();
                    if (allFaces == null || localFaces == null)
                    {
                        Utils.Logger.Warn("all Faces is null.");
                        // Returns here without invoking loadedBack, so the caller receives no
                        // callback in this case.
                        return;
                    }
                    // Phrases without a category are tried first as bundled "f_" GIFs named after
                    // the last segment of their URL.
                    if (localFaces.ContainsKey(phrase))
                    {
                        string url = localFaces[phrase];
                        string fileName = System.IO.Path.GetFileName(url);
                        string strUri = string.Format("/GarraRio;component/Face/f_{0}", fileName);

                        StreamResourceInfo fileStream = Application.GetResourceStream(new Uri(strUri, UriKind.Relative));
                        if (fileStream != null)
                        {
                            img = new ExtendedImage();
                            GifDecoder decoder = new GifDecoder();
                            decoder.Decode(img, fileStream.Stream);
                            fileStream.Stream.Close();
                            if (img != null)
                            {
                                // Once the cache holds more than 50 images, it is emptied before
                                // the new one is added; for example, with 51 cached, the next
                                // decode leaves exactly one entry.
                                if (memFaces != null && memFaces.Count() > 50)
                                {
                                    memFaces.Clear();
                                }
                                if (memFaces == null)
                                {
                                    memFaces = new Dictionary<string, ExtendedImage>();
                                }
                                memFaces.Add(phrase, img);

                                loadedBack(true, phrase, img);
                                isSuccess = true;
                            }
                        }
                    }
                    if (!isSuccess)
                    {
                        {
                            // Covers categorised phrases and local phrases whose bundled GIF was
                            // missing; a phrase absent from allFaces fails at once.
                            if (allFaces.ContainsKey(phrase))
                            {
                                string url = allFaces[phrase];
                                ImageDLoader.InserToPool(new ImageDLoader.ImageTask
                                {
                                    url = url,
                                    type = DImageType.Content,
                                    loadCompleted = (id, path, image, stream) =>
                                    {
                                        ExtendedImage m = image as ExtendedImage;
                                        try
                                        {
                                            if (m != null)
                                            {
                                                // The download callback applies the same
                                                // clear-above-50 rule, creates the cache if needed,
                                                // and skips adding a phrase that is already cached
                                                // before reporting success.
                                                if (memFaces != null && memFaces.Count() > 50)
                                                {
                                                    memFaces.Clear();
                                                }
                                                if (memFaces == null)
                                                {
                                                    memFaces = new Dictionary<string, ExtendedImage>();
                                                }
                                                if (!memFaces.ContainsKey(phrase))
                                                {
                                                    memFaces.Add(phrase, m);
                                                }
                                                loadedBack(true, phrase, m);
                                            }
                                        }
                                        catch
                                        {
                                            loadedBack(false, phrase, null);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                loadedBack(false, phrase, null);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // As in the database path, resetting allFaces forces the next lookup to reload the
                // dictionaries before reporting failure.
                allFaces = null;
                Utils.Logger.Fatal("Exception in GetEmotionByPhrase,message:" + ex.Message);
                loadedBack(false, phrase, null);
            }


        }
        #endregion  // 非数据库处理
    }
}

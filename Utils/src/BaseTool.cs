/*
 * Provides static helpers built on the application's isolated storage and on plain strings and
 * bytes: reading a file's first two bytes into a FileExtension value, copying or moving files
 * either inline or through a chain of asynchronous reads, and saving or loading objects as XML. On
 * the asynchronous move path, IsolatedMoveFile fills a FileState with both open streams and hands
 * it to ReadCallback, which re-queues itself until the source is drained and then closes the
 * streams and optionally deletes the source. The remaining helpers stand alone: HTML
 * numeric-entity escaping, AES with string key and IV, query-string lookup, and RSA encryption
 * from a decimal modulus and exponent. Most failures are logged through Logger.Fatal and turned
 * into null, false or a plain return, while CheckImageType and the AES methods let exceptions
 * reach the caller.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;


namespace Utils
{
    public class BaseTool
    {
        /// <summary>
        /// Chunk size for each asynchronous BeginRead on the move path; the synchronous path uses
        /// its own 1024-byte chunks instead.
        /// </summary>
        private const int BUFFER_SIZE = 1448;
        /// <summary>
        /// Carries everything ReadCallback needs between reads, because the callback is static and
        /// receives only this object as AsyncState; one instance serves a whole move, so every read
        /// of that move reuses the same buffer.
        /// </summary>
        protected class FileState
        {
            public IsolatedStorageFileStream sourceStream;
            public IsolatedStorageFileStream desStream;
            public byte[] bufferRead;
            public string sourcePath;
            public bool ifDelSource;
            /// <summary>
            /// Allocates the read buffer once at the requested size; the path and the delete flag
            /// are filled in by the caller afterwards.
            /// </summary>
            public FileState(int buffSize)
            {
                bufferRead = new byte[buffSize];
                sourceStream = null;
                desStream = null;
            }
        }
        /// <summary>
        /// Opens the file before the try block, so a missing file throws straight to the caller
        /// rather than reaching the catch.
        /// </summary>
        public static FileExtension CheckImageType(string fileName)
        {
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream stream = isf.OpenFile(fileName, FileMode.Open))
                {
                    using (BinaryReader binaryReader = new BinaryReader(stream))
                    {

                        try
                        {
                            // The first two bytes are turned into decimal digit strings and
                            // joined, so bytes 1 and 23 give "123"; that text is then matched
                            // against FileExtension.
                            string type = String.Empty;
                            byte b;
                            b = binaryReader.ReadByte();
                            type += b.ToString();
                            b = binaryReader.ReadByte();
                            type += b.ToString();
                            FileExtension fileExten;

                            // Enum.Parse accepts the joined digits either as a member name or as a
                            // numeric value, ignoring case; any parse failure falls back to
                            // VALIDFILE instead of throwing.
                            try
                            {
                                fileExten =
                                    (FileExtension)Enum.Parse(typeof(FileExtension), type, true);
                            }
                            catch
                            {
                                fileExten = FileExtension.VALIDFILE;
                            }

                            return
                                fileExten;
                        }
                        catch (Exception ex)
                        {
                            // A file shorter than two bytes makes ReadByte throw
                            // EndOfStreamException, which is rethrown here to the caller.
                            throw ex;
                        }
                        finally
                        {
                            if (stream != null)
                            {
                                stream.Close();
                                binaryReader.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 移动文件(ifDelSource 为 true 时，源文件删除)
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destinationFileName"></param>
        public static void IsolatedMoveFile(string sourceFileName, string destinationFileName, bool isSync = false, bool ifDelSource = false)
        {
            // Any exception on either path is only logged, so callers get no signal that the move
            // failed; on the asynchronous path this method returns before copying has finished.
            try
            {
                // The synchronous path does not create the destination directory, unlike the
                // asynchronous path below.
                if (isSync)
                {//同步移动                    
                    using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        using (IsolatedStorageFileStream sourceFileStream = isoFile.OpenFile(sourceFileName, FileMode.Open))
                        {
                            if (isoFile.FileExists(destinationFileName))
                            {
                                isoFile.DeleteFile(destinationFileName);
                            }
                            using (IsolatedStorageFileStream destinationFileStream = isoFile.OpenFile(destinationFileName, FileMode.Create))
                            {
                                bool continueFlag = true;
                                // Rewinds the source so the copy starts at the first byte whatever
                                // position OpenFile left the stream at.
                                sourceFileStream.Position = 0;
                                while (continueFlag)
                                {
                                    byte[] buffer = new byte[1024];
                                    int rd = sourceFileStream.Read(buffer, 0, 1024);
                                    destinationFileStream.Write(buffer, 0, rd);
                                    // The loop stops on the first read shorter than 1024 bytes;
                                    // for a 2048-byte file a third read returns 0 and writes
                                    // nothing before the loop ends.
                                    if (rd < 1024)
                                    {
                                        continueFlag = false;
                                    }
                                }
                                if (ifDelSource)
                                {
                                    // The source stream is closed first so the file is no longer
                                    // held open when DeleteFile runs.
                                    sourceFileStream.Close();
                                    isoFile.DeleteFile(sourceFileName);
                                }
                            }
                        }
                    }
                }
                else
                {//异步移动
                    // These store and stream objects are not wrapped in using blocks, because the
                    // streams must stay open after this method returns; ReadCallback closes them
                    // when the copy ends or fails.
                    IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
                    {
                        IsolatedStorageFileStream sourceFileStream = isoFile.OpenFile(sourceFileName, FileMode.Open);
                        {
                            String directoryPath = System.IO.Path.GetDirectoryName(destinationFileName);

                            if (!isoFile.DirectoryExists(directoryPath))
                                isoFile.CreateDirectory(directoryPath);

                            if (isoFile.FileExists(destinationFileName))
                            {
                                isoFile.DeleteFile(destinationFileName);
                            }

                            // CreateNew follows the delete above, so it only throws if the
                            // destination reappears between the two calls.
                            IsolatedStorageFileStream destinationFileStream = isoFile.OpenFile(destinationFileName, FileMode.CreateNew);
                            {
                                FileState state = new FileState(BUFFER_SIZE);
                                state.sourcePath = sourceFileName;
                                state.sourceStream = sourceFileStream;
                                state.desStream = destinationFileStream;
                                state.ifDelSource = ifDelSource;
                                // Starts the read chain: each completed read lands in
                                // ReadCallback, which writes it and issues the next read with the
                                // same state.
                                sourceFileStream.BeginRead(state.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallback), state);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Fatal(ex.Message);
            }
        }

        /// <summary>
        /// Runs once per completed read; a read of zero bytes means the source is exhausted and
        /// ends the chain.
        /// </summary>
        private static void ReadCallback(IAsyncResult asyncResult)
        {
            FileState state = (FileState)asyncResult.AsyncState;
            IsolatedStorageFileStream sourceFileStream = state.sourceStream;
            IsolatedStorageFileStream destinationFileStream = state.desStream;
            // Marks that another BeginRead is outstanding, so the finally block must leave both
            // streams open for the next callback.
            bool pending = false;
            {
                try
                {
                    int len = sourceFileStream.EndRead(asyncResult);
                    if (len > 0)
                    {
                        destinationFileStream.Write(state.bufferRead, 0, len);
                        // The next read is queued before pending is set; if Write or BeginRead
                        // throws, pending stays false and the finally block closes both streams.
                        sourceFileStream.BeginRead(state.bufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallback), state);
                        pending = true;
                    }
                    else
                    {
                        sourceFileStream.Close();
                        destinationFileStream.Close();
                        // The source is deleted only after both streams are closed, so the file is
                        // no longer open when DeleteFile runs.
                        if (state.ifDelSource)
                        {
                            using (IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication())
                            {
                                isoFile.DeleteFile(state.sourcePath);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Fatal(ex.Message);
                }
                finally
                {
                    if (!pending && sourceFileStream != null)
                    {
                        sourceFileStream.Close();
                    }
                    if (!pending && destinationFileStream != null)
                    {
                        destinationFileStream.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Serializes using the runtime type of obj, so a null obj throws NullReferenceException
        /// here; the success flag from the static overload is discarded.
        /// </summary>
        public void SaveXml(string filePath, object obj)
        {
            SaveXml(filePath, obj, obj.GetType());
        }

        /// <summary>
        /// 可指定序列化类型
        /// </summary>
        public static bool SaveXml(string filePath, object obj, Type type)
        {
            try
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Any existing file is deleted first, so a failed Serialize leaves a partial
                    // or empty file rather than the old content.
                    if (isf.FileExists(filePath))
                        isf.DeleteFile(filePath);
                    using (IsolatedStorageFileStream isfs = isf.CreateFile(filePath))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(type);
                        xmlSerializer.Serialize(isfs, obj);
                    }
                    // Returns true only after the using block has disposed the stream, so the XML
                    // is written out before success is reported.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Serialize failed,exception:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 反序列化XML文档
        /// </summary>
        /// <param name="filePath">保存至本地的路径</param>
        /// <param name="type">目标类型</param>
        public static object LoadXml(string filePath, Type type)
        {
            try
            {
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file and a deserialization failure both give null, so callers
                    // cannot tell the two apart.
                    if (!isf.FileExists(filePath))
                        return null;

                    IsolatedStorageFileStream isfs = isf.OpenFile(filePath, FileMode.Open);
                    try
                    {
                        // The result must be cast by the caller to the type passed in.
                        return new XmlSerializer(type).Deserialize(isfs);
                    }
                    finally
                    {
                        if (isfs != null)
                            isfs.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Deserialize failed,exception:" + ex.Message);
                return null;
            }
        } 

        /// <summary>
        /// Converts text to HTML presentation and converts any character with an int higher than 127 into its extended ASCII entity equivelent.
        /// </summary>
        /// <param name="HTML">Source text.</param>
        /// <returns></returns>
        public static string ConvertExtendedASCII(string HTML)
        {
            StringBuilder stringChars = new StringBuilder();
            char[] CharArray = HTML.ToCharArray();
            int CurrentInt;
            string CurrentString;
            foreach (char c in CharArray)
            {
                // Each UTF-16 code unit is handled on its own, so 'é' (233) becomes "&#233;" while
                // a character outside the Basic Multilingual Plane becomes two entities, one per
                // surrogate.
                CurrentInt = Convert.ToInt32(c);
                if (CurrentInt > 127)
                {
                    CurrentString = "&#" + CurrentInt.ToString() + ";";
                    stringChars.Append(CurrentString);
                }
                else
                {
                    stringChars.Append(c);
                }
            }
            return stringChars.ToString();
        }
        /// <summary>
        /// AES 算法加密平文
        /// </summary>
        /// <param name="plainText">平文</param>
        /// <param name="aesKey">密钥</param> (32位字符串)
        /// <param name="aesIV">初始化向量</param> (16位字符串)
        /// <returns></returns>
        public static Byte[] AesEncrypt(string plainText, string aesKey, string aesIV)
        {
            Byte[] encrypted;

            using (AesManaged aes = new AesManaged())
            {
                // The UTF-8 byte count of the key must be a valid AES key size (16, 24 or 32
                // bytes), and the IV must come to 16 bytes, otherwise the setter throws; a
                // 32-character ASCII key gives AES-256.
                aes.Key = Encoding.UTF8.GetBytes(aesKey);
                aes.IV = Encoding.UTF8.GetBytes(aesIV);
                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream mStream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, encryptor, CryptoStreamMode.Write))
                    {
                        // The writer is disposed before ToArray is called, which flushes the text
                        // and the final padded block through the CryptoStream; reading the array
                        // any earlier would lose the last block.
                        using (StreamWriter ciWriter = new StreamWriter(cStream))
                        {
                            ciWriter.Write(plainText);
                        }
                        // AesManaged defaults to CBC with PKCS7 padding, so the same text, key and
                        // IV always give the same bytes.
                        encrypted = mStream.ToArray();
                    }
                }
            }

            return encrypted;
        }
        /// <summary>
        /// AES 算法解密密文
        /// </summary>
        /// <param name="cipherText">密文</param>
        /// <param name="aesKey">密钥</param> (32位字符串)
        /// <param name="aesIV">初始化向量</param> (16位字符串)
        /// <returns></returns>
        public static string AesDecrypt(Byte[] cipherText, string aesKey, string aesIV)
        {
            string text = null;

            using (AesManaged aes = new AesManaged())
            {
                // Decryption needs the same key and IV strings that were passed to AesEncrypt; a
                // mismatch usually surfaces as a CryptographicException from the padding check,
                // which is not caught here.
                aes.Key = Encoding.UTF8.GetBytes(aesKey);
                aes.IV = Encoding.UTF8.GetBytes(aesIV);
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using (MemoryStream mStream = new MemoryStream(cipherText))
                {
                    using (CryptoStream cStream = new CryptoStream(mStream, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(cStream))
                        {
                            text = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return text;
        }
        /// <summary>
        /// 获取URL中queryString参数值
        /// </summary>
        /// <param name="input">URL</param>
        /// <param name="parameterName">参数名称</param>
        /// <returns></returns>
        public static string GetQueryParameter(string input, string parameterName)
        {
            // Expects only the query part: "a=1&b=2" with "b" gives "2", and names are compared
            // exactly and case-sensitively, so a leading '?' stays part of the first name.
            foreach (var val in input.Split('&'))
            {
                var splits = val.Split('=');
                if (splits[0] == parameterName)
                {
                    // Only the text between the first and second '=' is returned, so "a=1=2" gives
                    // "1"; a name without '=' gives an empty string, and values are not
                    // URL-decoded.
                    return splits.Length > 1 ? splits[1] : String.Empty;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// 使用RSA公钥N E 加密
        /// </summary>
        /// <param name="DataToEncrypt">平文</param>
        /// <param name="N">公钥 Modulus</param>
        /// <param name="E">公钥 Exponent</param>
        /// <param name="DoOAEPPadding"></param>
        /// <returns></returns>
        public static byte[] RSAEncrypt(byte[] DataToEncrypt, string N, string E, bool DoOAEPPadding)
        {
            try
            {
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    // N and E are parsed as base-10 strings and converted to the byte arrays that
                    // RSAParameters takes for Modulus and Exponent.
                    BigInteger mod = new BigInteger(N, 10);
                    BigInteger exp = new BigInteger(E, 10);
                    RSAParameters RSAKeyInfo = new RSAParameters()
                    {
                        Modulus = mod.getBytes(),
                        Exponent = exp.getBytes()
                    };

                    RSA.ImportParameters(RSAKeyInfo);
                    // With DoOAEPPadding false, PKCS#1 v1.5 padding is used; either way the data
                    // must fit within the key's size minus the padding overhead.
                    return RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
                }
            }
            catch (CryptographicException e)
            {
                // Only CryptographicException is caught and turned into null; any other exception,
                // including one from parsing N or E, reaches the caller.
                Console.WriteLine(e.Message);
                return null;

            }
        }
    }
}

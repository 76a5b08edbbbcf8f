/*
 * Base for data objects stored as JSON text through JsonUtility. LoadFromFile reads the whole file
 * and hands the bytes to LoadFromMemory. LoadFromMemory drops a leading UTF-8 byte order mark and
 * overwrites this instance's serialized fields from the text. Save writes indented JSON as UTF-8,
 * and Dump returns the same data on one line.
 */
using System.IO;
using System.Text;
using UnityEngine;

namespace QUALEREX.Usefully
{
    /// <summary>
    /// Jsonシリアライズ可能なクラス
    /// 派生クラスに変更不可能なフラグがあったり、
    /// 特定の内容に変更した場合不正に判定される計算を施すことで、
    /// Jsonで保存した内容を改変に対し検出しやすくすることに使うことを想定
    /// </summary>
    [System.Serializable]
    public class JsonSerializableFile
    {
        public bool IsCrypt { get; set; }
        public bool IsCompress { get; set; }

        public JsonSerializableFile(bool isCrypt = false, bool isCompress = false)
        {
            IsCrypt = isCrypt;
            IsCompress = isCompress;
        }


        /// <summary>
        /// ファイルから読み込む
        /// </summary>
        /// <param name="path"></param>
        public bool LoadFromFile(string path, bool bAllowNoFile = false)
        {
            bool ret = false;
            try
            {
                // Any failure to open the file, whether it is missing or not, lands in the outer
                // catch, which returns true only when bAllowNoFile is set.
                using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using var reader = new BinaryReader(stream, Encoding.UTF8);
                    try
                    {
                        var fileName = System.IO.Path.GetFileName(path);
                        // Passes the file name as salt. A false result is logged unless
                        // bAllowNoFile is set, so with that flag an empty file returns false
                        // without a message.
                        ret = LoadFromMemory(reader.ReadBytes((int)stream.Length), true, fileName);

                        if (!ret && !bAllowNoFile)
                        {
                            Debug.LogErrorFormat("JsonSerializableFile load faile {0}", path);
                        }

                    }
                    catch (System.Exception)
                    {
                        Debug.LogErrorFormat("JsonSerializableFile load faile {0}", path);
                        return false;
                    }
                }
            }
            catch
            {
                if (bAllowNoFile)//ファイルが存在しない場合も許可する場合
                {
                    return true;
                }
                Debug.LogErrorFormat("JsonSerializableFile not exist file {0}", path);
                return false;
            }
            return ret;
        }

        public bool LoadFromMemory(byte[] bytes, bool bDecrypt, string salt)
        {
            // Null or empty input returns false before any parsing, without logging.
            if (bytes == null || bytes.Length == 0)
            {
                return false;
            }
            try
            {
                string str = null;
                // These three bytes are the UTF-8 byte order mark; skipping them hands the parser
                // the JSON text from its first character.
                if ((bytes.Length >= 3) && (bytes[0] == 0xef) && (bytes[1] == 0xbb) && (bytes[2] == 0xbf))
                {
                    str = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
                }
                else
                {
                    str = Encoding.UTF8.GetString(bytes);
                }

                // Overwrites this object's serialized fields in place. Fields absent from the JSON
                // keep their current values.
                JsonUtility.FromJsonOverwrite(str, this);
                return true;
            }
            catch (System.Exception)
            {
                Debug.LogError("JsonSerializableFile load faile");
                return false;
            }
        }

        /// <summary>
        /// ファイルに書き込む
        /// </summary>
        /// <param name="path"></param>
        public bool Save(string path)
        {
            try
            {
                var str = JsonUtility.ToJson(this, true);

                // FileMode.Create replaces any existing file. The bytes go out raw, with no length
                // prefix and no byte order mark.
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using var writer = new BinaryWriter(stream, Encoding.UTF8);
                    var bytes = Encoding.UTF8.GetBytes(str);
                    writer.Write(bytes);
                    writer.Flush();
                }

                return true;
            }
            catch (System.Exception)
            {
                Debug.LogError("setting file save failed.");
                return false;
            }
        }

        public string Dump()
        {
            // Compact one-line JSON, unlike the indented text Save writes.
            return JsonUtility.ToJson(this);
        }
    }
}

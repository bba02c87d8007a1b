/*
 * Gathers static helpers. They resize arrays while keeping their leading elements, find a
 * component by object path and log on failure, prepare an effect pool, and save or load encrypted
 * XML in Application.persistentDataPath. Save writes a 4-byte version, then the XML. It turns
 * those bytes into a one-char-per-byte string, encrypts it with AES and writes the Base64 text as
 * the file. Load reverses each step. The AES key is derived at each call by encrypting keyCode
 * under a fixed key and keeping the first 32 Base64 characters.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Xml.Serialization;
/// <summary>
/// Common Game Utilities.
/// </summary>
public class exGameUtility
{
    private static string keyCode = "YOUR_KEY_CODE_HERE";

    /// <summary>
    /// Builds an new instance of an array only when existing array is null or its length differs. 
    /// </summary>
    /// <returns><c>true</c>, if the array is new instance, <c>false</c> Otherwise.</returns>
    public static bool SafeBuildArray<T>(ref T[] _array, int _count)
    {
        // Existing elements are kept up to the shorter length. Growing length 3 to 5 copies 3 and
        // leaves 2 defaults. Shrinking to 2 keeps the first 2. Equal length returns false and
        // leaves the array as it is.
        if (_array == null || _array.Length != _count)
        {
            T[] oriArray = _array;
            _array = new T[_count];

            if (oriArray != null)
            {
                for (int i = 0; i < Math.Min(oriArray.Length, _array.Length); i++)
                {
                    _array[i] = oriArray[i];
                }
            }
            return true;
        }
        return false;
    }
	
	
	// locate GameObject, auto find attached component
    public static T SafeFind<T>(string _path) where T : Component
    {
        // GameObject.Find matches active objects only. A miss logs an error and returns null.
        var go = GameObject.Find(_path);
        if (go == null)
        {
            Debug.LogError("Can not find gameObject at " + _path);
            return null;
        }

        T t = go.GetComponent<T>();
        if (t == null)
        {
            // A missing component is logged and null is still returned.
            Debug.LogError("Can not find " + typeof(T).Name + "at " +_path);
        }
        return t;
    }


    public static void InitFXPool<T>(exGameObjectAutoPool _pool, exLayer _layer, Vector3 _position) where T : MonoBehaviour
    {
        // The pool is built first, then every instance is added to the layer, has T disabled and
        // is placed at _position. The prefab must carry T.
        _pool.Init();
        for (int i = 0; i < _pool.data.Length; ++i)
        {
            GameObject go = _pool.data[i];
            T fx = go.GetComponent<T>();
            _layer.Add(go);
            fx.enabled = false;
            go.transform.position = _position;
        }
    }

    public static void Save<T>(string _name, int _ver, T _data)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            // The version goes in as 4 bytes in the platform's byte order, ahead of the XML.
            byte[] buffer = BitConverter.GetBytes(_ver);
            stream.Write(buffer, 0, buffer.Length);
            stream.Seek(buffer.Length, SeekOrigin.Begin);

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            serializer.Serialize(stream, _data);

            // Code page 28591 maps each byte to exactly one character and back. This lets the
            // binary version header survive the trip through a string.
            string txt = Encrypt(Encoding.GetEncoding(28591).GetString(stream.ToArray()));

            using (FileStream outFile = File.Open(Path.Combine(Application.persistentDataPath, _name + ".bin"), FileMode.Create, FileAccess.Write))
            { 
                // Base64 text is pure ASCII, so these bytes are exactly the encrypted text.
                outFile.Write(Encoding.ASCII.GetBytes(txt), 0, Encoding.ASCII.GetByteCount(txt));

                outFile.Close();
            }
        }
    }

    public static T Load<T>(string _name, int _ver) where T : new()
    {
        string path = Path.Combine(Application.persistentDataPath, _name + ".bin");
        // A missing file gives a default-constructed T.
        if (!File.Exists(path))
        {
            return new T();
        }

        // Decrypting and re-encoding with code page 28591 restores the bytes Save built. Bad
        // Base64, a wrong key or bad padding makes this throw.
        byte[] buffer = Encoding.GetEncoding(28591).GetBytes(Decrypt(File.ReadAllText(path)));
        // Skips the 4-byte version header written by Save and reads only the XML after it.
        using (MemoryStream stream = new MemoryStream(buffer, 4, buffer.Length - 4))
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stream);
        }
    }

    public static string Encrypt(string _toEncrypt)
    {
        // The derived key is the Base64 of AES output and needs at least 32 characters. That takes
        // at least two cipher blocks, so keyCode must be at least 16 UTF-8 bytes.
        string firstKey = EncryptByKey("YOUR_32_CHARACTER_AES_KEY_HERE__", keyCode);
        // 32 Base64 characters become 32 UTF-8 bytes, an AES-256 key.
        return EncryptByKey(firstKey.Substring(0, 32), _toEncrypt);
    }

    public static string EncryptByKey(string _key, string _toEncrypt)
    {
        return EncryptBytes(_key, Encoding.UTF8.GetBytes(_toEncrypt));
    }

    public static string EncryptBytes(string _key, byte[] _toEncrypt)
    {
        // The key string's UTF-8 bytes are used directly, so they must be 16, 24 or 32 bytes long.
        byte[] keyArray = Encoding.UTF8.GetBytes(_key);
        RijndaelManaged rDel = new RijndaelManaged();

        rDel.Key = keyArray;
        // ECB with PKCS7 padding, so output is always whole 16-byte blocks and equal input blocks
        // give equal output blocks.
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTrans = rDel.CreateEncryptor();
        byte[] resultArray = cTrans.TransformFinalBlock(_toEncrypt, 0, _toEncrypt.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    public static string Decrypt(string _toDecrypt)
    {
        string firstKey = EncryptByKey("YOUR_32_CHARACTER_AES_KEY_HERE__", keyCode);
        return DecryptByKey(firstKey.Substring(0, 32), _toDecrypt);
    }

    public static string DecryptByKey(string _key, string _toDecrypt)
    {
        // Input must be the Base64 text that EncryptByKey produced under the same key.
        return DecryptBytes(_key, Convert.FromBase64String(_toDecrypt));
    }

    public static string DecryptBytes(string _key, byte[] _toDecrypt)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(_key);
        RijndaelManaged rDel = new RijndaelManaged();

        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateDecryptor();
        byte[] resultArray = cTransform.TransformFinalBlock(_toDecrypt, 0, _toDecrypt.Length);
        // The plaintext is read back as UTF-8, matching how EncryptByKey encoded it.
        return Encoding.UTF8.GetString(resultArray);
    }
}

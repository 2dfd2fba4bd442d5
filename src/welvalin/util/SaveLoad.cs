/*
 * Persists a string to a named file under Application.persistentDataPath and reads it back as an
 * object deserialized by JsonUtility. The contents pass through CryptoString in both directions.
 */
using System.IO;
using UnityEngine;

namespace welvalin.util
{
    public class SaveLoad
    {
        public void Save (string stringToPass, string filename)
        {
            string encrypted = CryptoString.Encrypt(stringToPass);
            // FileMode.Create replaces any existing file of that name.
            FileStream file = File.Open (Application.persistentDataPath + "/" + filename, FileMode.Create);
            BinaryWriter writer = new BinaryWriter (file);
            // BinaryWriter writes the string with a length prefix, which ReadString in Load relies
            // on to read it back.
            writer.Write (encrypted);
            writer.Flush ();
            file.Close ();
        }

        public T Load<T> (string filename)
        {
            bool doesFileExist = false;
            doesFileExist = File.Exists (Application.persistentDataPath + "/" + filename );

            if (doesFileExist == true) {
                FileStream file = File.Open (Application.persistentDataPath + "/" + filename, FileMode.Open);
                BinaryReader reader = new BinaryReader (file);
                string encrypted = reader.ReadString ();
                file.Close ();
                T data = JsonUtility.FromJson<T> (CryptoString.Decrypt(encrypted));
                return data;
            } else {
                // A missing file yields default(T), which is null for reference types.
                return default (T);
            }
        }
    }
}

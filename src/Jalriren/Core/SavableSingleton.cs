/*
 * Gives each subclass T a single, lazily created instance that persists in PlayerPrefs. On first
 * access to Instance it registers LitJson converters, reads the string stored under T's full name,
 * decrypts it and deserializes the JSON into T, or constructs a fresh T if nothing is stored. Save
 * serializes, encrypts and Base64-encodes the instance and writes it back. Reset deletes the
 * stored entry and clears the cached instance. Encrypt and Decrypt must keep the same key, IV,
 * mode, padding and text encoding, or saved data can no longer be read.
 */
using UnityEngine;
using System.Text;
using LitJson;
using System;
using System.Security.Cryptography;

namespace Jalriren.Core
{
    /// <summary>
    /// The new() constraint is what allows new T() when no save exists. The self-referencing
    /// constraint ties Instance to the concrete subclass.
    /// </summary>
    public abstract class SavableSingleton<T> where T : SavableSingleton<T>, new()
    {
        // for save
        private const string AesIV = @"AES_IV_PLACEHOLD";
        /// <summary>
        /// Both constants are converted to UTF-8 bytes. With 128-bit key and block sizes, each must
        /// encode to exactly 16 bytes or setting Key or IV throws. Changing either one makes
        /// existing saves unreadable.
        /// </summary>
        private const string AesKey = @"AES_KEY_PLACEHOL";

        /// <summary>
        /// Static fields are per closed generic type, so each T keeps its own instance.
        /// </summary>
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    // Floats are written as doubles and decimals as strings, and the importers
                    // below reverse this (double to float, int to long, string to decimal) so
                    // values survive a round trip. The registrations are global to JsonMapper and
                    // are repeated on each T's first access.
                    JsonMapper.RegisterExporter<float>((obj, writer) => writer.Write(Convert.ToDouble(obj)));
                    JsonMapper.RegisterExporter<decimal>((obj, writer) => writer.Write(Convert.ToString(obj)));

                    JsonMapper.RegisterImporter<double, float>(input => Convert.ToSingle(input));
                    JsonMapper.RegisterImporter<int, long>(input => Convert.ToInt64(input));
                    JsonMapper.RegisterImporter<string, decimal>(input => Convert.ToDecimal(input));

                    string plainText;
                    // PlayerPrefs returns an empty string for a missing key, which leads to a
                    // fresh T below.
                    string saveText = PlayerPrefs.GetString(GetSaveKey());

                    plainText = string.Empty;
                    if (saveText != string.Empty)
                    {
                        Debug.Log("load: " + GetSaveKey());
                        // Invalid Base64 or a failed decryption throws here, uncaught, so Instance
                        // propagates the exception and instance stays null.
                        plainText = Decrypt(saveText);
                    }

                    if (plainText.Length > 0)
                    {
                        instance = JsonMapper.ToObject<T>(plainText);
                    }
                    else
                    {
                        instance = new T();
                    }
                }

                return instance;
            }
        }

        protected SavableSingleton() { }

        /// <summary>
        ///     ゲームデータを保存します.
        /// </summary>
        public void Save()
        {
            // Serializes the runtime object, so the subclass's public fields are what get stored.
            var json = JsonMapper.ToJson(this);
            var encryptText = Encrypt(json);

            Debug.Log("save: " + GetSaveKey());
            PlayerPrefs.SetString(GetSaveKey(), encryptText);
            // Flushes PlayerPrefs to storage right away instead of waiting for the application to
            // quit.
            PlayerPrefs.Save();
        }

        public void Reset()
        {
            PlayerPrefs.DeleteKey(GetSaveKey());
            // The next Instance access finds no stored key and builds a fresh T. References to the
            // old object still work but are no longer saved through Instance.
            instance = null;
        }

        private static string GetSaveKey()
        {
            // The key is the namespace-qualified type name, for example "Jalriren.Core.LoginID",
            // so renaming or moving a subclass leaves its earlier save unread.
            return typeof(T).FullName;
        }

        //暗号化メソッド
        private static string Encrypt(string text)
        {
            var encryptor = new AesManaged();

            encryptor.BlockSize = 128;
            encryptor.KeySize = 128;
            encryptor.IV = Encoding.UTF8.GetBytes(AesIV);
            encryptor.Key = Encoding.UTF8.GetBytes(AesKey);
            encryptor.Mode = CipherMode.CBC;
            encryptor.Padding = PaddingMode.PKCS7;

            // Encoding.Unicode is UTF-16 little-endian, so "ab" becomes 4 bytes, which PKCS7 pads
            // to one 16-byte block. Decrypt must decode with the same encoding.
            var decrypted = Encoding.Unicode.GetBytes(text);
            using (var encryptTransform = encryptor.CreateEncryptor())
            {
                // TransformFinalBlock adds the padding, so the output length is always a multiple
                // of 16 bytes.
                var encrypted = encryptTransform.TransformFinalBlock(decrypted, 0, decrypted.Length);
                var ret = Convert.ToBase64String(encrypted);
                return ret;
            }
        }

        //復号メソッド
        private static string Decrypt(string text)
        {
            var encryptor = new AesManaged();

            encryptor.BlockSize = 128;
            encryptor.KeySize = 128;
            encryptor.IV = Encoding.UTF8.GetBytes(AesIV);
            encryptor.Key = Encoding.UTF8.GetBytes(AesKey);
            encryptor.Mode = CipherMode.CBC;
            encryptor.Padding = PaddingMode.PKCS7;

            var encrypted = Convert.FromBase64String(text);
            using (var decryptTransform = encryptor.CreateDecryptor())
            {
                // A wrong key or IV, or damaged data, usually fails the padding check here and
                // throws.
                var decrypted = decryptTransform.TransformFinalBlock(encrypted, 0, encrypted.Length);
                var ret = Encoding.Unicode.GetString(decrypted);
                return ret;
            }
        }
    }
}

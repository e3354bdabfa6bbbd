/*
 * Describes one asset-bundle entry and turns its string fields into what Unity loading needs: a
 * CRC, a Hash128 and a System.Type. It also reports whether the bundle belongs to the
 * first-download set.
 */
using System;
using UnityEngine;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO
{
    public class AssetBundleVO
    {
        public int id;
        public string asset_bundle_name;
        public string asset_name;
        public string type;
        public string crc_ios;
        public string crc_android;

        /// <summary>
        /// Parses only crc_android; uint.Parse throws if that string is null, negative or not a
        /// number, and so does every read of hash.
        /// </summary>
        public uint CRC {
            get { return uint.Parse(this.crc_android); }
        }
        public Hash128 hash
        {
            // Puts the CRC in the fourth 32-bit word and zeros in the other three: a CRC of 1234
            // gives Hash128(0, 0, 0, 1234).
            get { return new Hash128(0, 0, 0, CRC); }
        }

        /// <summary>
        /// Supports four asset types; any other string logs an error and returns null, so callers
        /// must handle a null Type.
        /// </summary>
        public Type GetAssetType () {
            switch (this.type) {
            case "GameObject": return typeof (GameObject);
            case "Texture2D": return typeof (Texture2D);
            case "TextAsset": return typeof (TextAsset);
            case "AudioClip": return typeof (AudioClip);
            default:
                Debug.logger.LogError ("Error", "not implemented type! Please implement.");
                return null;
            }
        }

        /// <summary>
        /// Uses a substring match, so the bundle counts as first-download if its name contains any
        /// path from AssetBundlePaths.firstDownload.
        /// </summary>
        public bool isFirstDownloadAsset {
            get {
                foreach(var path in AssetBundlePaths.firstDownload) {
                    if (this.asset_bundle_name.Contains(path)) {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}

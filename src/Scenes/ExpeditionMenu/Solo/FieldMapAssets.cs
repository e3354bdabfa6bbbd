/*
 * Builds the list of asset bundle names a solo field map needs, then looks the loaded assets up
 * again by those same names. The list builder and the Find methods form each key the same way, an
 * AssetBundlePaths prefix joined to a code, so a name requested for loading is the key searched
 * later. The constructor receives the name-to-asset dictionary once loading is done.
 */
using System.Collections.Generic;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Solo
{
	public class FieldMapAssets
	{
		/// <summary>
		/// Keyed by the prefix-plus-code strings that GetAssetBundleNameList produces; FindBgGO,
		/// FindCharaChip and FindFaceIconTexture return null when it is null.
		/// </summary>
		Dictionary<string, UnityEngine.Object> _assetBundleNameToAssetMap;

		public FieldMapAssets( Dictionary<string, UnityEngine.Object> assetBundleNameToAssetMap )
		{
			_assetBundleNameToAssetMap = assetBundleNameToAssetMap;
		}

		/// <summary>
		/// Names come in this order: party unit assets, the area background, then one map part and
		/// one map object per point. Only the party entries are deduplicated, so two points sharing
		/// a part code add the same name twice.
		/// </summary>
		public static List<string> GetAssetBundleNameList( List<UnitVO> fieldPartyUnitVOList, List<SoloBattlePointVO> pointVOList )
		{
			List<string> assets = new List<string>();
			assets.AddRange( PartyUnitAsset( fieldPartyUnitVOList ) );
			// フィールド背景
			int mapCode = Jalriren.Core.App.core.currentAreaVO.field_map_bg_code;
			assets.Add( Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_bg_path + mapCode );
			// フィールドマップ部品
			foreach( var pointVO in pointVOList )
			{
				// Code 0 means the point has no part and adds no name; code 12 gives the part
				// prefix followed by "12".
				if( pointVO.field_map_part_code == 0 )
				{
					continue;
				}
				assets.Add( Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_part_path + pointVO.field_map_part_code );
			}

			// フィールドマップオブジェクト
			foreach( var pointVO in pointVOList )
			{
				if( pointVO.field_map_object_code == 0 )
				{
					continue;
				}
				assets.Add( Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_object_path + pointVO.field_map_object_code );
			}
			return assets;
		}

		/// <summary>
		/// Collects the chip and face icon paths of units flagged in_party; the set drops repeats,
		/// such as two units sharing one chip.
		/// </summary>
		static HashSet<string> PartyUnitAsset( List<UnitVO> fieldPartyUnitVOList )
		{
			var assets = new HashSet<string>();
			foreach( var partyUnitVO in fieldPartyUnitVOList )
			{
				if( !partyUnitVO.in_party )
				{
					continue;
				}
				assets.Add( partyUnitVO.chip_path );
				assets.Add( partyUnitVO.face_icon_image_path );
			}
			return assets;
		}

		public UnityEngine.GameObject FindBgGO()
		{
			if( _assetBundleNameToAssetMap == null )
			{
				return null;
			}
			UnityEngine.Object asset;
			var mapCode = Jalriren.Core.App.core.currentAreaVO.field_map_bg_code;
			var path = Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_bg_path + mapCode;
			if( _assetBundleNameToAssetMap.TryGetValue( path, out asset ) )
			{
				// Returns a new instance, leaving the stored background asset untouched.
				return UnityEngine.Object.Instantiate( asset as UnityEngine.GameObject );
			}
			else
			{
				UnityEngine.Debug.logger.Log( "[Assets.FindBgGO] not found, code:" + mapCode );
				return null;
			}
		}

		public UnityEngine.GameObject FindMapPart( int code )
		{
			var path = Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_part_path + code;
			UnityEngine.Object asset;
			if( _assetBundleNameToAssetMap.TryGetValue( path, out asset ) )
			{
				// Unlike FindBgGO, this returns the stored object itself rather than a new
				// instance.
				return asset as UnityEngine.GameObject;
			}
			else
			{
				UnityEngine.Debug.logger.Log( "[Assets.FindMapPartGO] not found, code:" + path );
				return null;
			}
		}

		public UnityEngine.GameObject FindMapObject( int code )
		{
			var path = Jalriren.Core.AssetBundle.AssetBundlePaths.field_map_object_path + code;
			UnityEngine.Object asset;
			if( _assetBundleNameToAssetMap.TryGetValue( path, out asset ) )
			{
				return asset as UnityEngine.GameObject;
			}
			else
			{
				UnityEngine.Debug.logger.Log( "[Assets.FindMapObjectGO] not found, code:" + path );
				return null;
			}
		}
		public Jalriren.SwfMovieClip.MovieClipAsset FindCharaChip( string code )
		{
			if( _assetBundleNameToAssetMap == null )
			{
				return null;
			}
			UnityEngine.Object asset;
			if( _assetBundleNameToAssetMap.TryGetValue( Jalriren.Core.AssetBundle.AssetBundlePaths.char_chip_path + code, out asset ) )
			{
				UnityEngine.GameObject go = asset as UnityEngine.GameObject;
				// The chip is stored as a GameObject, and its MovieClipAsset component is what
				// gets returned.
				return go.GetComponent<Jalriren.SwfMovieClip.MovieClipAsset>();
			}
			return null;
		}
		public UnityEngine.Texture2D FindFaceIconTexture( string code )
		{
			if( _assetBundleNameToAssetMap == null )
			{
				return null;
			}
			UnityEngine.Object asset;
			if( _assetBundleNameToAssetMap.TryGetValue( Jalriren.Core.AssetBundle.AssetBundlePaths.face_icon_path + code, out asset ) )
			{
				return asset as UnityEngine.Texture2D;
			}
			return null;
		}
	}
}

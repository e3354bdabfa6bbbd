/*
 * Runs a group of character chips, each existing as a 3D object on an instantiated ground and as a
 * 2D object in a UI content area. Initialize builds one 2D/3D pair per unit from the asset loaded
 * for its chip_path, hides the ground's light and mesh renderers, and sets up the place-spot
 * table. Those asset names must already have been registered through BuildLoadAsseBundleNameList
 * so the lookup finds them. Each frame, Update runs every pair and reorders the 2D chips by depth.
 * Chips use GetNearCharChip3d and the Reserve/ReleasePlaceSpot pair to find neighbours and claim
 * spots.
 */
using Jalriren.SwfMovieClip;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class NVObjectManager : MonoBehaviour
    {
        private Camera _uiCamera;
        private GameObject _ground;
        [SerializeField]
        private GameObject _contentGO;
        [SerializeField]
        private GameObject _contentSubGO;
        [SerializeField]
        private GameObject _groundPrefab;
        [SerializeField]
        private GameObject _charChipPrefab;
        [SerializeField]
        private GameObject _charChip2dPrefab;
        /// <summary>
        /// World y of the ground when it is created, handed to each 2D chip.
        /// </summary>
        private float _baseHeight;

        private List<CharChipNode> _charChipNodes;
        private NVPlaceSpot[] _placeSpots;
        /// <summary>
        /// Matches _placeSpots index for index and records which spots are reserved.
        /// </summary>
        private Node[] _usePlaceSpots;
        /// <summary>
        /// Static so the content offset survives when this manager is destroyed and a new one is
        /// created; Update saves it and Initialize restores it.
        /// </summary>
        private static Vector3 _contentPosition;

        #region EnterStep

        public void BuildLoadAsseBundleNameList(SceneControllerBase ctrl, List<UnitVO> unitVOs)
        {
            unitVOs.ForEach(unitVO =>
            {
                ctrl.loadAssetBundleNameList.Add(unitVO.chip_path);
            });
        }

        public void Initialize(SceneControllerBase ctrl, List<UnitVO> unitVOs)
        {
            // Null when no camera named MenuCamera exists.
            _uiCamera = Camera.allCameras.FirstOrDefault(c => c.name == "MenuCamera");

            _ground = Instantiate(_groundPrefab);
            _baseHeight = _ground.transform.position.y;

            CreateCharChip(ctrl, unitVOs);

            // Runs after the 3D chips have been parented to the ground, so their mesh renderers
            // are switched off along with the ground's.
            DisableMeshRenderer();

            _placeSpots = _ground.GetComponentsInChildren<NVPlaceSpot>();
            _usePlaceSpots = new Node[_placeSpots.Length];
            for (int i = 0; i < _usePlaceSpots.Length; i++)
            {
                _usePlaceSpots[i] = new Node(i);
            }

            _contentGO.transform.localPosition = _contentPosition;
        }

        private void CreateCharChip(SceneControllerBase ctrl, List<UnitVO> unitVOs)
        {
            foreach (UnitVO unitVO in unitVOs)
            {
                GameObject char2dGO = Instantiate(_charChip2dPrefab);
                char2dGO.transform.SetParent(_contentSubGO.transform, false);

                GameObject assetGO = (GameObject)ctrl.assetBundleNameToAssetMap[unitVO.chip_path];
                GameObject char3dGO = Instantiate(_charChipPrefab);
                char3dGO.transform.SetParent(_ground.transform, false);

                var cc2d = char2dGO.GetComponent<NVCharChip2d>();
                var cc3d = char3dGO.GetComponent<NVCharChip3d>();

                // Start position is a random point within radius 8 of (10, 0, 10) on the ground
                // plane; a circle sample of (3, -2) gives (13, 0, 8).
                Vector2 circleRandom2d = UnityEngine.Random.insideUnitCircle * 8.0f;
                Vector3 circleRandom3d = new Vector3(10.0f + circleRandom2d.x, 0.0f, 10.0f + circleRandom2d.y);

                cc2d.Initialize(cc3d, unitVO, assetGO.GetComponent<MovieClipAsset>(), _uiCamera, _baseHeight);
                cc3d.Initialize(this, cc2d, unitVO, circleRandom3d, Quaternion.identity);

                _charChipNodes.Add(new CharChipNode(cc2d, cc3d));
            }
        }

        /// <summary>
        /// Returns the closest other chip within distance, or null if there is none. It compares
        /// squared lengths, so a distance of 5 accepts squared distances up to 25.
        /// </summary>
        public NVCharChip3d GetNearCharChip3d(NVCharChip3d src, float distance)
        {
            NVCharChip3d ret = null;
            float minDistance = float.MaxValue;

            foreach (CharChipNode node in _charChipNodes)
            {
                if (node._cc3d == src) continue;

                float dist = Vector3.SqrMagnitude(node._cc3d.transform.position - src.transform.position);
                if (dist > distance * distance) continue;

                if (dist < minDistance)
                {
                    minDistance = dist;
                    ret = node._cc3d;
                }
            }

            return ret;
        }

        /// <summary>
        /// Picks at random among free spots other than prevId, so the returned spot always differs
        /// from the previous one. It marks the spot used and returns its index along with its
        /// position and rotation. When no candidate is left it returns -1 with a zero pose.
        /// </summary>
        public int ReservePlaceSpot(int prevId, out Vector3 pos, out Quaternion rot)
        {
            Node[] candidates = _usePlaceSpots.Where(node => !node._used && node._index != prevId).ToArray();
            if (candidates.Length == 0)
            {
                pos = Vector3.zero;
                rot = Quaternion.identity;
                return -1;
            }

            int rdmid = UnityEngine.Random.Range(0, candidates.Length);
            int id = candidates[rdmid]._index;

            pos = _placeSpots[id].transform.position;
            rot = _placeSpots[id].transform.rotation;

            // The candidate Node is the same object held in _usePlaceSpots, so marking it here
            // reserves the table entry.
            candidates[rdmid]._used = true;
            return id;
        }

        public void ReleasePlaceSpot(int id)
        {
            // Accepts the -1 that ReservePlaceSpot returns when it finds no spot.
            if (id == -1) return;

            _usePlaceSpots[id]._used = false;
        }

        private class CharChipNode
        {
            public NVCharChip2d _cc2d;
            public NVCharChip3d _cc3d;

            public CharChipNode(NVCharChip2d cc2d, NVCharChip3d cc3d)
            {
                _cc2d = cc2d;
                _cc3d = cc3d;
            }
        }

        private class Node
        {
            public int _index;
            public bool _used = false;

            public Node(int index)
            {
                _index = index;
            }
        }
        #endregion

        #region ExitStep

        private void DisableMeshRenderer()
        {
            _ground.GetComponentInChildren<Light>().gameObject.SetActive(false);
            _ground.GetComponentsInChildren<MeshRenderer>().ForEach(node => node.enabled = false);
        }

        #endregion

        #region UnityMethods
        // Called by GameObjects
        private void Awake()
        {
            _charChipNodes = new List<CharChipNode>();
        }

        private void Update()
        {
            UpdateObjects();
        }

        private void UpdateObjects()
        {
            if (_charChipNodes.Count > 0)
            {
                foreach(CharChipNode node in _charChipNodes)
                {
                    node._cc3d.Execute();
                    node._cc2d.Execute();
                }

                // Chips with higher z come first and get lower sibling indices; chips with lower z
                // become later siblings and are drawn on top.
                List<CharChipNode> orderSorted = _charChipNodes.OrderByDescending(node => node._cc3d.transform.position.z).ToList();
                for(int i=0; i<orderSorted.Count; i++)
                {
                    orderSorted[i]._cc2d.transform.SetSiblingIndex(i);
                }

                // Keepping Offset
                _contentPosition = _contentGO.transform.localPosition;
            }
        }

        private void OnDestroy()
        {
            // Destroying the ground also removes the 3D chips parented to it.
            Destroy(_ground);
            _charChipNodes.Clear();
        }

        #endregion
    }
}

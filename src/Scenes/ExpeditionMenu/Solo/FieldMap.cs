/*
 * Builds and runs a scrollable solo field map. Init places the background and draws a line for
 * each linked pair of points. It then creates one layer object per layer_index and one clickable
 * FieldPoint per point, spawns the party at the starting point and marks which points can be
 * reached. Clicking a point runs a shortest-path search over the links and hands the resulting
 * positions to VerticalLinedParty, whose leader and last-unit arrival callbacks move the current
 * point and raise this class's events. While the leader moves, a LateUpdate subscription pans the
 * Contents object to keep it in view, and reward popups queue on one shared tween chain that
 * OnDisable finishes by hand if it is cut short. _currentFieldPoint and _fieldPointList are the
 * shared state many methods read, so Init must run before the rest.
 */
namespace Scenes.ExpeditionMenu.Solo
{
    using Jalriren.UI;
    using Jalriren.VO;
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;
    using UniRx.Triggers;
    using UniRx;
    using System.Linq;

    #pragma warning disable 659

    public class FieldMap : MonoBehaviour
    {
        public event Action<SoloBattlePointVO> onArrivedAtFieldPoint;
        public event Action<SoloBattleRewardVO.Reward> onCompletePutRewardAway;
        /// <summary>
        /// Both start with empty handlers, so OnClickFieldPoint and OnArrivedAtWalkEndPoint can
        /// raise them even with no subscriber.
        /// </summary>
        public event Action<SoloBattlePointVO> onWalkStart = (SoloBattlePointVO vo) => {};
        public event Action<SoloBattlePointVO> onWalkEnd = (SoloBattlePointVO vo) => {};


        /// <summary>
        /// Reads through _currentFieldPoint, so it only has a value after Init has set that field.
        /// </summary>
        public SoloBattlePointVO currentPointVO { get { return _currentFieldPoint.pointVO; } }


        /// <summary>
        /// The point the party leader last arrived at. It is set by Init and replaced on each
        /// leader arrival, and it is the start of every path search and the source of each reward
        /// popup's map object.
        /// </summary>
        private FieldPoint _currentFieldPoint;
        /// <summary>
        /// Holds every FieldPoint added by AddFieldPoint, in insertion order. The path search
        /// treats a point's relation_index as its position in this list.
        /// </summary>
        protected List<FieldPoint> _fieldPointList = new List<FieldPoint>();

        private FieldGrid _fieldGrid;
        /// <summary>
        /// Looked up by child name on first use and then reused; verticalLinedParty and contentsGO
        /// follow the same pattern.
        /// </summary>
        protected FieldGrid fieldGrid {
            get {
                if(_fieldGrid == null) {
                    _fieldGrid = this.FindDeep("FieldGrid").GetComponent<FieldGrid>();
                }
                return _fieldGrid;
            }
        }

        [SerializeField]
        private GameObject _seFieldPointClick;

        private VerticalLinedParty _verticalLinedParty;
        public VerticalLinedParty verticalLinedParty {
            get {
                if(_verticalLinedParty == null) {
                    _verticalLinedParty = this.FindDeep("VerticalLinedParty").GetComponent<VerticalLinedParty>();
                }
                return _verticalLinedParty;    
            }
        }

        private GameObject _contentsGO;
        public GameObject contentsGO {
            get {
                if(_contentsGO == null) {
                    _contentsGO = this.FindDeep("Contents");
                }
                return _contentsGO;
            }
        }

        /// <summary>
        /// The one chain that all queued reward popups are appended to. Its completion handler sets
        /// it back to null, so the next PopupRewards starts a fresh chain.
        /// </summary>
        private GoTweenChain _rewardTweenChain;
        /// <summary>
        /// Drives the camera follow. It is replaced each time the party is rebuilt, so only the
        /// newest leader is followed.
        /// </summary>
        private IDisposable _chaseFirstUnitSubscription;

        [SerializeField]
        private GameObject _reachableCherryPrefab;

        /// <summary>
        /// One layer object per layer_index, indexed by that value. Each point is parented into the
        /// layer matching its own layer_index.
        /// </summary>
        protected GameObject[] _layerGOs;
        [SerializeField]
        private GameObject _fieldPointParentGO;

        [SerializeField]
        private GameObject fieldParentGO;

        [SerializeField]
        protected GameObject _jointParentGO;
        [SerializeField]
        protected GameObject _rewardObjectGO;

        [SerializeField]
        private GameObject _unitActorPrefab;
        [SerializeField]
        private GameObject _popupRewardPrefab;

        /// <summary>
        /// Put-away flows started by finished popups, kept so OnDisable can destroy any that are
        /// still running.
        /// </summary>
        private List<GoTweenFlow> _disableFlows;

        /// <summary>
        /// One record per popup created since the current chain started, so OnDisable can finish
        /// popups that were cut short.
        /// </summary>
        private List<DisableContainers> _disableContainers;

        /// <summary>
        /// Code of the goal point of the current walk. OnArrivedAtWalkEndPoint compares against it
        /// so that onWalkEnd fires once, when the last unit reaches the goal.
        /// </summary>
        private int _walkPointVOCode;


        public void Init(List<FieldMapUnitVO> fieldMapUnitVOList, SoloBattlePointVO initPointVO, List<SoloBattlePointVO> pointVOList, GameObject fieldMapGO)
        {
            SetBG(fieldMapGO);

            // The grid must exist before anything below, since every point, line and unit position
            // is read from its cells.
            fieldGrid.Initialize(70, 14);
            // Sizing the scroll content to the background lets the ScrollRect cover the whole map;
            // ChaseFirstUnit clamps against the Contents size.
            base.GetComponent<UnityEngine.UI.ScrollRect>().content.sizeDelta = fieldMapGO.GetComponent<RectTransform>().sizeDelta;

            CreateFieldPointJoints(pointVOList);

            // Finds the largest layer_index among the points and throws on an empty list. Layers
            // must exist before CreateFieldPoints runs, because it parents each point into
            // _layerGOs[layer_index].
            int maxIndex = pointVOList.Select(vo => vo.layer_index).Distinct().OrderBy(i => i).Last();
            CreateFieldPointLayers(maxIndex);
            CreateFieldPoints(pointVOList);

            // The starting point must be in pointVOList, since the lookup throws when no point has
            // matching indexes.
            _currentFieldPoint = GetFieldPoint(initPointVO.indexes);
            CreateCharacter(fieldMapUnitVOList, GetPosition(initPointVO.indexes));

            // Called with no arguments, so the flood fill starts from the point set just above.
            UpdateReachablePoint();
            // The leader's arrival moves the current point at each step, while the last unit's
            // arrival is used to detect the end of a walk.
            verticalLinedParty.OnArrivedLeader += OnArrivedAtFieldPoint;
            verticalLinedParty.OnArrivedLastUnit += OnArrivedAtWalkEndPoint;
        }

        protected void SetBG(GameObject bgGO)
        {
            // Clears any earlier background before the new one is adopted.
            foreach(Transform child in fieldParentGO.transform) {
                Destroy(child.gameObject);
            }
            // Passing false keeps the background's local position, rotation and scale instead of
            // preserving its world position.
            bgGO.transform.SetParent(fieldParentGO.transform, false);
        }

        protected void CreateFieldPointLayers(int maxIndex)
        {
            // Covers indexes 0 through maxIndex inclusive, so a map whose highest layer_index is 3
            // gets four layers, including any index no point uses.
            _layerGOs = new GameObject[maxIndex+1];

            for(int i=0; i<(maxIndex+1); i++)
            {
                GameObject layerGO = new GameObject("Layer "+i);
                RectTransform layerRT = layerGO.AddComponent<RectTransform>();
                layerRT.SetParent(_fieldPointParentGO.transform, false);
                // Bottom-left anchors match the points and lines, which are also anchored at zero
                // and placed using grid cell positions.
                layerRT.anchorMax = Vector2.zero;
                layerRT.anchorMin = Vector2.zero;
                Rect rect = layerRT.rect;
                // With the default centre pivot, offsetting by half the rect puts the layer's
                // lower-left corner on the parent's lower-left corner.
                layerRT.anchoredPosition = new Vector2(rect.width/2, rect.height/2);
                _layerGOs[i] = layerGO;
            }
        }


        private void CreateFieldPoints(List<SoloBattlePointVO> pointVOList)
        {
            foreach(SoloBattlePointVO vo in pointVOList)
            {
                AddFieldPoint(vo);
            }
        }

        /// <summary>
        /// Creates one point object at its grid position and wires its click to OnClickFieldPoint.
        /// It registers the point in _fieldPointList before sorting it among its layer's siblings.
        /// </summary>
        protected FieldPoint AddFieldPoint(SoloBattlePointVO pointVO)
        {
            GameObject pointGO = new GameObject(pointVO.code.ToString());
            RectTransform rectTransform = pointGO.AddComponent<RectTransform>();
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.zero;
            rectTransform.anchoredPosition = GetPosition(pointVO.indexes);
            Image image = pointGO.AddComponent<Image>();
            // A fully transparent Image draws nothing, but as a UI Graphic it still counts as a
            // raycast target for pointer events.
            image.color = new Color(0, 0, 0, 0);

            var fieldPoint = pointGO.AddComponent<FieldPoint>();
            fieldPoint.Initialize(pointVO, _reachableCherryPrefab, _seFieldPointClick);
            fieldPoint.onClick += OnClickFieldPoint;
            // The layer must already exist; a layer_index above the value passed to
            // CreateFieldPointLayers would be out of range.
            pointGO.transform.SetParent(_layerGOs[pointVO.layer_index].transform, false);
            _fieldPointList.Add(fieldPoint);

            var sameLayerPointList = _fieldPointList.Where(point => point.pointVO.layer_index == pointVO.layer_index).ToList();
            if(sameLayerPointList.Count > 0)
            {
                // Sorts higher row_index first and, within a row, lower column_index first. Later
                // siblings render on top, so lower rows draw over higher ones. Each new point
                // lands at its sorted slot, which keeps the children sorted: with A(row 2, col 1)
                // and B(row 1, col 0) present, a new C(row 2, col 0) goes to index 0.
                var orderedList = sameLayerPointList.OrderByDescending(point => point.pointVO.row_index).ThenBy(point => point.pointVO.column_index).ToList();
                int index = orderedList.IndexOf(fieldPoint);
                fieldPoint.transform.SetSiblingIndex(index);
            }

            return fieldPoint;
        }

        private void CreateFieldPointJoints(List<SoloBattlePointVO> pointVOList)
        {
            var joinedPointVOHashSetList = new List<HashSet<SoloBattlePointVO>>();

            foreach(SoloBattlePointVO pointVO in pointVOList)
            {
                foreach(var relatedPointCode in pointVO.relations)
                {
                    // Throws when a relation names a code that no point in the list has.
                    SoloBattlePointVO relatedPointVO = pointVOList.First(vo => vo.code == relatedPointCode);
                    HashSet<SoloBattlePointVO> joinedPointVOHashSet = new HashSet<SoloBattlePointVO>();
                    joinedPointVOHashSet.Add(pointVO);
                    joinedPointVOHashSet.Add(relatedPointVO);

                    // Links are undirected: A listing B and B listing A produce equal sets, so
                    // only the first of the pair draws a line.
                    if(joinedPointVOHashSetList.Any(hashSet => hashSet.SetEquals(joinedPointVOHashSet))) {
                        continue;
                    }

                    joinedPointVOHashSetList.Add(joinedPointVOHashSet);

                    GameObject lineGO = new GameObject("Line");
                    Line line = lineGO.AddComponent<Line>();
                    line.transform.SetParent(_jointParentGO.transform, false);
                    line.rectTransform.anchorMax = Vector2.zero;
                    line.rectTransform.anchorMin = Vector2.zero;
                    // Both ends come from grid cells, so lines and points share the same
                    // bottom-left anchored coordinates.
                    line.startingPoint = GetPosition(pointVO.indexes);
                    line.endPoint = GetPosition(relatedPointVO.indexes);
                }
            }
        }

        /// <summary>
        /// Rebuilds the party at the current point. CreateCharacter carries over the old actors'
        /// moveDelta and skips the instant camera snap.
        /// </summary>
        public void ReCreateCharacter(List<FieldMapUnitVO> fieldMapUnitVOList)
        {
            CreateCharacter(fieldMapUnitVOList, GetPosition(_currentFieldPoint.indexes));
        }

        private void CreateCharacter(List<FieldMapUnitVO> fieldMapUnitVOList, Vector2 initPosition)
        {
            // The copy is reversed so the first unit in fieldMapUnitVOList is instantiated last.
            // That last actor becomes firstUnitActorGO, the one the camera follows.
            List<FieldMapUnitVO> tmp = new List<FieldMapUnitVO>(fieldMapUnitVOList);
            tmp.Reverse();

            Vector2 moveDelta = Vector2.zero;
            bool rebuild = false;
            // Finding any existing actor marks this as a rebuild. moveDelta is taken from the last
            // actor enumerated and handed to each new actor.
            verticalLinedParty.GetComponentsInChildren<UnitActor>().ForEach(c => {
                moveDelta = c.moveDelta;
                rebuild = true;

                // Destroy only takes effect at the end of the frame. Deactivating first hides the
                // old actor at once and leaves it out of default GetComponentsInChildren calls
                // made later in this frame.
                c.gameObject.SetActive(false);
                c.Dispose();
                Destroy(c.gameObject);
            });

            GameObject firstUnitActorGO = null;
            foreach(FieldMapUnitVO vo in tmp)
            {
                GameObject unitActorGO = Instantiate(_unitActorPrefab) as GameObject;
                var actor = unitActorGO.GetComponent<UnitActor>();
                actor.transform.SetParent(verticalLinedParty.transform, false);
                actor.rectTransform.anchoredPosition = initPosition;
                actor.Init(vo, moveDelta);

                firstUnitActorGO = unitActorGO;
            }

            // Only the first build snaps the contents straight to the leader; a rebuild keeps the
            // current scroll position.
            if(!rebuild) {
                ChaseFirstUnit(firstUnitActorGO.transform as RectTransform, false);
            }
            CreateChaseFirstUnitSubscription(firstUnitActorGO);
            verticalLinedParty.Initialize();
        }

        private void CreateChaseFirstUnitSubscription(GameObject firstUnitActorGO)
        {
            // Disposing the previous subscription stops following an actor that has just been
            // destroyed.
            if(_chaseFirstUnitSubscription != null) {
                _chaseFirstUnitSubscription.Dispose();
                _chaseFirstUnitSubscription = null;
            }
            // On each LateUpdate of the leader, and only while the party reports its leader
            // moving, the contents ease toward it. LateUpdate runs after that frame's Update
            // calls.
            _chaseFirstUnitSubscription = firstUnitActorGO
                .LateUpdateAsObservable()
                .Where(_ => verticalLinedParty.isLeaderMoving)
                .Select(_ => firstUnitActorGO.transform as RectTransform)
                .Subscribe(a => ChaseFirstUnit(a, true));
        }

        private void ChaseFirstUnit(RectTransform firstUnitRT, bool isLeap)
        {
            RectTransform rectTransform = this.transform as RectTransform;
            RectTransform contentsRT = this.contentsGO.transform as RectTransform;

            // Computes the contents offset that would put the leader at the centre of the view.
            // With a view 1000 wide and the leader at x 1500, this is 500 - 1500 = -1000.
            float rightTopX = 0.5f * rectTransform.sizeDelta.x - 1f * firstUnitRT.anchoredPosition.x;
            float rightTopY = 0.5f * rectTransform.sizeDelta.y - 1f * firstUnitRT.anchoredPosition.y;

            // Clamps so the contents never leave a gap. With contents 3000 wide in a 1000 view, a
            // leader at x 200 gives 300, which is clamped to 0. A leader at x 2900 gives -2400,
            // whose right edge at 600 falls inside the view, so it becomes 1000 - 3000 = -2000.
            if(rightTopX > 0) {
                rightTopX = 0;
            }
            else if(rightTopX + contentsRT.sizeDelta.x < rectTransform.sizeDelta.x) {
                rightTopX = rectTransform.sizeDelta.x - contentsRT.sizeDelta.x;
            }

            if(rightTopY > 0) {
                rightTopY = 0;
            }
            else if(rightTopY + contentsRT.sizeDelta.y < rectTransform.sizeDelta.y) {
                rightTopY = rectTransform.sizeDelta.y - contentsRT.sizeDelta.y;
            }

            // When following, each call covers 10% of the remaining distance, so per-frame calls
            // ease toward the target instead of jumping.
            if(isLeap) {
                contentsRT.anchoredPosition = new Vector2(Mathf.Lerp(contentsRT.anchoredPosition.x, rightTopX, 0.1f), Mathf.Lerp(contentsRT.anchoredPosition.y, rightTopY, 0.1f));
            }
            else {
                contentsRT.anchoredPosition = new Vector2(rightTopX, rightTopY);
            }
        }

        private void OnClickFieldPoint(SoloBattlePointVO pointVO)
        {
            // The search runs from the clicked point back toward the current one. The returned
            // positions start at the next step from the current point and end at the clicked
            // point. The list is empty when no passable route exists or when the click is on the
            // current point.
            var listToWalk = GetPointVOListToWalk(pointVO.relation_index, currentPointVO.relation_index);
            verticalLinedParty.Walk(listToWalk);

            if(listToWalk.Count != 0) {
                // The last position is the goal; its point's code is remembered so that only the
                // last unit's arrival there raises onWalkEnd.
                FieldPoint fieldPoint = GetFieldPoint(listToWalk.LastOrDefault());
                if(fieldPoint != null) {
                    onWalkStart(fieldPoint.pointVO);
                    _walkPointVOCode = fieldPoint.pointVO.code;
                }
            }
        }

        public void StopUnitsWalking()
        {
            verticalLinedParty.Stop();
        }

        private void OnArrivedAtFieldPoint(Vector2 position)
        {
            // Called for each point the leader reaches, found through the grid cell at that
            // position.
            FieldPoint arrivedFieldPoint = GetFieldPoint(position);

            if(arrivedFieldPoint == null) {
                Debug.logger.LogError("Error", "[FieldMap.OnArrivedAtFieldPoint] arrivedFieldPoint == null position:"+position.x+","+position.y);
            }

            SoloBattlePointVO pointVO = arrivedFieldPoint.pointVO;
            // The current point is moved first, so handlers of onArrivedAtFieldPoint already see
            // the new currentPointVO.
            _currentFieldPoint = arrivedFieldPoint;
            onArrivedAtFieldPoint(pointVO);

            // Reachability is not expanded on arrival at a boss point.
            if(pointVO.kind != SoloBattlePointVO.POINT_TYPE_MONSTER_BOSS) {
                UpdateReachablePoint();
            }
        }

        private void OnArrivedAtWalkEndPoint(Vector2 position)
        {
            FieldPoint fieldPoint = GetFieldPoint(position);

            // Intermediate points the last unit passes are ignored; only the walk's goal matches
            // _walkPointVOCode.
            if(fieldPoint != null && _walkPointVOCode == fieldPoint.pointVO.code) {
                onWalkEnd(fieldPoint.pointVO);
                // Cleared so later arrivals at the same point do not raise onWalkEnd again until
                // another walk sets the code.
                _walkPointVOCode = 0;
            }
        }

        public void PlayClearEffect(SoloBattlePointVO clearedPointVO)
        {
            FieldPoint clearedFieldPoint = GetFieldPoint(clearedPointVO.indexes);
            // Only the four listed kinds animate; every other kind leaves the point unchanged. The
            // idle animation starts once the clear animation reports completion.
            switch(clearedPointVO.kind)
            {
                case SoloBattlePointVO.POINT_TYPE_TREASURE:
                case SoloBattlePointVO.POINT_TYPE_SOUL:
                case SoloBattlePointVO.POINT_TYPE_BOX:
                case SoloBattlePointVO.POINT_TYPE_DECISION:
                    clearedFieldPoint.PlayClearAnimation(pointVO => {
                        clearedFieldPoint.PlayClearIdleAnimation();
                    });
                    break;
            }
        }

        public void PopupRewards(List<SoloBattleRewardVO.Reward> rewardList)
        {
            bool newRewardTween = false;
            // No chain means no popups are running, so a new chain starts along with fresh
            // tracking lists. Otherwise the new popups are appended to the existing chain and
            // follow the ones already queued.
            if(_rewardTweenChain == null) {
                _rewardTweenChain = new GoTweenChain();
                _rewardTweenChain.setOnCompleteHandler(tween => _rewardTweenChain = null);
                newRewardTween = true;

                _disableFlows = new List<GoTweenFlow>();
                _disableContainers = new List<DisableContainers>();
            }

            foreach(var reward in rewardList) {
                var chain = PlayRewardPopup(reward);
                _rewardTweenChain.append(chain);
            }

            // Only a chain created in this call is started here.
            if(newRewardTween) {
                _rewardTweenChain.play();
            }
        }

        private GoTweenChain PlayRewardPopup(SoloBattleRewardVO.Reward reward)
        {
            // Each popup clones the map object of the point the party currently stands on.
            SoloBattlePointVO pointVO = _currentFieldPoint.pointVO;
            GameObject bottomFieldMapObjectGO = Instantiate(pointVO.mapObjectGO) as GameObject;
            var bottomFieldMapObject = bottomFieldMapObjectGO.AddComponent<FieldMapObject>();
            bottomFieldMapObjectGO.transform.SetParent(_rewardObjectGO.transform, false);
            (bottomFieldMapObjectGO.transform as RectTransform).anchoredPosition = new Vector2(30, -20);
            // Starts at zero scale; the first step of the chain grows it to full size over 0.2
            // seconds.
            bottomFieldMapObjectGO.transform.localScale = Vector3.zero;

            PopupReward popupReward = PopupReward.Build(_popupRewardPrefab, reward);
            popupReward.rectTransform.SetParent(bottomFieldMapObjectGO.transform, false);
            popupReward.rectTransform.anchoredPosition = Vector2.zero;

            // Recorded before the tweens run, so OnDisable can still report the reward and destroy
            // both objects if the map is disabled mid-popup.
            _disableContainers.Add(new DisableContainers(){
                _rewardGO = popupReward.gameObject,
                _mapObjectGO = bottomFieldMapObjectGO,
                _reward = reward,
            });

            var chain = new GoTweenChain();

            chain.append( bottomFieldMapObjectGO.transform.scaleTo(0.2f, 1) );

            var flow = popupReward.Popup();
            flow.setOnBeginHandler(t => {
                bottomFieldMapObject.PlayArrived();
            });

            chain.append(flow);
            chain.setOnCompleteHandler(tween => {
                bottomFieldMapObject.PlayClear();

                // SetParent without a second argument keeps the world position, so the popup stays
                // where it is on screen while leaving the map object that is about to shrink.
                popupReward.rectTransform.SetParent(this.transform.parent);
                float minusFieldMapObjectPositionX = 0;
                // Sets the horizontal offset passed to PutAway by reward kind: 450 for item and
                // soul, 100 for money, 250 for exp, and 0 for any other kind.
                if(reward.kind == SoloBattleRewardVO.Kind.item || reward.kind == SoloBattleRewardVO.Kind.soul) {
                    minusFieldMapObjectPositionX = 450;
                }
                else if(reward.kind == SoloBattleRewardVO.Kind.money) {
                    minusFieldMapObjectPositionX = 100;
                }
                else if(reward.kind == SoloBattleRewardVO.Kind.exp) {
                    minusFieldMapObjectPositionX = 250;
                }
                var putAwayFlow = popupReward.PutAway(new Vector2(minusFieldMapObjectPositionX, 0));
                // Inserted at time 0, so the map object shrinks to nothing while the popup is put
                // away.
                putAwayFlow.insert(0f, bottomFieldMapObjectGO.transform.scaleTo(0.2f, 0));
                // The reward is reported and both objects destroyed only once put-away finishes.
                // Destroyed objects then compare equal to null, which OnDisable relies on.
                putAwayFlow.setOnCompleteHandler(t => {
                    onCompletePutRewardAway(reward);
                    Destroy(popupReward.gameObject);
                    Destroy(bottomFieldMapObjectGO);
                });
                _disableFlows.Add(putAwayFlow);
                putAwayFlow.play();

            });
            return chain;
        }


        private GoTween AnchoredPositionTo(RectTransform target, float duration, Vector2 endValue)
        {
            // Builds a GoKit tween of anchoredPosition toward endValue over duration seconds with
            // cubic ease-out.
            var config = new GoTweenConfig();
            config.setEaseType(GoEaseType.CubicOut);
            config.vector2Prop("anchoredPosition", endValue);
            return Go.to(target, duration, config);
        }



        private FieldPoint GetFieldPoint(Vector2 position)
        {
            // Maps a position to its grid cell, then to the point with that cell's indexes.
            int[] indexes = fieldGrid.GetCell(position).indexes;
            return GetFieldPoint(indexes);
        }

        private FieldPoint GetFieldPoint(int[] indexes)
        {
            // Matches the whole index array by value; First throws when no point sits on those
            // indexes.
            return _fieldPointList.First(p => p.indexes.SequenceEqual(indexes));
        }

        private Vector2 GetPosition(int[] indexes)
        {
            return fieldGrid.GetCell(indexes).rectTransform.anchoredPosition;
        }



        public void UpdateClearedPoint()
        {
            _fieldPointList.ForEach(fieldPoint => fieldPoint.UpdateClearedPoint());
        }

        /// <summary>
        /// Flood fill from the current point. Each visited point is marked reachable, and the fill
        /// continues through a point's links only when IsPassivePoint allows it. With start, normal
        /// monster, uncleared decision and treasure linked in a chain, the first three are marked
        /// and the treasure is not.
        /// </summary>
        public void UpdateReachablePoint(SoloBattlePointVO pointVO = null, List<SoloBattlePointVO> checkedList = null)
        {
            if(pointVO == null) {
                pointVO = _currentFieldPoint.pointVO;
            }
            if(checkedList == null) {
                checkedList = new List<SoloBattlePointVO>();
            }

            // checkedList is shared through the recursion, so loops in the links stop here instead
            // of recursing forever.
            if(checkedList.Contains(pointVO)) {
                return;
            }

            checkedList.Add(pointVO);
            FieldPoint fieldPoint = _fieldPointList.First(point => point.pointVO.relation_index == pointVO.relation_index);

            // This only ever sets reachable to true; nothing here clears it for points that are no
            // longer reachable.
            fieldPoint.UpdateReachable(true);
            pointVO.reachable = true;

            if(IsPassivePoint(pointVO) == false) {
                return;
            }

            // relation_indexes holds relation_index values, each looked up in _fieldPointList;
            // First throws on a value no point has.
            foreach(int index in pointVO.relation_indexes) {
                var relatedFieldPoint = _fieldPointList.First(point => point.pointVO.relation_index == index);
                UpdateReachablePoint(relatedFieldPoint.pointVO, checkedList);
            }
        }

        private bool IsPassivePoint(SoloBattlePointVO pointVO)
        {
            // Lists the kinds the party may pass through. A decision point counts only once
            // cleared, and any kind not listed blocks.
            switch(pointVO.kind) {
                case SoloBattlePointVO.POINT_TYPE_START:
                case SoloBattlePointVO.POINT_TYPE_MONSTER_NORMAL:
                case SoloBattlePointVO.POINT_TYPE_MONSTER_BOSS:
                case SoloBattlePointVO.POINT_TYPE_TREASURE:
                case SoloBattlePointVO.POINT_TYPE_SOUL:
                case SoloBattlePointVO.POINT_TYPE_BOX:
                    return true;
                case SoloBattlePointVO.POINT_TYPE_DECISION:
                    return pointVO.cleared;
            }
            return false;
        }

        /// <summary>
        /// Runs Dijkstra's algorithm over the point links from the goal, so prev[] at each point
        /// names its next step toward the goal. The arrays are indexed by relation_index while W
        /// rows use list positions, so this assumes each point's relation_index equals its position
        /// in _fieldPointList.
        /// </summary>
        private List<Vector2> GetPointVOListToWalk(int a_goalIndex, int a_startIndex)
        {
            List<SoloBattlePointVO> pointVOList = _fieldPointList.Select(point => point.pointVO).ToList();

            List<List<int>> W = new List<List<int>>();
            for(int i=0; i<pointVOList.Count; i++) 
            {
                W.Add(new List<int>());
                for(int j=0; j<pointVOList.Count; j++)
                {
                    //초기화
                    W[i].Add(0);
                }

                for(int j=0; j<pointVOList[i].relation_indexes.Count; j++)
                {
                    int relationIndex = pointVOList[i].relation_indexes[j];
                    SoloBattlePointVO toPointVO = pointVOList.First(vo => vo.relation_index == relationIndex);
                    
                    if(IsPassivePoint(toPointVO))
                    {
                        // An edge counts only when its target is passable, and it weighs 1, so
                        // distance is a step count. Because the search runs from the goal, every
                        // point on the route except the goal must be passable, including the
                        // current point.
                        W[i][relationIndex] = 1;
                    }
                }
            }

            bool[]  visited= (new bool[pointVOList.Count]).Select(_ => false).ToArray(); //처음 방문 노드 검사(초기화)
            int[]   distance = (new int[pointVOList.Count]).Select(_ => int.MaxValue).ToArray(); //최단거리(초기화)
            int[]   prev     = (new int[pointVOList.Count]).Select(_ => -1).ToArray(); //경로 추적 배열
            int     vertex   = -1 ;
            int     min_dist = int.MaxValue;
            distance[a_goalIndex] = 0; // 첫 시작 위치

            do
            {
                // Each pass picks the unvisited point with the smallest finite distance. Unreached
                // points keep int.MaxValue and never pass the < test, so vertex stays -1 and the
                // loop ends once nothing more is reachable.
                min_dist = int.MaxValue;
                vertex = -1; 
                
                visited[a_goalIndex] = true; // 지금 계산한 what 은 visited된 것으로 봄
                for (int i = 0; i < pointVOList.Count; i++)
                {
                    // The expanded vertex always has a finite distance, so adding a weight of 1
                    // cannot overflow.
                    if (!visited[i])
                    {
                        if (W[a_goalIndex][i] != 0 && (distance[a_goalIndex] + W[a_goalIndex][i]) < distance[i])	// W[what][i] : what에서 i로의 간선 가중치, distance[what] : what까지의 최단거리
                        {
                            distance[i] = distance[a_goalIndex] + W[a_goalIndex][i];	// what에서 i로 가는게 더 가까우면 갱신
                            prev[i] = a_goalIndex;	// i로 오기전 지점 기입
                        }

                        if (distance[i] < min_dist)
                        {
                            min_dist = distance[i];
                            vertex = i;
                        }
                    }
                }
            
                // a_goalIndex is reused as the vertex being expanded, so after the loop it no
                // longer holds the goal.
                a_goalIndex = vertex;
            }
            while (a_goalIndex != -1);
            
             // 도달한 마지막 정점에서 시작정점까지 경로추적
            
            List<Vector2> result = new List<Vector2>();
            // Follows prev from the current point. With two-way links 0-1-2, passable 0 and 1,
            // start 0 and goal 2, prev is [1, 2, -1], which yields the positions of 1 then 2; the
            // start's own position is never added.
            while(prev[a_startIndex] != -1)
            {
                FieldPoint fieldPoint = _fieldPointList.First(p => p.pointVO.relation_index == prev[a_startIndex]);
                Vector2 position = GetPosition(fieldPoint.pointVO.indexes);
                result.Add(position);

                a_startIndex = prev[a_startIndex];
            }

            return result;
        }

        public void Dispose()
        {
            // Expects Init to have run, because the follow subscription disposed below is created
            // there.
            verticalLinedParty.Dispose();

            _chaseFirstUnitSubscription.Dispose();
            _chaseFirstUnitSubscription = null;

            foreach(FieldPoint fieldPoint in _fieldPointList) {
                fieldPoint.Dispose();
            }

            _fieldPointList.Clear();

            // Destroys the layer objects, and with them every point object parented into them.
            foreach(Transform child in _fieldPointParentGO.transform) {
                Destroy(child.gameObject);
            }

            foreach(Transform child in fieldParentGO.transform) {
                Destroy(child.gameObject);
            }

            _layerGOs = null;

            foreach(Transform child in _jointParentGO.transform) {
                Destroy(child.gameObject);
            }

            // Empty handlers replace all subscribers, which drops outside listeners while leaving
            // a handler for later raises to call.
            onArrivedAtFieldPoint = a => {};
            onCompletePutRewardAway = a => {};
        }

        private void OnDisable()
        {
            // Stops all reward tweens when the map is disabled; popups cut short are finished by
            // hand below.
            if(_rewardTweenChain != null) {
                _rewardTweenChain.destroy();
                _rewardTweenChain = null;
            }

            if(_disableFlows != null) {
                foreach(var flow in _disableFlows) {
                    flow.destroy();
                }
                _disableFlows = null;
            }

            if(_disableContainers != null) {
                foreach(var container in _disableContainers) {
                    // Objects destroyed after a normal put-away compare equal to null in Unity, so
                    // only popups that never finished raise onCompletePutRewardAway here.
                    if(container._rewardGO == null || container._mapObjectGO == null) continue;

                    onCompletePutRewardAway(container._reward);
                    Destroy(container._rewardGO);
                    Destroy(container._mapObjectGO);
                }
                // The lists are nulled together with the chain, so the next PopupRewards starts a
                // new chain and new lists.
                _disableContainers = null;
            }
        }

        /// <summary>
        /// Per-popup record of the objects to destroy and the reward to report if the popup is cut
        /// short.
        /// </summary>
        private class DisableContainers {
            public GameObject _rewardGO;
            public GameObject _mapObjectGO;
            public SoloBattleRewardVO.Reward _reward;
        }
    }
}

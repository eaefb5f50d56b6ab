/*
 * Runs one puzzle level: builds board cells and draggable shapes from level data, lets one finger
 * drag shapes, snaps them onto hex cells and detects when every board cell is covered. Board cells
 * live in boardInfoSet, while shapeInfoDict maps each occupied cell to its shape. Every move,
 * restore and completion check reads or rebuilds that map, so it must stay in step with the
 * shapes' world positions. Start sets up the layout and UI, then InitGame calls SetupBoard,
 * possibly only after the tutorial closes. Update drives ShapeBeginMoving, ShapeMoving and
 * ShapeStopMoving; tips, reload and completion animate with DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace HexFit
{
    public class GameController : MonoBehaviour
    {
        public GameObject tutorialPanelPrefab;
        public GameObject rootGO;
        public GameObject[] hexPrefabs;
        public int boardRows;
        public int boardColumns;
        public RectTransform topPanelRect;
        public RectTransform bottomPanelRect;
        public RectTransform coverPanelRect;
        public RectTransform tipButton;
        public GameObject purchasePanelPrefab;
        public Text levelText;
        public RectTransform nextButton;
        public Text tipCountText;
        public GameObject watchAdPanel;

        Transform rootTransform;
        Transform levelHolder;
        Transform boardHolder;
        Transform shapeHolder;
        float cameraHalfHeight;

        Layout hexLayout;
        LevelData levelData;

        /// <summary>
        /// Cells of the target board; the level is solved when each of them is a key of
        /// shapeInfoDict.
        /// </summary>
        HashSet<Hex> boardInfoSet;
        /// <summary>
        /// Maps each occupied cell to its owning shape; a cell appears at most once, so Add throws
        /// if two shapes claim it.
        /// </summary>
        Dictionary<Hex, ShapeObject> shapeInfoDict;
        /// <summary>
        /// Each shape's starting world position, keyed by shape type and read back by
        /// RestoreShapes.
        /// </summary>
        Dictionary<int, Vector3> shapeInitPositionDict;
        /// <summary>
        /// Shapes keyed by type; type also indexes hexPrefabs, and Add throws if two shapes in a
        /// level share a type.
        /// </summary>
        Dictionary<int, ShapeObject> shapeObjDict;
        /// <summary>
        /// Shape currently being dragged, or null.
        /// </summary>
        ShapeObject movingShape;
        /// <summary>
        /// Clone of the dragged shape that marks the last valid snapped spot; the shape drops there
        /// on release.
        /// </summary>
        ShapeObject shapeShadow;

        /// <summary>
        /// Finger id that owns the current drag; -1 means no drag is active.
        /// </summary>
        int touchID;

        float bottomMargin;
        float topMargin;
        /// <summary>
        /// Hex rows that fit between the margins; cells with r outside 0..maxRows-1 count as off
        /// the board.
        /// </summary>
        int maxRows;

        /// <summary>
        /// Tips shown in this level, which is also the index of the next entry in
        /// levelData.solutions.
        /// </summary>
        int usedTips;

        void Start()
        {
            rootTransform = rootGO.transform;
            cameraHalfHeight = Camera.main.orthographicSize;

            // 0.576 is about √3 × 0.3325, the width of a pointy hex of size hexLength, and 0.665
            // is 2 × hexLength, its height.
            float unitWidth = 0.576f;
            float unitHeight = 0.665f;
            float hexLength = unitHeight * 0.5f;

            bottomMargin = GameManager.instance.margin;
            topMargin = GameManager.instance.margin;
            // Rows stack 1.5 × size apart, with half a size left for the top point. Example:
            // half-height 5 and margins of 1 give (10 − 2 − 0.166) / 0.499 ≈ 15.7, so 15 rows.
            maxRows = Mathf.FloorToInt((cameraHalfHeight * 2f - bottomMargin - topMargin - 0.5f * hexLength) / (1.5f * hexLength));

            // The world-unit margin is scaled by 100 to give the UI panel height.
            topPanelRect.sizeDelta = new Vector2(topPanelRect.sizeDelta.x, topMargin * 100f);

            bottomPanelRect.sizeDelta = new Vector2(bottomPanelRect.sizeDelta.x, bottomMargin * 100f);

            coverPanelRect.gameObject.SetActive(false);

            watchAdPanel.GetComponent<WatchAdPanel>().UpdateTipsEvent += () =>
            {
                tipCountText.text = GameManager.instance.tip.ToString();
            };

            nextButton.gameObject.SetActive(false);

            boardInfoSet = new HashSet<Hex>();
            shapeInfoDict = new Dictionary<Hex, ShapeObject>();
            shapeInitPositionDict = new Dictionary<int, Vector3>();
            shapeObjDict = new Dictionary<int, ShapeObject>();

            levelHolder = new GameObject("Level").transform;
            levelHolder.SetParent(rootTransform, false);

            boardHolder = new GameObject("Board").transform;
            boardHolder.SetParent(levelHolder, false);

            shapeHolder = new GameObject("Shape").transform;
            shapeHolder.SetParent(levelHolder, false);

            DOTween.Init();

            Purchaser.instance.purchaseEvent += PurchaseResult;

            // The origin puts hex (0,0) half a hex right of x = −3.6 and half a hex above the
            // bottom margin, so row 0 sits directly on the bottom panel.
            hexLayout = new Layout(Layout.pointy, new Point(hexLength, hexLength), new Point(-3.6f + unitWidth * 0.5f, -cameraHalfHeight + unitHeight * 0.5f + bottomMargin));

            // On the first run the game starts only when the tutorial closes; the saved flag skips
            // the tutorial afterwards.
            if (PlayerPrefs.GetInt(GameConsts.TUTORIAL_KEY, 0) == 0)
            {

                GameObject panel = GameObject.Instantiate(tutorialPanelPrefab);
                panel.transform.SetParent(transform.parent, false);

                panel.GetComponent<TutorialContorller>().tutorialClosedAction = () =>
                {
                    PlayerPrefs.SetInt(GameConsts.TUTORIAL_KEY, 1);
                    //Initialize game
                    InitGame();
                };
            }
            else
            {
                InitGame();
            }

        }

        /// <summary>
        /// Removes the handler added in Start, so purchase events no longer call into this
        /// destroyed controller.
        /// </summary>
        void OnDestroy()
        {
            Purchaser.instance.purchaseEvent -= PurchaseResult;
        }

        void InitGame()
        {
            //Initialize game
            movingShape = null;
            // Clearing the collections before SetupBoard matters because it fills them with Add,
            // which throws on keys left from a previous call.
            touchID = -1;

            usedTips = 0;

            boardInfoSet.Clear();
            shapeInfoDict.Clear();
            shapeInitPositionDict.Clear();
            shapeObjDict.Clear();

            SetupBoard(GameManager.instance.level);

            levelText.text = string.Format(Lang.instance.q("LEVEL {0}"), GameManager.instance.level);
            tipCountText.text = GameManager.instance.tip.ToString();
        }

        void SetupBoard(int level)
        {
            // The root is moved to the origin while building, so layout coordinates equal world
            // positions. Children keep their world positions when parented, so restoring the root
            // at the end moves them all together.
            Vector3 rootPosition = rootTransform.position;
            rootTransform.position = Vector3.zero;

            // The level number is offset by the starting level of the current difficulty.
            levelData = LevelData.LoadLevel(level + GameConsts.START_LEVEL[GameManager.instance.difficulty]);

            foreach (BoardData board in levelData.boards)
            {
                Transform boardT = new GameObject(string.Format("Board{0}", boardHolder.childCount + 1)).transform;
                // Board cells sit at z = −1 and shape cells at z = −2, so shapes draw in front of
                // the board.
                boardT.transform.position = new Vector3(0f, 0f, -1f);
                boardT.SetParent(boardHolder);

                foreach (Index index in board.indices)
                {
                    // Level indices are axial (q, r); s is derived so that q + r + s = 0.
                    Hex hex = new Hex(index.x, index.y, -index.x - index.y);
                    Point pixel = Layout.HexToPixel(hexLayout, hex);

                    Vector3 hexPos = new Vector3((float)pixel.x, (float)pixel.y, -1f);
                    GameObject hexObj = Instantiate(hexPrefabs[0], hexPos, Quaternion.identity);
                    hexObj.name = string.Format("Hex({0},{1})", index.x, index.y);
                    hexObj.transform.SetParent(boardT);

                    // A cell listed twice across boards is stored once by the set.
                    boardInfoSet.Add(hex);
                }
            }

            foreach (ShapeData shape in levelData.shapes)
            {
                Transform shapeT = new GameObject(string.Format("Shape{0}", shapeHolder.childCount + 1)).transform;
                shapeT.SetParent(shapeHolder, false);

                ShapeObject shapeObj = new ShapeObject(shapeT.gameObject, shape.type);
                shapeObjDict.Add(shape.type, shapeObj);

                foreach (Index index in shape.indices)
                {
                    Hex hex = new Hex(index.x, index.y, -index.x - index.y);
                    Point pixel = Layout.HexToPixel(hexLayout, hex);

                    Vector3 hexPos = new Vector3((float)pixel.x, (float)pixel.y, -2f);
                    // Prefab 0 is used for board cells; the shape type selects each shape's
                    // prefab.
                    GameObject hexObj = Instantiate(hexPrefabs[shape.type], hexPos, Quaternion.identity);
                    hexObj.name = string.Format("Hex({0},{1})", index.x, index.y);

                    HexObject ho = new HexObject(hexObj);
                    ho.SetHex(hex);

                    shapeObj.AddHex(ho);

                    // Throws if two shapes in the level data start on the same cell.
                    shapeInfoDict.Add(hex, shapeObj);
                }

                // The shape's transform moves to its centre before its cells are parented, so the
                // cells keep their world positions and the shape pivots around its middle.
                Vector3 shapeObjPos = shapeObj.GetCenter();
                shapeObjPos.z = -2f;
                shapeT.transform.position = shapeObjPos;

                shapeInitPositionDict[shape.type] = shapeObjPos;

                foreach (HexObject ho in shapeObj)
                {
                    ho.shapeHexObj.transform.SetParent(shapeT);
                }

            }

            rootTransform.position = rootPosition;
        }

        void Update()
        {
            // Only one drag runs at a time: a drag begins from the first touch, and later frames
            // follow only the finger recorded in touchID.
            if (Input.touchCount > 0)
            {
                if (touchID == -1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        // A touch that begins over UI is ignored, so pressing a button doesn't
                        // also grab a shape.
                        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                            return;

                        bool hitShape = ShapeBeginMoving(Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position)); 

                        if (hitShape)
                        {
                            touchID = Input.GetTouch(0).fingerId;
                        }

                    }
                }
                else
                {
                    if (movingShape != null)
                    {
                        foreach (Touch touch in Input.touches)
                        {
                            if (touch.fingerId == touchID)
                            {
                                // A released or cancelled finger drops the shape and frees touchID
                                // for the next drag.
                                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                                {
                                    ShapeStopMoving();

                                    // break the link
                                    touchID = -1;

                                }
                                else if (touch.phase == TouchPhase.Moved)
                                {
                                    ShapeMoving (Camera.main.ScreenToWorldPoint(touch.position));
                                }
                                // Stops after the tracked finger; all other touches are ignored.
                                break;
                            }
                        }
                    }
                }
            }
        }

        #region private methods [Shape Moving]
        /// <summary>
        /// Returns whether the touch grabbed a shape; on a hit it sets movingShape and creates
        /// shapeShadow.
        /// </summary>
        private bool ShapeBeginMoving(Vector3 touchPosition)
        {
            bool hitShape = false;

            FractionalHex fh = Layout.PixelToHex(hexLayout, new Point(touchPosition.x, touchPosition.y));
            Hex h = FractionalHex.HexRound(fh);

            // A touch on an empty cell can still grab a shape on a neighbouring cell. Neighbours
            // nearest the exact touch point are tried first, so a touch just outside a shape's
            // edge picks that shape up.
            if (!shapeInfoDict.ContainsKey(h))
            {
                List<int> sortList = new List<int>() { 0, 1, 2, 3, 4, 5 };

                sortList.Sort(delegate(int x, int y)
                {
                    Hex hx = Hex.Neighbor(h, x);
                    Hex hy = Hex.Neighbor(h, y);

                    // Sorting by distance from the unrounded point prefers the neighbour on the
                    // side the finger is closest to.
                    return HexDistance (fh, hx).CompareTo(HexDistance(fh, hy));
                });

                for (int i = 0; i < 6; i++)
                {
                    Hex hn = Hex.Neighbor(h, sortList[i]);
                    if (shapeInfoDict.ContainsKey(hn))
                    {
                        hitShape = true;
                        h = hn;
                        break;

                    }
                }
            }
            else
            {
                hitShape = true;
            }

            if (hitShape)
            {
                movingShape = shapeInfoDict[h];
                // Moving the shape one unit toward the camera (z −2 to −3) draws it above the
                // other shapes while it is dragged.
                movingShape.shapeObj.transform.position = movingShape.shapeObj.transform.position - new Vector3(0f, 0f, 1f);

                shapeShadow = movingShape.Clone();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Cube distance from an exact point to a cell centre. Example: point (0.4, −0.2, −0.2) to
        /// hex (1, 0, −1) gives (0.6 + 0.2 + 0.8) / 2 = 0.8.
        /// </summary>
        private double HexDistance(FractionalHex fractionalHex, Hex hex)
        {
            double dq = fractionalHex.q - hex.q;
            double dr = fractionalHex.r - hex.r;
            double ds = fractionalHex.s - hex.s;

            return (System.Math.Abs(dq) + System.Math.Abs(dr) + System.Math.Abs(ds)) / 2d;
        }

        void ShapeStopMoving()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.PutShape);

            // The shape lands at the shadow's last snapped x and y and goes back to z = −2, so the
            // raw finger position is never used for the drop.
            movingShape.shapeObj.transform.position = new Vector3(shapeShadow.shapeObj.transform.position.x, shapeShadow.shapeObj.transform.position.y, -2f);

            // Reindexing must come after the position change because it reads the cells' new world
            // positions.
            ReindexShapeInfo(movingShape);

            movingShape = null;
            Destroy(shapeShadow.shapeObj);
            shapeShadow = null;

            // check for solution
            if (CheckLevelCompletion())
            {
                Debug.Log("Level Completed.");
                LevelCompleted();
            }
        }

        void ShapeMoving(Vector3 position)
        {
            // The shape follows the finger, shifted vertically by the handle offset, and keeps its
            // raised z.
            movingShape.shapeObj.transform.position = new Vector3(position.x, position.y + movingShape.GetHandleOffset(), movingShape.shapeObj.transform.position.z);

            Vector3 shapePosition = Vector3.zero;
            // The shadow moves only when the snapped spot is free; otherwise it stays at the last
            // free spot.
            if (GetShapeAlignedPosition(movingShape, out shapePosition))
            {
                shapePosition.z = shapeShadow.shapeObj.transform.position.z;
                shapeShadow.shapeObj.transform.position = shapePosition;
            }
        }

        /// <summary>
        /// Snaps the whole shape by the offset that puts its first child exactly on the nearest
        /// cell centre. Example: if child 0 is 0.1 left of a centre, the shape shifts 0.1 right.
        /// Returns false, with Vector3.zero, when that spot is blocked or off the board.
        /// </summary>
        bool GetShapeAlignedPosition(ShapeObject shape, out Vector3 shapePosition)
        {
            Transform cubeT = shape.shapeObj.transform.GetChild(0);

            Hex h = FractionalHex.HexRound(Layout.PixelToHex(hexLayout, new Point(cubeT.position.x, cubeT.position.y)));
            Point pixel = Layout.HexToPixel(hexLayout, h);

            Vector3 alignPosition = shape.shapeObj.transform.position + (new Vector3((float)pixel.x, (float)pixel.y, cubeT.position.z) - cubeT.position);

            if (IsShapePositionAvailable(shape, alignPosition))
            {
                shapePosition = alignPosition;
                return true;
            }

            shapePosition = Vector3.zero;
            return false;
        }

        bool IsShapePositionAvailable(ShapeObject shape, Vector3 shapePosition)
        {
            // diff is how far the shape would move; each cell is tested at its current world
            // position plus diff.
            Vector3 diff = shapePosition - shape.shapeObj.transform.position;

            for (int i = 0; i < shape.shapeObj.transform.childCount; i++)
            {
                Transform t = shape.shapeObj.transform.GetChild(i);
                Hex h = FractionalHex.HexRound(Layout.PixelToHex(hexLayout, new Point(t.position.x + diff.x, t.position.y + diff.y)));

                // Cells held by this same shape count as free, so a shape can be dropped partly
                // over its old place.
                if (shapeInfoDict.ContainsKey(h) && shapeInfoDict[h] != shape)
                {
                    return false;
                }

                // Converts axial q to a column by adding half the row, using integer division.
                // Example: q = −1 and r = 3 give −1 + 1 = 0, the first column.
                int q = h.q + h.r / 2;
                if (h.r < 0 || h.r >= maxRows || q < 0 || q >= boardColumns)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates cell keys after a rigid move: the shift of the first cell from its stored hex to
        /// its current position is applied to every cell of the shape.
        /// </summary>
        void ReindexShapeInfo(ShapeObject shape)
        {
            // All old keys are removed before any are added, so cells the shape still covers don't
            // clash with their own old entries.
            foreach (HexObject ho in shape)
            {
                shapeInfoDict.Remove(ho.hex);
            }

            IEnumerator e = shape.GetEnumerator();
            e.MoveNext();

            HexObject first = e.Current as HexObject;
            Hex h = FractionalHex.HexRound(Layout.PixelToHex(hexLayout, new Point(first.shapeHexObj.transform.position.x, first.shapeHexObj.transform.position.y)));

            // Example: a first cell stored at (2, 1) that now rounds to (4, 0) gives dq = 2 and dr
            // = −1, so a cell at (3, 1) becomes (5, 0).
            int dq = h.q - first.hex.q;
            int dr = h.r - first.hex.r;

            foreach (HexObject ho in shape)
            {
                int hoq = ho.hex.q + dq;
                int hor = ho.hex.r + dr;
                
                Hex hh = new Hex(hoq, hor, -hoq - hor);
                ho.SetHex(hh);
                
                shapeInfoDict.Add(hh, shape);
            }
        }
        #endregion

        #region private methods [Level Completion checking and handling]
        /// <summary>
        /// True when every board cell is occupied. Shapes lying on cells outside the board aren't
        /// checked, and an empty board counts as complete.
        /// </summary>
        bool CheckLevelCompletion()
        {
            foreach (Hex h in boardInfoSet)
            {
                if (!shapeInfoDict.ContainsKey(h))
                {
                    return false;
                }
            }

            return true;
        }

        void LevelCompleted()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.LevelComplete);

            coverPanelRect.gameObject.SetActive(true);

            Vector2 targetSizeDelta;

            // The cover's height delta animates from −(full camera height × 100) to −(both margins
            // × 100) over 0.3 s.
            targetSizeDelta = new Vector2(coverPanelRect.sizeDelta.x, -(topMargin + bottomMargin) * 100f);
            coverPanelRect.sizeDelta = new Vector2(coverPanelRect.sizeDelta.x, -cameraHalfHeight * 2f * 100f);
            coverPanelRect.DOSizeDelta(targetSizeDelta, 0.3f);

            Vector2 inScreenPos = tipButton.anchoredPosition;
            Vector2 outScreenPos = new Vector2(tipButton.anchoredPosition.x, tipButton.anchoredPosition.y - tipButton.rect.size.y);
            // The tip button slides down by its own height, then hides. The next button then
            // slides up from that same spot into the tip button's place.
            tipButton.DOAnchorPos(outScreenPos, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    tipButton.gameObject.SetActive(false);

                    nextButton.gameObject.SetActive(true);
                    nextButton.anchoredPosition = outScreenPos;
                    nextButton.DOAnchorPos(inScreenPos, 0.2f).SetEase(Ease.InOutSine);
                });            

            GameManager.instance.LevelCompleted();

            if(GameManager.instance.adEnabled)
            {
                EventTrigger.instance.EventOccurs (GameConsts.TRIGGER_SHOWAD_ON_GAMEOVER);
            }

            EventTrigger.instance.EventOccurs (GameConsts.TRIGGER_SHOW_RATE_PROMPT);
        }
        #endregion

        #region UI Event handler methods
        /// <summary>
        /// Each call shows the next entry of levelData.solutions as a fading ghost of the matching
        /// shape that moves to its solved place, and spends one tip.
        /// </summary>
        public void UseTip()
        {
            // Once every solution has been shown, further taps only play a sound and spend
            // nothing.
            if (usedTips >= levelData.solutions.Length)
            {
                SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
                return;
            }

            // With no tips left, the watch-ad panel opens instead.
            if (GameManager.instance.tip == 0)
            {
                SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
                watchAdPanel.SetActive(true);
                return;
            }

            SoundManager.instance.PlayEffect(SoundManager.SoundType.Tip);

            // get form level data
            Solution sol = levelData.solutions[usedTips];
            ShapeObject solutionObj = null;
            // Takes the first shape whose type matches the solution.
            foreach (var kvp in shapeObjDict)
            {
                if (kvp.Value.type == sol.type)
                {
                    solutionObj = kvp.Value;
                    break;
                }
            }

            // clone the shape
            ShapeObject clone = solutionObj.Clone();
            Color c0 = new Color(0f, 0f, 0f, 0.4f);
            Color c1 = new Color(1f, 1f, 1f, 0.4f);

            // Each sprite of the ghost fades from translucent black to translucent white over 0.3
            // s.
            SpriteRenderer[] sprites = clone.shapeObj.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer sprite in sprites)
            {
                sprite.color = c0;
                sprite.DOColor(c1, 0.3f);
            }

            // bring to front
            clone.shapeObj.transform.position = new Vector3(clone.shapeObj.transform.position.x, clone.shapeObj.transform.position.y, -3f);

            // move to poincted position
            Point pixel = Layout.HexToPixel(hexLayout, new Hex(sol.maxIndex.x, sol.maxIndex.y, -sol.maxIndex.x - sol.maxIndex.y));

            Vector3 hp = clone.maxHex.shapeHexObj.transform.position;
            // The target moves the clone so that its maxHex cell lands on the solution's maxIndex
            // cell. The duration below is 0.15 s per world unit, so a 4-unit trip takes 0.6 s.
            Vector3 targetPosition = clone.shapeObj.transform.position + (new Vector3((float)pixel.x, (float)pixel.y, hp.z) - hp);

            // computet duration
            float duration = Vector3.Distance(targetPosition, clone.shapeObj.transform.position) * 0.15f;

            //animation
            Sequence mySequence = DOTween.Sequence();
            // After a 0.3 s wait that matches the fade, the ghost eases in, then drops to z = −1,
            // behind the shapes at −2.
            mySequence.PrependInterval(0.3f);
            mySequence.Append(clone.shapeObj.transform.DOMove(targetPosition, duration).SetEase(Ease.OutExpo).OnComplete(() =>
             {
                 // move down
                 clone.shapeObj.transform.position = new Vector3(clone.shapeObj.transform.position.x, clone.shapeObj.transform.position.y, -1f);
             }));

            usedTips++;

            GameManager.instance.ConsumeTip();

            // With zero tips the counter shows "+" instead of 0.
            if (GameManager.instance.tip == 0)
            {
                tipCountText.text = "+";
            }
            else
            {
                tipCountText.text = GameManager.instance.tip.ToString();
            }
        }

        public void OnBackClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);

            SceneSwitch.instance.GameToLevel ();
        }

        public void OnNextClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);

            // The level is incremented before the scene switch so the next scene reads the new
            // value.
            GameManager.instance.level++;

            SceneSwitch.instance.GotoNextLevel ();
        }

        public void OnReloadClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);

            // An active cover means the level was completed. The cover retracts first and shapes
            // are restored only when it finishes; the next button swaps back out for the tip
            // button, reversing LevelCompleted.
            if (coverPanelRect.gameObject.activeSelf)
            {
                Vector2 targetSizeDelta = new Vector2(coverPanelRect.sizeDelta.x, -cameraHalfHeight * 2f * 100f);
                coverPanelRect.DOSizeDelta(targetSizeDelta, 0.3f).OnComplete(() =>
                    {
                        RestoreShapes();

                        coverPanelRect.gameObject.SetActive(false);
                    });

                Vector2 inScreenPos = nextButton.anchoredPosition;
                Vector2 outScreenPos = new Vector2(nextButton.anchoredPosition.x, nextButton.anchoredPosition.y - nextButton.rect.size.y);
                nextButton.DOAnchorPos(outScreenPos, 0.2f).SetEase(Ease.InOutSine).OnComplete(() =>
                    {
                        nextButton.gameObject.SetActive(false);
                        tipButton.gameObject.SetActive(true);
                        tipButton.anchoredPosition = outScreenPos;
                        tipButton.DOAnchorPos(inScreenPos, 0.2f).SetEase(Ease.InOutSine);
                    });
            }
            else
            {
                RestoreShapes();
            }
        }

        /// <summary>
        /// Sends every shape back to its starting position. Cell keys are rebuilt at once for the
        /// final positions, while the movement itself is tweened.
        /// </summary>
        private void RestoreShapes()
        {
            // reset the info dict of the shapes
            shapeInfoDict.Clear();
            foreach (ShapeData shapeData in levelData.shapes)
            {
                Vector3 initialPosition = shapeInitPositionDict[shapeData.type];
                ShapeObject shapeObj = shapeObjDict[shapeData.type];
                Vector3 newPosition = shapeObj.shapeObj.transform.position;

                // The shape is placed at its start only long enough to read which cell its first
                // child lands on, then put back so the tween can start from where it is.
                shapeObj.shapeObj.transform.position = initialPosition;
                IEnumerator e = shapeObj.GetEnumerator();
                e.MoveNext();

                // caculate the offset of the hex coordinate
                HexObject first = e.Current as HexObject;
                Hex h = FractionalHex.HexRound(Layout.PixelToHex(hexLayout, new Point(first.shapeHexObj.transform.position.x, first.shapeHexObj.transform.position.y)));

                // The rigid offset is applied to all cells, as in ReindexShapeInfo.
                int dq = h.q - first.hex.q;
                int dr = h.r - first.hex.r;

                shapeObj.shapeObj.transform.position = newPosition;

                foreach (HexObject ho in shapeObj)
                {
                    int hoq = ho.hex.q + dq;
                    int hor = ho.hex.r + dr;
                 
                    Hex hh = new Hex(hoq, hor, -hoq - hor);
                    ho.SetHex(hh);

                    // shapeInfoDict was cleared above, so Add meets no old keys.
                    shapeInfoDict.Add(hh, shapeObj);
                }

                float dist = Vector3.Distance(initialPosition, shapeObj.shapeObj.transform.position);
                if (dist > 0)
                {
                    // Duration is 0.1 s per world unit; shapes already at their start are not
                    // tweened.
                    shapeObj.shapeObj.transform.DOMove(initialPosition, dist * 0.1f);
                }
            }
        }
        #endregion

        /// <summary>
        /// Refreshes the tip count whether or not the purchase succeeded; unlike UseTip, it shows
        /// "0" rather than "+".
        /// </summary>
        private void PurchaseResult(bool succeed, string productId)
        {
            tipCountText.text = GameManager.instance.tip.ToString();
        }

    }
}

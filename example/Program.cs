// The Unity player's part, and no more: builds in code what the game's scene holds, wires each button as the
// Inspector would, runs frames at 60 a second and reads typed input (see README.md).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HexFit;

/// <summary>
/// BuildScene makes every template and singleton once, then Main reads one command per input line
/// and turns it into clicks, toggles, touch frames, key frames, scrolling, waiting or a printout of
/// the live objects.
/// </summary>
static class Program
{
    /// <summary>
    /// Inactive root that holds every panel and cell template, so the templates never count as
    /// active in the hierarchy: Find skips them, and Show stops at this root.
    /// </summary>
    static GameObject prefabs;

    /// <summary>
    /// Every object gets a RectTransform, which is why Panel and Sized can cast transform without a
    /// check; passing false to SetParent keeps the local values rather than the world position, and
    /// a null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] types)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        foreach (Type type in types)
            go.AddComponent(type);
        return go;
    }

    /// <summary>A panel that fills its parent.</summary>
    static GameObject Panel(string name, GameObject parent, params Type[] types)
    {
        GameObject go = Make(name, parent, types);
        // The cast holds because Make always adds a RectTransform.
        var rect = (RectTransform)go.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1, 1);
        return go;
    }

    /// <summary>
    /// Returns the RectTransform so callers can store it directly, as Game does for its top and
    /// bottom bars.
    /// </summary>
    static RectTransform Sized(GameObject go, float width, float height)
    {
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        Text label = Make(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every button is a 200 by 200 square with a child "Text" label showing its name, and that
    /// label is what Find matches against, so "click Shop" finds the button named and labelled
    /// Shop.
    /// </summary>
    static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        GameObject go = Make(name, parent, typeof(Image), typeof(Button));
        Sized(go, 200, 200);
        Label("Text", go, name);
        Button button = go.GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A 1 by 1 sprite that carries only a name, so Show prints which of a cell's three sprites is
    /// in use, for example &lt;lock&gt;.
    /// </summary>
    static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    static GameObject Home(GameObject purchasePanel)
    {
        GameObject go = Panel("Home", prefabs, typeof(HomeController));
        HomeController home = go.GetComponent<HomeController>();
        Button("Classic", go, home.OnClassicClicked);
        Button("Extra", go, home.OnExtraClicked);
        home.m_storeButton = Button("Shop", go, home.OnPurchaseClicked).gameObject;
        Button("MoreGames", go, home.OnMoreGameClicked);
        Button("Rate", go, home.OnRateClicked);
        GameObject sound = Make("Sound", go, typeof(Toggle), typeof(ToggleButton));
        home.m_SoundToggle = sound.GetComponent<Toggle>();
        // The ToggleButton reads the same Toggle that the home controller holds.
        sound.GetComponent<ToggleButton>().m_Toggle = home.m_SoundToggle;
        home.m_SoundToggle.onValueChanged.AddListener(home.OnSoundClicked);
        // The home controller's handler is added at run time, while the ToggleButton's handler is
        // added as a persistent listener; both run when the toggle changes.
        home.m_SoundToggle.onValueChanged.AddPersistentListener(sound.GetComponent<ToggleButton>().OnValueChanged);
        home.m_purchasePanel = purchasePanel;
        return go;
    }

    /// <summary>
    /// Builds the template for one level-list cell of the given difficulty; it starts with an empty
    /// label and three named blank sprites for the passed, locked and unlocked states.
    /// </summary>
    static GameObject Cell(string name, GameDifficulty difficulty, float width, float height)
    {
        GameObject go = Make(name, prefabs, typeof(Image), typeof(Button), typeof(LevelScrollIndexCallback));
        Sized(go, width, height);
        LevelScrollIndexCallback cell = go.GetComponent<LevelScrollIndexCallback>();
        cell.difficulty = difficulty;
        cell.levelText = Label("Text", go);
        cell.image = go.GetComponent<Image>();
        cell.button = go.GetComponent<Button>();
        cell.button.onClick.AddListener(cell.OnLevelSelected);
        cell.passedSprite = Blank("passed");
        cell.lockSprite = Blank("lock");
        cell.unlockSprite = Blank("unlock");
        return go;
    }

    /// <summary>
    /// Builds a scroll view with a GridLayoutGroup content; the constraint picks fixed columns or
    /// fixed rows, prefabSource is the cell template and totalCount is the number of levels, three
    /// for Easy and two for Hard here.
    /// </summary>
    static void List<T>(string name, GameObject parent, GameObject cell, int count, GridLayoutGroup.Constraint constraint, float width, float height) where T : LoopScrollRect
    {
        GameObject go = Make(name, parent);
        Sized(go, width, height);
        GameObject content = Make("Content", go, typeof(GridLayoutGroup));
        content.GetComponent<GridLayoutGroup>().constraint = constraint;
        T list = go.AddComponent<T>();
        list.content = (RectTransform)content.transform;
        list.prefabSource = cell;
        list.totalCount = count;
    }

    static GameObject Level()
    {
        GameObject go = Panel("Level", prefabs);
        // Each list shows fewer cells than its levels, so scrolling adds and recycles cells.
        List<LoopVerticalScrollRect>("EasyList", go, Cell("EasyCell", GameDifficulty.Easy, 1080, 300), 3, GridLayoutGroup.Constraint.FixedColumnCount, 1080, 500);
        // A horizontal list whose constraint fixes the row count, so its cells run sideways.
        List<LoopHorizontalScrollRect>("HardList", go, Cell("HardCell", GameDifficulty.Hard, 700, 300), 2, GridLayoutGroup.Constraint.FixedRowCount, 1080, 300);
        // The lambda reads SceneSwitch.instance only when the button is clicked, because the
        // SceneSwitch object is created later in BuildScene, after this panel.
        Button("Back", go, () => SceneSwitch.instance.LevelToHome());
        return go;
    }

    static GameObject Game(GameObject tutorialPanel, GameObject purchasePanel)
    {
        GameObject go = Panel("Game", prefabs, typeof(GameController));
        GameController game = go.GetComponent<GameController>();
        game.rootGO = new GameObject("Root");
        game.rootGO.transform.SetParent(go.transform, false);
        // Seven hex templates, named Hex0 to Hex6, each with only a SpriteRenderer; Show prints
        // the position of every live SpriteRenderer, which is how placed shape cells appear in the
        // output.
        game.hexPrefabs = Enumerable.Range(0, 7).Select(i => Make("Hex" + i, prefabs, typeof(SpriteRenderer))).ToArray();
        game.boardColumns = 12;
        game.topPanelRect = Sized(Make("Top", go), 1080, 100);
        game.bottomPanelRect = Sized(Make("Bottom", go), 1080, 100);
        game.coverPanelRect = (RectTransform)Panel("Cover", go).transform;
        game.levelText = Label("Level", go);
        game.tipCountText = Label("TipCount", go);
        game.tipButton = (RectTransform)Button("Tip", go, game.UseTip).transform;
        game.nextButton = (RectTransform)Button("Next", go, game.OnNextClicked).transform;
        Button("Reload", go, game.OnReloadClicked);
        Button("Back", go, game.OnBackClicked);
        // The watch-ad popup is a full panel with its own buttons and starts inactive, so the game
        // controller has to activate it before Find or Show can see it.
        GameObject watchAd = Panel("WatchAd", go, typeof(WatchAdPanel));
        Button("WatchAd", watchAd, watchAd.GetComponent<WatchAdPanel>().OnWatchAdClicked);
        Button("Close", watchAd, watchAd.GetComponent<WatchAdPanel>().OnCloseClicked);
        watchAd.SetActive(false);
        game.watchAdPanel = watchAd;
        // The tutorial and shop panels are passed in as templates rather than being built inside
        // the game panel.
        game.tutorialPanelPrefab = tutorialPanel;
        game.purchasePanelPrefab = purchasePanel;
        return go;
    }

    static GameObject Purchase()
    {
        GameObject go = Panel("Purchase", prefabs, typeof(PurchaseController));
        PurchaseController shop = go.GetComponent<PurchaseController>();
        shop.tipsText = Label("Tips", go);
        shop.removeAdPriceText = Label("RemoveAdPrice", go);
        shop.tips10PriceText = Label("Tips10Price", go);
        shop.tips50PriceText = Label("Tips50Price", go);
        shop.tips80PriceText = Label("Tips80Price", go);
        shop.removeAdTitleText = Label("RemoveAdTitle", go);
        shop.tips10TitleText = Label("Tips10Title", go);
        shop.tips50TitleText = Label("Tips50Title", go);
        shop.tips80TitleText = Label("Tips80Title", go);
        shop.watchAdText = Label("WatchAdText", go);
        shop.watchAdPriceText = Label("WatchAdPrice", go);
        shop.restorePurchaseText = Label("RestoreText", go);
        shop.loadingPanel = Panel("Loading", go);
        // The Restore button sits at the bottom of a chain of nested objects,
        // Panel/Panel/ItemPanel/RestoreButton, which the "Parent/NAME" form of Find can address.
        Button("Restore", Make("RestoreButton", Make("ItemPanel", Make("Panel", Make("Panel", go)))), shop.RestorePurchase);
        Button("Close", go, shop.OnCloseClicked);
        Button("Buy10", go, shop.Buy10Tips);
        Button("Buy50", go, shop.Buy50Tips);
        Button("Buy80", go, shop.Buy80Tips);
        Button("RemoveAd", go, shop.RemoveAd);
        Button("WatchAd", go, shop.WatchAdForTips);
        return go;
    }

    static GameObject Tutorial()
    {
        GameObject go = Panel("Tutorial", prefabs, typeof(TutorialContorller));
        Button("Close", go, go.GetComponent<TutorialContorller>().OnCloseClicked);
        return go;
    }

    static void CrossPromotion(GameObject resources)
    {
        // This panel hangs under the inactive Resources root rather than under prefabs.
        GameObject go = Panel("CrossPromotion", resources, typeof(CrossPromotionController));
        CrossPromotionController promotion = go.GetComponent<CrossPromotionController>();
        // The promotion picture is the Image of a button, so a click on the picture calls
        // OnImageClicked.
        promotion.promotionImage = Button("Image", go, promotion.OnImageClicked).GetComponent<Image>();
        Button("Close", go, promotion.OnCloseButtonClicked);
    }

    static void BuildScene()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var resources = new GameObject("Resources");
        resources.SetActive(false);
        CrossPromotion(resources);
        // The shop panel is built first because both the home panel and the game panel take it as
        // an argument; the tutorial panel is built inline for the game panel.
        GameObject purchase = Purchase();
        GameObject home = Home(purchase);
        GameObject level = Level();
        GameObject game = Game(Tutorial(), purchase);
        GameObject gameManager = Make("GameManager", prefabs, typeof(GameManager));

        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraFit), typeof(FPSDisplay));
        // At z = -10 the camera sits in front of objects placed at z = 0.
        camera.transform.position = new Vector3(0, 0, -10);
        GameObject canvas = Panel("Canvas", null, typeof(Canvas));
        var sound = new GameObject("SoundManager", typeof(SoundManager));
        SoundManager soundManager = sound.GetComponent<SoundManager>();
        // Two AudioSources on one object, one for music and one for effects; Show lists every
        // playing source by the name of its clip.
        soundManager.musicSource = sound.AddComponent<AudioSource>();
        soundManager.efxSource = sound.AddComponent<AudioSource>();
        soundManager.musicSource.clip = new AudioClip { name = "music" };
        soundManager.buttonClip = new AudioClip { name = "button" };
        soundManager.putShapeClicp = new AudioClip { name = "putShape" };
        soundManager.levelCompleteClip = new AudioClip { name = "levelComplete" };
        soundManager.tipClip = new AudioClip { name = "tip" };
        soundManager.buyClip = new AudioClip { name = "buy" };
        SceneSwitch sceneSwitch = new GameObject("SceneSwitch", typeof(SceneSwitch)).GetComponent<SceneSwitch>();
        sceneSwitch.m_RootCanvas = canvas.GetComponent<Canvas>();
        sceneSwitch.m_HomePanelPrefab = home;
        sceneSwitch.m_LevelPanelPrefab = level;
        sceneSwitch.m_GamePanelPrefab = game;
        // The home panel is also the start panel, so the first screen is home.
        sceneSwitch.m_StartPanelPrefab = home;
        new GameObject("Loader", typeof(Loader)).GetComponent<Loader>().gameManager = gameManager.GetComponent<GameManager>();
    }

    /// <summary>
    /// Builds a slash-separated path from the root down, for example "Canvas/Home/Classic".
    /// </summary>
    static string PathOf(Transform t) => t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;

    /// <summary>
    /// Prints one line for each active object and then walks its children depth first; an inactive
    /// object returns before the loop, so its whole subtree is left out even if its children are
    /// active.
    /// </summary>
    static void Show(Transform t)
    {
        if (!t.gameObject.activeSelf)
            return;
        string line = PathOf(t);
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled)
            line += " \"" + text.text + "\"";
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null)
            line += " <" + image.sprite.name + ">";
        Selectable selectable = t.GetComponent<Selectable>();
        if (selectable is Toggle toggle)
            line += (toggle.isOn ? " [on] " : " [off] ") + toggle.colors.normalColor;
        else if (selectable != null && !selectable.interactable)
            line += " (not clickable)";
        SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
        if (sprite != null)
            line += string.Format(CultureInfo.InvariantCulture, " @({0:0.00}, {1:0.00})", t.position.x, t.position.y);
        Camera camera = t.GetComponent<Camera>();
        if (camera != null)
            line += " size " + camera.orthographicSize.ToString("0.0#", CultureInfo.InvariantCulture);
        foreach (AudioSource audio in t.GetComponents<AudioSource>().Where(a => a.isPlaying))
            line += " playing " + audio.clip.name;
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i));
    }

    /// <summary>
    /// The newest active T whose name, or shown text, is NAME; "Parent/NAME" also asks for an ancestor of that name.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        // Splits at the last slash: "A/B/Close" gives the ancestor "A/B" and the name "Close".
        string ancestor = name.Contains('/') ? name.Substring(0, name.LastIndexOf('/')) : null;
        name = name.Substring(name.LastIndexOf('/') + 1);
        return Engine.objects.Reverse().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c =>
        {
            if (c == null)
                return false;
            // The first Text among the component's own object and its children, which for a button
            // made by Button is its label.
            Text label = c.GetComponentsInChildren<Text>().FirstOrDefault();
            bool named = c.gameObject.name == name || (label != null && label.enabled && label.text == name);
            // The ancestor has to appear as a whole path segment with a slash on each side;
            // because PathOf puts no slash before the root's name, a root-level object such as
            // Canvas can't be used as the ancestor.
            return named && (ancestor == null || PathOf(c.transform).Contains("/" + ancestor + "/"));
        });
    }

    /// <summary>
    /// One finger with id 0, in the given phase, for a single frame.
    /// </summary>
    static Touch[] Finger(float x, float y, TouchPhase phase) => new[] { new Touch { fingerId = 0, position = new Vector2(x, y), phase = phase } };

    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads the same under any system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Main()
    {
        BuildScene();
        // Runs a tenth of a second of frames so start-up finishes before the first command is
        // read.
        Engine.Run(0.1f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Extra spaces are ignored, and a blank line is skipped without being echoed.
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
                continue;
            // Echoing each command ahead of its output makes the output read as a transcript.
            Console.WriteLine("> " + line);
            switch (a[0])
            {
                case "click":
                    Button button = Find<Button>(a[1]);
                    // A button that exists but isn't interactable gets the same message as a
                    // missing one.
                    if (button != null && button.interactable)
                        button.onClick.Invoke();
                    else
                        Console.WriteLine("no clickable button " + a[1]);
                    break;
                case "toggle":
                    Toggle toggle = Find<Toggle>(a[1]);
                    if (toggle != null)
                        toggle.isOn = !toggle.isOn;
                    else
                        Console.WriteLine("no toggle " + a[1]);
                    break;
                case "drag":
                    // Sends a Began frame, then eight Moved frames, then an Ended frame; from (0,
                    // 0) to (80, 40) the Moved points go (10, 5), (20, 10) and so on up to (80,
                    // 40), so the last move already reaches the end point.
                    float x1 = F(a[1]), y1 = F(a[2]), x2 = F(a[3]), y2 = F(a[4]);
                    Engine.Frame(Finger(x1, y1, TouchPhase.Began));
                    for (int i = 1; i <= 8; i++)
                        Engine.Frame(Finger(x1 + (x2 - x1) * i / 8, y1 + (y2 - y1) * i / 8, TouchPhase.Moved));
                    Engine.Frame(Finger(x2, y2, TouchPhase.Ended));
                    break;
                case "touch":
                    // A tap takes two frames at one point: Began, then Ended.
                    Engine.Frame(Finger(F(a[1]), F(a[2]), TouchPhase.Began));
                    Engine.Frame(Finger(F(a[1]), F(a[2]), TouchPhase.Ended));
                    break;
                case "key":
                    // One frame with no touches and the named key, parsed from its KeyCode name.
                    Engine.Frame(null, Enum.Parse<KeyCode>(a[1]));
                    break;
                case "scroll":
                    LoopScrollRect list = Find<LoopScrollRect>(a[1]);
                    // Shifts the list's content by dx, dy, as a scroll gesture would, so the list
                    // brings new cells into view.
                    list.content.anchoredPosition += new Vector2(F(a[2]), F(a[3]));
                    break;
                case "wait":
                    Engine.Run(F(a[1]));
                    break;
                case "show":
                    // Walks every root object; the inactive prefabs and Resources roots print
                    // nothing.
                    foreach (GameObject go in Engine.objects.Where(g => g.transform.parent == null).ToArray())
                        Show(go.transform);
                    Console.WriteLine("GUI: " + GUI.lastLabel);
                    break;
                default:
                    Console.WriteLine("unknown command " + a[0]);
                    break;
            }
        }
    }
}

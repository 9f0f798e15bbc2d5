// The game's one scene, built in code as the editor would have saved it; art is blank, named
// sprites. Registered as "Game" and as "Menu": the menu is this scene's Menu state.
using System;
using System.Collections.Generic;
using LANRIDOR;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using State = LANRIDOR.GameManager.GameState;

public static class GameScene
{
    /// <summary>
    /// Both names run the same Build, so loading either one gives the same hierarchy. Host stores
    /// builders in a dictionary by name, so registering a name a second time replaces the first
    /// builder.
    /// </summary>
    public static void Register()
    {
        Host.Register("Game", Build);
        Host.Register("Menu", Build);
    }

    /// <summary>
    /// Host.Load runs this with its building flag set, so no Awake, OnEnable or Start reaches a
    /// component while its fields are still being wired. When it returns, Load syncs the roots, and
    /// only objects active in the hierarchy wake. Pages made with Node(..., false) stay asleep
    /// until something activates them.
    /// </summary>
    static void Build()
    {
        GameObject mainCamera = new GameObject("Main Camera");
        GameObject canvas = new GameObject("Canvas");
        Transform root = canvas.transform;
        // All four controllers sit on the canvas. MissionManager gets no field here because its
        // Instance finds it with FindObjectOfType.
        GameManager gm = canvas.AddComponent<GameManager>();
        UIController ui = canvas.AddComponent<UIController>();
        VideoController vc = canvas.AddComponent<VideoController>();
        canvas.AddComponent<MissionManager>();
        gm.cameraMain = mainCamera.AddComponent<Camera>();
        gm.cameraAudioListener = mainCamera.AddComponent<AudioListener>();

        GameObject playerObject = Node("Player", root);
        Player player = playerObject.AddComponent<Player>();
        // This array is paired index by index with titles further down: MakeVideoAbility is shown
        // as EDITING and ThemeAbility as TRENDS.
        StatAbility[] stats = { playerObject.AddComponent<MakeVideoAbility>(), playerObject.AddComponent<CharismaAbility>(),
            playerObject.AddComponent<ShockAbility>(), playerObject.AddComponent<AdvertismentAbility>(), playerObject.AddComponent<ThemeAbility>() };
        // Adds one ThemeKnowledgeAbility for each VideoTheme value except Shock. Its PlayerPrefs
        // key includes the theme, so each one keeps a separate level. Setting theme right after
        // AddComponent works because nothing wakes during the build.
        foreach (VideoTheme theme in Enum.GetValues(typeof(VideoTheme)))
            if (theme != VideoTheme.Shock)
                playerObject.AddComponent<ThemeKnowledgeAbility>().theme = theme;
        ItemAbility cameraItem = playerObject.AddComponent<ItemAbility>();
        cameraItem.emptyAtZeroLevel = true;
        // Four sprites cover levels 0 to 3. At level 0, emptyAtZeroLevel makes ItemBar hide the
        // image. At level 3 all three camera prices are paid and StudioCamera shows.
        cameraItem.items = new[] { new Sprite("NoCamera"), new Sprite("Webcam"), new Sprite("Camcorder"), new Sprite("StudioCamera") };
        // This runs only after every ability above is added, so the array holds the five stats,
        // the theme knowledge entries and the camera item.
        player.abilities = playerObject.GetComponentsInChildren<Ability>(true);
        player.items = new List<ItemAbility> { cameraItem };

        // Only the two music sources play on awake; the effect sources wait to be played.
        gm.music = Sound("Music", root, true);
        gm.gameMusic = Sound("GameMusic", root, true);
        gm.soundEffects = Sound("Effects", root, false);
        Sound("Click", root, false);
        vc.banSound = Sound("Ban", root, false);
        vc.publishSound = Sound("Publish", root, false);
        gm.menuStates = new[] { State.Menu };

        Transform menu = Node("Menu", root).transform;
        Label("VIDEO CHANNEL TYCOON", menu);
        Btn("PLAY", menu, gm, "SetGameState", "Game");

        Transform game = Node("Game", root, false).transform;
        Label("MONEY", game);
        // The object is named Money while its text starts as 0, so it keeps a stable name as the
        // amount changes.
        ui.moneyCounters = new[] { Label("0", game, "Money") };
        Label("SUBSCRIBERS", game);
        ui.subsCounters = new[] { Label("0", game, "Subscribers") };
        Label("PRESTIGE", game);
        ui.prestigeBar = FillBar("Prestige", game);
        ui.progressBar = FillBar("Progress", game);
        // The icon is a child of the progress bar, so hiding the bar on the next line hides the
        // icon with it.
        ui.progressBarIcon = Img("ProgressIcon", ui.progressBar.transform, null);
        ui.progressBar.gameObject.SetActive(false);
        ui.statsUpgrades = new StatUpgrade[0];
        Btn("VIDEO", game, gm, "SetGameState", "Video");
        ui.channelButton = Btn("CHANNEL", game, gm, "SetGameState", State.Channel).transform;
        Btn("SKILLS", game, gm, "SetGameState", "Skills");
        Btn("SHOP", game, gm, "ButtonShop", true);
        Btn("PAUSE", game, gm, "ButtonPause", true);
        Btn("MAP", game, gm, "ButtonMap", true);
        Button newViews = Btn("NEW VIEWS", game, vc, "GetAdditionalMoney");
        vc.additionalViewsButton = newViews.gameObject;
        // The text found here is the label child that Btn made, so it reads NEW VIEWS until
        // changed. The button starts hidden.
        vc.additionalViewsText = newViews.GetComponentInChildren<Text>(true);
        newViews.gameObject.SetActive(false);

        Transform tutorialPanel = Node("Tutorial", root, false).transform;
        Tutorial tutorial = tutorialPanel.gameObject.AddComponent<Tutorial>();
        tutorial.panels = new[] { Label("PICK TWO TOPICS FOR A VIDEO", tutorialPanel).gameObject,
            Label("PUBLISH IT FOR VIEWS AND SUBSCRIBERS", tutorialPanel).gameObject, Label("SPEND MONEY ON SKILLS AND ITEMS", tutorialPanel).gameObject };
        tutorial.typesWhiteList = new List<string>();
        Btn("NEXT", tutorialPanel, tutorial, "NextPanel");

        Transform video = Node("Video", root, false).transform;
        CaptureVideoScreen capture = video.gameObject.AddComponent<CaptureVideoScreen>();
        Label("TRENDS", video);
        // The three trend slots are built without a Button, so they only display. The loop then
        // flags each one as trending.
        capture.trending = new[] { Selecter("Trend1", video, false), Selecter("Trend2", video, false), Selecter("Trend3", video, false) };
        foreach (VideoThemeSelecter trend in capture.trending)
            trend.trending = true;
        VideoThemeSelecter topic = Selecter("Topic", Node("Topics", video).transform, true);
        // The label starts empty, and the host's show command prints nothing for it while its text
        // is empty.
        topic.textLabel = Label("", topic.transform, "Label");
        EventTrigger pointer = topic.gameObject.AddComponent<EventTrigger>();
        // The host's point and leave commands invoke these two lists, with true on enter and false
        // on exit. Typing "point Topic" finds the trigger by object name, because the first text
        // below it is this empty label.
        pointer.pointerEnter.Add(topic, "ShowLabel", true);
        pointer.pointerExit.Add(topic, "ShowLabel", false);
        capture.firstSelecter = topic;
        capture.videoPanelTarget = Node("NewVideo", video).transform;
        capture.editingBackground = Img("EditingBackground", video, new Sprite("EditingBackground"));
        capture.editingInfo = Label("EDITING YOUR VIDEO", capture.editingBackground.transform).transform;
        capture.videoPanelEditingTarget = Node("EditingVideo", video).transform;
        capture.doubleVideoViews = Label("DOUBLE VIEWS", video).gameObject;
        capture.doubleVideoViews.SetActive(false);
        Btn("BACK", video, gm, "SetGameState", State.Game);

        Transform channel = Node("Channel", root, false).transform;
        ChannelInfoScreen info = channel.gameObject.AddComponent<ChannelInfoScreen>();
        ChannelTopVideosScreen top = channel.gameObject.AddComponent<ChannelTopVideosScreen>();
        // The host's type command writes into this field and then raises onEndEdit, which reaches
        // ChangeName. The same child Text is also listed in channelNameTexts.
        InputField channelName = Add<InputField>("ChannelName", channel);
        channelName.textComponent = Label("", channelName.transform, "Text");
        channelName.onEndEdit.Add(info, "ChangeName");
        info.channelNameTexts = new[] { channelName.textComponent };
        Label("TOP TOPICS", channel);
        info.topThemesIcons = new[] { Selecter("Top1", channel, false), Selecter("Top2", channel, false), Selecter("Top3", channel, false) };
        Label("VIDEOS", channel);
        info.videosCountText = Label("0", channel, "VideosCount");
        top.videoPanelsTarget = Node("TopVideos", channel).transform;
        Btn("BACK", channel, gm, "SetGameState", State.Game);

        // Skills and Items share this root. The one ShopController collects inactive children too,
        // so it finds both the five skill entries and the camera entry.
        GameObject shop = Node("ShopRoot", root, false);
        shop.AddComponent<ShopController>();
        Transform skills = Node("Skills", shop.transform, false).transform;
        string[] titles = { "EDITING", "CHARISMA", "SHOCK", "ADVERTISEMENT", "TRENDS" };
        for (int i = 0; i < stats.Length; i++)
            Upgradable(titles[i], stats[i], FillBar("Level", skills), skills, 2, 20, 60, 150, 400);
        Btn("BACK", skills, gm, "SetGameState", "Game");
        Transform items = Node("Items", shop.transform, false).transform;
        ItemBar cameraBar = Add<ItemBar>("CameraArt", items);
        cameraBar.image = cameraBar.gameObject.AddComponent<Image>();
        cameraBar.itemAbility = cameraItem;
        // Three prices give levels 1 to 3, which index the four camera sprites without going past
        // the last one.
        Upgradable("CAMERA", cameraItem, cameraBar, items, 10, 100, 300);
        Btn("BACK", items, gm, "ButtonShop", false);

        Transform pause = Node("Pause", root, false).transform;
        Btn("RESUME", pause, gm, "ButtonPause", false);
        Btn("RESTART", pause, gm, "ButtonRestart");
        Btn("MENU", pause, gm, "ButtonMainMenu");

        Transform map = Node("Map", root, false).transform;
        gm.mapMarksContainer = Node("Marks", map).transform;
        Btn("BACK", map, gm, "ButtonMap", false);

        Transform win = Node("Win", root, false).transform;
        // Each of the three stars has a filled and an empty image; the empty one starts hidden.
        gm.starsEnabled = new GameObject[3];
        gm.starsDisabled = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            gm.starsEnabled[i] = Img("Star", win, new Sprite("Star")).gameObject;
            gm.starsDisabled[i] = Img("NoStar", win, new Sprite("NoStar")).gameObject;
            gm.starsDisabled[i].SetActive(false);
        }
        Btn("NEXT", win, gm, "ButtonNextLevel");

        Transform lose = Node("Lose", root, false).transform;
        Label("YOU LOST", lose);
        Btn("RESURRECT", lose, gm, "Resurrect");

        // Loading is built active, unlike the other overlays.
        gm.loadingPanel = Node("Loading", root);
        Label("LOADING...", gm.loadingPanel.transform);
        gm.noMoneyPanel = Node("NoMoney", root, false);
        Label("NOT ENOUGH MONEY", gm.noMoneyPanel.transform);
        gm.noMoneyPanel.AddComponent<NoMoneyReward>().rewardText = Label("", gm.noMoneyPanel.transform, "Reward");
        // CLOSE targets the panel's own GameObject, so a tap calls SetActive(false) on it
        // directly.
        Btn("CLOSE", gm.noMoneyPanel.transform, gm.noMoneyPanel, "SetActive", false);
        gm.infoText = Label("", root, "Info");
        // Alpha 0 keeps the info text invisible until its color is raised, and the host's show
        // command skips it meanwhile.
        gm.infoText.color = new Color(1, 1, 1, 0);
        ui.fadeScreen = Img("Fade", root, null);
        // The fade image is fully transparent black. With no sprite it is not printed by show
        // either.
        ui.fadeScreen.color = new Color(0, 0, 0, 0);

        // There is one entry per GameState. Skills and Shop both list ShopRoot before their own
        // page, so either state names the shared parent together with just one of its two
        // children.
        gm.panels = new[] { Panel(State.Menu, menu), Panel(State.Game, game), Panel(State.Tutorial, tutorialPanel), Panel(State.Video, video),
            Panel(State.Channel, channel), Panel(State.Skills, shop.transform, skills), Panel(State.Shop, shop.transform, items),
            Panel(State.Pause, pause), Panel(State.Map, map), Panel(State.Win, win), Panel(State.Lose, lose) };

        vc.videos = new List<Video>();
        vc.emptyThemeSprite = new Sprite("Empty");
        vc.unknownThemeSprite = new Sprite("Unknown");
        vc.themeLabelContainer = Node("Labels", root).transform;
        // Host.Prefab takes the theme label template out of the scene right after it is created,
        // so it gets no messages and is not found. Its text child is added afterwards and stays
        // under it.
        vc.themeLabel = new GameObject("ThemeLabel");
        Host.Prefab(vc.themeLabel);
        Label("", vc.themeLabel.transform, "Text");
        GameObject[] statusButtons;
        // The status buttons come back through out because the panel's buttons list exists only
        // after Validate runs below.
        vc.videoPanelPrefab = VideoPanelPrefab(out statusButtons);

        // The two loops after this read vc.themes and the prefab's buttons list, so they must come
        // after Validate. Validate covers inactive parts of the canvas and also the prefab, even
        // though the prefab is out of the scene.
        Host.Validate(canvas);
        Host.Validate(vc.videoPanelPrefab.gameObject);
        foreach (VideoController.VideoThemeContainer container in vc.themes)
            container.sprite = new Sprite(container.name);
        // Buttons are paired by index, so the buttons list must hold one entry per VideoStatus in
        // the same order as names.
        for (int i = 0; i < statusButtons.Length; i++)
            vc.videoPanelPrefab.buttons[i].button = statusButtons[i];
    }

    /// <summary>
    /// Builds the video panel template. It leaves the scene at its second line, so nothing on it
    /// wakes or is found while it remains a template.
    /// </summary>
    static VideoPanel VideoPanelPrefab(out GameObject[] statusButtons)
    {
        GameObject prefab = new GameObject("VideoPanel");
        Host.Prefab(prefab);
        Transform t = prefab.transform;
        VideoPanel panel = prefab.AddComponent<VideoPanel>();
        panel.video = new Video();
        panel.buttons = new List<VideoPanel.VideoStatusButton>();
        panel.nameText = Add<InputField>("VideoName", t);
        panel.nameText.textComponent = Label("", panel.nameText.transform, "Text");
        panel.nameText.onEndEdit.Add(panel, "ChangeName");
        panel.themeImages = new[] { Selecter("Topic1", t, true), Selecter("Topic2", t, true) };
        // One button a VideoStatus, in its order; OnValidate makes the list that holds them.
        string[] names = { "CREATE", "EDITING", "PUBLISH", "PUBLISHED", "BANNED" };
        statusButtons = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            Button status = Add<Button>(names[i], t);
            status.onClick.Add(panel, "Action");
            statusButtons[i] = status.gameObject;
        }
        // The progress image goes under the EDITING button, found by casting VideoStatus.Editing
        // to an index. This works only while names follows the enum's order.
        panel.progressImage = Img("Progress", statusButtons[(int)VideoStatus.Editing].transform, new Sprite("EditingProgress"));
        panel.buttonText = Label("", t, "ButtonText");
        panel.blockedButton = Label("PICK TWO TOPICS", t).gameObject;
        // The instance listener is added before the static Unban, so when listeners run in order,
        // SetUnbanTarget sets the target first.
        Button unban = Btn("UNBAN", t, panel, "SetUnbanTarget");
        unban.onClick.AddStatic(typeof(VideoPanel), "Unban");
        panel.bannedButton = unban.gameObject;
        panel.viewsText = Label("", t, "Views");
        panel.subscribersText = Label("", t, "Subscribers");
        return panel;
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        GameObject node = new GameObject(name);
        node.transform.parent = parent;
        // The node is parented before SetActive, so a node made inactive also keeps its whole
        // subtree inactive in the hierarchy.
        node.SetActive(active);
        return node;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new()
    {
        return Node(name, parent).AddComponent<T>();
    }

    static Text Label(string text, Transform parent, string name = null)
    {
        // With no name, the text doubles as the object's name. Label("MONEY", game) makes an
        // object named MONEY, while Label("0", game, "Money") makes one named Money that shows 0.
        Text label = Add<Text>(name ?? text, parent);
        label.text = text;
        return label;
    }

    static Image Img(string name, Transform parent, Sprite sprite)
    {
        Image image = Add<Image>(name, parent);
        image.sprite = sprite;
        return image;
    }

    /// <summary>
    /// The button object and its child label share the label text, so the host's tap command can
    /// find the button by either one.
    /// </summary>
    static Button Btn(string label, Transform parent, Object target, string method, params object[] arguments)
    {
        Button button = Add<Button>(label, parent);
        Label(label, button.transform);
        button.onClick.Add(target, method, arguments);
        return button;
    }

    static AudioSource Sound(string name, Transform parent, bool playOnAwake)
    {
        AudioSource source = Add<AudioSource>(name, parent);
        source.playOnAwake = playOnAwake;
        return source;
    }

    static StatBar FillBar(string name, Transform parent)
    {
        StatBar bar = Add<StatBar>(name, parent);
        // The fill sprite is named after the bar, so Prestige gives PrestigeBar. FillRaw(0) sets
        // the target and the image together, so the bar does not ease in from another value.
        bar.fillImage = Img("Fill", bar.transform, new Sprite(name + "Bar"));
        bar.FillRaw(0);
        return bar;
    }

    static VideoThemeSelecter Selecter(string name, Transform parent, bool tapable)
    {
        VideoThemeSelecter selecter = Add<VideoThemeSelecter>(name, parent);
        selecter.image = selecter.gameObject.AddComponent<Image>();
        selecter.outline = selecter.gameObject.AddComponent<Outline>();
        // Only tapable selecters get a Button wired to Tap; the others only display.
        if (tapable)
            selecter.gameObject.AddComponent<Button>().onClick.Add(selecter, "Tap");
        return selecter;
    }

    static void Upgradable(string title, Ability ability, Bar bar, Transform parent, params int[] prices)
    {
        // The entry is named by its title, and its label, price text and BUY button hang under it.
        // The bar passed in is moved under it too.
        UpgradableAbility entry = Add<UpgradableAbility>(title, parent);
        Label(title, entry.transform);
        entry.ability = ability;
        entry.levelsPrices = prices;
        bar.transform.parent = entry.transform;
        entry.bar = bar;
        entry.priceText = Label("", entry.transform, "Price");
        entry.buyButton = Btn("BUY " + title, entry.transform, entry, "Upgrade").gameObject;
    }

    static GameManager.Panel Panel(State state, params Transform[] objects)
    {
        GameManager.Panel panel = new GameManager.Panel();
        panel.state = state;
        // ConvertAll maps each transform to its GameObject and keeps the given order.
        panel.gameObjects = Array.ConvertAll(objects, o => o.gameObject);
        return panel;
    }
}

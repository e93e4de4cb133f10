/*
 * Builds the whole scene in code before play starts: a camera carrying the effects, one object per
 * manager script, backdrop renderers, templates kept out of the live scene, and a UI tree under
 * Canvas whose buttons call the managers directly. Managers are made first so that listeners and
 * lambdas can capture them. Their fields are filled in at the end, once every object they point at
 * exists. Host.Launch calls Build before Engine.Play, and the engine sends Awake only in play
 * mode, so every reference is set before any Awake or Start reads it.
 */
using System;
using System.Collections.Generic;
using Kino;
using MK.Glow;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's Unity scene holds: objects, inspector values, button wiring,
/// templates (prefabs) and blank placeholder art. Screen 1080x1920, camera 16 world units high.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Root of every UI object; Host walks it depth first to list what is shown and what can be
    /// pressed, so UI built outside it never reaches the host.
    /// </summary>
    public static GameObject Canvas { get; private set; }

    public static void Build()
    {
        // Host.Touch places fingers from these values: x 540, with y 1440 for the upper half and y
        // 480 for the lower.
        Screen.width = 1080;
        Screen.height = 1920;

        GameObject camObject = Make("Main Camera");
        camObject.tag = "MainCamera";
        camObject.transform.position = new Vector3(0, 0, -10);
        Camera cam = camObject.AddComponent<Camera>();
        // Half-height 8 gives 16 units of height; at 1080 by 1920 the view is 16 * 1080 / 1920 = 9
        // units wide, so x runs from -4.5 to 4.5, and templates at x 15 lie out of view.
        cam.orthographicSize = 8;
        // Host.Show reads these back: DigitalGlitch intensity above 0 shows as glitch, MKGlowFree
        // inner intensity above 0 as super jump glow, and this Animator's ToGlow bool as glow.
        camObject.AddComponent<DigitalGlitch>();
        camObject.AddComponent<AnalogGlitch>();
        camObject.AddComponent<MKGlowFree>();
        Animator camAnimator = camObject.AddComponent<Animator>();
        Make("EventSystem").AddComponent<EventSystem>();

        // Managers, in the order they wake: SceneManager and ScoreCounter before the two shops.
        SceneManager sceneManager = Make("SceneManager").AddComponent<SceneManager>();
        ScoreCounter scoreCounter = Make("ScoreCounter").AddComponent<ScoreCounter>();
        CharSelection charSelection = Make("CharSelection").AddComponent<CharSelection>();
        ThemeManager themeManager = Make("ThemeManager").AddComponent<ThemeManager>();
        GameStateManager gameState = Make("GameStateManager").AddComponent<GameStateManager>();
        Spawner spawner = Make("Spawner").AddComponent<Spawner>();
        SuperJump superJump = Make("SuperJump").AddComponent<SuperJump>();
        Tutorial tutorial = Make("Tutorial").AddComponent<Tutorial>();
        GameObject audio = Make("AudioController");
        AudioController audioController = audio.AddComponent<AudioController>();
        Make("AdManager").AddComponent<AdManager>();
        Make("Restarter").AddComponent<Restarter>();

        // World
        GameObject backgrounds = Make("Backgrounds");
        // Backdrop renderers start with no sprite and are handed to ThemeManager below.
        SpriteRenderer upperBackground = Renderer(Make("UpperBackground", backgrounds));
        SpriteRenderer lowerBackground = Renderer(Make("LowerBackground", backgrounds));
        SpriteRenderer lowerTree1 = Renderer(Make("LowerTree1", backgrounds));
        SpriteRenderer lowerTree2 = Renderer(Make("LowerTree2", backgrounds));
        GameObject sceneObject = Make("Scene");

        // Templates
        GameObject ground = Prefab("Ground");
        // Two segments laid end to end: i = 0 sits at x 0 and i = 1 at x 24.96, exactly one
        // collider width on, so together they cover 49.92 units with no gap.
        for (int i = 0; i < 2; i++)
        {
            GameObject segment = Make("Ground" + (i + 1), ground);
            // Host.Show looks for this lowercase ground tag when it reports the ground sprite's
            // name.
            segment.tag = "ground";
            segment.transform.localPosition = new Vector3(24.96f * i, 0, 0);
            Renderer(segment);
            segment.AddComponent<BoxCollider2D>().size = new Vector2(24.96f, 0.5f);
        }
        GameObject particles = Prefab("SuperJumpParticles");
        particles.AddComponent<ParticleSystem>();

        AudioClip jump = new AudioClip("jump"), landing = new AudioClip("landing");
        // After the type come cost, cash modifier, speed modifier and extra life; Red costs 0,
        // while Rainbow costs 100, pays 3 times the cash and runs at 1.25 times the speed.
        List<Character> characters = new List<Character>
        {
            Runners(CharType.Red, 0, 1, 1f, false, "Where every run begins.", jump, landing),
            Runners(CharType.Yellow, 30, 2, 1f, false, "Earns double cash.", jump, landing),
            Runners(CharType.Pizzi, 60, 1, 1f, true, "Gets one extra life a run.", jump, landing),
            Runners(CharType.Rainbow, 100, 3, 1.25f, false, "Faster, and earns triple cash.", jump, landing)
        };

        // Arguments are name, tag, y and body size: walkers sit in the upper lane at y 0.65 and
        // spinners in the lower at -0.65, the runners' heights, while flyers sit higher at y 3.
        // Host.Show lists enemies by these three tags.
        GameObject walker = Enemy("Walker", "Walker", 0.65f, 0.8f);
        GameObject flyer = Enemy("Flyer", "bee", 3f, 0.6f);
        GameObject spinner = Enemy("Spinner", "Enemy", -0.65f, 0.8f);
        // One template serves both shops as UiPrefab: a picture, a description and a button that
        // has no label and no listener here.
        GameObject entry = Prefab("ShopEntry");
        Make("Image", entry).AddComponent<Image>();
        Make("Description", entry).AddComponent<Text>();
        Button(entry, "Button", "", null);

        // Screens
        Canvas = Make("Canvas");
        GameObject cashObject = Make("Cash", Canvas);
        Text cashText = Label(cashObject, "CashText", "");
        Text animationText = Label(cashObject, "CashOutText", "");
        animationText.gameObject.AddComponent<ScoreAnimation>();
        // When this Animator's CashOut bool turns true, the controller's events send AddCash and
        // then ReduceCash to the components on CashOutText.
        RuntimeAnimatorController cashOut = new RuntimeAnimatorController("CashOut");
        cashOut.events["CashOut"] = new[] { "AddCash", "ReduceCash" };
        animationText.gameObject.AddComponent<Animator>().runtimeAnimatorController = cashOut;

        GameObject mainMenu = Make("MainMenu", Canvas);
        // The component and its HighScore label are wired in one line; the reset button below
        // fetches that same component with GetComponent.
        mainMenu.AddComponent<MenuScoreUpdate>().highScoreText = Label(mainMenu, "HighScore", "");
        Button(mainMenu, "Play", "Play", gameState.StartGame);
        Button(mainMenu, "Characters", "Characters", charSelection.OpenFromMainMenu);
        Button(mainMenu, "ResetHighScore", "Reset high score", mainMenu.GetComponent<MenuScoreUpdate>().Reset);

        // Game starts inactive, so its texts and buttons stay out of Host.Show and cannot be
        // pressed until something activates it; the same holds for every panel made with false.
        GameObject game = Make("Game", Canvas, false);
        GameObject scores = Make("Scores", game);
        Label(scores, "ScoreLabel", "Score");
        Text scoreText = Label(scores, "ScoreText", "0");
        Label(scores, "BestLabel", "Best");
        Text highScoreText = Label(scores, "HighScoreText", "0");
        // Pause and Resume both call OnPlayPause, so that one method switches between paused and
        // running.
        GameObject pauseButton = Button(game, "Pause", "Pause", gameState.OnPlayPause).gameObject;
        GameObject pauseMenu = Make("PauseMenu", game, false);
        Label(pauseMenu, "Paused", "Paused");
        Button(pauseMenu, "Resume", "Resume", gameState.OnPlayPause);
        Slider slider = Make("SuperJumpMeter", game).AddComponent<Slider>();
        GameObject availableText = Label(game, "SuperJumpAvailable", "Super jump: hold a second tap").gameObject;
        AudioSource music = audio.AddComponent<AudioSource>(), sounds = audio.AddComponent<AudioSource>();
        // The SoundOn button runs soundOff and the SoundOff button runs soundOn. Pressing SoundOn
        // mutes both sources; UpdateButtonObjects then sees both muted, hides SoundOn and shows
        // SoundOff, whose press unmutes them and swaps the buttons back.
        UnityAction soundOff = () => { music.mute = true; sounds.mute = true; audioController.UpdateButtonObjects(); };
        UnityAction soundOn = () => { music.mute = false; sounds.mute = false; audioController.UpdateButtonObjects(); };
        GameObject soundOnButton = Button(game, "SoundOn", "Sound on", soundOff).gameObject;
        GameObject soundOffButton = Button(game, "SoundOff", "Sound off", soundOn).gameObject;

        GameObject gameOver = Make("GameOver", Canvas, false);
        Text gameOverScore = Label(gameOver, "GameOverScore", "");
        Button(gameOver, "Retry", "Retry", gameState.StartGame);
        Button(gameOver, "Characters", "Characters", charSelection.OpenFromGameOver);

        GameObject extraLife = Make("ExtraLifePanel", Canvas, false);
        Label(extraLife, "Text", "You have an extra life");
        // Each panel button hides its own panel first, then hands over to GameStateManager.
        Button(extraLife, "UseExtraLife", "Use extra life", () => { extraLife.SetActive(false); gameState.Resurrect(); });
        GameObject watchVideo = Make("WatchVideoPanel", Canvas, false);
        Label(watchVideo, "Text", "Watch a video to go on?");
        Button(watchVideo, "NoThanks", "No thanks", () => { watchVideo.SetActive(false); gameState.GameOver(); });

        GameObject tutorialObject = Make("TutorialScreen", Canvas, false);
        List<GameObject> toolTips = new List<GameObject>();
        // Each tip gets an inactive ToolTip with a Text child; the list keeps the tips' order for
        // Tutorial.
        foreach (string tip in new[] { "Tap a half of the screen: its runner jumps", "Tap the same half again: double jump", "Hold the second tap: super jump" })
        {
            toolTips.Add(Make("ToolTip", tutorialObject, false));
            Label(toolTips[toolTips.Count - 1], "Text", tip);
        }

        GameObject customization = Make("Customization", Canvas, false);
        // Both panels have one shape, Selected text, Preview image and Entries parent; the
        // character parts go to CharSelection and the theme parts to ThemeManager.
        GameObject charPanel = Make("CharSelectPanel", customization);
        Text customizeCharText = Label(charPanel, "Selected", "");
        Image customizeCharImage = Make("Preview", charPanel).AddComponent<Image>();
        GameObject charEntries = Make("Entries", charPanel);
        GameObject themePanel = Make("ThemePanel", customization);
        Text customizeThemeText = Label(themePanel, "Selected", "");
        Image customizeThemeImage = Make("Preview", themePanel).AddComponent<Image>();
        GameObject themeEntries = Make("Entries", themePanel);
        Button(customization, "Back", "Back", charSelection.Back);

        GameObject social = Make("Social", Canvas);
        Button(social, "Review", "Rate the game", gameState.OpenReview);
        Button(social, "Website", "Website", () => gameState.OpenUrl("https://example.com/"));

        // Inspector values
        sceneManager.deathClip = new AudioClip("death");
        sceneManager.SceneObject = sceneObject;
        sceneManager.groundPrefab = ground;
        sceneManager.PlayerJumpForce = 7;
        sceneManager.DoubleJumpForce = 6;
        sceneManager.DoubleJumpGravity = 0.5f;
        sceneManager.ParticleSystemPrefab = particles;

        scoreCounter.scoreText = scoreText;
        scoreCounter.cashText = cashText;
        scoreCounter.HighScoreText = highScoreText;

        charSelection.characters = characters;
        charSelection.CustomizationGameObject = customization;
        charSelection.mainMenuObject = mainMenu;
        charSelection.GameOverObject = gameOver;
        charSelection.CharSelectPanel = charPanel;
        charSelection.SocialObject = social;
        charSelection.UiPrefab = entry;
        charSelection.UiParent = charEntries;
        charSelection.CustomizeCharText = customizeCharText;
        charSelection.CustomizeCharImage = customizeCharImage;

        // Underworld is free and has no glow; Wonderland costs 50 and sets GlowEffect, which in
        // Theme() also picks its lighter background tint.
        themeManager.themes = new List<Theme> { Theme(ThemeType.Underworld, 0, false), Theme(ThemeType.Wonderland, 50, true) };
        themeManager.GroundPrefab = ground;
        themeManager.WalkerPrefab = walker;
        // SpinnerPrefab takes the spinner template's SpriteRenderer, not the GameObject that
        // walker and flyer pass.
        themeManager.SpinnerPrefab = spinner.GetComponent<SpriteRenderer>();
        themeManager.FlyerPrefab = flyer;
        themeManager.LowerTree1Prefab = lowerTree1;
        themeManager.LowerTree2Prefab = lowerTree2;
        themeManager.UpperBackground = upperBackground;
        themeManager.LowerBackground = lowerBackground;
        themeManager.UiPrefab = entry;
        themeManager.UiParent = themeEntries;
        themeManager.CustomizeThemeText = customizeThemeText;
        themeManager.CustomizeThemeImage = customizeThemeImage;

        gameState.deathMusic = new AudioClip("death music");
        gameState.playClip = new AudioClip("play music");
        gameState.menuClip = new AudioClip("menu music");
        gameState.AnimationText = animationText;
        gameState.ScoresObject = scores;
        gameState.PauseMenuObject = pauseMenu;
        gameState.PauseBtnObject = pauseButton;
        gameState.GameOverObject = gameOver;
        gameState.SceneObject = sceneObject;
        gameState.CashObject = cashObject;
        gameState.GameOverScoreText = gameOverScore;
        gameState.SocialObject = social;
        gameState.cam = cam;
        gameState.MainMenu = mainMenu;
        gameState.Game = game;
        // Linear from (0, 0) to (1, 1): Evaluate(t) returns t clamped to 0..1, so 0.25 gives 0.25
        // and 1.5 gives 1.
        gameState.animCurve = AnimationCurve.Linear(0, 0, 1, 1);
        gameState.WatchVideoPanel = watchVideo;
        gameState.ExtraLifePanel = extraLife;

        // Pools: a lane spawns at most every 0.7 s and an enemy crosses in at most 7.5 s.
        spawner.UpperEnemiesPrefabs = new List<GameObject>();
        spawner.LowerEnemiesPrefabs = new List<GameObject>();
        // Six rounds give each list 12 entries: upper alternates walker and flyer, lower holds
        // spinner 12 times, and every entry refers to the same template object.
        for (int i = 0; i < 6; i++)
        {
            spawner.UpperEnemiesPrefabs.AddRange(new[] { walker, flyer });
            spawner.LowerEnemiesPrefabs.AddRange(new[] { spinner, spinner });
        }

        superJump.slider = slider;
        superJump.AvailableText = availableText;
        superJump.CamAnimator = camAnimator;

        tutorial.TutorialObject = tutorialObject;
        tutorial.ToolTips = toolTips;

        audioController.musicSource = music;
        audioController.soundSource = sounds;
        audioController.soundOnButton = soundOnButton;
        audioController.soundOffButton = soundOffButton;
    }

    /// <summary>
    /// Parenting keeps local values (worldPositionStays false), so positions set later, such as the
    /// ground segments', are relative to the parent; active state is set last.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Engine.MakePrefab drops the object from the scene's roots, so it and its children never wake
    /// or update; only copies made from it run.
    /// </summary>
    private static GameObject Prefab(string name)
    {
        GameObject go = Make(name);
        Engine.MakePrefab(go);
        return go;
    }

    /// <summary>
    /// With no sprite name the renderer stays blank; a name makes a placeholder Sprite carrying
    /// only that name.
    /// </summary>
    private static SpriteRenderer Renderer(GameObject go, string sprite = null)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite == null ? null : new Sprite(sprite);
        return renderer;
    }

    private static Text Label(GameObject parent, string name, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The label lives on a child named Text, which Host reads through GetComponentInChildren and
    /// leaves out as loose text; a null onClick leaves the button without a listener.
    /// </summary>
    private static Button Button(GameObject parent, string name, string label, UnityAction onClick)
    {
        GameObject go = Make(name, parent);
        Button button = go.AddComponent<Button>();
        Label(go, "Text", label);
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    /// <summary>
    /// One template per character, named after the enum value (CharType.Red gives Red, with sprite
    /// Red runner), holds both runners.
    /// </summary>
    private static Character Runners(CharType type, int cost, int cashModifier, float speedModifier, bool extraLife, string description, AudioClip jump, AudioClip landing)
    {
        GameObject pair = Prefab(type.ToString());
        Character character = pair.AddComponent<Character>();
        character.type = type;
        character.cost = cost;
        character.sprite = new Sprite(type + " runner");
        character.cashModifier = cashModifier;
        character.speedModifier = speedModifier;
        character.extraLife = extraLife;
        character.description = description;
        foreach (bool lower in new[] { false, true })
        {
            GameObject runner = Make(lower ? "LowerRunner" : "UpperRunner", pair);
            runner.tag = "Player";
            // Upper runner at local y 0.65 and lower at -0.65, the walker and spinner heights;
            // isLowerPlayer tells the two PlayerMovers apart, and Host.Show labels them by it.
            runner.transform.localPosition = new Vector3(0, lower ? -0.65f : 0.65f, 0);
            Renderer(runner, type + " runner");
            runner.AddComponent<Rigidbody2D>();
            runner.AddComponent<Animator>();
            runner.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            PlayerMover mover = runner.AddComponent<PlayerMover>();
            mover.isLowerPlayer = lower;
            mover.jumpClip = jump;
            mover.landingClip = landing;
        }
        return character;
    }

    /// <summary>An enemy with its body, a trigger range that sees a runner ahead, and a glow child.</summary>
    private static GameObject Enemy(string name, string tag, float y, float size)
    {
        GameObject enemy = Prefab(name);
        enemy.tag = tag;
        // Templates start at x 15, well beyond the 4.5 units visible on each side.
        enemy.transform.position = new Vector3(15, y, 0);
        Renderer(enemy);
        enemy.AddComponent<Animator>();
        enemy.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        // The first collider, size by size, is the solid body; this second one, 4 wide and 6 high
        // and set as a trigger, is the range.
        BoxCollider2D range = enemy.AddComponent<BoxCollider2D>();
        range.size = new Vector2(4, 6);
        range.isTrigger = true;
        enemy.AddComponent<EnemyMover>();
        Make("Glow", enemy).tag = "Glow";
        return enemy;
    }

    private static Theme Theme(ThemeType type, int cost, bool glow)
    {
        Func<string, Sprite> art = part => new Sprite(type + " " + part);
        // Each part is a placeholder sprite named from theme and part, e.g. Underworld ground;
        // glowing themes get the violet tint (0.8, 0.6, 1), others a dim (0.4, 0.4, 0.5).
        return new Theme
        {
            type = type,
            cost = cost,
            Preview = art("preview"),
            GlowEffect = glow,
            groundSprite = art("ground"),
            UpperBackground = art("sky"),
            LowerBackgroundTint = glow ? new Color(0.8f, 0.6f, 1f) : new Color(0.4f, 0.4f, 0.5f),
            LowerBackground = art("underground"),
            LowerTree1Sprite = art("tree 1"),
            LowerTree2Sprite = art("tree 2"),
            SpinnerSprite = art("spinner"),
            WalkerSprite = art("walker"),
            FlyerSprite = art("flyer"),
            walkerAnimController = new RuntimeAnimatorController(type + " walker"),
            flyerAnimController = new RuntimeAnimatorController(type + " flyer")
        };
    }
}

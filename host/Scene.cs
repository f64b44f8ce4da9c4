/*
 * Builds in code the whole object tree the game scripts expect. This includes the cameras, the
 * ball and explosion templates, the walls, and the queue and launcher riding on the camera. It
 * also puts every menu frame under one canvas as an inactive child. Every parentless object is
 * recorded in Roots, which is what Find and Print search, so Build must run before either. Scripts
 * look objects up by name, so the strings used here must match those lookups exactly. Print
 * converts world positions through the main camera and reads the launcher kept from Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Contracts;
using Assets.Game.Enums;
using Assets.Game.Enviroments;
using Assets.Game.Queue;
using Assets.Game.UI;
using Assets.Game.UI.Animations;
using Assets.Game.UI.Controls;
using Assets.Game.UI.Frames;
using Assets.Game.UI.Frames.Base;
using Assets.Game.UI.Tests;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scene, built in code as the engine would load it: every object the scripts look up by name
    /// or through their public fields, with blank art. The field is 7 balls wide between the side
    /// walls; rows grow upward from StartY, and the camera carries the queue, the launcher, the ball
    /// source and the bottom wall along as it follows the newest row.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// World units per ball. The 7-ball field is therefore 252 units wide and spans 126 on each
        /// side of x = 0.
        /// </summary>
        private const int BallSize = 36;
        /// <summary>
        /// Holds only top-level objects; their children are reached through them.
        /// </summary>
        private static readonly List<GameObject> Roots = new List<GameObject>();
        /// <summary>
        /// These three are set during Build. Frame&lt;T&gt; parents every menu frame to _canvas, so
        /// _canvas must exist before the first Frame call. Print and Point read all three
        /// afterwards.
        /// </summary>
        private static GameObject _canvas;
        private static Camera _camera;
        private static LaserBeam _launcher;

        public static void Build(string test)
        {
            foreach (LayerType layer in Enum.GetValues(typeof(LayerType)))
            {
                // Registers each LayerType value under its own name, so looking up a layer by name
                // gives the enum's number.
                LayerMask.SetLayerName((int)layer, layer.ToString());
            }
            // The loop covers all 32 layer indices, so both queue layers ignore every layer,
            // themselves included.
            for (int i = 0; i < 32; i++)
            {
                // Queued and waiting balls touch nothing; everything else meets as the engine's default.
                Physics2D.IgnoreLayerCollision((int)LayerType.Queue, i);
                Physics2D.IgnoreLayerCollision((int)LayerType.Queued, i);
            }

            var cameraGo = Obj(null, "Main Camera", typeof(Camera), typeof(CameraShake)).At(0, 0, -100);
            _camera = Camera.main = cameraGo.GetComponent<Camera>();
            // Half the view height in world units: 460 units tall, room for about twelve rows of
            // 36.
            _camera.orthographicSize = 230;
            var uiCamera = Obj(null, "UiCamera", typeof(Camera)).At(0, 0, -100).GetComponent<Camera>();
            // Set to half of the canvas's 854 height, set below.
            uiCamera.orthographicSize = 427;

            // The ball template. Its own collider is a trigger, while the wallcollision child
            // carries a second circle collider. The selection mark starts hidden.
            var ball = Asset(Obj(null, "Ball", typeof(Ball), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(TrailRenderer)));
            ball.GetComponent<CircleCollider2D>().isTrigger = true;
            Obj(ball, "wallcollision", typeof(CircleCollider2D));
            Obj(ball, "Selected", typeof(SpriteRenderer)).SetActive(false);
            var draw = Obj(ball, "draw");
            Obj(draw, "sprite", typeof(SpriteRenderer));
            Obj(draw, "bomb", typeof(SpriteRenderer));
            Obj(Obj(ball, "HitParticle", typeof(ParticleSystem)), "Waves", typeof(ParticleSystem));

            var container = Obj(null, "BallContainer", typeof(BallContainer)).GetComponent<BallContainer>();
            // The container gets the ball template, the row geometry, and the camera transform it
            // moves at CameraSpeed.
            container.BallPrefub = ball;
            container.StartY = 180;
            container.BallSize = BallSize;
            container.CameraSpeed = 3;
            container.CameraTr = cameraGo.transform;
            // Eleven empty materials and sprites carrying only names, Ball0 to Ball10.
            container.BallMaterials = Art<Material>("Ball", 11);
            container.BallSprites = Art<Sprite>("Ball", 11);
            container.BombCheck = New<Material>("BombCheck");
            container.BombUncheck = New<Material>("BombUncheck");
            container.ElectroCheck = New<Material>("ElectroCheck");
            container.ElectroUncheck = New<Material>("ElectroUncheck");
            container.SimpleMesh = New<Mesh>("Simple");
            container.SpecialMesh = New<Mesh>("Special");
            container.BombSpriteOn = New<Sprite>("BombOn");
            container.BombSpriteOff = New<Sprite>("BombOff");
            container.ElectoSpriteOn = New<Sprite>("ElectroOn");
            container.ElectoSpriteOff = New<Sprite>("ElectroOff");

            var explosions = Obj(null, "ExplosionContainer", typeof(ExplosionContainer)).GetComponent<ExplosionContainer>();
            // Three explosion templates, each tagged with the SpecState it belongs to, handed to
            // the ball container through the explosion container.
            explosions.ExplosionPrefub = Explosion("Explosion", SpecState.Simple);
            explosions.BombPrefub = Explosion("BombExplosion", SpecState.Bomb);
            explosions.ElectroPrefub = Explosion("ElectroExplosion", SpecState.Electro);
            container.Explosions = explosions;

            var digits = Obj(null, "DigitContainer", typeof(DigitContainer));
            // Ten inactive Digit objects, each with a TextMeshPro.
            for (int i = 0; i < 10; i++)
            {
                Obj(digits, "Digit", typeof(Digit), typeof(TextMeshPro)).SetActive(false);
            }

            foreach (int side in new[] { -1, 1 })
            {
                // Worked example: x = ±(3.5 × 36 + 50) = ±176. The collider is 100 wide, so its
                // inner face sits at ±126, exactly the edge of the 7-ball field.
                var wall = Obj(null, side < 0 ? "LeftWall" : "RightWall", typeof(Wall), typeof(BoxCollider2D)).At(side * (3.5f * BallSize + 50), 0);
                wall.layer = (int)LayerType.WallCollision;
                // The walls are 100000 units tall, so they reach above any height the rows climb
                // to.
                wall.GetComponent<BoxCollider2D>().size = new Vector2(100, 100000);
            }

            // The queue board rides on the camera, at z = 0 in the world.
            var queue = Obj(cameraGo, "QueueBoard", typeof(QueueBoard)).At(0, 0, 100).GetComponent<QueueBoard>();
            queue.GameCamera = _camera;
            // Placed local to the queue board at y = -175. Its trigger is 252 by 36, one row of
            // seven balls.
            var source = Obj(queue.gameObject, "BallSource", typeof(BallSourceBehaviour), typeof(BoxCollider2D)).At(0, -175);
            Trigger(source, 7 * BallSize, BallSize);
            queue.BallSource = source.transform;
            // Four slots at x = 36, 62, 88 and 114, with y = -190 and a spacing of 26. BeginPoses
            // use the same spacing starting from x = 160.
            queue.Poses = Enumerable.Range(0, 4).Select(i => Obj(queue.gameObject, "Pose" + i).At(36 + 26 * i, -190).transform).ToArray();
            queue.BeginPoses = Enumerable.Range(0, 4).Select(i => Obj(queue.gameObject, "BeginPose" + i).At(160 + 26 * i, -190).transform).ToArray();
            // Sits at the same local spot as the ball source.
            var launcher = Obj(queue.gameObject, "Launcher", typeof(LaserBeam)).At(0, -175).GetComponent<LaserBeam>();
            launcher.GameCamera = _camera;
            // Four line renderers that start inactive; Print reads these lines to show the sight.
            for (int i = 0; i < 4; i++)
            {
                Obj(launcher.gameObject, "Line" + i, typeof(LineRenderer)).SetActive(false);
            }
            // Also kept in _launcher, because Print needs it later.
            queue.Launcher = _launcher = launcher;
            // A bottom trigger 600 wide and 40 tall at y = -265, wider than the space between the
            // walls.
            Trigger(Obj(queue.gameObject, "BottomWall", typeof(BottomWall), typeof(BoxCollider2D)).At(0, -265), 600, 40);

            _canvas = Obj(null, "FrameCanvas", typeof(RectTransform), typeof(Canvas), typeof(FrameCanvasSystem));
            _canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(480, 854);
            // The ball container and FrameCanvasSystem both get this same canvas.
            container.Canv = _canvas.GetComponent<Canvas>();
            var system = _canvas.GetComponent<FrameCanvasSystem>();
            system.GameCamera = _camera;
            system.UiCamera = uiCamera;
            system.GameCanvas = container.Canv;
            // An effects object with four children, also handed to the splash frame below.
            system.WavesObject = Obj(_canvas, "Waves", typeof(F3DTurnTable));
            Obj(system.WavesObject, "Nebula", typeof(F3DNebula), typeof(MeshRenderer));
            Obj(system.WavesObject, "Trail", typeof(F3DTrailExample), typeof(TrailRenderer));
            Obj(Obj(system.WavesObject, "Burnout", typeof(F3DBurnoutExample)), "Part", typeof(MeshRenderer));
            Obj(system.WavesObject, "Spawner", typeof(F3DDummyEvent));
            system.BackGround = Obj(_canvas, "BackGround", typeof(Image));
            system.TopFrame = Obj(_canvas, "TopFrame", typeof(Image));
            Obj(_canvas, "FadeAnimation", typeof(Image), typeof(FadeAnimation));

            // Each Frame<T> call adds an inactive canvas child named after the frame. Print finds
            // the frames again by these names.
            var bottom = system.BottomFrame = Frame<BottomFrame>("BottomFrame");
            Btn(bottom, "QuestsButton");
            // The label argument adds a child text object named by that localization key.
            Btn(bottom, "StoreButton", "Menu_Shop");
            Btn(bottom, "LevelsButton", "Menu_Levels");
            Btn(bottom, "SettingsButton", "Menu_Settings");

            Frame<PegiFrame>("PegiFrame");

            var splash = Frame<SplashFrame>("SplashFrame");
            // The splash frame gets both cameras and the effects object.
            splash.GetComponent<SplashFrame>().GameCameraObject = _camera;
            splash.GetComponent<SplashFrame>().SplashCameraObject = uiCamera;
            splash.GetComponent<SplashFrame>().SplashWavesObject = system.WavesObject;
            var play = Btn(splash, "PlayButton", "Menu_Play");
            Txt(play, "LevelText");
            // The play button has a level text child and a ring that rotates at speed 30.
            Obj(play, "Ring", typeof(Image), typeof(RotateButton)).GetComponent<RotateButton>().Speed = 30;
            Btn(splash, "ExitButton");

            var game = Frame<GameFrame>("GameFrame");
            // Own wires the button to the component's own click method. The boom button starts
            // hidden.
            var boom = Own<BoomButton>(game, "BoomButton", b => b.OnBoomClick).gameObject;
            Txt(boom, "Text");
            Key(boom, "Menu_Boom");
            boom.SetActive(false);
            Btn(game, "CancelBombButton", "Menu_Cancel");
            Txt(game, "LevelIndexText");
            foreach (var type in new[] { SpecState.Bomb, SpecState.Electro })
            {
                // Named FireButton for Bomb and ElectroButton for Electro. Each button carries its
                // SpecState and a Count text.
                var bomb = Own<BombButton>(game, type == SpecState.Bomb ? "FireButton" : "ElectroButton", b => b.OnBombClick);
                bomb.Type = type;
                Txt(bomb.gameObject, "Count");
            }
            // A point bar with two value images, a score text and a star with a disabled image and
            // particles. The ball container gets the same PointBar.
            var bar = Obj(game, "PointBar", typeof(PointBar));
            Obj(bar, "Value_0", typeof(Image));
            Obj(bar, "Value_1", typeof(Image));
            Txt(bar, "ScoreText");
            var star = Obj(bar, "Star", typeof(Image), typeof(GameStarControl));
            Obj(star, "DisabledStar", typeof(Image));
            Obj(star, "Particle", typeof(ParticleSystem));
            container.PointBar = bar.GetComponent<PointBar>();
            var combo = Obj(game, "Menu_Combo", typeof(TextMeshProUGUI), typeof(ComboBehaviour), typeof(CameraShake), typeof(Animation));
            // The combo text starts disabled. A one-second clip is registered under the name
            // ComboAnimation.
            combo.GetComponent<TextMeshProUGUI>().enabled = false;
            combo.GetComponent<Animation>().AddClip(new AnimationClip { length = 1 }, "ComboAnimation");
            Obj(game, "Modifier", typeof(TextMeshProUGUI), typeof(Modifier), typeof(CameraShake)).GetComponent<TextMeshProUGUI>().enabled = false;
            var columns = Obj(game, "GameFrameColumns", typeof(GameFrameColumns));
            columns.GetComponent<GameFrameColumns>().Trail1 = New<Sprite>("Trail1");
            columns.GetComponent<GameFrameColumns>().Trail2 = New<Sprite>("Trail2");
            for (int c = 0; c < 3; c++)
            {
                // Three columns at x = -120, 0 and 120, with y = -400. Each has three points at
                // local y = 0, 300 and 600.
                var column = Obj(columns, "Column" + c).At(-120 + 120 * c, -400);
                for (int p = 0; p < 3; p++)
                {
                    Obj(column, "Point" + p, typeof(SpriteRenderer)).At(0, 300 * p);
                }
            }

            var tutor = Frame<TutorFrame>("TutorFrame");
            for (int i = 0; i < 3; i++)
            {
                // Creates frame0 to frame2, showing keys Menu_Tutor1 to Menu_Tutor3, and buttons
                // named "0", "1" and "2".
                Key(Obj(tutor, "frame" + i, typeof(Image)), "Menu_Tutor" + (i + 1));
                Btn(tutor, i.ToString());
            }
            Btn(tutor, "CloseButton", "Menu_Close");

            var levels = Frame<LevelsFrame>("LevelsFrame");
            Key(levels, "Menu_Levels");
            var box = Obj(levels, "ComboBox");
            for (int i = 0; i < 20; i++)
            {
                // Twenty items, Item0 to Item19. Each has selected and unselected images and four
                // star images, each star with a text child named Level.
                var item = Own<LevelControl>(box, "Item" + i, c => c.OnItemClick).gameObject;
                Obj(item, "Selected", typeof(Image));
                Obj(item, "NotSelected", typeof(Image));
                for (int s = 0; s < 4; s++)
                {
                    Txt(Obj(item, "Star_" + s, typeof(Image)), "Level");
                }
            }
            foreach (var dock in new[] { DockingType.Left, DockingType.Right })
            {
                // The names come out as LeftButton and RightButton. RectTransform and
                // DockingControl are added ahead of Image and Button. The buttons sit at x = -200
                // or 200, y = -300. The settings frame reuses the names LeftButton and
                // RightButton, so Find returns whichever comes first.
                var arrow = Btn(levels, dock + "Button", null, null, typeof(RectTransform), typeof(DockingControl));
                arrow.GetComponent<DockingControl>().Type = dock;
                arrow.GetComponent<RectTransform>().anchoredPosition = new Vector2(dock == DockingType.Left ? -200 : 200, -300);
            }
            Btn(levels, "BackButton", "Menu_Back");

            var shop = Frame<ShopFrame>("ShopFrame");
            Key(shop, "Menu_Shop");
            Txt(shop, "ConnectionText");
            Obj(shop, "ShadowImg", typeof(Image));
            foreach (var type in new[] { PurchaseType.freebombs, PurchaseType.disableads, PurchaseType.bombpack5 })
            {
                // Names come from the enum, giving freebombsItem and disableadsItem, while
                // bombpack5 becomes PackItem.
                var item = Own<ShopItemButton>(shop, type == PurchaseType.bombpack5 ? "PackItem" : type + "Item", c => c.OnButtonClick);
                item.Type = type;
                Txt(item.gameObject, "Text");
                Obj(item.gameObject, "Sold", typeof(Image));
            }
            Btn(shop, "BackButton", "Menu_Back");

            var settings = Frame<SettingsFrame>("SettingsFrame");
            var settingsFrame = settings.GetComponent<SettingsFrame>();
            Key(settings, "Menu_Sound");
            // The listeners drop the slider's value and call the frame's handlers, which take no
            // argument.
            Slide(settings, "SoundSlider", v => settingsFrame.OnSoundValueChanged());
            Key(settings, "Menu_Music");
            Slide(settings, "MusicSlider", v => settingsFrame.OnMusicValueChanged());
            Key(settings, "Menu_Language");
            Txt(settings, "LangDescription");
            Btn(settings, "LangButton");
            Btn(settings, "LeftButton");
            Btn(settings, "RightButton");
            Btn(settings, "BackButton", "Menu_Back");

            var language = Frame<LanguageFrame>("LanguageFrame");
            var languageFrame = language.GetComponent<LanguageFrame>();
            languageFrame.ActiveSprite = New<Sprite>("LangActive");
            languageFrame.NotActiveSprite = New<Sprite>("LangNotActive");
            languageFrame.ActiveColor = Color.white;
            languageFrame.NotActiveColor = Color.gray;
            Key(language, "Menu_Language");
            foreach (LanguageCode code in Enum.GetValues(typeof(LanguageCode)))
            {
                // One button per LanguageCode, named by it. Its label is the LanguageIsoEnum
                // member with the same underlying value.
                var item = Own<LangButton>(language, code.ToString(), c => c.OnLanguageClick);
                item.Lang = code;
                Obj(item.gameObject, "ButtonImage", typeof(Image));
                Txt(item.gameObject, "Text").text = ((LanguageIsoEnum)code).ToString();
            }
            Btn(language, "BackButton", "Menu_Back");

            var win = Frame<WinFrame>("WinFrame");
            var winFrame = win.GetComponent<WinFrame>();
            // Chained assignment gives the images and the texts the same colour.
            winFrame.ActiveColor = winFrame.ActiveTextColor = Color.white;
            winFrame.NotActiveColor = winFrame.NotActiveTextColor = Color.gray;
            winFrame.ActiveButtonSprite = New<Sprite>("ButtonActive");
            winFrame.NotActiveButtonSprite = New<Sprite>("ButtonNotActive");
            Key(win, "Menu_Win");
            Txt(win, "LevelText");
            Obj(Btn(win, "NextButton", "Menu_Next"), "ButtonImage", typeof(Image));
            Obj(Btn(win, "ReplayButton", "Menu_Replay"), "ButtonImage", typeof(Image));
            Btn(win, "RateUsButton", "Menu_RateUs");
            // The star effect holds three images, Star0 to Star2, plus a text. It refers back to
            // the win frame through RefreshColorsFrame.
            var stars = winFrame.StarEffect = Obj(win, "Stars", typeof(StarsBlinkEffect)).GetComponent<StarsBlinkEffect>();
            stars.StarsCollection = Enumerable.Range(0, 3).Select(i => Obj(stars.gameObject, "Star" + i, typeof(Image)).GetComponent<Image>()).ToArray();
            stars.StarText = Txt(stars.gameObject, "StarText");
            stars.RefreshColorsFrame = winFrame;
            stars.EnabledStarSprite = New<Sprite>("StarOn");
            stars.DisabledStarSprite = New<Sprite>("StarOff");

            var lose = Frame<LoseFrame>("LoseFrame");
            // The lose title also gets a TextColorAnimation.
            Key(lose, "Menu_Lose").AddComponent<TextColorAnimation>();
            Txt(lose, "LevelText");
            Btn(lose, "FreeBombButton", "Menu_FreeBombs");
            Btn(lose, "ReplayButton", "Menu_Replay");
            Obj(lose, "Coin", typeof(Image), typeof(LoseCoinAnimation));
            Obj(lose, "Stand", typeof(Image), typeof(LoseStandColorAnimation));

            // The developer frames: TestFrame active makes FrameCanvasSystem skip the menu.
            var testFrame = Obj(_canvas, "TestFrame");
            // The level tool's buttons are wired straight to TestLevelFrame methods, so they get
            // no ButtonBehaviour.
            var level = Obj(testFrame, "TestLevelFrame", typeof(TestLevelFrame));
            var levelFrame = level.GetComponent<TestLevelFrame>();
            var exists = Obj(level, "LevelExists", typeof(Text));
            exists.GetComponent<Text>().text = "Level exists";
            // The "Level exists" message starts hidden.
            exists.SetActive(false);
            Obj(level, "TestTextLevel", typeof(Text));
            Btn(level, "AddButton", null, levelFrame.OnAdd);
            Btn(level, "AppendLineButton", null, levelFrame.OnAppendLine);
            Btn(level, "LeftLevelButton", null, levelFrame.OnLeftLevel);
            Btn(level, "RightLevelButton", null, levelFrame.OnRightLevel);
            Btn(level, "SaveButton", null, levelFrame.OnSaveButton);
            Btn(level, "ClearButton", null, levelFrame.Clear);
            var auto = Obj(testFrame, "TestAutoLevelFrame", typeof(TestAutoLevelFrame));
            // The auto tool shares the one launcher with the queue board.
            auto.GetComponent<TestAutoLevelFrame>().Launcher = launcher;
            Obj(auto, "InputField", typeof(InputField)).SetActive(false);
            Obj(auto, "TestLevelIndexText", typeof(Text));
            Btn(auto, "ShowResultButton", null, auto.GetComponent<TestAutoLevelFrame>().OnShowResult);
            // With --test level only the level tool is active, and with auto only the auto tool.
            // Any other word activates TestFrame with both tools hidden. With no flag, all three
            // stay inactive.
            level.SetActive(test == "level");
            auto.SetActive(test == "auto");
            testFrame.SetActive(test != null);
        }

        /// <summary>
        /// Prints the screen: active frames, visible texts, the balls in play, the ready ball and the queue.
        /// </summary>
        public static void Print()
        {
            // The header and footer lines bracket each dump so a reader of the output can tell
            // where one screen ends.
            Console.WriteLine("== screen ==");
            // Every FrameTypes name must match a canvas child made in Build, because FindChild's
            // result is used without a check. activeSelf reads a frame's own flag, whatever its
            // parents are.
            var frames = Enum.GetNames(typeof(FrameTypes)).Append("TestFrame").Where(n => _canvas.transform.FindChild(n).gameObject.activeSelf);
            Console.WriteLine("frames: " + string.Join(" ", frames));
            // Only enabled scripts are considered, and a text is taken from the first of TMP_Text,
            // Text or InputField that the component is.
            foreach (var c in Roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).Where(c => c.enabled))
            {
                string text = c is TMP_Text ? ((TMP_Text)c).text : c is Text ? ((Text)c).text : c is InputField ? ((InputField)c).text : null;
                if (!string.IsNullOrEmpty(text))
                {
                    // Line breaks are written as \n so each text stays on one printed line.
                    Console.WriteLine("text " + c.name + ": " + text.Replace("\r", "").Replace("\n", "\\n"));
                }
            }
            // Lists only balls in play, meaning those in the Game or Dark state. Null entries are
            // skipped.
            foreach (var ball in BallCollection.Balls.Where(b => b != null && (b.State == BallState.Game || b.State == BallState.Dark)))
            {
                Console.WriteLine("ball {0} type={1} spec={2} state={3} at {4}", ball.Id, ball.TypeId, ball.SpecState, ball.State, Point(ball.GetWorldPosition()));
            }
            // Each line prints its first two points in screen pixels, for example
            // (240,100)->(240,600).
            var sight = _launcher.GetComponentsInChildren<LineRenderer>().Select(l => Point(l.Positions[0]) + "->" + Point(l.Positions[1]));
            if (sight.Any())
            {
                Console.WriteLine("sight: " + string.Join(" ", sight));
            }
            // The queue stays referenced after a game ends; it is shown only while its balls are.
            var queue = QueueBoard.Instanse;
            // The ready ball is printed only while it is active somewhere in the hierarchy.
            if (queue != null && queue.SelectedBall != null && queue.SelectedBall.gameObject.activeInHierarchy)
            {
                Console.WriteLine("ready: {0} type={1} spec={2}", queue.SelectedBall.Id, queue.SelectedBall.TypeId, queue.SelectedBall.SpecState);
            }
            if (queue != null && queue._queue.Any(b => b != null && b.gameObject.activeInHierarchy))
            {
                // Empty slots print "-", so the number of slots stays visible.
                Console.WriteLine("queue: " + string.Join(" ", queue._queue.Select(b => b == null ? "-" : b.TypeId.ToString())));
            }
            Console.WriteLine("== end ==");
        }

        private static string Point(Vector3 world)
        {
            // Converts through the main camera and rounds to whole pixels, so 239.6 becomes 240.
            var p = _camera.WorldToScreenPoint(world);
            return "(" + (int)Math.Round(p.x) + "," + (int)Math.Round(p.y) + ")";
        }

        /// <summary>
        /// The first active button or slider of that name.
        /// </summary>
        public static T Find<T>(string name) where T : Component
        {
            // Matches the exact object name, searching root by root in creation order. Several
            // frames share names such as BackButton, so the first match in that order wins.
            return Roots.SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault(c => c.name == name);
        }

        private static GameObject Obj(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent == null)
            {
                // Parentless objects go into Roots, the only entry points for Find and Print.
                Roots.Add(go);
            }
            else
            {
                // Passing false keeps the given local position and scale instead of the world
                // ones, so At places objects relative to their parent.
                go.transform.SetParent(parent.transform, false);
            }
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        /// <summary>
        /// Returns the object so it can chain after Obj.
        /// </summary>
        private static GameObject At(this GameObject go, float x, float y, float z = 0)
        {
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        private static GameObject Asset(GameObject go)
        {
            // Passes the object to PlayerLoop.MakeAsset before it is handed out as a template.
            PlayerLoop.MakeAsset(go);
            return go;
        }

        private static T[] Art<T>(string name, int count) where T : UnityEngine.Object, new()
        {
            // For example, ("Ball", 3) gives Ball0, Ball1 and Ball2.
            return Enumerable.Range(0, count).Select(i => New<T>(name + i)).ToArray();
        }

        private static T New<T>(string name) where T : UnityEngine.Object, new()
        {
            // Returns an empty object carrying only its name.
            return new T { name = name };
        }

        private static GameObject Frame<T>(string name) where T : FrameBase
        {
            var go = Obj(_canvas, name, typeof(T));
            // Every frame starts inactive; which frames show is left to the scripts.
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A button: routed through its frame (ButtonBehaviour), or wired in the editor to a script's method.
        /// </summary>
        private static GameObject Btn(GameObject parent, string name, string label = null, UnityAction click = null, params Type[] components)
        {
            // Any extra components come first, then Image and Button.
            var go = Obj(parent, name, components.Concat(new[] { typeof(Image), typeof(Button) }).ToArray());
            if (click == null)
            {
                // Without an explicit action, the button gets a ButtonBehaviour. With one, the
                // action is stored as a persistent onClick listener instead.
                go.AddComponent<ButtonBehaviour>();
            }
            else
            {
                go.GetComponent<Button>().onClick.AddPersistentListener(click);
            }
            if (label != null)
            {
                Key(go, label);
            }
            return go;
        }

        /// <summary>
        /// A button whose own script's method is wired to it in the editor.
        /// </summary>
        private static T Own<T>(GameObject parent, string name, Func<T, UnityAction> click) where T : Component
        {
            var go = Obj(parent, name, typeof(Image), typeof(Button), typeof(T));
            // The listener is bound to the instance just added; for example, b => b.OnBoomClick
            // gives that BoomButton's own OnBoomClick.
            go.GetComponent<Button>().onClick.AddPersistentListener(click(go.GetComponent<T>()));
            return go.GetComponent<T>();
        }

        private static void Slide(GameObject parent, string name, UnityAction<float> changed)
        {
            var go = Obj(parent, name, typeof(Slider));
            // Each slider gets a FillImage child, and its change handler is stored as a persistent
            // listener.
            Obj(go, "FillImage", typeof(Image));
            go.GetComponent<Slider>().onValueChanged.AddPersistentListener(changed);
        }

        private static TextMeshProUGUI Txt(GameObject parent, string name)
        {
            return Obj(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// A translated text: named by its localization key, with a TextMargin.
        /// </summary>
        private static GameObject Key(GameObject parent, string key)
        {
            // The object's name is the key itself.
            return Obj(parent, key, typeof(TextMeshProUGUI), typeof(TextMargin));
        }

        private static void Trigger(GameObject go, float width, float height)
        {
            go.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
            // Sets the collider to the given size and makes it a trigger.
            go.GetComponent<BoxCollider2D>().isTrigger = true;
        }

        private static GameObject Explosion(string name, SpecState type)
        {
            // Registered as a template the same way as the ball, then tagged with its SpecState.
            var go = Asset(Obj(null, name, typeof(ExplosionControl), typeof(ParticleSystem)));
            go.GetComponent<ExplosionControl>().Type = type;
            return go;
        }
    }
}

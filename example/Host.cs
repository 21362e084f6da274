/*
 * Builds a small game scene out of the game's types, adds FaceCamPlugin to it and drives it with
 * text commands. Run reads one command and changes the scene's statics or objects. For "frame",
 * Step advances the clock, sends Update to the plugin and then clears the pressed keys. Describe
 * and Teardown read the plugin's private fields through reflection to report what it shows and
 * what survives its destruction. The game's statics outlive any one Host, so the constructor
 * resets them before building anything.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static System.FormattableString;

namespace FaceCam.Example {
    /// <summary>
    /// The host's part: loads the plugin as BepInEx does, builds the game's scene around it and
    /// runs its frames.
    /// </summary>
    public class Host {
        public readonly ENT_Player Player;
        public readonly CL_GameManager Game;
        public readonly FaceCamPlugin Plugin;
        public Canvas Canvas;
        public TextMeshProUGUI Subtitles;
        public int Frame;

        /// <summary>
        /// Everything the plugin might look for is built first, because AddComponent runs the
        /// plugin's Awake at once, before the constructor returns.
        /// </summary>
        public Host() {
            // The game's statics start afresh, as on a new launch.
            Screen.SetResolution(1920, 1080, true);
            // A key left in the set from an earlier host would otherwise count as pressed on the
            // first frame.
            Input.keysDown.Clear();
            Clear();
            CL_GameManager.runHasEnded = false;
            // dead is a private static, so it is reset through reflection with a null target.
            SetField(typeof(CL_GameManager), null, "dead", false);

            Player = new GameObject("Player").AddComponent<ENT_Player>();
            ENT_Player.playerObject = Player;
            var eye = new GameObject("PlayerCamera");
            eye.transform.SetParent(Player.transform, false);
            eye.transform.position = new Vector3(0f, 1.6f, 0f);
            Player.cam = eye.AddComponent<Camera>();
            // The hand must exist before BuildCanvas, which gives it its interact icon.
            Player.hands = new[] { new ENT_Player.Hand() };
            Game = new GameObject("GameManager").AddComponent<CL_GameManager>();
            CL_GameManager.gMan = Game;
            CL_UIManager.instance = new GameObject("UIManager").AddComponent<CL_UIManager>();
            BuildCanvas();

            Plugin = new GameObject("BepInEx_Manager").AddComponent<FaceCamPlugin>();
        }

        // The plugin's own objects, looked at as a debugger would.
        public Camera Cam => Get<Camera>("cam");
        public RectTransform Panel => Get<RectTransform>("hudRoot");
        public RenderTexture Texture => Get<RenderTexture>("rt");
        public RectTransform TagRoot => Get<RectTransform>("tagRoot");
        public TextMeshProUGUI Tag => Get<TextMeshProUGUI>("tagText");
        /// <summary>
        /// False until the plugin has made its panel, and also when the panel or any of its
        /// ancestors is inactive.
        /// </summary>
        public bool Shown => Panel != null && Panel.gameObject.activeInHierarchy;
        /// <summary>
        /// The camera's forward direction after its rotation; with no rotation this gives (0, 0,
        /// 1).
        /// </summary>
        public Vector3 Aim => Cam.transform.rotation * Vector3.forward;

        private T Get<T>(string field) where T : class {
            // A field name that does not exist makes GetField return null, and the GetValue call
            // then throws; a field of another type fails the cast.
            return (T)typeof(FaceCamPlugin).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Plugin);
        }

        /// <summary>
        /// The game's root canvas: the subtitles, the interact icon and the pause menu, in that order.
        /// </summary>
        public void BuildCanvas() {
            Canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            // Children are added in the order the summary gives, so each later one sits after the
            // earlier ones among the canvas's children.
            Subtitles = UiChild<TextMeshProUGUI>("Subtitles");
            Subtitles.font = new TMP_FontAsset { name = "SubtitleFont" };
            CL_UIManager.instance.subtitleObject = new CL_UIManager.Subtitles { text = Subtitles };
            Player.hands[0].uiInteract = UiChild<Image>("Interact");
            Game.pauseMenu = UiChild<RectTransform>("PauseMenu").gameObject;
        }

        private T UiChild<T>(string name) where T : Component {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(Canvas.transform, false);
            // GetComponent comes first because the GameObject may already hold the type: for
            // "PauseMenu" the RectTransform made by the constructor is returned instead of being
            // attached a second time.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>
        /// One frame of 1/60 s: the keys pressed since the last one go down, and Update runs.
        /// </summary>
        public void Step() {
            Frame++;
            Time.Advance(1f / 60f);
            Plugin.SendMessage("Update");
            // Keys are cleared after Update, so a "key" command counts for one frame only: with
            // "frame 3", just the first of the three frames sees the key.
            Input.keysDown.Clear();
        }

        /// <summary>
        /// Runs one command line (see README), writing what frames show to output.
        /// </summary>
        public void Run(string line, TextWriter output) {
            // RemoveEmptyEntries keeps repeated spaces from shifting the words; an empty line
            // leaves no words[0] and throws IndexOutOfRangeException.
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0]) {
                case "player": Player.transform.position = Point(words); break;
                case "mass":
                    // The Mass is made on first use and only moved afterwards, so there is never
                    // more than one; only its height is set.
                    if (DEN_DeathFloor.instance == null) DEN_DeathFloor.instance = Spawn<DEN_DeathFloor>(new Vector3());
                    DEN_DeathFloor.instance.transform.position = new Vector3(0f, Number(words[1]), 0f);
                    break;
                case "face":
                    DEN_Face face = Spawn<DEN_Face>(Point(words));
                    // The fifth word is optional, and any word other than "primary" gives a face
                    // that is not primary.
                    SetField(typeof(DEN_Face), face, "isPrimary", words.Length > 4 && words[4] == "primary");
                    DEN_Face.faceInstances.Add(face);
                    break;
                case "hunter":
                    // The hunter's head is at the point, its body a metre below.
                    Vector3 head = Point(words);
                    // For example, "hunter 0 2 5" puts the head at (0, 2, 5) and the body at (0,
                    // 1, 5).
                    DEN_Hunter hunter = Spawn<DEN_Hunter>(head - Vector3.up);
                    hunter.headObject = new GameObject("Head").transform;
                    hunter.headObject.SetParent(hunter.transform, false);
                    // The head's position is set after SetParent, so it is given in world
                    // coordinates.
                    hunter.headObject.position = head;
                    DEN_Hunter.activeHunters.Add(hunter);
                    break;
                case "ratking": DEN_RatKing.activeRatKings.Add(Spawn<DEN_RatKing>(Point(words))); break;
                case "remains":
                    DEN_Remains_Active remains = Spawn<DEN_Remains_Active>(Point(words));
                    remains.active = true;
                    remains.capsuleCollider = remains.gameObject.AddComponent<CapsuleCollider>();
                    // The capsule's centre lies one metre above the remains' origin: remains at
                    // (0, 0, 4) have bounds centred at (0, 1, 4).
                    remains.capsuleCollider.center = Vector3.up;
                    GameEntity.entities.Add(remains);
                    break;
                case "clear": Clear(); break;
                // This Enum.Parse overload matches case exactly, so "key f8" throws
                // ArgumentException.
                case "key": Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
                case "pause": Game.isPaused = On(words[1]); break;
                case "dead": SetField(typeof(CL_GameManager), null, "dead", On(words[1])); break;
                case "loading": SetField(typeof(CL_GameManager), Game, "loading", On(words[1])); break;
                case "ended": CL_GameManager.runHasEnded = On(words[1]); break;
                case "screen": Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), true); break;
                case "unload":
                    // A level load takes the game's canvas with it and builds a new one.
                    Object.Destroy(Canvas.gameObject);
                    BuildCanvas();
                    break;
                case "frame":
                    // "frame" on its own steps once; "frame 5" steps five times and writes five
                    // lines.
                    int frames = words.Length > 1 ? int.Parse(words[1]) : 1;
                    for (int i = 0; i < frames; i++) {
                        Step();
                        output.WriteLine(Describe());
                    }
                    break;
                // Program catches this exception and reports the line it could not read.
                default: throw new FormatException("unknown command");
            }
        }

        /// <summary>
        /// What the FaceCam shows this frame, read off its own objects.
        /// </summary>
        public string Describe() {
            if (!Shown) return $"frame {Frame} hidden";
            Vector3 aim = Aim;
            RectTransform panel = Panel;
            // The tag's text is shown in quotes only while its root is active itself; otherwise
            // the tag is reported as none.
            string tag = TagRoot.gameObject.activeSelf ? $"\"{Tag.text}\"" : "none";
            // Invariant always prints a dot as the decimal separator; aim is rounded to two
            // places, and position and size to one.
            return Invariant($"frame {Frame} shown cam={(Cam.enabled ? "on" : "off")} aim=({aim.x:0.00},{aim.y:0.00},{aim.z:0.00}) rt={Texture.width} ") +
                Invariant($"corner=({panel.anchorMin.x},{panel.anchorMin.y}) pos=({panel.anchoredPosition.x:0.0},{panel.anchoredPosition.y:0.0}) ") +
                Invariant($"size=({panel.sizeDelta.x:0.0},{panel.sizeDelta.y:0.0}) index={panel.GetSiblingIndex()} tag={tag} font={Tag.font?.name ?? "none"}");
        }

        /// <summary>
        /// Destroys the plugin's GameObject, so its OnDestroy runs, and says what is left of it.
        /// </summary>
        public string Teardown() {
            // The references are taken before the destroy, so they can be checked once the plugin
            // is gone.
            Camera cam = Cam;
            RectTransform panel = Panel;
            RenderTexture texture = Texture;
            Object.Destroy(Plugin.gameObject);
            return $"teardown camera={Gone(cam)} panel={Gone(panel)} texture={Gone(texture)}";
        }

        /// <summary>
        /// "left" means the reference still compares unequal to null after the destroy.
        /// </summary>
        private static string Gone(Object obj) => obj == null ? "gone" : "left";

        /// <summary>
        /// These lists are static and shared by every host; clearing them drops the entities from
        /// the lists but does not destroy their GameObjects.
        /// </summary>
        private static void Clear() {
            DEN_DeathFloor.instance = null;
            DEN_Face.faceInstances.Clear();
            DEN_Hunter.activeHunters.Clear();
            DEN_RatKing.activeRatKings.Clear();
            GameEntity.entities.Clear();
        }

        private static T Spawn<T>(Vector3 position) where T : Component {
            var go = new GameObject(typeof(T).Name);
            go.transform.position = position;
            return go.AddComponent<T>();
        }

        // dead and loading are private in the game, as isPrimary is.
        private static void SetField(Type type, object target, string field, bool value) {
            // Passing both Static and Instance lets one helper set either kind of field; for a
            // static field the target is null.
            type.GetField(field, BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>
        /// The invariant culture makes "1.5" read the same on any machine.
        /// </summary>
        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
        /// <summary>
        /// Needs at least four words; fewer throw IndexOutOfRangeException.
        /// </summary>
        private static Vector3 Point(string[] words) => new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));

        private static bool On(string word) {
            // Only lowercase "on" and "off" are accepted.
            if (word == "on" || word == "off") return word == "on";
            throw new FormatException("expected on or off");
        }
    }
}

/*
 * Adds a picture-in-picture viewport that shows the nearest tracked threat, filmed by a second
 * camera at the player's eye into a square render texture. Each frame, Update checks the toggle
 * key and the game state, picks the closest threat with FindClosestThreat, builds the HUD panel
 * under the game's UI canvas on first use, lays it out, creates or resizes the camera and texture,
 * and then aims the camera with smoothing and a distance-based shake. Layout runs before the pose
 * update, so the panel jitter always uses the shake offset from the previous unpaused frame. Hide
 * resets aim smoothing so the next shown frame starts on target, and OnDestroy frees the camera,
 * the panel and the texture.
 */
using BepInEx;
using BepInEx.Configuration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

namespace FaceCam {
    /// <summary>
    /// Registers the component with BepInEx using the three constants below; Unity then drives it
    /// through Awake, Update and OnDestroy.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class FaceCamPlugin : BaseUnityPlugin {
        public const string PluginGuid = "com.brabenix.facecam";
        public const string PluginName = "FaceCam";
        public const string PluginVersion = "1.3.1";

        // Game code this mod reads. Resolved once via reflection for game fields that are private.
        //   DEN_Face.isPrimary      - the Face marked as the level's main one  (private bool)
        //   CL_GameManager.dead     - set when the player dies                 (private static bool)
        //   CL_GameManager.loading  - set while a level is loading             (private bool)
        // If a field is renamed by an update, the matching feature degrades to a no-op
        // (the mod keeps working, that one tweak is just ignored) instead of throwing.
        private static readonly FieldInfo FaceIsPrimary = typeof(DEN_Face).GetField("isPrimary", BindingFlags.Instance | BindingFlags.NonPublic);
        /// <summary>
        /// GetValue is called with null for this static field, and with the game manager instance
        /// for the loading field below.
        /// </summary>
        private static readonly FieldInfo GameDead = typeof(CL_GameManager).GetField("dead", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly FieldInfo GameLoading = typeof(CL_GameManager).GetField("loading", BindingFlags.Instance | BindingFlags.NonPublic);

        // ---------------------------------------------------------------- config
        public enum Corner { TopLeft, TopRight, BottomLeft, BottomRight }

        /// <summary>
        /// Bound once in Awake and read through Value every frame, so a changed Value is picked up
        /// on the next frame without restarting.
        /// </summary>
        private ConfigEntry<KeyboardShortcut> toggleKey;
        private ConfigEntry<bool> enabledOnStart;
        private ConfigEntry<bool> hideWhenNoThreat;
        private ConfigEntry<float> maxTrackDistance;

        /// <summary>
        /// Each flag gates one scan block in FindClosestThreat; a disabled kind is never measured
        /// and so can never win.
        /// </summary>
        private ConfigEntry<bool> trackMass;
        private ConfigEntry<bool> trackFaces;
        private ConfigEntry<bool> trackHunter;
        private ConfigEntry<bool> trackRemains;
        private ConfigEntry<bool> trackRatKing;

        /// <summary>
        /// Read by LayoutHud every frame; Size also sets the render texture resolution through
        /// SidePixels.
        /// </summary>
        private ConfigEntry<Corner> corner;
        private ConfigEntry<float> viewportSize;
        private ConfigEntry<float> margin;
        private ConfigEntry<float> borderThickness;
        private ConfigEntry<Color> borderColor;
        private ConfigEntry<bool> showName;
        private ConfigEntry<bool> showDistance;

        private ConfigEntry<float> fieldOfView;
        private ConfigEntry<float> aimSmoothing;
        private ConfigEntry<int> resolutionScale;

        /// <summary>
        /// Used only in UpdateCameraPose; a ShakeDistance at or below 0 turns off both the wobble
        /// and the pixel jitter.
        /// </summary>
        private ConfigEntry<float> shakeDistance;
        private ConfigEntry<float> shakeAngle;
        private ConfigEntry<float> shakePixels;
        private ConfigEntry<float> shakeSpeed;

        // ---------------------------------------------------------------- runtime
        private bool active;

        /// <summary>
        /// Created on first use and kept across scene loads; it renders into rt, not to the screen.
        /// </summary>
        private Camera cam;
        /// <summary>
        /// Square texture whose side follows the viewport size; it is replaced whenever that side
        /// changes.
        /// </summary>
        private RenderTexture rt;

        /// <summary>
        /// EnsureHud treats the HUD as built once both of these are non-null; if the canvas is
        /// destroyed, Unity's null check fails and the panel is built again.
        /// </summary>
        private Canvas hudCanvas;
        private RectTransform hudRoot;
        private Image border;
        /// <summary>
        /// Displays rt; EnsureCamera reassigns its texture whenever rt is recreated.
        /// </summary>
        private RawImage feed;
        private RectTransform tagRoot;
        private TextMeshProUGUI tagText;

        /// <summary>
        /// Snapshot of the chosen target: its label, the world point the camera aims at, and its
        /// distance from the eye when it was picked.
        /// </summary>
        private struct Threat {
            public string Name;
            public Vector3 Point;
            public float Distance;
        }
        /// <summary>
        /// current and hasThreat persist across frames so a paused game keeps showing the last
        /// target; with hasThreat false, current holds stale or default data.
        /// </summary>
        private Threat current;
        private bool hasThreat;
        // Identity until the first aim: the all-zero default is no rotation at all.
        private Quaternion aimRotation = Quaternion.identity;
        /// <summary>
        /// Cleared by Hide, so the next aim snaps straight to the target instead of slerping from
        /// an old rotation.
        /// </summary>
        private bool aimInitialized;
        /// <summary>
        /// Jitter in screen pixels, written by UpdateCameraPose and added to the panel position by
        /// LayoutHud.
        /// </summary>
        private Vector2 shakeOffset;

        // ---------------------------------------------------------------- lifecycle

        void Awake() {
            // Bind creates each entry in the plugin's config file with its default on first run
            // and returns the stored value afterwards; the section and key strings identify the
            // entry, so renaming one starts a fresh entry.
            toggleKey = Config.Bind("General", "ToggleKey", new KeyboardShortcut(KeyCode.F7),
                "Key that turns the FaceCam viewport on and off.");
            enabledOnStart = Config.Bind("General", "EnabledOnStart", false,
                "Whether the FaceCam starts switched on when the game launches.");
            hideWhenNoThreat = Config.Bind("General", "HideWhenNoThreat", true,
                "Hide the viewport while no tracked threat exists (or all are out of range).");
            maxTrackDistance = Config.Bind("General", "MaxTrackDistance", 250f,
                "Threats further away than this (metres) are ignored.");

            trackMass = Config.Bind("Threats", "TrackMass", true, "Track the Mass (rising goo below you).");
            trackFaces = Config.Bind("Threats", "TrackFaces", true,
                "Track Faces. Each Face is tracked separately and labelled.");
            trackHunter = Config.Bind("Threats", "TrackHunter", true, "Track the Hunter.");
            trackRemains = Config.Bind("Threats", "TrackRemains", true,
                "Track active Remains (the climbing bodies).");
            trackRatKing = Config.Bind("Threats", "TrackRatKing", true, "Track the Rat King.");

            corner = Config.Bind("Viewport", "Corner", Corner.BottomRight, "Screen corner the viewport sits in.");
            viewportSize = Config.Bind("Viewport", "Size", 0.28f, new ConfigDescription(
                "Side length of the square viewport as a fraction of screen height.",
                new AcceptableValueRange<float>(0.05f, 0.9f)));
            margin = Config.Bind("Viewport", "Margin", 24f, "Gap in pixels between the viewport and the screen edges.");
            borderThickness = Config.Bind("Viewport", "BorderThickness", 3f, "Border thickness in pixels.");
            borderColor = Config.Bind("Viewport", "BorderColor", new Color(0.85f, 0.85f, 0.85f, 0.9f),
                "Border colour (RGBA).");
            showName = Config.Bind("Viewport", "ShowName", true, "Show a name tag with the tracked threat's name.");
            showDistance = Config.Bind("Viewport", "ShowDistance", false, "Add the distance to the threat to the name tag.");

            fieldOfView = Config.Bind("Camera", "FieldOfView", 60f, new ConfigDescription(
                "Field of view of the FaceCam.", new AcceptableValueRange<float>(20f, 120f)));
            // No range is set here; negative values behave like 0 because UpdateCameraPose snaps
            // whenever this is at or below 0.
            aimSmoothing = Config.Bind("Camera", "AimSmoothing", 10f,
                "How quickly the camera turns towards the threat. Higher is snappier; 0 snaps instantly.");
            // EnsureCamera also floors this at 1 before dividing.
            resolutionScale = Config.Bind("Camera", "ResolutionScale", 1, new ConfigDescription(
                "Divides the render texture resolution (1 = full, 2 = half). Raise for performance.",
                new AcceptableValueRange<int>(1, 4)));

            shakeDistance = Config.Bind("Shake", "ShakeDistance", 10f,
                "The viewport starts to shake when the threat is closer than this (metres). 0 disables shake.");
            shakeAngle = Config.Bind("Shake", "ShakeAngle", 1.2f, "Maximum camera wobble in degrees at point blank.");
            shakePixels = Config.Bind("Shake", "ShakePixels", 4f, "Maximum viewport jitter in pixels at point blank.");
            shakeSpeed = Config.Bind("Shake", "ShakeSpeed", 18f, "Shake frequency.");

            // The toggle state lives only in memory; pressing the key never writes back to
            // EnabledOnStart.
            active = enabledOnStart.Value;
            Logger.LogInfo($"{PluginName} {PluginVersion} loaded. Toggle with {toggleKey.Value}. Starts {(active ? "on" : "off")}.");
        }

        void Update() {
            // IsDown is true only on the frame the shortcut goes down, so holding the key toggles
            // once.
            if (toggleKey.Value.IsDown()) {
                active = !active;
                Logger.LogInfo("FaceCam " + (active ? "on" : "off"));
            }

            ENT_Player player = ENT_Player.playerObject;
            // Every early exit goes through Hide, which keeps the built objects for reuse and only
            // stops drawing them.
            if (!active || player == null || player.cam == null || !InPlayableState()) { Hide(); return; }

            CL_GameManager gm = CL_GameManager.gMan;
            bool paused = gm != null && gm.isPaused;

            // Re-pick the target only while the game is running. Paused, we keep the last one
            // and stop rendering the feed.
            if (!paused) {
                Vector3 eye = player.cam.transform.position;
                hasThreat = FindClosestThreat(player, eye, out current);
            }

            // With HideWhenNoThreat off, the panel stays up without a target; the camera keeps its
            // last aim (identity before any aim) and the name tag is hidden.
            if (!hasThreat && hideWhenNoThreat.Value) { Hide(); return; }
            // Fails until the player's interact icon and its canvas exist, so the attempt repeats
            // every frame until then.
            if (!EnsureHud(player)) { Hide(); return; }

            LayoutHud();
            // Must run before UpdateCameraPose, because cam is null until the first call here.
            EnsureCamera(player.cam);
            if (!paused) UpdateCameraPose(player.cam.transform.position);
            UpdateTag();

            hudRoot.gameObject.SetActive(true);
            // A disabled camera stops rendering, so while paused the panel keeps showing the last
            // frame left in rt.
            cam.enabled = !paused;
        }

        /// <summary>
        /// True while a run is in progress: the run has not ended, the player is not dead
        /// and no level is loading.
        /// </summary>
        static bool InPlayableState() {
            // The reflected fields are read only once a game manager exists; a field that did not
            // resolve is skipped, so that check passes.
            CL_GameManager gm = CL_GameManager.gMan;
            if (gm == null) return false;
            if (CL_GameManager.runHasEnded) return false;
            if (GameDead != null && (bool)GameDead.GetValue(null)) return false;
            if (GameLoading != null && (bool)GameLoading.GetValue(gm)) return false;
            return true;
        }

        /// <summary>
        /// Only disables rendering and the panel; nothing is destroyed.
        /// </summary>
        void Hide() {
            aimInitialized = false;
            if (cam != null) cam.enabled = false;
            if (hudRoot != null) hudRoot.gameObject.SetActive(false);
        }

        // ---------------------------------------------------------------- targeting

        /// <summary>
        /// Picks the nearest tracked threat to the player's eye. Considers all of the game's
        /// threats at once (each Face separately); the viewport follows only the closest.
        /// </summary>
        bool FindClosestThreat(ENT_Player player, Vector3 eye, out Threat best) {
            // bestDist starts at MaxTrackDistance, so only threats strictly closer than that can
            // win, and each Consider call lowers the bar. With a limit of 250, a Face at 40
            // followed by a Hunter at 30 leaves the Hunter, and a later Remains at exactly 30 does
            // not replace it. Ties therefore keep the kind scanned first: Mass, Faces, Hunters,
            // Rat Kings, then Remains.
            Threat closest = new Threat();
            float bestDist = maxTrackDistance.Value;
            bool found = false;

            // Local function that updates closest, bestDist and found in the enclosing method.
            void Consider(string name, Vector3 point) {
                float d = Vector3.Distance(eye, point);
                if (d < bestDist) {
                    bestDist = d;
                    closest = new Threat { Name = name, Point = point, Distance = d };
                    found = true;
                }
            }

            // The Mass is placed at the player's horizontal position and the floor height, so its
            // distance is close to the vertical gap from the eye: an eye at height 12 over a floor
            // at 2 gives about 10. Heights at or below -10000 are skipped.
            if (trackMass.Value) {
                DEN_DeathFloor floor = DEN_DeathFloor.instance;
                if (floor != null && floor.isActiveAndEnabled) {
                    float height = DEN_DeathFloor.GetHeight();
                    if (height > -10000f) {
                        Vector3 p = player.transform.position;
                        Consider("The Mass", new Vector3(p.x, height, p.z));
                    }
                }
            }

            // Only active Faces get a number, and numbering follows list order: faces [primary,
            // other, inactive, other] are labelled "Face", "Face #2", "Face #3".
            if (trackFaces.Value && DEN_Face.faceInstances != null) {
                var faces = DEN_Face.faceInstances;
                int nextFaceNumber = 2; // "Face" plus #2, #3...
                for (int i = 0; i < faces.Count; i++) {
                    DEN_Face face = faces[i];
                    if (face == null || !face.isActiveAndEnabled) continue;
                    // If the field did not resolve, every Face counts as non-primary and all of
                    // them are numbered from #2.
                    bool primary = FaceIsPrimary != null && (bool)FaceIsPrimary.GetValue(face);
                    Consider(primary ? "Face" : $"Face #{nextFaceNumber++}", face.transform.position);
                }
            }

            if (trackHunter.Value && DEN_Hunter.activeHunters != null) {
                var hunters = DEN_Hunter.activeHunters;
                for (int i = 0; i < hunters.Count; i++) {
                    DEN_Hunter hunter = hunters[i];
                    if (hunter == null || !hunter.isActiveAndEnabled) continue;
                    // Aims at the head object when one is set, otherwise at the Hunter's root.
                    Transform head = hunter.headObject != null ? hunter.headObject : hunter.transform;
                    // The number is the list index plus one, and a suffix is added only when the
                    // list holds more than one entry, inactive ones included.
                    Consider(hunters.Count > 1 ? $"Hunter #{i + 1}" : "Hunter", head.position);
                }
            }

            if (trackRatKing.Value && DEN_RatKing.activeRatKings != null) {
                var kings = DEN_RatKing.activeRatKings;
                for (int i = 0; i < kings.Count; i++) {
                    DEN_RatKing king = kings[i];
                    if (king == null || !king.isActiveAndEnabled) continue;
                    Consider(kings.Count > 1 ? $"Rat King #{i + 1}" : "Rat King", king.transform.position);
                }
            }

            if (trackRemains.Value && GameEntity.entities != null) {
                var entities = GameEntity.entities;
                for (int i = 0; i < entities.Count; i++) {
                    // Remains are found by scanning every game entity; the as-cast gives null for
                    // any other kind, and those are skipped.
                    DEN_Remains_Active remains = entities[i] as DEN_Remains_Active;
                    if (remains == null || remains.active == false || !remains.isActiveAndEnabled) continue;
                    // The collider's bounds centre puts the aim point on the body's middle rather
                    // than on its transform origin.
                    Vector3 point = remains.capsuleCollider != null
                        ? remains.capsuleCollider.bounds.center
                        : remains.transform.position;
                    Consider("Remains", point);
                }
            }

            // When nothing is in range, best is a default Threat with a null name and found stays
            // false.
            best = closest;
            return found;
        }

        /// <summary>
        /// Aims the FaceCam at the threat and, when the threat is close, adds an
        /// increasingly violent shake.
        /// </summary>
        void UpdateCameraPose(Vector3 eye) {
            // The camera sits at the player's eye, so the feed shows the threat from the player's
            // own position.
            cam.transform.position = eye;
            cam.fieldOfView = fieldOfView.Value;

            if (hasThreat) {
                Vector3 to = current.Point - eye;
                // Below 1 cm (0.01 squared is 0.0001) the aim is left unchanged, which avoids
                // building a rotation from a near-zero vector.
                if (to.sqrMagnitude > 0.0001f) {
                    // Up becomes degenerate if the threat passes right under or over us.
                    Vector3 up = Vector3.up;
                    // A dot product above 0.98 means the direction is within about 11.5 degrees of
                    // vertical, where world up no longer gives a stable roll.
                    if (Mathf.Abs(Vector3.Dot(to.normalized, up)) > 0.98f) up = Vector3.forward;

                    Quaternion target = Quaternion.LookRotation(to, up);
                    if (!aimInitialized || aimSmoothing.Value <= 0f) {
                        aimRotation = target;
                    } else {
                        // Frame-rate independent exponential smoothing on unscaled time. With a
                        // setting of 10 at 60 fps, t = 1 - e^(-10/60) ≈ 0.15 of the remaining turn
                        // per frame, and game time scaling has no effect on it.
                        float t = 1f - Mathf.Exp(-aimSmoothing.Value * Time.unscaledDeltaTime);
                        aimRotation = Quaternion.Slerp(aimRotation, target, t);
                    }
                    aimInitialized = true;
                }
            }

            // Shake ramps in inside ShakeDistance and peaks at point blank.
            float shake = 0f;
            if (hasThreat && shakeDistance.Value > 0f && current.Distance < shakeDistance.Value) {
                // Linear ramp: with ShakeDistance 10, a threat at 4 m gives 0.6 and one at 0 m
                // gives 1.
                shake = 1f - current.Distance / shakeDistance.Value;
            }

            Quaternion wobble = Quaternion.identity;
            shakeOffset = Vector2.zero;
            if (shake > 0f) {
                // PerlinNoise returns roughly 0 to 1, and the steps below map it to about -1 to 1.
                float t = Time.unscaledTime * shakeSpeed.Value;
                // Separate noise samples per axis so the camera never settles.
                float a = (Mathf.PerlinNoise(t, 0.1f) * 2f - 1f);
                float b = (Mathf.PerlinNoise(0.7f, t) * 2f - 1f);
                float c = (Mathf.PerlinNoise(t, 3.3f) * 2f - 1f);
                float ang = shakeAngle.Value * shake;
                // Roll uses half the amplitude. With ShakeAngle 1.2 and shake 0.6, pitch and yaw
                // reach about 0.72 degrees and roll about 0.36.
                wobble = Quaternion.Euler(a * ang, b * ang, c * ang * 0.5f);
                // Reuses the pitch and yaw samples, so the panel jitter moves with the wobble;
                // ShakePixels 4 at shake 0.6 gives up to 2.4 pixels.
                shakeOffset = new Vector2(a, b) * shakePixels.Value * shake;
            }

            // The wobble is applied in the camera's local space, on top of the smoothed aim.
            cam.transform.rotation = aimRotation * wobble;
        }

        // ---------------------------------------------------------------- camera

        void EnsureCamera(Camera playerCam) {
            // Render texture. Rebuilt when the configured resolution changes.
            int divisor = Mathf.Max(1, resolutionScale.Value);
            // Example: a 1080-pixel screen with Size 0.28 gives 302.4, and ResolutionScale 2 gives
            // 151.2, rounded to 151. Sixteen is the floor.
            int res = Mathf.Max(16, Mathf.RoundToInt(SidePixels() / divisor));
            // Checking the width is enough because the texture is always square.
            if (rt == null || rt.width != res) {
                if (rt != null) {
                    // The camera is detached before the old texture is released and destroyed.
                    if (cam != null) cam.targetTexture = null;
                    rt.Release();
                    Destroy(rt);
                }
                // The 24-bit depth buffer lets the scene render with depth testing into the
                // texture.
                rt = new RenderTexture(res, res, 24, OpaqueFormat());
                rt.name = "FaceCamRT";
                rt.Create();
                // On the first frame EnsureHud gives feed a null texture, and this line connects
                // it once rt exists.
                if (feed != null) feed.texture = rt;
            }

            if (cam == null) {
                var go = new GameObject("FaceCam_Camera");
                // The camera lives on its own object that survives scene loads, so OnDestroy has
                // to remove it explicitly.
                DontDestroyOnLoad(go);
                cam = go.AddComponent<Camera>();
                // Copies all of the player camera's settings once; the depth one below it makes
                // this camera render earlier in Unity's camera order.
                cam.CopyFrom(playerCam);
                cam.depth = playerCam.depth - 1f;
                cam.enabled = false;
            }

            // Mirror the player's render setup each frame, so culling layers, clear flags,
            // background and clip planes match the game.
            cam.cullingMask = playerCam.cullingMask;
            cam.clearFlags = playerCam.clearFlags;
            cam.backgroundColor = playerCam.backgroundColor;
            cam.nearClipPlane = playerCam.nearClipPlane;
            cam.farClipPlane = playerCam.farClipPlane;
            // Forced to 1 so the projection matches the square texture rather than the screen.
            cam.aspect = 1f;
            // Reassigned every frame so a texture rebuilt above is picked up at once.
            cam.targetTexture = rt;
        }

        static RenderTextureFormat OpaqueFormat() {
            // Falls back to RGB565 where RGB111110Float is unsupported; neither format stores
            // alpha.
            return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB111110Float)
                ? RenderTextureFormat.RGB111110Float
                : RenderTextureFormat.RGB565;
        }

        float SidePixels() {
            // Shared by texture sizing and layout, so at ResolutionScale 1 the texture has about
            // one texel per screen pixel of the panel.
            return Screen.height * viewportSize.Value;
        }

        // ---------------------------------------------------------------- hud

        /// <summary>
        /// Builds a UGUI panel under the root Canvas that holds the player's interact icon.
        /// Returns false (and is retried) until the game's UI is in place.
        ///
        /// uGUI draws in hierarchy order, so the panel is inserted before the Canvas child
        /// that holds the interact icon, and before the pause menu, so the game's own UI is
        /// drawn over the viewport.
        /// </summary>
        bool EnsureHud(ENT_Player player) {
            // Once built, the HUD is reused; all the lookups below run only until the first
            // success.
            if (hudRoot != null && hudCanvas != null) return true;

            Image host = null;
            // Uses the first hand that has an interact icon; that icon's canvas becomes the host.
            if (player.hands != null) {
                foreach (ENT_Player.Hand hand in player.hands) {
                    if (hand != null && hand.uiInteract != null) { host = hand.uiInteract; break; }
                }
            }
            // Returning false makes Update hide the viewport this frame and try again on the next.
            if (host == null || host.canvas == null) return false;

            // The root canvas is the topmost one, so the panel sits beside the game's top-level UI
            // branches.
            hudCanvas = host.canvas.rootCanvas;
            Transform canvasRoot = hudCanvas.transform;

            // Walk up from the interact icon to the direct child of the Canvas that holds it.
            Transform gameRoot = host.transform;
            while (gameRoot.parent != null && gameRoot.parent != canvasRoot) gameRoot = gameRoot.parent;
            // For an icon at Canvas/Hands/Icon, gameRoot ends as Hands and index is its sibling
            // index; if the walk never reaches the canvas, index falls back to 0.
            int index = gameRoot.parent == canvasRoot ? gameRoot.GetSiblingIndex() : 0;

            // Keep the viewport behind the pause menu too.
            var gm = CL_GameManager.gMan;
            if (gm != null && gm.pauseMenu != null && gm.pauseMenu.transform.IsChildOf(canvasRoot)) {
                Transform top = gm.pauseMenu.transform;
                while (top.parent != null && top.parent != canvasRoot) top = top.parent;
                // The smaller index wins, placing the panel before both branches: an icon branch
                // at 5 and a pause menu at 3 give 3.
                if (top.parent == canvasRoot) index = Mathf.Min(index, top.GetSiblingIndex());
            }

            GameObject go = new GameObject("FaceCam_HUD", typeof(RectTransform));
            hudRoot = (RectTransform)go.transform;
            hudRoot.SetParent(canvasRoot, false);
            // Inserting at this index shifts the existing children back by one, so the panel draws
            // before them.
            hudRoot.SetSiblingIndex(index);
            go.layer = gameRoot.gameObject.layer;

            // The border fills the whole panel, and LayoutHud insets the feed by the border
            // thickness, so the border shows only as a frame.
            border = NewChild<Image>("Border", hudRoot);
            border.raycastTarget = false;
            Stretch(border.rectTransform, 0f);

            feed = NewChild<RawImage>("Feed", hudRoot);
            feed.raycastTarget = false;
            // rt may still be null at this point; EnsureCamera connects it later in the same
            // frame.
            feed.texture = rt;

            // Parented to the feed, so the tag stays inside the border and follows the feed's
            // size.
            Image tag = NewChild<Image>("NameTag", feed.rectTransform);
            tag.raycastTarget = false;
            tag.color = new Color(0f, 0f, 0f, 0.55f);
            tagRoot = tag.rectTransform;
            // Bar along the bottom edge, spanning the viewport.
            tagRoot.anchorMin = new Vector2(0f, 0f);
            tagRoot.anchorMax = new Vector2(1f, 0f);
            // With stretched horizontal anchors and a bottom pivot, the tag spans the feed's width
            // and its height grows upward from the bottom edge.
            tagRoot.pivot = new Vector2(0.5f, 0f);
            tagRoot.anchoredPosition = Vector2.zero;

            tagText = NewChild<TextMeshProUGUI>("Text", tagRoot);
            tagText.raycastTarget = false;
            tagText.alignment = TextAlignmentOptions.Center;
            tagText.textWrappingMode = TextWrappingModes.NoWrap;
            // Long labels are cut with an ellipsis at the tag's width instead of wrapping.
            tagText.overflowMode = TextOverflowModes.Ellipsis;
            tagText.color = Color.white;
            Stretch(tagText.rectTransform, 0f);
            ApplySubtitleFont(tagText);

            Logger.LogInfo($"FaceCam HUD attached to canvas '{hudCanvas.name}' at index {index} (before '{gameRoot.name}').");
            return true;
        }

        /// <summary>
        /// The name tag uses the font, material, style and spacing of the game's own subtitles,
        /// read from the subtitle object CL_UIManager keeps.
        /// </summary>
        void ApplySubtitleFont(TextMeshProUGUI text) {
            CL_UIManager ui = CL_UIManager.instance;
            // Each link in the chain is null-checked, so a missing manager or subtitle object
            // falls through to the warning below.
            TMP_Text subtitle = ui != null && ui.subtitleObject != null ? ui.subtitleObject.text : null;
            if (subtitle != null && subtitle.font != null) {
                text.font = subtitle.font;
                text.fontSharedMaterial = subtitle.fontSharedMaterial;
                text.fontStyle = subtitle.fontStyle;
                text.characterSpacing = subtitle.characterSpacing;
            } else {
                Logger.LogWarning("Subtitle font not found; the name tag uses the default TMP font.");
            }
        }

        static T NewChild<T>(string name, Transform parent) where T : Component {
            // UI components need a RectTransform, so it is created with the object; parenting with
            // worldPositionStays false keeps local values relative to the new parent.
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.layer = parent.gameObject.layer;
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        static void Stretch(RectTransform r, float inset) {
            // Fills the parent, inset by the same amount on every side: an inset of 3 leaves 3
            // units all round, and 0 fills it exactly.
            r.anchorMin = Vector2.zero;
            r.anchorMax = Vector2.one;
            r.offsetMin = new Vector2(inset, inset);
            r.offsetMax = new Vector2(-inset, -inset);
        }

        void LayoutHud() {
            // Pixel sizes are divided by the canvas scale factor so they read in screen pixels.
            float scale = hudCanvas.scaleFactor > 0f ? hudCanvas.scaleFactor : 1f;

            float side = SidePixels() / scale;
            float edge = margin.Value / scale;
            float thickness = borderThickness.Value / scale;

            bool left = corner.Value == Corner.BottomLeft || corner.Value == Corner.TopLeft;
            bool bottom = corner.Value == Corner.BottomLeft || corner.Value == Corner.BottomRight;
            // Anchor and pivot share the same corner, so anchoredPosition is measured from that
            // screen corner.
            Vector2 anchor = new Vector2(left ? 0f : 1f, bottom ? 0f : 1f);

            hudRoot.anchorMin = anchor;
            hudRoot.anchorMax = anchor;
            hudRoot.pivot = anchor;
            // The border is added on both sides: a side of 302.4 with thickness 3 gives 308.4.
            hudRoot.sizeDelta = new Vector2(side + 2f * thickness, side + 2f * thickness);
            // The sign points the margin inward from the right or top edges; the shake offset is
            // also converted to canvas units.
            hudRoot.anchoredPosition = new Vector2(left ? edge : -edge, bottom ? edge : -edge) + shakeOffset / scale;

            border.color = borderColor.Value;
            Stretch(feed.rectTransform, thickness);

            // The name tag is tied to the viewport: a dark strip along its bottom edge,
            // 12% of the viewport high, with the text at 62% of that.
            float tagHeight = side * 0.12f;
            // Zero width with stretched anchors means exactly the feed's width.
            tagRoot.sizeDelta = new Vector2(0f, tagHeight);
            // A side of 302.4 gives a tag height of about 36.3 and a font size of about 22.5.
            tagText.fontSize = tagHeight * 0.62f;
        }

        void UpdateTag() {
            // The tag needs a target and at least one of the two parts switched on.
            bool show = (showName.Value || showDistance.Value) && hasThreat;
            tagRoot.gameObject.SetActive(show);
            if (!show) return;

            string text = showName.Value ? current.Name : "";
            if (showDistance.Value) {
                // Distances are rounded to whole metres, giving "Hunter  12m" with both parts on
                // or "12m" alone.
                text = showName.Value ? $"{text}  {current.Distance:0}m" : $"{current.Distance:0}m";
            }
            // Identical text is not set again, so TextMeshPro is not asked to update each frame.
            if (tagText.text != text) tagText.text = text;
        }

        // ---------------------------------------------------------------- teardown

        void OnDestroy() {
            // Each of the three objects is checked first, since any of them may never have been
            // created.
            if (cam != null) Destroy(cam.gameObject);
            if (hudRoot != null) Destroy(hudRoot.gameObject);
            if (rt != null) {
                // Releases the texture's GPU memory before destroying the asset.
                rt.Release();
                Destroy(rt);
            }
        }
    }
}

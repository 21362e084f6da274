/*
 * Every test follows one pattern: write the .cfg file, build a Host on it, feed it text commands,
 * then check what the host exposes (panel, camera, texture, name tag and aim). Commands place the
 * player and threats (face, hunter, ratking, mass, remains), press keys, toggle game states and
 * play frames. Some tests change the game's static lists and singletons directly between commands,
 * such as DEN_Face.faceInstances, ENT_Player.playerObject and CL_GameManager.gMan. The config path
 * is fixed, so each Load replaces the previous test's file.
 */
using System;
using System.IO;
using System.Linq;
using FaceCam.Example;
using Xunit;

namespace FaceCam.Tests {
    /// <summary>
    /// Each test loads the plugin as BepInEx does, through the host in example/, and plays frames.
    /// The game's state is static, so the tests share one class and run one at a time.
    /// </summary>
    public class FaceCamTests {
        /// <summary>
        /// The path is relative to the working directory, so every test overwrites the same file,
        /// and the first test reads back what the plugin wrote there.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine("BepInEx", "config", "com.brabenix.facecam.cfg");

        // Starts the plugin with these lines in its .cfg file, switched on unless they say otherwise.
        private static Host Load(params string[] settings) {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            // The given lines come after the switched-on default, and the toggle test expects its
            // later EnabledOnStart = false to be the value that takes effect.
            File.WriteAllLines(ConfigPath, new[] { "[General]", "EnabledOnStart = true" }.Concat(settings));
            return new Host();
        }

        private static Host Play(Host host, params string[] lines) {
            // Command output is discarded; tests read the host's properties instead.
            foreach (string line in lines) host.Run(line, TextWriter.Null);
            return host;
        }

        [Fact]
        public void Load_WritesEverySettingAndUsesEditedValues() {
            Host host = Load("[Viewport]", "Size = 5");
            string[] file = File.ReadAllLines(ConfigPath);
            // Counts key = value lines that are not comments, giving 23 settings once the plugin
            // has rewritten the file.
            Assert.Equal(23, file.Count(line => !line.StartsWith("#") && line.Contains(" = ")));
            Assert.Contains("## Key that turns the FaceCam viewport on and off.", file);
            Assert.Contains("EnabledOnStart = True", file);
            // Size = 5 comes back as 0.9, so an out-of-range value is held to the limit both in
            // the file and in use, as the panel width below shows.
            Assert.Contains("Size = 0.9", file);

            Play(host, "face 0 1.6 20 primary", "frame");
            Assert.True(host.Shown);
            // 0.9 of the 1080-pixel screen height plus 6 of border, at a canvas scale of 1.
            Assert.Equal(0.9f * 1080f + 6f, host.Panel.sizeDelta.x, 2);
        }

        [Fact]
        public void Toggle_KeySwitchesTheViewportOnAndOff() {
            Host host = Play(Load("[General]", "EnabledOnStart = false"), "face 0 1.6 20 primary", "frame");
            Assert.False(host.Shown);
            Play(host, "key F7", "frame", "frame");
            Assert.True(host.Shown);
            Play(host, "key F7", "frame");
            Assert.False(host.Shown);
        }

        [Theory]
        [InlineData("mass 30", "TrackMass", "The Mass", 0f, 1f, 0f)]
        [InlineData("face 5 1.6 25 primary", "TrackFaces", "Face", 0f, 0f, 1f)]
        [InlineData("hunter 25 1.6 5", "TrackHunter", "Hunter", 1f, 0f, 0f)]
        [InlineData("ratking -15 1.6 5", "TrackRatKing", "Rat King", -1f, 0f, 0f)]
        [InlineData("remains 5 0.6 -15", "TrackRemains", "Remains", 0f, 0f, -1f)]
        public void Targeting_EachKindIsNamedAndAimedAt_UnlessSwitchedOff(string threat, string setting, string name, float x, float y, float z) {
            // The eye sits 1.6 above the player at (5, 0, 5), so each threat lies 20 away along
            // one axis and Aim is that unit direction; the remains lie 1 below the eye, yet a
            // level aim is expected.
            Host host = Play(Load(), "player 5 0 5", threat, "frame");
            Assert.Equal(name, host.Tag.text);
            Assert.Equal(x, host.Aim.x, 3);
            Assert.Equal(y, host.Aim.y, 3);
            Assert.Equal(z, host.Aim.z, 3);

            // With that kind switched off nothing is left to track, so the viewport hides.
            host = Play(Load("[Threats]", setting + " = false"), "player 5 0 5", threat, "frame");
            Assert.False(host.Shown);
        }

        [Fact]
        public void Targeting_PicksTheNearestWithinMaxTrackDistance() {
            // From the origin the hunter is 11 away and the face 12, so the hunter wins; a lone
            // face at 16 is past the limit of 15.
            Host host = Play(Load("[General]", "MaxTrackDistance = 15"), "face 0 1.6 12 primary", "hunter 0 1.6 -11", "frame");
            Assert.Equal("Hunter", host.Tag.text);
            Play(host, "clear", "face 0 1.6 16 primary", "frame");
            Assert.False(host.Shown);
        }

        [Fact]
        public void Targeting_NumbersActiveFacesInTurnAndOthersByListPlace() {
            Host host = Play(Load(), "face 0 1.6 30 primary", "face 0 1.6 5", "face 0 1.6 10", "face 0 1.6 7");
            // In list order the faces sit at 30 (primary), 5, 10 and 7; with the one at 5 off, the
            // nearest is at 7, the third active face, hence #3 rather than its list place #4.
            DEN_Face.faceInstances[1].gameObject.SetActive(false);
            Assert.Equal("Face #3", Play(host, "frame").Tag.text);

            Play(host, "clear", "hunter 0 1.6 5", "hunter 0 1.6 7", "ratking 0 1.6 20", "ratking 0 1.6 9");
            // Hunters are numbered by list place instead: with the one at 5 off, the one at 7 is
            // still #2; once both are off, the rat king at 9, second in its list, beats the one at
            // 20.
            DEN_Hunter.activeHunters[0].gameObject.SetActive(false);
            Assert.Equal("Hunter #2", Play(host, "frame").Tag.text);
            DEN_Hunter.activeHunters[1].gameObject.SetActive(false);
            Assert.Equal("Rat King #2", Play(host, "frame").Tag.text);
        }

        [Theory]
        [InlineData("0", 1f)]
        // 1 - e^(-10/60) of the 90° turn in the first frame: sin(13.8°).
        [InlineData("10", 0.239f)]
        public void Aim_TurnsFromTheEyeToTheThreat(string smoothing, float turned) {
            Host host = Load("[Camera]", "AimSmoothing = " + smoothing, "FieldOfView = 90");
            // The first frame settles the aim along +z from the eye at (2, 1.6, 3); the second
            // target lies along +x, so Aim.x is the sine of how far the camera has turned.
            Play(host, "player 2 0 3", "face 2 1.6 23 primary", "frame", "clear", "face 22 1.6 3 primary", "frame");
            Assert.Equal(turned, host.Aim.x, 3);
            // The camera stays at the player's x and z, 1.6 up, whatever it aims at.
            Assert.Equal(2f, host.Cam.transform.position.x);
            Assert.Equal(1.6f, host.Cam.transform.position.y);
            Assert.Equal(3f, host.Cam.transform.position.z);
            Assert.Equal(90f, host.Cam.fieldOfView);
        }

        [Fact]
        public void Viewport_SitsInTheCornerBehindTheGameUi() {
            Host host = Play(Load(), "face 0 1.6 20 primary", "frame");
            Assert.Same(host.Canvas.transform, host.Panel.parent);
            // Later siblings draw on top in Unity UI, so the panel at 1 sits under the interact
            // prompt at 2.
            Assert.Equal(1, host.Panel.GetSiblingIndex());
            Assert.Equal(2, host.Player.hands[0].uiInteract.transform.GetSiblingIndex());
            Assert.Equal(1f, host.Panel.anchorMin.x);
            Assert.Equal(0f, host.Panel.anchorMin.y);
            // Anchored at the bottom right, the panel is moved inward by the 24-pixel margin on
            // both axes.
            Assert.Equal(-24f, host.Panel.anchoredPosition.x);
            Assert.Equal(24f, host.Panel.anchoredPosition.y);
            // 308.4 is 302.4 of picture, which the 302-pixel texture matches, plus 6 of border,
            // the same sum as in the first test.
            Assert.Equal(308.4f, host.Panel.sizeDelta.x, 3);
            Assert.Equal(302, host.Texture.width);
        }

        [Fact]
        public void Viewport_FollowsItsSettingsTheCanvasScaleAndTheScreen() {
            Host host = Load("[Viewport]", "Corner = TopLeft", "Margin = 10", "Size = 0.5", "BorderThickness = 5", "[Camera]", "ResolutionScale = 2");
            host.Canvas.scaleFactor = 2f;
            host.Game.pauseMenu.transform.SetSiblingIndex(0);
            Play(host, "face 0 1.6 20 primary", "frame");
            // With the pause menu moved to index 0 the panel is expected at 0 rather than 1, so
            // its place depends on the canvas's other children and is not a fixed index.
            Assert.Equal(0, host.Panel.GetSiblingIndex());
            Assert.Equal(0f, host.Panel.anchorMin.x);
            Assert.Equal(1f, host.Panel.anchorMin.y);
            // The margin of 10 divided by the canvas scale of 2 gives 5, pointing right and down
            // from the top-left anchor.
            Assert.Equal(5f, host.Panel.anchoredPosition.x);
            Assert.Equal(-5f, host.Panel.anchoredPosition.y);
            // 0.5 of 1080 is 540 pixels, halved to 270 by the canvas scale, plus 10 of border also
            // halved to 5; the texture is 270 wide.
            Assert.Equal(275f, host.Panel.sizeDelta.x, 3);
            Assert.Equal(270, host.Texture.width);

            Play(host, "screen 800 600", "frame");
            // At 600 high the same sums give 300 / 2 + 5 = 155 and a 150-wide texture.
            Assert.Equal(155f, host.Panel.sizeDelta.x, 3);
            Assert.Equal(150, host.Texture.width);
        }

        [Theory]
        [InlineData("true", "false", "Face")]
        [InlineData("true", "true", "Face  12m")]
        [InlineData("false", "true", "12m")]
        [InlineData("false", "false", null)]
        public void NameTag_ShowsTheNameAndDistanceAsSet(string showName, string showDistance, string tag) {
            Host host = Load("[Viewport]", "ShowName = " + showName, "ShowDistance = " + showDistance);
            // 12.4 shows as 12m, name and distance are split by two spaces, and with both off the
            // tag object is switched off rather than left empty.
            Play(host, "face 0 1.6 12.4 primary", "frame");
            Assert.True(host.Shown);
            Assert.Equal(tag != null, host.TagRoot.gameObject.activeSelf);
            if (tag != null) Assert.Equal(tag, host.Tag.text);
            // The tag uses the game's subtitle font.
            Assert.Same(host.Subtitles.font, host.Tag.font);
        }

        [Fact]
        public void NameTag_WithoutTheSubtitleFontLogsAWarning() {
            Host host = Load();
            host.Subtitles.font = null;
            // Console.Out is swapped to catch the plugin's log and restored in finally, so a
            // failing frame cannot leave later tests writing into this StringWriter.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try {
                Play(host, "face 0 1.6 20 primary", "frame");
            } finally {
                Console.SetOut(console);
            }
            Assert.Contains("[Warning: FaceCam] Subtitle font not found", log.ToString());
            // A missing font only warns; the viewport still shows.
            Assert.True(host.Shown);
        }

        [Theory]
        [InlineData("2", "10", true)]
        [InlineData("20", "10", false)]
        [InlineData("2", "0", false)]
        public void Shake_OnlyInsideShakeDistance(string distance, string shakeDistance, bool shakes) {
            // The face lies straight along +z, so at rest the panel sits at (-24, 24) and Aim has
            // no x or y; any offset from those counts as shake, and a ShakeDistance of 0 is
            // expected to give none even at 2.
            Host host = Play(Load("[Shake]", "ShakeDistance = " + shakeDistance), $"face 0 1.6 {distance} primary");
            float jitter = 0f, wobble = 0f;
            // The largest offset over five frames is kept, so a single frame with little shake
            // does not decide the result.
            for (int i = 0; i < 5; i++) {
                Play(host, "frame");
                jitter = Math.Max(jitter, Math.Abs(host.Panel.anchoredPosition.x + 24f) + Math.Abs(host.Panel.anchoredPosition.y - 24f));
                wobble = Math.Max(wobble, Math.Abs(host.Aim.x) + Math.Abs(host.Aim.y));
            }
            Assert.Equal(shakes, jitter > 0.01f);
            Assert.Equal(shakes, wobble > 0.0001f);
        }

        [Theory]
        [InlineData("key F7")]
        [InlineData("no player")]
        [InlineData("no manager")]
        [InlineData("ended on")]
        [InlineData("dead on")]
        [InlineData("loading on")]
        [InlineData("clear")]
        public void Hide_WhenOffOrNotPlayableOrWithoutThreat(string state) {
            Host host = Play(Load(), "face 0 1.6 20 primary", "frame");
            // The two "no" states null the game's statics directly; the others are host commands,
            // and clear leaves no threat.
            if (state == "no player") ENT_Player.playerObject = null;
            else if (state == "no manager") CL_GameManager.gMan = null;
            else Play(host, state);
            Play(host, "frame");
            Assert.False(host.Shown);
            // Hiding also switches the camera off.
            Assert.False(host.Cam.enabled);
        }

        [Fact]
        public void Hide_NotWithoutThreatWhenHideWhenNoThreatIsOff() {
            Host host = Play(Load("[General]", "HideWhenNoThreat = false"), "face 0 1.6 20 primary", "frame", "clear", "frame");
            Assert.True(host.Shown);
            // The viewport stays up with nothing to name, so only the tag is switched off.
            Assert.False(host.TagRoot.gameObject.activeSelf);
        }

        [Fact]
        public void Pause_HoldsTheTargetAndStopsTheCameraButStaysShown() {
            Host host = Play(Load("[Camera]", "AimSmoothing = 0"), "face 0 1.6 20 primary", "frame");
            // While paused, the hunter along +x is ignored: the tag still names the face and, with
            // AimSmoothing 0, the aim stays on +z; the camera is off but the panel stays.
            Play(host, "pause on", "clear", "hunter 20 1.6 0", "frame");
            Assert.True(host.Shown);
            Assert.False(host.Cam.enabled);
            Assert.Equal("Face", host.Tag.text);
            Assert.Equal(1f, host.Aim.z, 3);

            // On resume the camera comes back and the hunter, the only threat left, is taken.
            Play(host, "pause off", "frame");
            Assert.True(host.Cam.enabled);
            Assert.Equal("Hunter", host.Tag.text);
        }

        [Fact]
        public void CanvasUnloaded_ThePanelIsRebuiltUnderTheNewCanvas() {
            // Unloading hides the panel; the next frame builds a new one under the current canvas
            // at index 1 again.
            Host host = Play(Load(), "face 0 1.6 20 primary", "frame", "unload");
            Assert.False(host.Shown);
            Play(host, "frame");
            Assert.True(host.Shown);
            Assert.Same(host.Canvas.transform, host.Panel.parent);
            Assert.Equal(1, host.Panel.GetSiblingIndex());
        }

        [Fact]
        public void Teardown_RemovesTheCameraThePanelAndTheTexture() {
            Host host = Play(Load(), "face 0 1.6 20 primary", "frame");
            // The returned text reports each of the three objects, and all must be gone.
            Assert.Equal("teardown camera=gone panel=gone texture=gone", host.Teardown());
        }
    }
}

// Stand-in for the game's UI manager, which keeps the subtitle object and its text.
using TMPro;
using UnityEngine;

public class CL_UIManager : MonoBehaviour {
    public static CL_UIManager instance;

    public Subtitles subtitleObject;

    public class Subtitles {
        public TMP_Text text;
    }
}

// Stand-in for the game's manager: the run's states. dead and loading are private in the game and
// read by the plugin through reflection.
using UnityEngine;

public class CL_GameManager : MonoBehaviour {
    public static CL_GameManager gMan;
    public static bool runHasEnded;
    private static bool dead;

    public bool isPaused;
    public GameObject pauseMenu;
    private bool loading;
}

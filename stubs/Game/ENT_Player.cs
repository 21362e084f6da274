// Stand-in for the game's player: its camera, and its hands with their interact icons.
using UnityEngine;
using UnityEngine.UI;

public class ENT_Player : MonoBehaviour {
    public static ENT_Player playerObject;

    public Camera cam;
    public Hand[] hands;

    public class Hand {
        public Image uiInteract;
    }
}

// Stand-in for the game's Mass, the rising floor whose surface is its transform's height.
using UnityEngine;

public class DEN_DeathFloor : MonoBehaviour {
    public static DEN_DeathFloor instance;

    public static float GetHeight() => instance.transform.position.y;
}

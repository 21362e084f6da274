// Stand-in for the game's Rat Kings.
using System.Collections.Generic;
using UnityEngine;

public class DEN_RatKing : MonoBehaviour {
    public static List<DEN_RatKing> activeRatKings = new List<DEN_RatKing>();
}

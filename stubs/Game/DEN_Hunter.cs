// Stand-in for the game's Hunters, each with a head.
using System.Collections.Generic;
using UnityEngine;

public class DEN_Hunter : MonoBehaviour {
    public static List<DEN_Hunter> activeHunters = new List<DEN_Hunter>();

    public Transform headObject;
}

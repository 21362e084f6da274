// Stand-in for the game's Faces; isPrimary is private in the game and read through reflection.
using System.Collections.Generic;
using UnityEngine;

public class DEN_Face : MonoBehaviour {
    public static List<DEN_Face> faceInstances = new List<DEN_Face>();

    private bool isPrimary;
}

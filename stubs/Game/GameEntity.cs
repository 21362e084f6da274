// Stand-in for the game's list of entities.
using System.Collections.Generic;
using UnityEngine;

public class GameEntity : MonoBehaviour {
    public static List<GameEntity> entities = new List<GameEntity>();
}

// Stand-in for the game's Remains, the climbing bodies, with their capsule collider.
using UnityEngine;

public class DEN_Remains_Active : GameEntity {
    public bool active;
    public CapsuleCollider capsuleCollider;
}

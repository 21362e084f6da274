// Stand-in for UnityEngine.MonoBehaviour: the base of scripts, whose Awake, Update and OnDestroy
// the engine calls by name.
namespace UnityEngine {
    public class MonoBehaviour : Behaviour { }
}

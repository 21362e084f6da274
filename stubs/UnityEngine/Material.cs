// Stand-in for UnityEngine.Material: a handle the UI passes along.
namespace UnityEngine {
    public class Material : Object { }
}

// Stand-in for Unity's UnityEngine.Mesh: a plain asset, nothing is drawn.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}

// Stand-in for Unity's UnityEngine.Font: a plain asset, nothing is drawn.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}

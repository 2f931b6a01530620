// Stand-in for Unity's UnityEngine.UI.MaskableGraphic: no masking happens.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}

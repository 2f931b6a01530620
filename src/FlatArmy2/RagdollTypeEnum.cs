/*
 * Ragdoll variants; Default is first as the zero value, followed by four others.
 */
namespace DalriVex.FlatArmy2
{
    public enum RagdollTypeEnum
    {
        Default,
        Beef,
        WeakBones,
        Decapitation,
        RocketHead,
    }
}

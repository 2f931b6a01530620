/*
 * Pairs a bone on the animated skeleton with the matching bone on the physics ragdoll that copies
 * its pose.
 */
namespace DalriVex.FlatArmy2
{
	public class Bone
	{
		public Bone(BoneInfo origin, BoneInfo ragdoll)
		{
			Origin = origin;
			Ragdoll = ragdoll;
		}

		public BoneInfo Origin { get; set; }
		public BoneInfo Ragdoll { get; set; }

		public override string ToString()
		{
			return string.Format("[Bone] Origin: {0}, Ragdoll: {1}", Origin.Name, Ragdoll.Name);
		}
	}
}

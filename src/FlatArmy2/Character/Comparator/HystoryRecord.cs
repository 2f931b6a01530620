namespace DalriVex.FlatArmy2.Character.Comparator
{
    // One average weapon statistic of AvgWeaponStats.csv.
    public class HystoryRecord
    {
        public DamageTypeEnum Group { get; set; }
        public FieldEnum Type { get; set; }
        public float Value { get; set; }
    }
}

// Stand-in for a reward the cross-promotion server owes a player for installing a promoted game.
namespace DalriVex.Promo
{
    public class PromoReward
    {
        public long CampaignId { get; set; }

        public int Amount { get; set; }
    }
}

// Stand-in for one campaign of the cross-promotion server, as the offer_list items of its replies carry it.
namespace DalriVex.Promo
{
    public class PromoOffer
    {
        public long Id { get; set; } = 1;

        public string AppLink { get; set; } = "market://details?id=net.example.promoted";

        // Offers for debug builds carry test=True; SGPromo keeps those matching Debug.isDebugBuild.
        public bool Test { get; set; }

        public bool Rewarded { get; set; }

        // The close button, "x,y,width,height" in the banner's pixels; the banner is a 1x1 blank image.
        public string Close { get; set; } = "0,0,1,1";
    }
}

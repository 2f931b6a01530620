/*
 * Panels that Main.Instance.CurrentPanel can hold. None is zero, and ShopControl refills its tabs
 * whenever the panel becomes Shop.
 */
namespace DalriVex.FlatArmy2
{
    public enum PanelEnum
    {
        None,
        MainScreen,
        Armory,
        Craft,
        Friends,
        Missions,
        Options,
        PrivacyPolicy,
        Profile,
        ReportBug,
        Shop,
        Skills,
        SpecialOffer,
        TeamSetupCombat,
        TermsOfUse,
    }
}

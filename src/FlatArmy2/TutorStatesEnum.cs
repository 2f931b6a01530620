namespace DalriVex.FlatArmy2
{
    // Tutorial stages in order; CharacterData.TutorialStage holds the current one, 8 = finished.
    public enum TutorStatesEnum
    {
        Combat,
        NeedRegistration,
        MissionSelect,
        Skills,
        CruftFreeBattle,
        Craft,
        Tokens,
        Upgrade,
        // No FlatArmy2 stage: only the first-generation code tests it; kept clear of 8 (= finished).
        Perk = 9,
    }
}

/// <summary>
/// String identifiers for Google Play Games achievements, one per named planet completion plus one
/// for the credits splitter; their planet names (ocean, mechanical, technology) do not match the
/// AchievementID enum names, so pairing the two is done by hand.
/// </summary>
public static class GPGSConstants
{
    public const string achievement_forest_planet_complete = "YOUR_ACHIEVEMENT_ID_FOREST_PLANET_COMPLETE";
    public const string achievement_credits_splitter = "YOUR_ACHIEVEMENT_ID_CREDITS_SPLITTER";
    public const string achievement_ocean_planet_complete = "YOUR_ACHIEVEMENT_ID_OCEAN_PLANET_COMPLETE";
    public const string achievement_mechanical_planet_complete = "YOUR_ACHIEVEMENT_ID_MECHANICAL_PLANET_COMPLETE";
    public const string achievement_desert_planet_complete = "YOUR_ACHIEVEMENT_ID_DESERT_PLANET_COMPLETE";
    public const string achievement_technology_planet_complete = "YOUR_ACHIEVEMENT_ID_TECHNOLOGY_PLANET_COMPLETE";
}

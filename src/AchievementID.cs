/// <summary>
/// Achievement identifiers: planet completions numbered 0–4, with credits set apart as 100.
/// </summary>
public enum AchievementID
{
    CompleteForestPlanet = 0,
    CompleteLavaPlanet = 1,
    CompleteDesertPlanet = 2,
    CompleteWaterPlanet = 3,
    CompleteTechPlanet = 4,
    CreditsGame = 100
}

/// <summary>
/// Reports through HasPower whether it currently supplies power.
/// </summary>
public interface IPowerSource
{
    bool HasPower();
}

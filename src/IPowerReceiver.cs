/// <summary>
/// Receives an on/off power state through SetPower.
/// </summary>
public interface IPowerReceiver
{
    void SetPower(bool val);
}

/// <summary>
/// Where added energy came from; CollectEnergy names the energy collected for aliens.
/// </summary>
public enum EnergyIncrementSource
{
    ForAlien,
    ForMission,
    DoubleEnergyWithVideo,
    CollectEnergy = ForAlien
}

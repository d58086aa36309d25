/// <summary>
/// Container whose lock and unlock hooks both do nothing, so it shows no lock visual.
/// </summary>
public class ContainerOnAshcan : CubeContainer
{
    protected override void OnLocked()
    {

    }

    protected override void OnUnlocked()
    {

    }
}

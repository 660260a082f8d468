/// <summary>
/// A red tower's firing point: it fires and upgrades like Black; its card's bullet splashes.
/// </summary>
public class Red:Black
{
}

/// <summary>
/// A yellow tower's firing point: it fires and upgrades like Black, with a bullet of its colour.
/// </summary>
public class Yellow:Black
{
}

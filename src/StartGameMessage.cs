/// <summary>
/// Empty class holding no data, so an instance carries nothing beyond its type.
/// </summary>
public class StartGameMessage
{

}

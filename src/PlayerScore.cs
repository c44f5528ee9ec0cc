/// <summary>
/// Plain data record pairing a Photon player with a display name and integer score.
/// </summary>
public class PlayerScore
{

    public int Score;
    public string Name;
    public PhotonPlayer Player;
}

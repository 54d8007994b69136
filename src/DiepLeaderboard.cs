/// <summary>
/// The leaderboard of the Diep rooms: the top players by mass, as in FFA, and the local player's
/// highest mass of this life for the premium respawn.
/// </summary>
public class DiepLeaderboard : Leaderboard
{
    private float maxPlayerMass;

    private void Awake()
    {
        InvokeRepeating("SavePlayerMaxMass", 0f, 0.5f);
    }

    private void SavePlayerMaxMass()
    {
        if (GameManager.GM.LocalPlayer != null && GameManager.GM.LocalPlayer.GetMass() > maxPlayerMass)
        {
            maxPlayerMass = GameManager.GM.LocalPlayer.GetMass();
        }
    }

    public float MaxPlayerMass
    {
        get { return maxPlayerMass; }
        set { maxPlayerMass = value; }
    }
}

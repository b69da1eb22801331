/// <summary>
/// The kinds of challenge: USER between two players, CLAN for a pair in a clan challenge.
/// </summary>
public class Challenge {
    public enum GameMode {
        USER,
        CLAN
    }
}

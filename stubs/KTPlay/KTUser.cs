// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): KTUser, a player as the
// sign-in and leaderboard callbacks describe one. Plain fields.
public class KTUser
{
    public string userId = string.Empty;
    public string headerUrl = string.Empty;
    public string nickname = string.Empty;
    public int gender;
    public string city = string.Empty;
    public string score = string.Empty;
    public long rank;
    public string snsUserId = string.Empty;
    public string loginType = string.Empty;
}

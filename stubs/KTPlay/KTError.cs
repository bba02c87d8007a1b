// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): KTError, the error a
// callback carries.
public class KTError
{
    public int code;
    public string description = string.Empty;
}

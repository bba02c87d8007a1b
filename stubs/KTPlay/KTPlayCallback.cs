// Stand-in for the KTPlay SDK (social sign-in and leaderboard service): the callback type.
// The service answers through a method of a MonoBehaviour that takes one string, the callback's
// parameters as JSON text; in this build no callback is ever made.
public delegate void KTPlayCallback(string param);

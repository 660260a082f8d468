// Stand-in for I2.Loc.ScriptLocalization, the class that the I2 Localization asset generates from
// its terms; the asset is not to be had here. It holds the one term the scripts use, in English.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string txtRound { get { return "Round "; } }
    }
}

/*
 * The two difficulties, Easy and Hard, that key saved progress and level numbering.
 */
namespace HexFit
{
    public enum GameDifficulty
    {
        Easy,
        Hard
    }
}

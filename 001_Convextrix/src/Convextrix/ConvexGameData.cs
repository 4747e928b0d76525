namespace Convextrix
{
    /// <summary>
    /// The data that is saved and loaded through MESaveLoad: the high score and grade of each zone.
    /// </summary>
    public class ConvexGameData
    {
        public ConvexLevelData[] Levels;
    }
}

/// <summary>
/// How hard the generator lays a level out (LevelGenManager.DifficultyOfGenerator).
/// </summary>
public enum Difficulty
{
    Easy,
    Normal,
    Hard
}

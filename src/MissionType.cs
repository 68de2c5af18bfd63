/// <summary>
/// What a skin's mission counts; SkinGridItem compares its record with the cell's unlockValue.
/// </summary>
public enum MissionType
{
    COLLIDE_MISSILE_COUNT_IN_A_GAME,
    PLAY_CONSECUTIVE_DAY,
    SCORE,
    SURVIVE_TIME,
    TRIGGERED_FEVER_COUNT_IN_A_GAME
}
